/*
 * Checks the password typed in Pass with the CheckPassword call. Once it is accepted, the page
 * marks it in the setup and opens the withdrawal page in its place.
 */
using System;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    /// <summary>
    /// Asks the server to check the withdrawal password; once accepted, withdrawal opens without it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutPassword : ScanPage
    {
        public OutPassword()
        {
            InitializeComponent();
        }

        public OutPassword(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
        }

        async void Validate(object sender, EventArgs e)
        {
            NavWS WS = new NavWS();
            string Params = "";
            WS.AddValue(ref Params, "wsp:password", Pass.Text);
            try
            {
                // Only a return value of exactly "true" is accepted; a failed call, or a reply
                // with no return_value node, lands in the catch.
                if ((await WS.CallWSPDA("CheckPassword", Params, "", MySetup)).SelectSingleNode("x:return_value", WS.Ns).InnerText != "true")
                {
                    Pass.Text = "";
                    await DisplayAlert("Erreur", "Mot de passe incorrect.", "OK");
                    return;
                }
            }
            catch (Exception ex)
            {
                await Error(ex.Message);
                return;
            }

            MySetup.PassIsOk = true;
            // The withdrawal page is inserted below this one and this one is popped, so Back from
            // withdrawal skips the password page.
            Navigation.InsertPageBefore(new OutItemTakeScanRef(ref MySetup, true), this);
            await Navigation.PopAsync();
        }
    }
}
