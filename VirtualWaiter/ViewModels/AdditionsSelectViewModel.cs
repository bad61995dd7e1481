using System.Collections.ObjectModel;
using VirtualWaiter.Models;

namespace VirtualWaiter.ViewModels
{
    /// <summary>
    /// Additions listed for ticking in a popup; the popup fills Items.
    /// </summary>
    public class AdditionsSelectViewModel : ShellNavigationViewModel
    {
        public ObservableCollection<AdditionModel> Items { get; set; } = new ObservableCollection<AdditionModel>();
    }
}
