/*
 * Checks counting and stock withdrawal through the inventory menu, reading bin quantities straight
 * from Session.Server after each Valider to confirm what was posted.
 */
using Xunit;

namespace NavWMS.Tests
{
    /// <summary>Inventaire et sorties: Inventory, OutPassword and OutItemTakeScanRef.</summary>
    public class InventoryTests
    {
        [Fact]
        public void CountSetsTheBinQuantity()
        {
            using var s = new Session();
            s.Tap("Inventaire");
            s.Tap("Inventaire");
            s.Type("Emplacement", "A-01-01");
            s.Type("Article", "70001");
            s.Type("Quantité", "5");
            s.Tap("Valider");
            // After Valider the bin entry keeps A-01-01 and the item entry is emptied, so further
            // items can be counted in the same bin.
            Assert.Contains("[1] saisie : A-01-01\nArticle (EAN ou référence) :\n[2] saisie : \n", s.Last);
            s.Type("Article", "3700000000035");
            s.Type("Quantité", "2");
            s.Tap("Valider");
            // Counting sets the quantity rather than adding to it: A-01-01 held 30 of 70001 and
            // holds 5 after counting 5.
            Assert.Equal(5, s.Server.Quantity("LYON", "A-01-01", "70001"));
            Assert.Equal(2, s.Server.Quantity("LYON", "A-01-01", "70002"));
        }

        [Fact]
        public void PasswordOpensWithdrawalOnce()
        {
            using var s = new Session();
            s.Tap("Inventaire");
            s.Tap("Sortie de stock");
            s.Type("Mot de passe", "0000");
            // A wrong password raises an alert and leaves the password entry empty for another
            // try.
            Assert.Contains("ALERTE Erreur : Mot de passe incorrect.", s.Tap("Valider"));
            Assert.Contains("[1] saisie : \n", s.Last);
            s.Type("Mot de passe", "4321");
            s.Tap("Valider");
            Assert.Contains("Emplacement de sortie", s.Last);
            // Once the right password has been accepted, leaving the screen and tapping Sortie de
            // stock again goes straight to the withdrawal screen without asking for it.
            s.Do("back");
            Assert.Contains("=== Inventaire et sorties ===", s.Last);
            Assert.Contains("Emplacement de sortie", s.Tap("Sortie de stock"));
        }

        [Fact]
        public void WithdrawalTakesStockOut()
        {
            using var s = new Session();
            s.Tap("Inventaire");
            s.Tap("Sortie de stock");
            s.Type("Mot de passe", "4321");
            s.Tap("Valider");
            s.Type("Article", "70001");
            s.Type("Quantité", "5");
            // The withdrawal bin is shown as A-01-01 and locked, so the user cannot change it.
            Assert.Contains("saisie : A-01-01 (verrouillée)", s.Last);
            s.Tap("Valider");
            // 30 minus the 5 withdrawn leaves 25.
            Assert.Equal(25, s.Server.Quantity("LYON", "A-01-01", "70001"));
            s.Type("Article", "70001");
            s.Type("Quantité", "100");
            // Asking for 100 when 25 remain is refused with the server's message, and the stock
            // stays at 25.
            Assert.Contains("L'erreur suivante s'est produite : L'emplacement A-01-01 ne contient que 25 70001.", s.Tap("Valider"));
            Assert.Equal(25, s.Server.Quantity("LYON", "A-01-01", "70001"));
        }
    }
}
