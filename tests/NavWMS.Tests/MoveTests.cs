/*
 * Checks the replenishment moves: taking stock from a bin into the picker's own bin, putting it
 * into a scanned bin, sending a transit row to its pick bin, and emptying one bin into another.
 * Each test reads Session.Server quantities to confirm what both bins hold after Valider.
 */
using Xunit;

namespace NavWMS.Tests
{
    /// <summary>Réappro: MoveItemTakeSetBin, MoveItemPutScanRef and MoveShelfTakeSetBin.</summary>
    public class MoveTests
    {
        [Fact]
        public void TakeFromReserveIntoTransitBin()
        {
            using var s = new Session();
            s.Tap("Réappro");
            s.Tap("Prendre en rayon");
            s.Type("Emplacement", "R-10-01");
            s.Type("Article", "3700000000011");
            // Scanning the EAN shows the item number and description it resolves to.
            Assert.Contains("70001 - Stylo bille bleu", s.Last);
            s.Type("Quantité", "20");
            s.Tap("Valider");
            // The 20 taken go to the bin named after the picker code, and R-10-01 drops from 120
            // to 100.
            Assert.Equal(20, s.Server.Quantity("LYON", "JULIE", "70001"));
            Assert.Equal(100, s.Server.Quantity("LYON", "R-10-01", "70001"));
            // The bin entry is kept for the next item, while the item entry is cleared.
            Assert.Contains("[1] saisie : R-10-01\nArticle (EAN ou référence) :\n[2] saisie : \n", s.Last);
            s.Type("Article", "70001");
            s.Type("Quantité", "200");
            // 200 exceeds the 100 left, so the move is refused and the picker's bin keeps its 20.
            Assert.Contains("L'erreur suivante s'est produite : L'emplacement R-10-01 ne contient que 100 70001.", s.Tap("Valider"));
            Assert.Equal(20, s.Server.Quantity("LYON", "JULIE", "70001"));
        }

        [Fact]
        public void PutFromTransitBinIntoScannedBin()
        {
            using var s = new Session();
            s.Tap("Réappro");
            s.Tap("Mettre en rayon");
            s.Type("Article", "3700000000059");
            s.Type("Quantité", "3");
            s.Type("Emplacement", "R-30-01");
            s.Tap("Valider");
            // The picker's bin held 4 of 70004, as the transit row shows below, so putting away 3
            // leaves 1.
            Assert.Equal(1, s.Server.Quantity("LYON", "JULIE", "70004"));
            Assert.Equal(3, s.Server.Quantity("LYON", "R-30-01", "70004"));
        }

        [Fact]
        public void TransitRowGoesIntoItsPickBin()
        {
            using var s = new Session();
            s.Tap("Réappro");
            s.Tap("Produits à ranger");
            s.Tap("70004");
            // Going back and tapping the row again checks that it reopens after a return.
            s.Do("back");
            s.Tap("70004");
            // The row fills in the quantity 4 and locks the pick bin A-02-02.
            Assert.Contains("70004 - Agrafeuse de bureau\nQuantité :\n[2] saisie : 4\nEmplacement de rangement :\nsaisie : A-02-02 (verrouillée)", s.Last);
            s.Tap("Valider");
            Assert.Contains("=== Produits à ranger ===", s.Last);
            // The 4 moved bring A-02-02 to 5 and empty the picker's bin.
            Assert.Equal(5, s.Server.Quantity("LYON", "A-02-02", "70004"));
            Assert.Equal(0, s.Server.Quantity("LYON", "JULIE", "70004"));
        }

        [Fact]
        public void ShelfShiftMovesTheWholeBin()
        {
            using var s = new Session();
            s.Tap("Réappro");
            s.Tap("Décallage rayon");
            // Scanning the bin to empty lists what it holds before the target bin is given.
            Assert.Contains("70002 | 80 | Cahier A4", s.Type("Emplacement à vider", "R-10-02"));
            s.Type("Emplacement à remplir", "R-40-01");
            s.Tap("Valider");
            Assert.Equal(80, s.Server.Quantity("LYON", "R-40-01", "70002"));
            Assert.Equal(0, s.Server.Quantity("LYON", "R-10-02", "70002"));
            // The outputs of a second Valider and a full repeat of the shift are joined, so one
            // Contains finds the alert wherever it appeared; R-10-02 is already empty after the
            // first shift.
            Assert.Contains("L'erreur suivante s'est produite : L'emplacement R-10-02 est vide.", s.Tap("Valider") + s.Type("Emplacement à vider", "R-10-02") + s.Type("Emplacement à remplir", "R-40-02") + s.Tap("Valider"));
        }
    }
}
