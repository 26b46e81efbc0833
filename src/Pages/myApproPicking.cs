/*
 * Holds one row of picking data as settable properties, with no behaviour of its own. Callers fill
 * every field, including the display strings next to the two flags, because nothing here derives
 * those strings from Urgent or Transit.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class myApproPicking
    {

        public String   Ref { get; set; }
        public String   Qte { get; set; }
        public String   EAN { get; set; }
        public String   Desc { get; set; }
        public String   Picking { get; set; }
        public bool     Urgent { get; set; }
        public bool     Transit { get; set; }
        /// <summary>
        /// Nothing in this class keeps these strings in step with Urgent or Transit.
        /// </summary>
        public String   UrgentColor { get; set; }
        public String   TransitText { get; set; }
        public String   UrgentColorBackGrd { get; set; }


        public myApproPicking()
        {
        }
    }
}
