/*
 * A menu page whose five buttons each open another page, passing the shared AppSetup by reference.
 * Each handler first calls LoadingStart, which returns true to abort when a navigation is already
 * running, otherwise sets isRun and shows the Loading indicator. Once PushAsync completes,
 * LoadingStop hides the indicator and clears isRun so later taps are accepted.
 */
using NavWMS.Process;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Receipt : ContentPage
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so child pages then receive null.
        /// </summary>
        private AppSetup MySetup = null;
        private bool isRun = false;

        public Receipt()
        {
            InitializeComponent();
        }

        public Receipt(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        private async void BPick_Clicked(object sender, System.EventArgs e)
        {

            if (LoadingStart()) return;

            // Opens the same page as BRes_Clicked, differing only in the boolean argument.
            await Navigation.PushAsync(new ReceiptScanRef(ref MySetup, true));

            LoadingStop();


        }

        private async void BRes_Clicked(object sender, System.EventArgs e)
        {
            if (LoadingStart()) return;

            await Navigation.PushAsync(new ReceiptScanRef(ref MySetup, false));

            LoadingStop();


        }

        private async void BResList_Clicked(object sender, System.EventArgs e)
        {
            if (LoadingStart()) return;

            await Navigation.PushAsync(new ReceiptList(ref MySetup));

            LoadingStop();


        }

        private async void BInfo_Clicked(object sender, System.EventArgs e)
        {

            if (LoadingStart()) return;

            await Navigation.PushAsync(new ItemInfo(ref MySetup));

            LoadingStop();


        }

        private async void BInventoryInfo_Clicked(object sender, System.EventArgs e)
        {

            if (LoadingStart()) return;

            await Navigation.PushAsync(new InventoryInfo(ref MySetup));

            LoadingStop();


        }

        private bool LoadingStart()
        {
            // Returning true makes the caller exit, so a quick double tap pushes one page.
            if (isRun) return true;

            isRun = true;

            Device.BeginInvokeOnMainThread(() =>

            {

                Loading.IsVisible = true;

            });


            return false;
        }

        private void LoadingStop()
        {

            Device.BeginInvokeOnMainThread(() =>

            {

                Loading.IsVisible = false;

            });

            isRun = false;
        }
    }
}
