// Stand-in for the Sharpnado.Forms.HorizontalListView package: its start-up call, keeping the logging flags.
namespace Sharpnado.HorizontalListView
{
    public static class Initializer
    {
        public static bool LoggerEnabled { get; private set; }
        public static bool DebugLogEnabled { get; private set; }

        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
            LoggerEnabled = loggerEnable;
            DebugLogEnabled = debugLogEnable;
        }
    }
}
