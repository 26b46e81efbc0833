/*
 * Checks order picking: opening a pick from an order line, scanning lines until all are done,
 * posting, short lines with a back order, and opening the right pick when numbers share a prefix.
 */
using System;
using System.IO;
using Xunit;

namespace NavWMS.Tests
{
    /// <summary>Préparation commande: SalesOrder and SalesPickList.</summary>
    public class PickTests
    {
        [Fact]
        public void FullPickIsPostedAndLeavesTheList()
        {
            using var s = new Session();
            s.Tap("Préparation commande");
            // Tapping an order line opens the pick that holds it, here PK0002.
            s.Tap("CV1004");
            Assert.Contains("=== PK0002 ===\nBureau Plus (C0002) - BE", s.Last);
            Assert.Contains("A-01-01 (#FFA12636)\n70001\nStylo bille bleu\nPréparé :\n0 (#FFFF0000)\nsur\n12", s.Last);
            // The carton EAN counts 12 at once, which completes the 70001 line, and the screen
            // moves on to 70004.
            s.Type("Article", "3700000000028");
            Assert.Contains("A-02-02 (#FFA12636)\n70004", s.Last);
            // 70002 is not on this pick, so its EAN is refused.
            Assert.Contains("ALERTE Erreur : L'article 70002 n'est pas à préparer.", s.Type("Article", "3700000000035"));
            s.Type("Article", "3700000000059");
            Assert.Contains("Toutes les lignes sont passées.", s.Last);
            s.Tap("Liste");
            Assert.Contains("70001 | 12 | 12 (#FF008000) | A-01-01", s.Last);
            s.Do("back");
            s.Tap("Valider");
            Assert.Contains("=== Menu ===", s.Last);
            // Posting moves 12 of 70001 from A-01-01, which goes from 30 down to 18, into the
            // shipping bin EXPE.
            Assert.Equal(18, s.Server.Quantity("LYON", "A-01-01", "70001"));
            Assert.Equal(0, s.Server.Quantity("LYON", "A-02-02", "70004"));
            Assert.Equal(12, s.Server.Quantity("LYON", "EXPE", "70001"));
            // A fully picked pick leaves the list.
            Assert.DoesNotContain("PK0002", s.Tap("Préparation commande"));
        }

        [Fact]
        public void ShortLineWithBackOrderKeepsThePickStarted()
        {
            using var s = new Session();
            s.Tap("Préparation commande");
            s.Tap("CV1001");
            // Ligne suivante skips lines without picking them.
            s.Tap("Ligne suivante");
            s.Tap("Ligne suivante");
            Assert.Contains("70003\nClasseur rouge dos 5 cm", s.Last);
            s.Type("Article", "70003");
            Assert.Contains("1 (#FFFF0000)\nsur\n2", s.Last);
            Assert.Contains("Reliquat :\n[1] bouton Non", s.Last);
            // Tapping Reliquat toggles the back-order flag from Non to Oui.
            Assert.Contains("Reliquat :\n[1] bouton Oui", s.Tap("Reliquat"));
            s.Tap("Valider");
            Assert.Equal(7, s.Server.Quantity("LYON", "A-02-01", "70003"));
            // The short pick stays listed, its quantity now 24, with a marker cell added.
            Assert.Contains("PK0001 | Papeterie Durand | 24 | FR | # (#FF008000)", s.Tap("Préparation commande"));
        }

        [Fact]
        public void OrderOpensOnlyItsOwnPickAgainAfterBack()
        {
            string data = Path.GetTempFileName();
            // Renaming PK0002 to PK00011 in a copy of the sample data gives a pick number that
            // starts with PK0001, so CV1001 must open PK0001 alone, without CV1003's lines, both
            // times.
            File.WriteAllText(data, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SampleData.xml")).Replace("PK0002", "PK00011"));
            using var s = new Session(data: data);
            s.Tap("Préparation commande");
            s.Tap("CV1001");
            Assert.Contains("=== PK0001 ===", s.Last);
            Assert.DoesNotContain("CV1003", s.Last);
            s.Do("back");
            Assert.Contains("=== PK0001 ===", s.Tap("CV1001"));
            File.Delete(data);
        }
    }
}
