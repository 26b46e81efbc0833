using System;
using System.Security;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using NavWMS.Process;
using Xamarin.Forms;

namespace NavWMS.Pages
{
    /// <summary>
    /// The Item record of GetItem (XMLport 50031): UOM and QtyPer are those of the scanned EAN.
    /// </summary>
    public class NavItem
    {
        public string No { get; set; }
        public string Description { get; set; }
        public string UOM { get; set; }
        public int QtyPer { get; set; }
        public string PickBin { get; set; }
        public List<myBin> Bins { get; set; }
    }

    /// <summary>
    /// Base of the scanning pages: reads the scanned item, quantities and bins, posts to WSPDA and
    /// shows the errors.
    /// </summary>
    public class ScanPage : ContentPage
    {
        protected AppSetup MySetup;

        protected Task Error(string Text)
        {
            return DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + Text, "OK");
        }

        protected async Task<bool> Filled(Entry Field, string Message)
        {
            if (string.IsNullOrEmpty(Field.Text))
            {
                await DisplayAlert("Erreur", Message, "OK");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The whole number typed in Field, else an alert and -1; zero is refused unless AllowZero.
        /// </summary>
        protected async Task<int> ReadQty(Entry Field, bool AllowZero = false)
        {
            if (int.TryParse(Field.Text, out int Qty) && (Qty > 0 || (AllowZero && Qty == 0)))
            {
                return Qty;
            }
            await DisplayAlert("Erreur", "Vous devez saisir un nombre.", "OK");
            return -1;
        }

        /// <summary>
        /// GetItem for the EAN or item number in Field; null after an alert (the entry is then cleared).
        /// </summary>
        protected async Task<NavItem> ScanItem(Entry Field)
        {
            if (!await Filled(Field, "Vous devez scanner un article."))
            {
                return null;
            }

            NavWS WS = new NavWS();
            string Params = "";
            WS.AddValue(ref Params, "wsp:locationCode", SecurityElement.Escape(MySetup.Location));
            WS.AddValue(ref Params, "wsp:itemRef", Field.Text);
            WS.AddValue(ref Params, "wsp:xmlItem", "<x50:Item/>");
            try
            {
                XmlNode Node = (await WS.CallWSPDA("GetItem", Params, "50031", MySetup)).SelectSingleNode("x:xmlItem/z:Item", WS.Ns);
                NavItem Item = new NavItem
                {
                    No = Node.SelectSingleNode("z:ItemNo", WS.Ns).InnerText,
                    Description = Node.SelectSingleNode("z:Description", WS.Ns).InnerText,
                    UOM = Node.SelectSingleNode("z:UOM", WS.Ns).InnerText,
                    QtyPer = int.Parse(Node.SelectSingleNode("z:QtyPer", WS.Ns).InnerText),
                    PickBin = Node.SelectSingleNode("z:PickBin", WS.Ns).InnerText,
                    Bins = new List<myBin>()
                };
                foreach (XmlNode Bin in Node.SelectNodes("z:Bin", WS.Ns))
                {
                    string Code = Bin.SelectSingleNode("z:BinCode", WS.Ns).InnerText;
                    Item.Bins.Add(new myBin
                    {
                        Bin = Code,
                        Qty = Bin.SelectSingleNode("z:Qty", WS.Ns).InnerText,
                        BinColor = Code == Item.PickBin ? "#A12636" : "Black"
                    });
                }
                return Item;
            }
            catch (Exception ex)
            {
                Field.Text = "";
                await Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The item scanned last with ReadItem, null until then.
        /// </summary>
        protected NavItem CurrItem;

        /// <summary>
        /// Picking: the bin is the item's pick bin, shown and not scanned.
        /// </summary>
        protected bool isPicking;

        /// <summary>
        /// Looks up the item scanned in Ref and shows it in Desc; with isPicking its pick bin goes into Bin.
        /// </summary>
        protected async Task ReadItem(Entry Ref, Label Desc, Entry Bin = null)
        {
            CurrItem = await ScanItem(Ref);
            Desc.Text = CurrItem == null ? "" : CurrItem.No + " - " + CurrItem.Description;
            if (CurrItem != null && isPicking)
            {
                Bin.Text = CurrItem.PickBin;
            }
        }

        /// <summary>
        /// The quantity to post once an item is scanned and Bin filled, else an alert and -1.
        /// </summary>
        protected async Task<int> Ready(Entry Bin, Entry Qte, bool AllowZero = false)
        {
            if (CurrItem == null)
            {
                await DisplayAlert("Erreur", "Vous devez scanner un article.", "OK");
                return -1;
            }
            if (!await Filled(Bin, "Vous devez scanner un emplacement."))
            {
                return -1;
            }
            return await ReadQty(Qte, AllowZero);
        }

        /// <summary>
        /// Clears the item and its quantity for the next one.
        /// </summary>
        protected void NextItem(Entry Ref, Label Desc, Entry Qte)
        {
            CurrItem = null;
            Ref.Text = "";
            Desc.Text = "";
            Qte.Text = "";
            Ref.Focus();
        }

        /// <summary>
        /// The items in Bin of the store, as TransitList lists them (empty ones hidden).
        /// </summary>
        protected async Task<List<myTransit>> BinContent(string Bin)
        {
            List<myTransit> Content = new List<myTransit>();
            NavWS WS = new NavWS();
            string Params = "";
            WS.AddValue(ref Params, "wsp:locationCode", SecurityElement.Escape(MySetup.Location));
            WS.AddValue(ref Params, "wsp:binCode", Bin);
            WS.AddValue(ref Params, "wsp:xmlBinContent", "<x50:BinContent/>");
            try
            {
                foreach (XmlNode Node in (await WS.CallWSPDA("GetBinContentTransit", Params, "50030", MySetup)).SelectNodes("x:xmlBinContent/z:BinContent", WS.Ns))
                {
                    if (Node.SelectSingleNode("z:Qty", WS.Ns).InnerText != "0")
                    {
                        Content.Add(new myTransit
                        {
                            Ref = Node.SelectSingleNode("z:ItemNo", WS.Ns).InnerText,
                            Qte = Node.SelectSingleNode("z:Qty", WS.Ns).InnerText,
                            EAN = Node.SelectSingleNode("z:EAN", WS.Ns).InnerText,
                            Desc = Node.SelectSingleNode("z:Description", WS.Ns).InnerText,
                            Picking = Node.SelectSingleNode("z:PickBin", WS.Ns).InnerText
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                await Error(ex.Message);
            }
            return Content;
        }

        /// <summary>
        /// Posts Operation with Params and the next document number; false after an alert.
        /// </summary>
        protected async Task<bool> Post(string Operation, string Params, string XmlPort = "")
        {
            NavWS WS = new NavWS();
            WS.AddValue(ref Params, "wsp:docNo", MySetup.IdPDA + "-" + MySetup.GetDocNo());
            try
            {
                await WS.CallWSPDA(Operation, Params, XmlPort, MySetup);
                return true;
            }
            catch (Exception ex)
            {
                await Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Moves Qty of ItemNo from FromBin to ToBin in the store; an empty ToBin takes it out of stock.
        /// </summary>
        protected Task<bool> MoveItem(string ItemNo, int Qty, string FromBin, string ToBin)
        {
            NavWS WS = new NavWS();
            string Params = "";
            WS.AddValue(ref Params, "wsp:locationCode", SecurityElement.Escape(MySetup.Location));
            WS.AddValue(ref Params, "wsp:itemNo", ItemNo);
            WS.AddValue(ref Params, "wsp:qty", Qty.ToString());
            WS.AddValue(ref Params, "wsp:fromBin", SecurityElement.Escape(FromBin));
            WS.AddValue(ref Params, "wsp:toBin", SecurityElement.Escape(ToBin));
            return Post("MoveItem", Params);
        }
    }
}
