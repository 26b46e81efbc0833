/*
 * Checks the menu and its first screens: saving settings, choosing a picker and a store, the
 * guards against opening screens too early, the receipt, reorder and order lists, and how service
 * faults reach the user. Sessions are built with settings left out or broken to reach each case,
 * and one test runs a bare HttpListener to return an empty reply.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace NavWMS.Tests
{
    /// <summary>The first commit's screens: settings, picker, store, and the lists they open.</summary>
    public class MenuTests
    {
        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            // The empty url leaves the service address unset until the test types it in below.
            using var s = new Session(url: "");
            s.Tap("Paramètres");
            s.Type("Url web service", "http://127.0.0.1:" + s.Server.Port + "/WMS/");
            s.Type("Identifiant PDA", "PDA7");
            // Enregistrer returns to the menu and writes the typed values into the properties file
            // that Session created.
            s.Tap("Enregistrer");
            Assert.Contains("=== Menu ===", s.Last);
            Assert.Contains("\"WMSpda\":\"PDA7\"", s.Properties);
            Assert.Contains("saisie : PDA7", s.Tap("Paramètres"));
        }

        [Fact]
        public void PickerChosenShowsInMenu()
        {
            // A null picker leaves WMSpicker out of the stored settings, so the menu starts with
            // no picker chosen.
            using var s = new Session(picker: null);
            s.Tap("Préparateur");
            Assert.Contains("Julie Martin", s.Last);
            s.Tap("MARC");
            Assert.Contains("Préparateur : \nMARC (#FFA12636)", s.Last);
        }

        [Fact]
        public void StoreChosenKeepsItsBins()
        {
            using var s = new Session(location: null);
            s.Tap("Magasin");
            s.Tap("PARIS");
            Assert.Contains("PARIS (#FFA12636)", s.Last);
            // Since location is null, Session wrote no bins, so these values can only come from
            // choosing the store.
            Assert.Contains("\"WMSPurchBin\":\"RECEP-P\"", s.Properties);
            Assert.Contains("\"WMSSalesBin\":\"EXPE-P\"", s.Properties);
        }

        [Fact]
        public void MenuRefusesScreensBeforePickerAndStore()
        {
            using var s = new Session(picker: null, location: null);
            // Without a picker the picker check fires first; with a picker but no store the store
            // check fires, and the menu stays on screen.
            Assert.Contains("ALERTE Erreur : Vous devez d'abord sélectionner un code préparateur.", s.Tap("Réception marchandise"));
            using var t = new Session(location: null);
            Assert.Contains("ALERTE Erreur : Vous devez d'abord sélectionner un magasin.", t.Tap("Réappro"));
            Assert.Contains("=== Menu ===", t.Last);
        }

        [Fact]
        public void ReceiptListHidesEmptyRows()
        {
            using var s = new Session();
            s.Tap("Réception marchandise");
            s.Tap("Produits à ranger");
            Assert.Contains("70001 | 24", s.Last);
            Assert.Contains("70003 | 10", s.Last);
            // The 70002 row is the one this list hides as empty.
            Assert.DoesNotContain("70002", s.Last);
        }

        [Fact]
        public void ReorderListMarksUrgentRowsRed()
        {
            using var s = new Session();
            s.Tap("Réappro");
            s.Tap("Appro picking");
            Assert.Contains("70002 (#FFFF0000) | 37 (#FFFF0000) | A-01-02", s.Last);
            Assert.Contains("70004 (#FFFEFEE0) | 9 (#FFFEFEE0) | A-02-02 (#FFFEFEE0) | # (#FF008000)", s.Last);
        }

        [Fact]
        public void OrdersToPickAreGroupedSearchedAndSorted()
        {
            using var s = new Session();
            s.Tap("Préparation commande");
            Assert.Matches(@"PK0001 \| Papeterie Durand \| 58 \| FR\n.*CV1001 \(#FFFF0000\).*\| 43 .*\n.*CV1002 .*Multi :  \| O \(#FFFF0000\)\n  PK0002 \| Bureau Plus \| 49", s.Last);
            // Typing "be" in the search entry filters PK0001 out; emptying the entry brings the
            // full list back.
            s.Type("Commandes à préparer", "be");
            Assert.DoesNotContain("PK0001", s.Last);
            s.Type("Commandes à préparer", "");
            // Each tap of the sort button flips the order of the picks, and a second tap restores
            // it.
            s.Tap("bouton");
            Assert.Matches(@"PK0002(.|\n)*PK0001", s.Last);
            s.Tap("bouton");
            Assert.Matches(@"PK0001(.|\n)*PK0002", s.Last);
        }

        [Fact]
        public void MissingSettingsAndFaultsAreShown()
        {
            using var s = new Session(url: "");
            // With no url set, the call fails before anything is sent and the settings message is
            // shown.
            Assert.Contains("ALERTE Erreur : L'erreur suivante s'est produite : Tous les paramètres ne sont pas configurés.", s.Tap("Préparateur"));
            // NANTES is unknown to the server, so the server's fault text is passed through into
            // the alert.
            using var t = new Session(location: "NANTES");
            t.Tap("Réception marchandise");
            Assert.Contains("ALERTE Erreur : L'erreur suivante s'est produite : Magasin inconnu : NANTES", t.Tap("Produits à ranger"));
            // An unparsable url still yields the usual alert rather than an exception dump.
            using var u = new Session(url: "pas une url");
            Assert.Contains("ALERTE Erreur : L'erreur suivante s'est produite : ", u.Tap("Préparateur"));
            Assert.DoesNotContain("EXCEPTION", u.Last);
            // Binding to port 0 lets the OS pick a free port; the probe is stopped at once so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using var empty = new HttpListener();
            empty.Prefixes.Add(url);
            empty.Start();
            // The listener answers its single request with an empty response, so the app shows the
            // alert with an empty message after the prefix.
            empty.GetContextAsync().ContinueWith(c => c.Result.Response.Close());
            using var v = new Session(url: url + "WMS/WS/");
            v.Tap("Réception marchandise");
            Assert.Contains("ALERTE Erreur : L'erreur suivante s'est produite : \n", v.Tap("Produits à ranger"));
            Assert.DoesNotContain("EXCEPTION", v.Last);
        }
    }
}
