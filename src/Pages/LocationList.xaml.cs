/*
 * Fetches warehouse locations through a SOAP call to the web service and parses the reply into
 * Location objects. It shows them in a list, and a tap stores that location's code and bins in the
 * shared AppSetup, then leaves the page. Only the constructor that takes the setup starts the
 * fetch; the parameterless one just builds the page.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using NavWMS.Process;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class Location
	{
		public string Code { get; set; }
		public string Nom { get; set; }
		public string SalesBin { get; set; }
		public string PurchBin { get; set; }
		public string TransitBin { get; set; }
	}

	public partial class LocationList : ContentPage
	{
		AppSetup MySetup;
		List<Location> locationslist;

		public LocationList()
		{
			InitializeComponent();
		}

        public LocationList(ref AppSetup CurrSetup) : this()
		{
			MySetup = CurrSetup;
			locationslist = new List<Location>();
            GetLocationList();
		}

		public async void GetLocationList()
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();

			NavWS WS = new NavWS();

			string Req = WS.NewRequest("<wsp:GetLocationList><wsp:locationList><x50:Location/></wsp:locationList></wsp:GetLocationList>", "xmlns:wsp=\"urn:microsoft-dynamics-schemas/codeunit/WSPDA\" xmlns:x50=\"urn:microsoft-dynamics-nav/xmlports/x50037\"");
			// The request names the Location xmlport namespace, and the XPath below selects
			// elements in that same namespace.
			ms = await WS.SendAsyncRequest(Req, "Codeunit/WSPDA", "GetLocationList", MySetup);
			if (WS.RespOk(ms))
			{
				try
				{
					XPathDocument Rsp = new XPathDocument(ms);
					XPathNavigator Navigator = Rsp.CreateNavigator();
					XmlNamespaceManager namespaceManager = new XmlNamespaceManager(Navigator.NameTable);
					namespaceManager.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
					namespaceManager.AddNamespace("x", "urn:microsoft-dynamics-schemas/codeunit/WSPDA");
					namespaceManager.AddNamespace("z", "urn:microsoft-dynamics-nav/xmlports/x50037");
					XPathNodeIterator it = Navigator.Select("/s:Envelope/s:Body/x:GetLocationList_Result/x:locationList/z:Location", namespaceManager);
					while (it.MoveNext())
					{
						// An attribute missing from a Location element is read as an empty string,
						// not null.
						locationslist.Add(new Location()
						{
							Code = it.Current.GetAttribute("Code",""),
							Nom = it.Current.GetAttribute("Name",""),
							SalesBin = it.Current.GetAttribute("SalesBin",""),
							PurchBin = it.Current.GetAttribute("PurchBin",""),
							TransitBin = it.Current.GetAttribute("TransitBin","")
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
				System.IO.StreamReader myStreamReader;

				myStreamReader = new System.IO.StreamReader(ms);

				// Skips the first six characters of the reply text. PadRight makes Substring safe
				// on short text: "ab" becomes "ab    ", which leaves an empty message.
				await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + myStreamReader.ReadToEnd().PadRight(6).Substring(6), "OK");
			}

			// This runs after a failure too, so the page then shows an empty list.
			myLocationList.ItemsSource = locationslist;

			myLocationList.ItemSelected += (sender, e) =>
			{
				if (myLocationList.SelectedItem != null)
				{
					Location s = myLocationList.SelectedItem as Location;
					MySetup.SetLocation(s.Code,s.SalesBin,s.PurchBin,s.TransitBin);
					// Clearing the selection raises ItemSelected again, and the null check above
					// ignores that second call.
					myLocationList.SelectedItem = null;
                    Navigation.PopAsync();
				}
			};

		}
	}
}
