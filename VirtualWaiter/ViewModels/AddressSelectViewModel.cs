using System.Collections.ObjectModel;
using VirtualWaiter.Models;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// Addresses listed for choosing in a popup; the popup fills Items.
    /// </summary>
    public class AddressSelectViewModel : ShellNavigationViewModel
    {
        public ObservableCollection<AddressModel> Items { get; set; } = new ObservableCollection<AddressModel>();
    }
}
