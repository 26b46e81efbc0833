using System;
using System.Security;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    /// <summary>
    /// Counts a bin item by item: the count becomes the item's quantity in the bin.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Inventory : ScanPage
    {
        public Inventory()
        {
            InitializeComponent();
        }

        public Inventory(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        async void ScanRef(object sender, EventArgs e)
        {
            await ReadItem(Ref, Desc);
        }

        /// <summary>
        /// The bin is kept for its next item.
        /// </summary>
        async void Validate(object sender, EventArgs e)
        {
            int Qty = await Ready(Bin, Qte, true);
            if (Qty < 0)
            {
                return;
            }

            NavWS WS = new NavWS();
            string Params = "";
            WS.AddValue(ref Params, "wsp:locationCode", SecurityElement.Escape(MySetup.Location));
            WS.AddValue(ref Params, "wsp:binCode", Bin.Text);
            WS.AddValue(ref Params, "wsp:itemNo", CurrItem.No);
            WS.AddValue(ref Params, "wsp:qty", Qty.ToString());
            if (await Post("InventoryBin", Params))
            {
                NextItem(Ref, Desc, Qte);
            }
        }
    }
}
