using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptScanRef : ScanPage
    {
        /// <summary>
        /// The item being put away, handed from ReceiptQty to ReceiptBin.
        /// </summary>
        public class Item
        {
            public string No { get; set; }
            public string Description { get; set; }
            public int Qty { get; set; }
            public string PickBin { get; set; }
        }

        public ReceiptScanRef()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picking: the item goes into its pick bin; otherwise into a reserve bin that the user scans.
        /// </summary>
        public ReceiptScanRef(ref AppSetup CurrSetup, bool Picking) : this()
        {
            MySetup = CurrSetup;
            isPicking = Picking;
            Title = Picking ? "Mettre en picking" : "Mettre en réserve";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Ref.Focus();
        }

        async void ScanRef(object sender, EventArgs e)
        {
            NavItem Found = await ScanItem(Ref);
            if (Found == null)
            {
                return;
            }

            Ref.Text = "";
            Item item = new Item { No = Found.No, Description = Found.Description, PickBin = Found.PickBin };
            await Navigation.PushAsync(new ReceiptQty(ref MySetup, ref item, isPicking));
        }
    }
}
