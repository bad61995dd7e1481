/*
 * Exposes the app version as display text; the value is held in a SettingsModel and set once when
 * the view model is created.
 */
using VirtualWaiter.Models;
using Xamarin.Essentials;

namespace VirtualWaiter.ViewModels
{
    public class SettingsViewModel : ShellNavigationViewModel
    {
        #region Properties
        readonly SettingsModel model = new SettingsModel();

        public string VersionNumber
        {
            get
            {
                return model.VersionNumber;
            }
            set
            {
                model.VersionNumber = value;
                OnPropertyChanged(nameof(VersionNumber));
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Prefixes the version reported by VersionTracking with "ver. ", and the setter raises the
        /// change notification.
        /// </summary>
        public SettingsViewModel()
        {
            VersionNumber = "ver. " + VersionTracking.CurrentVersion;
        }
        #endregion
    }
}
