/*
 * Shows an item looked up by its scanned EAN or number: its description, unit and quantity per
 * unit, its pick bin and the bins that hold it.
 */
using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemInfo : ScanPage
    {
        public ItemInfo()
        {
            InitializeComponent();
        }

        public ItemInfo(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        /// <summary>
        /// Shows ItemRef at once, with a line of text above it (ApproPickingInfo's quantity to reorder).
        /// </summary>
        protected void ShowItem(string ItemRef, string Text)
        {
            Reorder.Text = Text;
            Reorder.IsVisible = true;
            Ref.Text = ItemRef;
            // Called directly, so the lookup runs without waiting for a scan event.
            ScanRef(this, EventArgs.Empty);
        }

        async void ScanRef(object sender, EventArgs e)
        {
            NavItem Item = await ScanItem(Ref);

            // ScanItem gives null after its alert, and every field is then cleared so that no
            // earlier item stays on screen.
            No.Text = Item?.No;
            Desc.Text = Item?.Description;
            Unit.Text = Item == null ? "" : "Unité : " + Item.UOM + " de " + Item.QtyPer;
            PickBin.Text = Item == null ? "" : "Picking : " + Item.PickBin;
            Bins.ItemsSource = Item?.Bins;
        }
    }
}
