/*
 * Shows a page listing pickers fetched from a SOAP web service and, when one is tapped, stores its
 * code in the shared setup and closes the page. The constructor that takes the setup starts the
 * fetch. GetPickerList builds and sends the request, reads each TableCode element of the reply
 * into a Picker with XPath, and binds the list to the view. On a failed reply or a parse error it
 * shows an alert and binds whatever was collected, which may be nothing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using NavWMS.Process;

namespace NavWMS.Pages
{
    public class Picker
    {
        public string Code { get; set; }
        public string Nom { get; set; }
    }

    public partial class PickerList : ContentPage
    {
        AppSetup MySetup;
        List<Picker> pickerslist;
        NavWS WS;

        public PickerList()
        {
            InitializeComponent();
        }

        public PickerList(ref AppSetup CurrSetup) : this()
        {
            MySetup = CurrSetup;
            pickerslist = new List<Picker>();
            // GetPickerList is async void and is not awaited, so the page is built and can appear
            // before the list is filled.
            GetPickerList();
        }

        public async void GetPickerList()
        {
            WS = new NavWS();
            MemoryStream MyStream = new MemoryStream();
            string request = WS.NewRequest("<wsp:GetPickerList><wsp:xmlPickerList/></wsp:GetPickerList>",
                                           "xmlns:wsp=\"urn:microsoft-dynamics-schemas/codeunit/WSPDA\" xmlns:x50=\"urn:microsoft-dynamics-nav/xmlports/x50032\"");
            MyStream = await WS.SendAsyncRequest(request, "Codeunit/WSPDA", "GetPickerList", MySetup);
            if (WS.RespOk(MyStream))
            {
                try
                {
                    XPathDocument xPathDoc = new XPathDocument(MyStream);
                    XPathNavigator xNav = xPathDoc.CreateNavigator();
                    XmlNamespaceManager ns = new XmlNamespaceManager(xNav.NameTable);
                    ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                    ns.AddNamespace("x", "urn:microsoft-dynamics-schemas/codeunit/WSPDA");
                    ns.AddNamespace("z", "urn:microsoft-dynamics-nav/xmlports/x50032");
                    // Each matched element becomes one Picker, with Code from its Code attribute
                    // and Nom from its Desc attribute; a missing attribute gives an empty string.
                    XPathNodeIterator Nodes = xNav.Select("/s:Envelope/s:Body/x:GetPickerList_Result/x:xmlPickerList/z:TableCode", ns);
                    while (Nodes.MoveNext())
                    {
                        pickerslist.Add(new Picker()
                        {
                            Code = Nodes.Current.GetAttribute("Code", ""),
                            Nom = Nodes.Current.GetAttribute("Desc", "")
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
                StreamReader MyReader = new StreamReader(MyStream);
                // PadRight(6) makes the text at least six characters long so Substring(6) cannot
                // throw; for example, a four-character body gives an empty message.
                await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + MyReader.ReadToEnd().PadRight(6).Substring(6), "OK");
            }
            myPickerList.ItemsSource = pickerslist;
            myPickerList.ItemSelected += (sender, e) =>
            {
                if (myPickerList.SelectedItem != null)
                {
                    Picker myPicker = myPickerList.SelectedItem as Picker;
                    MySetup.SetPicker(myPicker.Code);
                    // Clearing the selection raises ItemSelected again with a null item, which the
                    // check above ignores.
                    myPickerList.SelectedItem = null;
                    Navigation.PopAsync();
                }
            };

        }
    }
}
