/*
 * Starts the app on MainPage inside a NavigationPage, so other pages can be pushed over it.
 */
using Xamarin.Forms;

namespace NavWMS
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new MainPage());
        }
    }
}
