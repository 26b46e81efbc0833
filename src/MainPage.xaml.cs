/*
 * Runs the app's start menu, where each button pushes a page and hands it the one AppSetup held in
 * MySetup by reference. The work-page buttons first call CheckPicker, which needs both a picker
 * code and a location, while the setup and list pages open without it. LoadingStart and
 * LoadingStop surround every navigation: isRun makes a second tap do nothing until the push
 * finishes, and the Loading overlay shows in the meantime. OnAppearing copies MySetup's picker and
 * location into the labels each time the menu is shown again, and OnSizeAllocated switches the
 * layout between landscape and portrait.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

using NavWMS.Pages;
using NavWMS.Process;

namespace NavWMS
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and passed by ref to every pushed page; OnAppearing
        /// reads it again to refresh the labels.
        /// </summary>
        private AppSetup MySetup;

        /// <summary>
        /// Last allocated size, starting at 0, so the first real size allocation always applies a
        /// layout.
        /// </summary>
        private double width;
        private double height;

        /// <summary>
        /// True while a button's navigation is in progress; LoadingStart checks and sets it, and
        /// LoadingStop clears it.
        /// </summary>
        private bool isRun = false;

        public MainPage()
        {
            InitializeComponent();

            MySetup = new AppSetup();

            CurrentPicker.Text = MySetup.Picker;
            CurrentLocation.Text = MySetup.Location;
        }

        /// <summary>
        /// Returns false when the picker code or location is null or empty, testing the picker
        /// first so that only one alert appears. The alert is not awaited, so the caller returns
        /// while it is still on screen.
        /// </summary>
        private bool CheckPicker()
        {
            if (MySetup.Picker == null || MySetup.Picker == "")
            {
                DisplayAlert("Erreur", "Vous devez d'abord sélectionner un code préparateur.", "OK");
                return false;
            }
            else if (MySetup.Location == null || MySetup.Location == "")
            {
                DisplayAlert("Erreur", "Vous devez d'abord sélectionner un magasin.", "OK");
                return false;
            }

            return true;
        }

        private async void BReceipt_Clicked(object sender, EventArgs e)
        {
            if (!CheckPicker())
            {
                return;
            }

            // A true result means another navigation is already running, so this tap is dropped
            // and the flag is left as it is.
            if (LoadingStart())
            {
                return;
            }

            await Navigation.PushAsync(new Receipt(ref MySetup));

            LoadingStop();
        }

        private async void BPick_Clicked(object sender, EventArgs e)
        {
            if (!CheckPicker())
            {
                return;
            }

            if (LoadingStart())
            {
                return;   
            }

            Loading.IsVisible = true;
            await Navigation.PushAsync(new SalesList(ref MySetup));
            Loading.IsVisible = false;

            LoadingStop();
        }

        private async void BMove_Clicked(object sender, EventArgs e)
        {
            if (CheckPicker())
            {
                if (LoadingStart())
                {
                    return;
                }

                await Navigation.PushAsync(new MoveItem(ref MySetup));

                LoadingStop();
            }
        }

        private async void BItemInfo_Clicked(object sender, EventArgs e)
        {
            if (CheckPicker())
            {
                if (LoadingStart())
                {
                    return;
                }

                await Navigation.PushAsync(new ItemInfo(ref MySetup));

                LoadingStop();
            }
        }

        private async void BSetup_Clicked(object sender, EventArgs e)
        {
            // No CheckPicker here, so this page opens even when the picker or location is empty.
            if (LoadingStart())
            {
                return;
            }

            await Navigation.PushAsync(new Setup(ref MySetup));

            LoadingStop();
        }

        private async void BInventory_Clicked(object sender, EventArgs e)
        {
            if (CheckPicker())
            {
                if (LoadingStart())
                {
                    return;
                }

                await Navigation.PushAsync(new InventoryMenu(ref MySetup));

                LoadingStop();
            }
        }

        private async void BPickerList_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart())
            {
                return;
            }

            await Navigation.PushAsync(new PickerList(ref MySetup));

            LoadingStop();
        }

        private async void BLocationList_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart())
            {
                return;
            }

            await Navigation.PushAsync(new LocationList(ref MySetup));

            LoadingStop();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CurrentLocation.Text = MySetup.Location;
            CurrentPicker.Text = MySetup.Picker;
        }

        /// <summary>
        /// Returns true if a navigation is already running; otherwise it claims isRun and shows the
        /// overlay. The flag is set before any await in the handler, so two quick taps cannot both
        /// get past.
        /// </summary>
        private bool LoadingStart()
        {
            if (isRun)
            {
                return true;
            }

            isRun = true;
            Device.BeginInvokeOnMainThread(() => { Loading.IsVisible = true; });

            return false;
        }

        private void LoadingStop()
        {
            Device.BeginInvokeOnMainThread(() => { Loading.IsVisible = false; });
            isRun = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Size allocation can repeat with the same values, and comparing with the cached size
            // skips redoing the layout.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Wider than tall, for example 800 by 480, counts as landscape, with a horizontal
                // menu and a smaller image, title and filler. Equal sides fall through to the
                // portrait branch.
                if (width > height)
                {
                    StMenu.Orientation = StackOrientation.Horizontal;
                    StImage.HeightRequest = 30;
                    StTitre.FontSize = 16;
                    StFiller.HeightRequest = 10;
                }
                else
                {
                    StMenu.Orientation = StackOrientation.Vertical;
                    StImage.HeightRequest = 80;
                    StTitre.FontSize = 20;
                    StFiller.HeightRequest = 20;
                }
            }
        }
    }
}
