/*
 * Shows a page that lists sales pick lines, binding any list the caller passes in.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPickList : ContentPage
    {
        public SalesPickList ()
        {
            InitializeComponent ();
        }
        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before myPickList is
        /// assigned.
        /// </summary>
        public SalesPickList(List<SalesLines> pickLines) : this()
		{
			myPickList.ItemsSource = pickLines;
		}
    }
}
