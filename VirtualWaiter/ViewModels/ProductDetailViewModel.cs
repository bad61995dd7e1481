/*
 * Backs a dish detail page whose bindable properties read and write straight through to one
 * DishModel, which Init fills from a given dish. Adding to the cart first checks that every
 * configuration group offering positions has one checked. It then hands that same DishModel to
 * DatabaseHelper, closes the page and shows a short snackbar. The photo command opens a popup with
 * the current ImageSource. Both commands share the IsBusy flag, so a tap while either one runs is
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VirtualWaiter.Helpers;
using VirtualWaiter.Models;
using VirtualWaiter.Popups;
using Xamarin.Forms;

namespace VirtualWaiter.ViewModels
{
    public class ProductDetailViewModel : ShellNavigationViewModel
    {
        #region private fields
        /// <summary>
        /// This object is created here and never reassigned in this class. The wrapper properties
        /// have no fields of their own, so every read and write goes to it.
        /// </summary>
        private DishModel model = new DishModel();
        private bool additionIsVisible = false;
        private bool dishConfigurationIsVisible = false;
        #endregion

        #region properties
        public DishModel Model { get => model; }

        public long Id
        {
            get => Model.Id;
            set
            {
                Model.Id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Name
        {
            get => Model.Name;
            set
            {
                Model.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public decimal Price
        {
            get => Model.Price;
            set
            {
                Model.Price = value;
                OnPropertyChanged("Price");
            }
        }

        public string Currency
        {
            get => Model.Currency;
            set
            {
                Model.Currency = value;
                OnPropertyChanged("Currency");
            }
        }


        public string Description
        {
            get => Model.Description;
            set
            {
                Model.Description = value;
                OnPropertyChanged("Description");
            }
        }

        public string WaitTime
        {
            get => Model.WaitTime;
            set
            {
                Model.WaitTime = value;
                OnPropertyChanged("WaitTime");
            }
        }

        public string ImageSource
        {
            get => Model.ImageSource;
            set
            {
                Model.ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public int Count
        {
            get => Model.Count;
            set
            {
                Model.Count = value;
                OnPropertyChanged("Count");
            }
        }

        public string AdditionsLabel
        {
            get => Model.AdditionsLabel;
            set
            {
                Model.AdditionsLabel = value;
                OnPropertyChanged("AdditionsLabel");
            }
        }

        public string BundleLabel
        {
            get => Model.BundleLabel;
            set
            {
                Model.BundleLabel = value;
                OnPropertyChanged("BundleLabel");
            }
        }

        public string TagsLabel
        {
            get => Model.TagsLabel;
            set
            {
                Model.TagsLabel = value;
                OnPropertyChanged("TagsLabel");
            }
        }

        public List<long> BundleIds
        {
            get => Model.BundleIds;
            set
            {
                Model.BundleIds = value;
                OnPropertyChanged("BundleIds");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> Items { get; set; } = new System.Collections.ObjectModel.ObservableCollection<string>();

        public List<AdditionGroupModel> AdditionsGroup
        {
            get => Model.AdditionsGroup;
            set
            {
                Model.AdditionsGroup = value;
                OnPropertyChanged("AdditionsGroup");
            }
        }

        public List<ConfigurationOfDishModel> ConfigurationOfDishList
        {
            get => model.DishConfigurations;
            set
            {
                model.DishConfigurations = value;
                OnPropertyChanged("ConfigurationOfDishList");
            }
        }

        public bool AdditionIsVisible
        {
            get => additionIsVisible;
            set
            {
                additionIsVisible = value;
                OnPropertyChanged("AdditionIsVisible");
            }
        }

        public bool DishConfigurationIsVisible
        {
            get => dishConfigurationIsVisible;
            set
            {
                dishConfigurationIsVisible = value;
                OnPropertyChanged("DishConfigurationIsVisible");
            }
        }

        public bool Delivery
        {
            get => model.Delivery;
            set
            {
                model.Delivery = value;
                OnPropertyChanged("Delivery");
            }
        }

        public ICommand AddToShoppingCardCommand { get; protected set; }
        public ICommand OpenPreviewCommand { get; protected set; }
        #endregion


        public ProductDetailViewModel()
        {
            // Command<object> passes the binding's CommandParameter, which neither handler reads.
            AddToShoppingCardCommand = new Command<object>(p => ExecuteAddToShoppingCardCommand(p));
            OpenPreviewCommand = new Command<object>(p => ExecuteOpenPreviewCommand(p));
        }

        /// <summary>
        /// Init copies field by field rather than replacing Model, so each setter raises its own
        /// change notification. The list properties take the caller's list objects, not copies.
        /// AdditionsGroup and DishConfigurations must be non-null because their Count is read. The
        /// two visibility flags are computed only here and are not updated if the lists are later
        /// replaced.
        /// </summary>
        public void Init(DishModel dishModel)
        {
            this.Id = dishModel.Id;
            this.Name = dishModel.Name;
            this.Count = dishModel.Count;
            this.Price = dishModel.Price;
            this.ImageSource = dishModel.ImageSource;
            this.Description = dishModel.Description;
            this.TagsLabel = dishModel.TagsLabel;
            this.BundleLabel = dishModel.BundleLabel;
            this.BundleIds = dishModel.BundleIds;
            this.WaitTime = dishModel.WaitTime;
            this.Delivery = dishModel.Delivery;
            this.AdditionsGroup = dishModel.AdditionsGroup;
            this.AdditionIsVisible = dishModel.AdditionsGroup.Count > 0;
            this.ConfigurationOfDishList = dishModel.DishConfigurations;
            this.DishConfigurationIsVisible = dishModel.DishConfigurations.Count > 0;
        }

        private async void ExecuteAddToShoppingCardCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // A configuration is required only if it has at least one position, and satisfied
                // if any of its positions is checked, however many. For example, with one empty
                // configuration and two with positions, checking a position in only one gives
                // required 2 and satisfied 1, so the alert shows. Each ListOfPositions must be
                // non-null.
                int dishConfigurationCount = ConfigurationOfDishList.Where(x => x.ListOfPositions.Count > 0).ToList().Count;
                int dishConfigurationSelectedCount = ConfigurationOfDishList.Count(x => x.ListOfPositions.Any(t => t.IsChecked));
                if (dishConfigurationCount > 0)
                {
                    if (dishConfigurationSelectedCount <= 0 || dishConfigurationCount != dishConfigurationSelectedCount)
                    {
                        await Application.Current.MainPage.DisplayAlert(GetResource("alert"), GetResource("pleaseSelectDishConfiguration"), GetResource("ok"));
                        // Returning inside try still runs the finally block, so IsBusy is reset
                        // and the user can choose and tap again.
                        return;
                    }
                }

                // Model is the same DishModel the page has been editing through the bound
                // properties.
                DatabaseHelper.AddDishToShoppingCard(Model);

                SnackbarPopup snackbar = new SnackbarPopup { Duration = 1500 };
                snackbar.MessageLabel.Text = GetResource("dishAdded");

                // The detail page is popped before the snackbar is pushed, so the message appears
                // over the previous page. The delay keeps the command blocked for another half
                // second after the popup is shown.
                await Shell.Current.Navigation.PopAsync();
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(snackbar, true);
                await System.Threading.Tasks.Task.Delay(500);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void ExecuteOpenPreviewCommand(object p)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // IsBusy is cleared as soon as the popup has finished opening, not when it is
                // closed.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PhotoPreviewPopup(ImageSource), true);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
