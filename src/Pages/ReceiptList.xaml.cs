/*
 * Loads bin content for the current location from a SOAP web service and shows it as a list of
 * receipt rows. The setup constructor stores the shared setup and starts the load. The load sends
 * a GetBinContent request for bin type 1 and reads each BinContent element into a row. It then
 * binds every row whose quantity is not "0" to the page's list. Any failure is shown in an alert.
 */
using NavWMS.Process;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using System.Xml.XPath;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    public partial class ReceiptList : ContentPage
    {
        /// <summary>
        /// Supplies the location and is passed along with the request; only the second constructor
        /// sets it, so the load must not run without it.
        /// </summary>
        AppSetup MySetup;

        /// <summary>
        /// Never cleared, so each load adds to rows already gathered.
        /// </summary>
        List<myReceipt> receiptlist;

        public ReceiptList()
        {
            InitializeComponent();
        }

        public ReceiptList(ref AppSetup CurrSetup)
        {
            InitializeComponent();
            MySetup = CurrSetup;
            receiptlist = new List<myReceipt>();
            // Not awaited, since the method is async void; the list fills once the response
            // arrives, after the constructor has returned.
            GetReceiptList();
        }

        public async void GetReceiptList()
        {
            MemoryStream ResponseStream = new MemoryStream();
            NavWS WS = new NavWS();
            // Escaping keeps characters such as & or < in the location from breaking the XML body.
            string RequestedStoreText = @"<wsp:GetBinContent><wsp:locationCode>" + SecurityElement.Escape(MySetup.Location) + @"</wsp:locationCode><wsp:binType>1</wsp:binType><wsp:xmlBinContent><x50:BinContent /></wsp:xmlBinContent></wsp:GetBinContent>";
            string Request = WS.NewRequest(RequestedStoreText, @"xmlns:wsp=""urn:microsoft-dynamics-schemas/codeunit/WSPDA"" xmlns:x50=""urn:microsoft-dynamics-nav/xmlports/x50030""");
            ResponseStream = await WS.SendAsyncRequest(Request, @"Codeunit/WSPDA", @"GetBinContent", MySetup);

            if (WS.RespOk(ResponseStream))
            {
                try
                {
                    XmlDocument xwsResponse = new XmlDocument();
                    // Stops the parser from fetching external resources named in the response.
                    xwsResponse.XmlResolver = null;
                    xwsResponse.Load(ResponseStream);
                    XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xwsResponse.NameTable);
                    namespaceManager.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                    namespaceManager.AddNamespace("x", "urn:microsoft-dynamics-schemas/codeunit/WSPDA");
                    namespaceManager.AddNamespace("z", "urn:microsoft-dynamics-nav/xmlports/x50030");

                    XmlNodeList xwsNodeList = xwsResponse.SelectNodes(@"/s:Envelope/s:Body/x:GetBinContent_Result/x:xmlBinContent/z:BinContent", namespaceManager);

                    foreach (XmlNode xwsNodes in xwsNodeList)
                    {
                        // A missing child element makes SelectSingleNode return null, and the
                        // InnerText read then throws; rows added before that point are kept.
                        receiptlist.Add(
                            new myReceipt()
                            {
                                Ref= xwsNodes.SelectSingleNode(@"z:ItemNo", namespaceManager).InnerText,
                                Qte= xwsNodes.SelectSingleNode(@"z:Qty", namespaceManager).InnerText,
                                EAN = xwsNodes.SelectSingleNode(@"z:EAN", namespaceManager).InnerText,
                                Desc = xwsNodes.SelectSingleNode(@"z:Description", namespaceManager).InnerText
                                }
                        );
                    }
                }
                catch (Exception e)
                {
                    await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + e.Message, "OK");
                }
            }
            else
            {
                StreamReader readResult = new StreamReader(ResponseStream);
                // The first six characters of the error body ("ERROR ") are dropped; a shorter
                // body shows nothing.
                await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + readResult.ReadToEnd().PadRight(6).Substring(6), "OK");
            }

            // Runs on success and on failure alike, so a partial load is still shown; only the
            // exact text "0" is filtered out.
            myReceiptList.ItemsSource = receiptlist.Where(x => x.Qte != "0").ToList<myReceipt>();
        }

    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class myReceipt
    {
        public string Ref { get; set; }
        public string Qte { get; set; }
        public string EAN { get; set; }
        public string Desc { get; set; }
    }
}
