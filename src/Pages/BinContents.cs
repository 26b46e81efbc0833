/*
 * Holds a bin, its quantity and a color, all as settable strings.
 */
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class myBin
    {
        public string Bin { get; set; }
        /// <summary>
        /// Text, not a number, so nothing checks its format.
        /// </summary>
        public string Qty { get; set; }
        public string BinColor { get; set; }
    }

}
