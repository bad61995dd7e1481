namespace VirtualWaiter.Models
{
    /// <summary>
    /// App settings screen state.
    /// </summary>
    public class SettingsModel
    {
        public string VersionNumber { get; set; }
    }
}
