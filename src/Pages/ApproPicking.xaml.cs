/*
 * Asks a SOAP web service which items need restocking for the configured location and turns the
 * XML reply into myApproPicking rows. Each row also gets colour and text fields derived from its
 * urgent and transit flags, for display. The rows are bound to the list, and selecting one opens
 * ApproPickingInfo with that item's reference and quantity. MySetup and the appropicking list are
 * shared between the constructor, the fetch and the selection handler.
 */
using NavWMS.Process;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApproPicking : ContentPage
    {
        /// <summary>
        /// Supplies the location for the request and is handed on to the sender and to the detail
        /// page.
        /// </summary>
        AppSetup MySetup;
        List<myApproPicking> appropicking;

        public ApproPicking()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the controls exist before the fetch writes to them; the fetch is
        /// async void, so this returns before any data arrives.
        /// </summary>
        public ApproPicking(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
            appropicking = new List<myApproPicking>();
            GetApproPickingList();
        }

        public async void GetApproPickingList()
        {
            MemoryStream output = new MemoryStream();
            NavWS nav = new NavWS();
            // Escaping the location keeps characters such as & or < from breaking the request XML;
            // the empty BinContent element fills the xmlBinContent parameter.
            string request = nav.NewRequest("<wsp:GetPickingToReorder><wsp:locationCode>" + SecurityElement.Escape(MySetup.Location) + "</wsp:locationCode><wsp:xmlBinContent><x50:BinContent /></wsp:xmlBinContent></wsp:GetPickingToReorder>",
                            "xmlns:wsp=\"urn:microsoft-dynamics-schemas/codeunit/WSPDA\" " +
                                     "xmlns:x50=\"urn:microsoft-dynamics-nav/xmlports/x50030\"");
            output = await nav.SendAsyncRequest(request, "Codeunit/WSPDA", "GetPickingToReorder", MySetup);
            if (nav.RespOk(output))
            {
                try
                {
                    XmlDocument xmlResult = new XmlDocument();
                    // With no resolver, external resources referenced by the reply are not
                    // fetched.
                    xmlResult.XmlResolver = null;
                    xmlResult.Load(output);
                    var nsmgr = new XmlNamespaceManager(xmlResult.NameTable);
                    nsmgr.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                    nsmgr.AddNamespace("x", "urn:microsoft-dynamics-schemas/codeunit/WSPDA");
                    nsmgr.AddNamespace("z", "urn:microsoft-dynamics-nav/xmlports/x50030");
                    // Each BinContent record under the SOAP body becomes one row; if none match,
                    // the list stays empty.
                    foreach (XmlNode itemDispo in xmlResult.SelectNodes("/s:Envelope/s:Body/x:GetPickingToReorder_Result/x:xmlBinContent/z:BinContent", nsmgr))
                    {
                        bool isUrgent;
                        string tempColor, tempBackgrd;
                        // Only the exact text "Yes" counts. A missing element makes
                        // SelectSingleNode return null, and the resulting exception is caught
                        // below, keeping any rows added so far.
                        if (itemDispo.SelectSingleNode("z:Urgent", nsmgr).InnerText == "Yes") {
                            isUrgent = true;
                            tempColor = "Red";
                            tempBackgrd = "#fefee0";
                        }
                        else {
                            isUrgent = false;
                            tempColor = "#fefee0";
                            tempBackgrd = "#2d2d30";
                        }
                        bool isTransit;
                        string transitText;
                        // The flag is kept both as a bool and as the text "true" or "false".
                        if (itemDispo.SelectSingleNode("z:Transit", nsmgr).InnerText == "Yes") {
                            isTransit = true;
                            transitText = "true";
                        }
                        else {
                            isTransit = false;
                            transitText = "false";
                        }
                        appropicking.Add(new myApproPicking { Ref = itemDispo.SelectSingleNode("z:ItemNo", nsmgr).InnerText,
                                                              Qte = itemDispo.SelectSingleNode("z:QtyToReorder", nsmgr).InnerText,
                                                              EAN = itemDispo.SelectSingleNode("z:EAN", nsmgr).InnerText,
                                                              Desc = itemDispo.SelectSingleNode("z:Description", nsmgr).InnerText,
                                                              Picking = itemDispo.SelectSingleNode("z:PickBin", nsmgr).InnerText,
                                                              Urgent = isUrgent, UrgentColor = tempColor, UrgentColorBackGrd = tempBackgrd,
                                                              Transit = isTransit, TransitText = transitText });
                    }
                }
                catch (Exception e)
                {
                    await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + e.Message, "OK");
                }
            }
            else
            {
                StreamReader reader = new StreamReader(output);
                // Padding to six characters lets Substring(6) succeed on short bodies; a
                // 3-character body yields an empty message.
                await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + reader.ReadToEnd().PadRight(6).Substring(6), "OK");
            }

            // Runs after both branches, so after an error the list shows whatever was parsed,
            // possibly nothing.
            myApproPickingList.ItemsSource = appropicking;

            // The handler is added each time this method runs; here that is once, from the
            // constructor.
            this.myApproPickingList.ItemSelected += (sender, e) => {
                if (myApproPickingList.SelectedItem != null) {
                    myApproPicking mySelect = myApproPickingList.SelectedItem as myApproPicking;
                    // Ref and Qte are passed as the raw strings from the reply; the push is not
                    // awaited.
                    Navigation.PushAsync(new ApproPickingInfo(ref MySetup, mySelect.Ref, mySelect.Qte));
                    // Clearing the selection lets the same row be tapped again.
                    myApproPickingList.SelectedItem = null;
                }
            };
        }
    }
}
