/*
 * A page collects a piece count for a received item and parses it into the shared item's Qty. It
 * then opens the bin page with the same setup, item and picking flag, but only for a count above
 * zero. The count can also come from a calculator dialog.
 */
using NavWMS.Process;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptQty : ContentPage
    {
        AppSetup MySetup;
        ReceiptScanRef.Item item;

        bool isPicking;
        /// <summary>
        /// Blocks Next from pushing a second bin page while a push is still awaited.
        /// </summary>
        bool isRun;

        public ReceiptQty()
        {
            InitializeComponent();
        }

        public ReceiptQty(ref AppSetup CurrSetup, ref ReceiptScanRef.Item CurrItem, bool Picking)
            : this()
        {
            MySetup = CurrSetup;
            item = CurrItem;
            isPicking = Picking;

            No.Text = item.No;
            Desc.Text = item.Description;
            Cond.Text = "Nombre de pièces";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Qte.Focus();
        }

        public async void ValidateQte(object sender, EventArgs e)
        {
            try
            {
                // If the text is not numeric or is beyond Int32 range, Qty keeps its earlier value
                // and the entry is cleared and refocused.
                item.Qty = Convert.ToInt32(Qte.Text);
            }
            catch (Exception)
            {
                await DisplayAlert("Erreur", "Vous devez saisir un nombre.", "OK");
                Qte.Text = "";
                Qte.Focus();
            }
        }

        public async void Next(object sender, EventArgs e)
        {
            if (Qte.Text != "")
            {
                try
                {
                    item.Qty = Convert.ToInt32(Qte.Text);
                }
                catch (Exception)
                {
                    await DisplayAlert("Erreur", "Vous devez saisir un nombre.", "OK");
                    return;

                }
            }
            else
            {
                await DisplayAlert("Erreur", "Vous devez saisir un nombre.", "OK");
                return;
            }

            // Zero or negative counts, such as "0" or "-3", are still stored, but no page opens
            // and no message is shown.
            if (item.Qty > 0)
            {
                if (!isRun)
                {
                    isRun = true;

                    await Navigation.PushAsync(new ReceiptBin(ref MySetup,ref item, isPicking));

                    isRun = false;
                }
            }
        }

        private async void Calc(object sender, EventArgs e)
        {
            var Qty = await NavWMS.Pages.Calc.InputBox(Navigation);

            // The dialog's value is stored directly; it is only checked for being above zero when
            // Next runs.
            item.Qty = Qty;
            Qte.Text = Qty.ToString();
        }
    }
}
