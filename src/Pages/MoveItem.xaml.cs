/*
 * A menu page whose buttons each open a different warehouse page, handing it this page's AppSetup
 * by reference. Every click handler follows the same order: claim the busy flag with LoadingStart,
 * await the navigation push, then release it with LoadingStop. This keeps repeated or overlapping
 * taps from pushing the same page more than once.
 */
using System;
using NavWMS.Process;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveItem : ContentPage
    {
        AppSetup MySetup;
        /// <summary>
        /// Set while a button's navigation is being awaited, so any other tap is ignored until
        /// LoadingStop clears it.
        /// </summary>
        bool isRun;

        public MoveItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML controls exist before the setup is
        /// stored.
        /// </summary>
        public MoveItem(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        async void BAppro_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new ApproPicking(ref MySetup));
            LoadingStop();
        }

        async void BRes_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new MoveItemTakeSetBin(ref MySetup, false));
            LoadingStop();
        }
        async void BDecal_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new MoveShelfTakeSetBin(ref MySetup));
            LoadingStop();
        }

        async void BPick_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new MoveItemPutScanRef(ref MySetup, false));
            LoadingStop();
        }

        async void BInfo_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new ItemInfo(ref MySetup));
            LoadingStop();
        }

        async void BInventoryInfo_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new InventoryInfo(ref MySetup));
            LoadingStop();
        }

        async void BTransList_Clicked(object sender, EventArgs e)
        {
            if (LoadingStart()) return;
            await Navigation.PushAsync(new TransitList(ref MySetup));
            LoadingStop();
        }

        /// <summary>
        /// Returns true when a tap is already being handled, and the caller then exits; otherwise
        /// it takes the flag and queues showing the Loading overlay on the UI thread.
        /// </summary>
        private bool LoadingStart()
        {
            if (isRun == true) return true;
            isRun = true;
            Device.BeginInvokeOnMainThread(() => { Loading.IsVisible = true; });
            return false;
        }

        /// <summary>
        /// Hides the overlay on the UI thread, then frees the flag so the buttons respond again.
        /// </summary>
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
