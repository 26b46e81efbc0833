/*
 * Takes a counted quantity of a scanned item out of a bin by calling MoveItem with an empty
 * destination, then clears the item and the bin.
 */
using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    /// <summary>
    /// Takes items out of stock: MoveItem with no bin to put them into.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutItemTakeScanRef : ScanPage
    {
        public OutItemTakeScanRef()
        {
            InitializeComponent();
        }

        public OutItemTakeScanRef(ref AppSetup CurrSetup, bool Picking) : this()
        {
            MySetup = CurrSetup;
            isPicking = Picking;
            // When picking, the pick bin comes from ReadItem and cannot be edited.
            Bin.IsEnabled = !Picking;
        }

        async void ScanRef(object sender, EventArgs e)
        {
            await ReadItem(Ref, Desc, Bin);
        }

        async void Validate(object sender, EventArgs e)
        {
            int Qty = await Ready(Bin, Qte);
            if (Qty > 0 && await MoveItem(CurrItem.No, Qty, Bin.Text, ""))
            {
                NextItem(Ref, Desc, Qte);
                // Bin is cleared as well, so each item needs its own bin.
                Bin.Text = "";
            }
        }
    }
}
