using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptBin : ScanPage
    {
        ReceiptScanRef.Item item;
        bool isRun;

        public ReceiptBin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picking: the bin is the item's pick bin; otherwise the user scans a reserve bin.
        /// </summary>
        public ReceiptBin(ref AppSetup CurrSetup, ref ReceiptScanRef.Item CurrItem, bool Picking) : this()
        {
            MySetup = CurrSetup;
            item = CurrItem;

            No.Text = item.No;
            Desc.Text = item.Description;
            Qte.Text = "Quantité : " + item.Qty;
            if (Picking)
            {
                Bin.Text = item.PickBin;
            }
        }

        /// <summary>
        /// Moves the quantity from the store's receipt bin, then goes back to ReceiptScanRef for the next item.
        /// </summary>
        async void Validate(object sender, EventArgs e)
        {
            if (isRun || !await Filled(Bin, "Vous devez scanner un emplacement."))
            {
                return;
            }

            isRun = true;
            if (await MoveItem(item.No, item.Qty, MySetup.PurchBin, Bin.Text))
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                await Navigation.PopAsync();
            }
            isRun = false;
        }
    }
}
