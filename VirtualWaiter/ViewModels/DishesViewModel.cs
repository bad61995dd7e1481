/*
 * Supplies a dish list view with three fixed sample DishModel entries, each sharing one image,
 * added in the constructor; nothing else changes Items in this code.
 */
using System.Collections.ObjectModel;
using VirtualWaiter.Models;

namespace VirtualWaiter.ViewModels
{
    public class DishesViewModel : ShellNavigationViewModel
    {
        public ObservableCollection<DishModel> Items { get; set; } = new ObservableCollection<DishModel>();

        public DishesViewModel()
        {
            Items.Add(new DishModel { Name = "one", ImageSource = "bluediamond.png" });
            Items.Add(new DishModel { Name = "two", ImageSource = "bluediamond.png" });
            Items.Add(new DishModel { Name = "three", ImageSource = "bluediamond.png" });
        }
 
    }
}
