/*
 * Checks the item, bin and reorder information screens by driving a fresh Session through taps and
 * typed scans and matching the text of Last after each step.
 */
using Xunit;

namespace NavWMS.Tests
{
    /// <summary>ItemInfo, InventoryInfo and ApproPickingInfo.</summary>
    public class InfoTests
    {
        [Fact]
        public void ItemInfoListsBinsWithPickBinColoured()
        {
            using var s = new Session();
            s.Tap("Information produit");
            s.Type("Article", "70001");
            Assert.Contains("Unité : PCS de 1\nPicking : A-01-01", s.Last);
            Assert.Contains("R-10-01 | 120", s.Last);
            // The pick bin's row carries a colour tag on both cells, which the reserve row at
            // R-10-01 lacks.
            Assert.Contains("A-01-01 (#FFA12636) | 30 (#FFA12636)", s.Last);
            // The unit line follows the scanned code: this EAN resolves to CARTON de 12, while the
            // item number gave PCS de 1.
            Assert.Contains("Unité : CARTON de 12", s.Type("Article", "3700000000028"));
            Assert.Contains("ALERTE Erreur : L'erreur suivante s'est produite : Article inconnu : 12345", s.Type("Article", "12345"));
        }

        [Fact]
        public void InventoryInfoListsABin()
        {
            using var s = new Session();
            s.Tap("Réception marchandise");
            s.Tap("Informations rayon");
            Assert.Contains("70001 | 120 | Stylo bille bleu", s.Type("Emplacement", "R-10-01"));
        }

        [Fact]
        public void ReorderRowOpensItsReserveBins()
        {
            using var s = new Session();
            s.Tap("Réappro");
            s.Tap("Appro picking");
            s.Tap("70002");
            // Going back and tapping the row a second time checks that the reorder row still opens
            // its screen after a return.
            s.Do("back");
            s.Tap("70002");
            Assert.Contains("=== Appro picking ===", s.Last);
            Assert.Contains("Quantité à réapprovisionner : 37", s.Last);
            Assert.Contains("R-10-02 | 80", s.Last);
        }
    }
}
