/*
 * Names two sizes, SMALL and NORMAL, as one enum.
 */
namespace VirtualWaiter.Helpers
{
    public enum State
    {
        SMALL,
        NORMAL
    }
}
