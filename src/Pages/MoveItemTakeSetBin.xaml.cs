/*
 * Takes a counted quantity of a scanned item from a bin into the picker's bin through MoveItem,
 * then clears the item for the next one.
 */
using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    /// <summary>
    /// Takes items from a bin into the picker's transit bin (bin code MySetup.Picker).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveItemTakeSetBin : ScanPage
    {
        public MoveItemTakeSetBin()
        {
            InitializeComponent();
        }

        public MoveItemTakeSetBin(ref AppSetup CurrSetup, bool Picking) : this()
        {
            MySetup = CurrSetup;
            isPicking = Picking;
            // When picking, ReadItem writes the item's pick bin into Bin, so the entry is not
            // typed in.
            Bin.IsEnabled = !Picking;
        }

        async void ScanRef(object sender, EventArgs e)
        {
            await ReadItem(Ref, Desc, Bin);
        }

        async void Validate(object sender, EventArgs e)
        {
            int Qty = await Ready(Bin, Qte);
            // Ready gives -1 on any missing input and refuses zero, so only a positive quantity is
            // moved; Bin keeps its value for the next item.
            if (Qty > 0 && await MoveItem(CurrItem.No, Qty, Bin.Text, MySetup.Picker))
            {
                NextItem(Ref, Desc, Qte);
            }
        }
    }
}
