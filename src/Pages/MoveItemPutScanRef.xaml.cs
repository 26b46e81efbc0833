using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    /// <summary>
    /// Puts items from the picker's transit bin (bin code MySetup.Picker) into a bin.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveItemPutScanRef : ScanPage
    {
        bool fromList;

        public MoveItemPutScanRef()
        {
            InitializeComponent();
        }

        public MoveItemPutScanRef(ref AppSetup CurrSetup, bool Picking) : this()
        {
            MySetup = CurrSetup;
            isPicking = Picking;
            Bin.IsEnabled = !Picking;
        }

        /// <summary>
        /// Opened from a TransitList row: the item is looked up at once with its quantity, and the page
        /// goes back to the list once posted.
        /// </summary>
        public MoveItemPutScanRef(ref AppSetup CurrSetup, bool Picking, string EAN, int Qty) : this(ref CurrSetup, Picking)
        {
            fromList = true;
            Ref.Text = EAN;
            Qte.Text = Qty.ToString();
            ScanRef(this, EventArgs.Empty);
        }

        async void ScanRef(object sender, EventArgs e)
        {
            await ReadItem(Ref, Desc, Bin);
        }

        async void Validate(object sender, EventArgs e)
        {
            int Qty = await Ready(Bin, Qte);
            if (Qty > 0 && await MoveItem(CurrItem.No, Qty, MySetup.Picker, Bin.Text))
            {
                if (fromList)
                {
                    await Navigation.PopAsync();
                }
                else
                {
                    NextItem(Ref, Desc, Qte);
                    Bin.Text = "";
                }
            }
        }
    }
}
