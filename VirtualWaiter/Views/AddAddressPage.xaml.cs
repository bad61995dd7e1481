/*
 * Shows a page for entering an address; the parameterless constructor prepares it for a new entry,
 * and the second constructor reuses that setup, then copies an existing address into the view
 * model for editing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VirtualWaiter.Models;
using VirtualWaiter.ViewModels;

namespace VirtualWaiter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAddressPage : ContentPage
    {
        public AddAddressPage()
        {
            InitializeComponent();
            phoneEntry.AddMask("+48 XXX XXX XXX");
            viewModel.IsEditMode = false;
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so viewModel exists, and the
        /// IsEditMode false it sets is then overwritten with true.
        /// </summary>
        public AddAddressPage(AddressModel model) : this()
        {
            Title = Application.Current.Resources["editAddress"].ToString();
            viewModel.IsEditMode = true;
            viewModel.Id = model.Id;
            viewModel.BuildingNumber = model.BuildingNumber;
            viewModel.City = model.City;
            viewModel.Street = model.Street;
            viewModel.PostCode = model.PostCode;
            viewModel.Name = model.Name;
            viewModel.Surname = model.Surname;
            viewModel.PhoneNumber = model.PhoneNumber;
            viewModel.Floor = model.Floor;
        }
    }
}
