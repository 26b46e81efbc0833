/*
 * Moves everything in one bin to another with the MoveBin operation. ScanFrom shows what the
 * source bin holds, and Validate needs both bins filled before it posts.
 */
using System;
using System.Security;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    /// <summary>
    /// Moves the whole content of one bin into another.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveShelfTakeSetBin : ScanPage
    {
        public MoveShelfTakeSetBin()
        {
            InitializeComponent();
        }

        public MoveShelfTakeSetBin(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        async void ScanFrom(object sender, EventArgs e)
        {
            if (await Filled(From, "Vous devez scanner un emplacement."))
            {
                BinList.ItemsSource = await BinContent(From.Text);
            }
        }

        async void Validate(object sender, EventArgs e)
        {
            // The check short-circuits, so only the first empty entry raises an alert.
            if (!await Filled(From, "Vous devez scanner un emplacement.") || !await Filled(To, "Vous devez scanner un emplacement."))
            {
                return;
            }

            NavWS WS = new NavWS();
            string Params = "";
            // Only the location is escaped; the bin codes go in as scanned.
            WS.AddValue(ref Params, "wsp:locationCode", SecurityElement.Escape(MySetup.Location));
            WS.AddValue(ref Params, "wsp:fromBin", From.Text);
            WS.AddValue(ref Params, "wsp:toBin", To.Text);
            if (await Post("MoveBin", Params))
            {
                // The entries are cleared only on success; after a failed post, both bins stay
                // filled for another try.
                From.Text = "";
                To.Text = "";
                BinList.ItemsSource = null;
            }
        }
    }
}
