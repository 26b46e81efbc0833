/*
 * Loads the lines of each pick behind the given order groups, lets the user count them by
 * scanning, and posts the counts. The constructor fills the header from the first group and starts
 * GetPickLines, which fills lines and then calls ShowLine. Scans raise a line's QtyPick, NextLine
 * adds the shown line to passed, and ShowLine then shows the first line still short. Validate
 * sends every line back with PostPick, one call per pick number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NavWMS.Process;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    /// <summary>
    /// Picks the orders of one pick line by line, in the service's (bin) order, then posts what was picked.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesOrder : ScanPage
    {
        List<OrderListGroup> orders;
        List<SalesLines> lines = new List<SalesLines>();
        /// <summary>
        /// Lines skipped with NextLine stay here; ShowLine no longer offers them, but a scan still
        /// counts on them.
        /// </summary>
        HashSet<SalesLines> passed = new HashSet<SalesLines>();

        public SalesOrder()
        {
            InitializeComponent();
        }

        public SalesOrder(ref AppSetup CurrSetup, ref List<OrderListGroup> Orders) : this()
        {
            MySetup = CurrSetup;
            orders = Orders;

            if (orders.Count > 0)
            {
                Title = orders[0].PickNo;
                Customer.Text = orders[0].Customer + " (" + orders[0].CustNo + ") - " + orders[0].Country;
                List<string> Info = new List<string> { orders[0].PickingInfo };
                foreach (mySalesOrder Order in orders.SelectMany(g => g))
                {
                    // Each order's two notes are joined by " / ", with empty ones left out: order
                    // SO1 with only WarehouseInfo "Quai 2" gives "SO1 : Quai 2".
                    Info.Add(Order.OrderNo + " : " + string.Join(" / ", new[] { Order.InternalInfo, Order.WarehouseInfo }.Where(i => i != "")));
                }
                // Only entries that are wholly empty are dropped, so an order with no notes still
                // shows as "SO1 : ".
                Infos.Text = string.Join("\n", Info.Where(i => i != ""));
            }
            // This call is not awaited, so the constructor returns before the lines arrive.
            GetPickLines();
        }

        async void GetPickLines()
        {
            // Groups can share a pick number; Distinct loads each pick once, so no line is added
            // twice.
            foreach (string PickNo in orders.Select(g => g.PickNo).Distinct())
            {
                NavWS WS = new NavWS();
                string Params = "";
                WS.AddValue(ref Params, "wsp:pickNo", PickNo);
                WS.AddValue(ref Params, "wsp:xmlPickLines", "<x50:SalesLine/>");
                try
                {
                    foreach (XmlNode Line in (await WS.CallWSPDA("GetPickLines", Params, "50034", MySetup)).SelectNodes("x:xmlPickLines/z:SalesLine", WS.Ns))
                    {
                        // This value is read first because DelBackOrder, the value Validate posts,
                        // is its negation; a value that bool.Parse refuses lands in the catch.
                        bool MaintainBackOrder = bool.Parse(Line.SelectSingleNode("z:MaintainBackOrder", WS.Ns).InnerText);
                        // QtyPicked from the service is kept apart from QtyPick, the count this
                        // page raises and posts; every line starts Red.
                        lines.Add(new SalesLines
                        {
                            PickNo = Line.SelectSingleNode("z:PickNo", WS.Ns).InnerText,
                            OrderNo = Line.SelectSingleNode("z:OrderNo", WS.Ns).InnerText,
                            LineNo = Line.SelectSingleNode("z:LineNo", WS.Ns).InnerText,
                            No = Line.SelectSingleNode("z:ItemNo", WS.Ns).InnerText,
                            Description = Line.SelectSingleNode("z:Description", WS.Ns).InnerText,
                            PickBin = Line.SelectSingleNode("z:PickBin", WS.Ns).InnerText,
                            QtyToPick = int.Parse(Line.SelectSingleNode("z:QtyToPick", WS.Ns).InnerText),
                            QtyPicked = int.Parse(Line.SelectSingleNode("z:QtyPicked", WS.Ns).InnerText),
                            MaintainBackOrder = MaintainBackOrder,
                            DelBackOrder = !MaintainBackOrder,
                            PickInstructions = Line.SelectSingleNode("z:PickInstructions", WS.Ns).InnerText,
                            Motif = "Red"
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A failing pick gives one alert and the loop goes on with the next pick;
                    // lines already read from it stay in the list.
                    await Error(ex.Message);
                }
            }
            ShowLine();
        }

        /// <summary>
        /// Shows the first line not fully picked and not passed over.
        /// </summary>
        void ShowLine()
        {
            SalesLines Line = lines.FirstOrDefault(l => l.QtyPick < l.QtyToPick && !passed.Contains(l));
            // BindingContext is reset to null first so the bindings read the line again even when
            // it is the same object, whose QtyPick has just changed.
            Current.BindingContext = null;
            Current.BindingContext = Line;
            Current.IsVisible = Line != null;
            AllDone.IsVisible = Line == null;
        }

        /// <summary>
        /// Adds the scanned EAN's quantity per unit to the first line of that item still short.
        /// </summary>
        async void ScanRef(object sender, EventArgs e)
        {
            NavItem Item = await ScanItem(Scan);
            if (Item == null)
            {
                return;
            }

            Scan.Text = "";
            // The search covers all lines, passed ones included; when an item is on two lines, the
            // first is filled before the second gets any.
            SalesLines Line = lines.FirstOrDefault(l => l.No == Item.No && l.QtyPick < l.QtyToPick);
            if (Line == null)
            {
                await DisplayAlert("Erreur", "L'article " + Item.No + " n'est pas à préparer.", "OK");
                return;
            }

            // QtyPer is the count in the scanned EAN's unit. With QtyToPick 12, an EAN of 6 gives
            // 6 then 12 and turns the line Green, while an EAN of 5 gives 5, 10, 15.
            Line.QtyPick += Item.QtyPer;
            Line.Motif = Line.QtyPick >= Line.QtyToPick ? "Green" : "Red";
            ShowLine();
        }

        void NextLine(object sender, EventArgs e)
        {
            if (Current.BindingContext is SalesLines Line)
            {
                passed.Add(Line);
            }
            ShowLine();
        }

        async void ShowList(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SalesPickList(lines));
        }

        async void Validate(object sender, EventArgs e)
        {
            // Every line is sent, passed ones and those still at zero included, and each pick goes
            // under its own document number from Post.
            foreach (var Pick in lines.GroupBy(l => l.PickNo))
            {
                NavWS WS = new NavWS();
                string Lines = "";
                foreach (SalesLines Line in Pick)
                {
                    string Fields = "";
                    WS.AddValue(ref Fields, "x50:OrderNo", Line.OrderNo);
                    WS.AddValue(ref Fields, "x50:LineNo", Line.LineNo);
                    WS.AddValue(ref Fields, "x50:QtyPick", Line.QtyPick.ToString());
                    WS.AddValue(ref Fields, "x50:DelBackOrder", Line.DelBackOrder ? "true" : "false");
                    WS.AddValue(ref Lines, "x50:SalesLine", Fields);
                }
                string Params = "";
                WS.AddValue(ref Params, "wsp:pickNo", Pick.Key);
                WS.AddValue(ref Params, "wsp:xmlPickLines", Lines);
                // The loop stops at the first failing pick, after Post's alert: picks already sent
                // stay posted and the page stays open.
                if (!await Post("PostPick", Params, "50034"))
                {
                    return;
                }
            }
            await Navigation.PopToRootAsync();
        }
    }
}
