/*
 * A menu page that opens the inventory page, or the outgoing-item flow when the shared setup's
 * PassIsOk flag is set and a password page otherwise. Each button handler calls LoadingStart
 * first, which blocks repeated taps and shows the loading overlay until the awaited push returns.
 */
using NavWMS.Process;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryMenu : ContentPage
    {
        private AppSetup MySetup;
        /// <summary>
        /// Busy flag, set by LoadingStart and cleared by LoadingStop.
        /// </summary>
        bool isRun;

        public InventoryMenu()
        {
            InitializeComponent();
        }
        public InventoryMenu(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        async void BInv_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new Inventory(ref MySetup));
            LoadingStop();
        }

        async void BOut_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            if(MySetup.PassIsOk)
                await Navigation.PushAsync(new OutItemTakeScanRef(ref MySetup, true));
            else
                await Navigation.PushAsync(new OutPassword(ref MySetup));
            LoadingStop();
        }

        private Boolean LoadingStart()
        {
            // A true result tells the handler a navigation is already running, so the tap is
            // ignored.
            if (isRun) return true;
            isRun = true;
            Device.BeginInvokeOnMainThread(() => { Loading.IsVisible = true; });
            return false;
        }
        private void LoadingStop()
        {
            Device.BeginInvokeOnMainThread(() => { Loading.IsVisible = false; });
            isRun = false;
        }
    }
}
