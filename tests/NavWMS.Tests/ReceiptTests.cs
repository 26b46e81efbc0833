/*
 * Checks putting received stock from RECEP into reserve or picking bins, and the calculator that
 * fills the quantity, confirming the stock in both bins after each Valider.
 */
using Xunit;

namespace NavWMS.Tests
{
    /// <summary>Réception marchandise: ReceiptScanRef, ReceiptQty, Calc and ReceiptBin.</summary>
    public class ReceiptTests
    {
        [Fact]
        public void ReceiptIntoReserveBin()
        {
            using var s = new Session();
            s.Tap("Réception marchandise");
            s.Tap("Mettre en réserve");
            s.Type("Article", "3700000000042");
            s.Type("Nombre de pièces", "10");
            // Suivant carries the item and the piece count over to the bin screen.
            s.Tap("Suivant");
            Assert.Contains("Classeur rouge dos 5 cm\nQuantité : 10", s.Last);
            // Valider with no bin scanned is refused before anything is posted.
            Assert.Contains("ALERTE Erreur : Vous devez scanner un emplacement.", s.Tap("Valider"));
            s.Type("Emplacement", "R-20-01");
            s.Tap("Valider");
            Assert.Contains("=== Mettre en réserve ===", s.Last);
            // RECEP held 10 of 70003, and all 10 went into R-20-01.
            Assert.Equal(0, s.Server.Quantity("LYON", "RECEP", "70003"));
            Assert.Equal(10, s.Server.Quantity("LYON", "R-20-01", "70003"));
            s.Do("back");
            // With RECEP empty for 70003, the item drops out of the list of items to put away.
            Assert.DoesNotContain("70003", s.Tap("Produits à ranger"));
        }

        [Fact]
        public void ReceiptIntoPickBinWithCalculator()
        {
            using var s = new Session();
            s.Tap("Réception marchandise");
            s.Tap("Mettre en picking");
            s.Type("Article", "70001");
            s.Tap("bouton");
            s.Type("Calcul", "2*6");
            // Calculer evaluates 2*6 and puts 12 into the quantity entry.
            Assert.Contains("saisie : 12", s.Tap("Calculer"));
            s.Tap("Suivant");
            // The picking screen fills in the item's pick bin, A-01-01.
            Assert.Contains("saisie : A-01-01", s.Last);
            s.Tap("Valider");
            // RECEP goes from 24 to 12, and A-01-01 from 30 to 42.
            Assert.Equal(12, s.Server.Quantity("LYON", "RECEP", "70001"));
            Assert.Equal(42, s.Server.Quantity("LYON", "A-01-01", "70001"));
        }

        [Fact]
        public void UnknownItemAndTooLargeQuantityAreRefused()
        {
            using var s = new Session();
            s.Tap("Réception marchandise");
            s.Tap("Mettre en réserve");
            Assert.Contains("ALERTE Erreur : L'erreur suivante s'est produite : Article inconnu : 999", s.Type("Article", "999"));
            // After an unknown item the screen comes back with an empty item entry.
            Assert.Contains("=== Mettre en réserve ===\nArticle (EAN ou référence) :\n[1] saisie : \n", s.Last);
            s.Type("Article", "70001");
            s.Type("Nombre de pièces", "30");
            s.Tap("Suivant");
            s.Type("Emplacement", "R-20-01");
            // Asking for 30 when RECEP holds 24 is only refused at Valider, by the server, and the
            // stock is left as it was.
            Assert.Contains("ALERTE Erreur : L'erreur suivante s'est produite : L'emplacement RECEP ne contient que 24 70001.", s.Tap("Valider"));
            Assert.Equal(24, s.Server.Quantity("LYON", "RECEP", "70001"));
        }

        [Fact]
        public void CalculatorRefusesWrongCalculation()
        {
            using var s = new Session();
            s.Tap("Réception marchandise");
            s.Tap("Mettre en réserve");
            s.Type("Article", "70001");
            s.Tap("bouton");
            s.Type("Calcul", "12*");
            // A calculation ending in an operator is refused, and the calculator stays open.
            Assert.Contains("ALERTE Erreur : Le calcul saisi n'est pas valide.", s.Tap("Calculer"));
            Assert.Contains("=== Calculatrice ===", s.Last);
        }
    }
}
