/*
 * Shows the fields of an AppSetup in entry boxes and, when saved, copies the edited text back into
 * it, calls its SaveSetup and pops the page from the navigation stack. myTransit holds five string
 * values with no behaviour of its own.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NavWMS.Process;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Setup : ContentPage
    {
        /// <summary>
        /// Only the second constructor assigns this, and SaveSetup needs it set.
        /// </summary>
        AppSetup MySetup;

        public Setup()
        {
            InitializeComponent();
        }

        public Setup(ref AppSetup CurrSetup)
        {
            InitializeComponent();

            MySetup = CurrSetup;

            User.Text = MySetup.Usr;
            Pass.Text = MySetup.Pwd;
            Weburl.Text = MySetup.WebServiceUrl;
            Dom.Text = MySetup.Domain;
            Pda.Text = MySetup.IdPDA;
        }

        public void SaveSetup(object sender, EventArgs e)
        {

            MySetup.Usr = User.Text;
            MySetup.Pwd = Pass.Text;
            MySetup.Domain = Dom.Text;
            MySetup.WebServiceUrl =Weburl.Text;
            MySetup.IdPDA = Pda.Text;

            // Persists the values just copied from the entry boxes, before the page is closed.
            MySetup.SaveSetup();

            this.Navigation.PopAsync();
        }


    }


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class myTransit
    {
        public String Ref { get; set; }
        public String Qte { get; set; }
        public String EAN { get; set; }
        public String Desc { get; set; }
        public String Picking { get; set; }
       
    }
    

}
