/*
 * Fetches the bin content in transit for the configured location and picker bin from a SOAP web
 * service and lists it. The constructor that takes the setup starts the request without waiting
 * for it. The reply's BinContent nodes become myTransit rows, and rows whose quantity is not "0"
 * are bound to the list. Tapping a row opens MoveItemPutScanRef with that row's EAN and quantity.
 */
using System;
using System.Security;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NavWMS.Process;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransitList : ContentPage
    {
        /// <summary>
        /// Supplies the location and bin code for the request and the connection settings for
        /// SendAsyncRequest, and is handed on by ref to the next page.
        /// </summary>
        private AppSetup MySetup;
        List<myTransit> transitlist;

        public TransitList()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Only this constructor creates transitlist and loads data. GetTransitList is async void,
        /// so the page is built before the rows arrive.
        /// </summary>
        public TransitList(ref AppSetup CurrSetup) : this()
        {
            this.MySetup = CurrSetup;
            this.transitlist = new List<myTransit>();
            GetTransitList();
        }

        public async void GetTransitList()
        {
            System.IO.MemoryStream vResponse;
            NavWS WS = new NavWS();
            // SecurityElement.Escape turns characters such as & and < in the codes into entities,
            // so they cannot break the request XML.
            string vSOAP = WS.NewRequest("<wsp:GetBinContentTransit><wsp:locationCode>" + SecurityElement.Escape(MySetup.Location) + "</wsp:locationCode><wsp:binCode>" + SecurityElement.Escape(MySetup.Picker) + "</wsp:binCode><wsp:xmlBinContent><x50:BinContent /></wsp:xmlBinContent></wsp:GetBinContentTransit>", "xmlns:wsp=\"urn:microsoft-dynamics-schemas/codeunit/WSPDA\" xmlns:x50=\"urn:microsoft-dynamics-nav/xmlports/x50030\"");
            vResponse = await WS.SendAsyncRequest(vSOAP, "Codeunit/WSPDA", "GetBinContentTransit", MySetup);
            //Fin du SOAP

            if (WS.RespOk(vResponse))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the document loads without fetching external DTDs or
                    // entities.
                    doc.XmlResolver = null;
                    doc.Load(vResponse);//Chargement du SOAP dans le XmlDocument
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                    nsmgr.AddNamespace("x", "urn:microsoft-dynamics-schemas/codeunit/WSPDA");
                    nsmgr.AddNamespace("z", "urn:microsoft-dynamics-nav/xmlports/x50030");

                    // If the reply holds no matching node, the list stays empty and the page shows
                    // no rows.
                    XmlNodeList ResearchResult = doc.SelectNodes("/s:Envelope/s:Body/x:GetBinContentTransit_Result/x:xmlBinContent/z:BinContent", nsmgr);//Noeud de recherche
                    foreach (XmlNode node in ResearchResult)
                    {
                        // A missing child element makes SelectSingleNode return null and InnerText
                        // throw. The catch below then reports it, and rows added before that stay.
                        transitlist.Add(new myTransit
                        {
                            Ref = node.SelectSingleNode("z:ItemNo", nsmgr).InnerText,
                            Qte = node.SelectSingleNode("z:Qty", nsmgr).InnerText,
                            EAN = node.SelectSingleNode("z:EAN", nsmgr).InnerText,
                            Desc = node.SelectSingleNode("z:Description", nsmgr).InnerText,
                            Picking = node.SelectSingleNode("z:PickBin", nsmgr).InnerText
                        });
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + ex.Message, "OK");
                }
            }
            else
            {
                System.IO.StreamReader r = new System.IO.StreamReader(vResponse);
                // The first six characters of the error text ("ERROR ") are skipped; a shorter
                // text shows nothing.
                await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + r.ReadToEnd().PadRight(6).Substring(6), "OK");
            }

            // This runs after both the success and the error branch. Only the exact text "0" is
            // filtered out, because Qte is compared as a string.
            myTransitList.ItemsSource = transitlist.Where(x => x.Qte != "0").ToList();
            myTransitList.ItemSelected += (sender, e) =>
            {
                if (myTransitList.SelectedItem != null)
                {
                    // get the selected item
                    var LineSelected = myTransitList.SelectedItem as myTransit;
                    // Convert.ToInt32 needs whole-number text in Qte; a value such as "2.5" throws
                    // FormatException.
                    Navigation.PushAsync(new MoveItemPutScanRef(ref MySetup, true, LineSelected.EAN, Convert.ToInt32(LineSelected.Qte)));
                    // Clearing the selection raises ItemSelected again with no selected item,
                    // which the null check above skips, and lets the same row be tapped again.
                    myTransitList.SelectedItem = null;
                }
            };
        }
    }
}
