/*
 * Runs the app on a Screen against its own WSPDAServer, with settings written to a temporary JSON
 * file that is passed to Host.Init. Tap and Type find numbered views in the last screen text and
 * send "tap n" or "type n value" commands through Do, which keeps each result in Last for the next
 * step. Dispose stops the server and deletes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using DeviceStandIn;
using NavWSStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NavWMS.Tests
{
    /// <summary>The app on the Device stand-in against a fresh WSPDA stand-in, its settings already stored.</summary>
    sealed class Session : IDisposable
    {
        public readonly WSPDAServer Server;
        /// <summary>
        /// Holds the JSON settings that Host.Init reads and Enregistrer rewrites; Properties reads
        /// it back.
        /// </summary>
        readonly string properties = Path.GetTempFileName();
        public readonly Screen Screen;
        /// <summary>
        /// Text of the most recent screen; Tap and Type parse it, so every command must go through
        /// Do.
        /// </summary>
        public string Last;

        /// <summary>data: the stand-in's data file, SampleData.xml when null.</summary>
        public Session(string picker = "JULIE", string location = "LYON", string url = null, string data = null)
        {
            // A new server for each session, so stock changed by one test never reaches another.
            Server = new WSPDAServer(dataFile: data);
            Server.Start();
            var settings = new System.Collections.Generic.Dictionary<string, string>
            {
                ["WMSurl"] = url ?? "http://127.0.0.1:" + Server.Port + "/WMS/WS/",
                ["WMSusr"] = "test", ["WMSpwd"] = "test", ["WMSdomain"] = "DOM", ["WMSpda"] = "PDA1"
            };
            if (picker != null)
                settings["WMSpicker"] = picker;
            // The store and its shipping, receipt and transit bins are written only when a
            // location is given.
            if (location != null)
            {
                settings["WMSlocation"] = location;
                settings["WMSSalesBin"] = "EXPE";
                settings["WMSPurchBin"] = "RECEP";
                settings["WMSTransitBin"] = "TRANSIT";
            }
            File.WriteAllText(properties, JsonSerializer.Serialize(settings));
            // Host output is discarded so it does not mix with the test output.
            Host.Out = TextWriter.Null;
            Host.Init(properties);
            Screen = new Screen();
            Last = Screen.Show();
        }

        public string Do(string command) => Last = Screen.Command(command);

        /// <summary>
        /// Returns the bracketed number of the numbered line found after skipping "after" such
        /// lines, searching from the first line containing text, or from the top when text is null;
        /// for "  [3] saisie : x" it returns 3. It fails with the whole screen when nothing
        /// matches.
        /// </summary>
        int NumberOf(string text, int after = 0)
        {
            var lines = Last.Split('\n');
            int start = text == null ? 0 : Array.FindIndex(lines, l => l.Contains(text));
            var line = lines.Skip(Math.Max(start, 0)).Where(l => l.TrimStart().StartsWith("[")).Skip(after).FirstOrDefault();
            Assert.True(start >= 0 && line != null, "« " + text + " » absent de l'écran :\n" + Last);
            return int.Parse(line.TrimStart().Substring(1, line.TrimStart().IndexOf(']') - 1));
        }

        /// <summary>Taps the first numbered view whose line shows text.</summary>
        public string Tap(string text) => Do("tap " + NumberOf(text));

        /// <summary>Types into the first entry shown after the line holding label, and completes it.</summary>
        public string Type(string label, string value)
        {
            var lines = Last.Split('\n');
            int start = Array.FindIndex(lines, l => l.Contains(label));
            // k counts numbered lines, such as buttons, between the label and the first entry or
            // search line, so NumberOf skips them and lands on that entry.
            int k = lines.Skip(start).TakeWhile(l => !l.Contains("] saisie") && !l.Contains("] recherche")).Count(l => l.TrimStart().StartsWith("["));
            return Do("type " + NumberOf(label, k) + " " + value);
        }

        public string Properties => File.ReadAllText(properties);

        public void Dispose()
        {
            Server.Dispose();
            File.Delete(properties);
        }
    }
}
