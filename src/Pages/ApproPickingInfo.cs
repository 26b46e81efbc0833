using NavWMS.Process;

namespace NavWMS.Pages
{
    /// <summary>
    /// ItemInfo's view of an item to reorder, shown at once with the quantity to bring to its pick bin.
    /// </summary>
    public class ApproPickingInfo : ItemInfo
    {
        public ApproPickingInfo(ref AppSetup CurrSetup, string Ref, string Qte) : base(ref CurrSetup)
        {
            Title = "Appro picking";
            ShowItem(Ref, "Quantité à réapprovisionner : " + Qte);
        }
    }
}
