/*
 * Lists what a scanned bin holds: ScanBin checks that the bin entry is filled, then shows
 * BinContent's non-empty items in BinList.
 */
using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryInfo : ScanPage
    {
        public InventoryInfo()
        {
            InitializeComponent();
        }

        public InventoryInfo(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        async void ScanBin(object sender, EventArgs e)
        {
            if (await Filled(Bin, "Vous devez scanner un emplacement."))
            {
                // When the call fails, BinContent gives an empty list after its alert, which
                // clears the view.
                BinList.ItemsSource = await BinContent(Bin.Text);
            }
        }
    }
}
