/*
 * Exposes an observable collection of OpinionModel entries; nothing in this class fills it.
 */
using VirtualWaiter.Models;
using System.Collections.ObjectModel;

namespace VirtualWaiter.ViewModels
{
    public class OpinionViewModel:ShellNavigationViewModel
    {
        public ObservableCollection<OpinionModel> Items { get; set; } = new ObservableCollection<OpinionModel>();
    }
}
