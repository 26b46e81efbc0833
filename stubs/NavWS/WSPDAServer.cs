// Stand-in for the NAV server's WSPDA web service (codeunit WSPDA), not the real server: it answers the
// operations of ../../shared/WSPDA.md over SOAP on 127.0.0.1, from SampleData.xml, which it changes in memory.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace NavWSStub
{
    public class WSPDAServer : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Cu = "urn:microsoft-dynamics-schemas/codeunit/WSPDA";
        static readonly XNamespace Ser = "http://schemas.microsoft.com/2003/10/Serialization/";

        readonly HttpListener listener = new HttpListener();
        readonly XElement data;

        public int Port { get; }

        /// <summary>Port 0 takes a free one; dataFile defaults to the SampleData.xml shipped beside it.</summary>
        public WSPDAServer(int port = 0, string dataFile = null)
        {
            data = XDocument.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "SampleData.xml")).Root;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Answer(ctx));
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>The quantity of itemNo in bin of location, as the tests read it.</summary>
        public int Quantity(string location, string bin, string itemNo)
        {
            lock (data)
            {
                return Held(location, bin, itemNo);
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            int status = 200;
            XElement body;
            try
            {
                // Only the end of the path is checked and no credentials are asked for, whereas a
                // NAV server authenticates each web service call.
                if (!ctx.Request.Url.AbsolutePath.EndsWith("Codeunit/WSPDA"))
                    throw new Fault("Service inconnu : " + ctx.Request.Url.AbsolutePath);
                XElement call = XDocument.Load(ctx.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                lock (data)
                {
                    body = new XElement(Cu + (call.Name.LocalName + "_Result"), Run(call.Name.LocalName, call));
                }
            }
            catch (Exception ex)
            {
                status = 500;
                string text = ex is Fault ? ex.Message : "Requête invalide : " + ex.Message;
                body = new XElement(Soap + "Fault",
                    new XElement("faultcode", "s:Server"),
                    new XElement("faultstring", text),
                    new XElement("detail", new XElement(Ser + "string", text)));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "Soap", Soap),
                                                               new XElement(Soap + "Body", body)).ToString(SaveOptions.DisableFormatting));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        class Fault : Exception
        {
            public Fault(string message) : base(message) { }
        }

        static string Param(XElement call, string name)
        {
            return (string)call.Elements().FirstOrDefault(e => e.Name.LocalName == name) ?? "";
        }

        static XNamespace XmlPort(int n)
        {
            return "urn:microsoft-dynamics-nav/xmlports/x500" + n;
        }

        static XElement Field(XNamespace ns, string name, object value)
        {
            return new XElement(ns + name, value);
        }

        object Run(string op, XElement call)
        {
            string location = Param(call, "locationCode");
            switch (op)
            {
                case "GetLocationList":
                    return new XElement(Cu + "locationList", data.Elements("Location").Select(l =>
                        new XElement(XmlPort(37) + "Location", l.Attributes())));
                case "GetPickerList":
                    return new XElement(Cu + "xmlPickerList", data.Elements("Picker").Select(p =>
                        new XElement(XmlPort(32) + "TableCode", p.Attributes())));
                case "GetOrderToPick":
                    return new XElement(Cu + "xmlOrdersToPick", OrdersToPick(Param(call, "codePrep")));
                case "GetBinContent":
                    if (Param(call, "binType") != "1")
                        throw new Fault("Type d'emplacement inconnu : " + Param(call, "binType"));
                    return BinContents(location, (string)Location(location).Attribute("PurchBin"));
                case "GetBinContentTransit":
                    return BinContents(location, Param(call, "binCode"));
                case "GetPickingToReorder":
                    return new XElement(Cu + "xmlBinContent", PickingToReorder(location));
                case "GetItem":
                    return new XElement(Cu + "xmlItem", GetItem(location, Param(call, "itemRef")));
                case "MoveItem":
                    Posted(call);
                    MoveItem(location, Item(Param(call, "itemNo")), int.Parse(Param(call, "qty")), Param(call, "fromBin"), Param(call, "toBin"));
                    return null;
                case "MoveBin":
                    Posted(call);
                    var content = Stock(location, Param(call, "fromBin")).Where(s => (int)s.Attribute("Qty") > 0).ToList();
                    if (content.Count == 0)
                        throw new Fault("L'emplacement " + Param(call, "fromBin") + " est vide.");
                    foreach (var s in content)
                        MoveItem(location, Item((string)s.Attribute("Item")), (int)s.Attribute("Qty"), Param(call, "fromBin"), Param(call, "toBin"));
                    return null;
                case "InventoryBin":
                    Posted(call);
                    StockOf(location, Param(call, "binCode"), Item(Param(call, "itemNo"))).SetAttributeValue("Qty", int.Parse(Param(call, "qty")));
                    return null;
                case "CheckPassword":
                    return new XElement(Cu + "return_value", Param(call, "password") == (string)data.Attribute("Password") ? "true" : "false");
                case "GetPickLines":
                    return new XElement(Cu + "xmlPickLines", PickLines(Param(call, "pickNo")));
                case "PostPick":
                    Posted(call);
                    PostPick(Param(call, "pickNo"), call.Elements().First(e => e.Name.LocalName == "xmlPickLines"));
                    return null;
                default:
                    throw new Fault("Opération inconnue : " + op);
            }
        }

        static void Posted(XElement call)
        {
            Console.WriteLine(Param(call, "docNo") + " " + call.Name.LocalName + " " + string.Join(" ", call.Elements()
                .Where(e => !e.HasElements && e.Name.LocalName != "docNo").Select(e => e.Name.LocalName + "=" + e.Value)));
        }

        XElement Location(string code)
        {
            return data.Elements("Location").FirstOrDefault(l => (string)l.Attribute("Code") == code)
                ?? throw new Fault("Magasin inconnu : " + code);
        }

        XElement Item(string no)
        {
            return data.Elements("Item").FirstOrDefault(i => (string)i.Attribute("No") == no)
                ?? throw new Fault("Article inconnu : " + no);
        }

        static string PickBin(XElement item, string location)
        {
            return (string)item.Elements("PickBin").FirstOrDefault(p => (string)p.Attribute("Location") == location)?.Attribute("Bin") ?? "";
        }

        System.Collections.Generic.IEnumerable<XElement> Stock(string location, string bin)
        {
            return data.Elements("Stock").Where(s => (string)s.Attribute("Location") == location && (string)s.Attribute("Bin") == bin);
        }

        int Held(string location, string bin, string itemNo)
        {
            return Stock(location, bin).Where(s => (string)s.Attribute("Item") == itemNo).Sum(s => (int)s.Attribute("Qty"));
        }

        /// <summary>The bin content of item in bin, created empty when the bin never held it.</summary>
        XElement StockOf(string location, string bin, XElement item)
        {
            Location(location);
            XElement s = Stock(location, bin).FirstOrDefault(e => (string)e.Attribute("Item") == (string)item.Attribute("No"));
            if (s == null)
            {
                s = new XElement("Stock", new XAttribute("Location", location), new XAttribute("Bin", bin),
                                 new XAttribute("Item", item.Attribute("No").Value), new XAttribute("Qty", 0));
                data.Add(s);
            }
            return s;
        }

        /// <summary>An empty toBin takes the quantity out of stock.</summary>
        void MoveItem(string location, XElement item, int qty, string fromBin, string toBin)
        {
            if (qty <= 0)
                throw new Fault("La quantité doit être positive.");
            XElement from = StockOf(location, fromBin, item);
            if ((int)from.Attribute("Qty") < qty)
                throw new Fault("L'emplacement " + fromBin + " ne contient que " + (int)from.Attribute("Qty") + " " + item.Attribute("No").Value + ".");
            from.SetAttributeValue("Qty", (int)from.Attribute("Qty") - qty);
            if (toBin != "")
            {
                XElement to = StockOf(location, toBin, item);
                to.SetAttributeValue("Qty", (int)to.Attribute("Qty") + qty);
            }
        }

        XElement BinContent(string location, XElement item, string bin, int qty, int toReorder = 0, bool urgent = false, bool transit = false)
        {
            XNamespace z = XmlPort(30);
            return new XElement(z + "BinContent",
                Field(z, "ItemNo", item.Attribute("No").Value),
                Field(z, "BinCode", bin),
                Field(z, "Qty", qty),
                Field(z, "EAN", (string)item.Element("EAN")?.Attribute("Code") ?? ""),
                Field(z, "Description", item.Attribute("Description").Value),
                Field(z, "PickBin", PickBin(item, location)),
                Field(z, "QtyToReorder", toReorder),
                Field(z, "Urgent", urgent ? "Yes" : "No"),
                Field(z, "Transit", transit ? "Yes" : "No"));
        }

        XElement BinContents(string location, string bin)
        {
            Location(location);
            return new XElement(Cu + "xmlBinContent", Stock(location, bin).Select(s =>
                BinContent(location, Item((string)s.Attribute("Item")), bin, (int)s.Attribute("Qty"))).ToList());
        }

        System.Collections.Generic.IEnumerable<XElement> OpenLines(XElement parent)
        {
            return parent.Descendants("Line").Where(l => (string)l.Attribute("Closed") != "true");
        }

        static int ToPick(XElement line)
        {
            return (int)line.Attribute("Qty") - (int)line.Attribute("Picked");
        }

        System.Collections.Generic.List<XElement> PickingToReorder(string location)
        {
            Location(location);
            var pickers = data.Elements("Picker").Select(p => (string)p.Attribute("Code")).ToList();
            var result = new System.Collections.Generic.List<XElement>();
            foreach (XElement item in data.Elements("Item"))
            {
                XElement pick = item.Elements("PickBin").FirstOrDefault(p => (string)p.Attribute("Location") == location);
                if (pick == null)
                    continue;
                int held = Held(location, (string)pick.Attribute("Bin"), item.Attribute("No").Value);
                if (held >= (int)pick.Attribute("Min"))
                    continue;
                int needed = OpenLines(data).Where(l => (string)l.Attribute("Item") == item.Attribute("No").Value
                                                        && (string)l.Attribute("Location") == location).Sum(ToPick);
                bool transit = pickers.Any(p => Stock(location, p).Any(s => (string)s.Attribute("Item") == item.Attribute("No").Value
                                                                           && (int)s.Attribute("Qty") > 0));
                result.Add(BinContent(location, item, (string)pick.Attribute("Bin"), held, (int)pick.Attribute("Max") - held, held < needed, transit));
            }
            return result;
        }

        System.Collections.Generic.List<XElement> OrdersToPick(string picker)
        {
            XNamespace z = XmlPort(33);
            var result = new System.Collections.Generic.List<XElement>();
            foreach (XElement pick in data.Elements("Pick").Where(p => (string)p.Attribute("Picker") == picker && OpenLines(p).Any()))
            {
                bool started = pick.Descendants("Line").Any(l => (int)l.Attribute("Picked") > 0);
                foreach (XElement order in pick.Elements("Order"))
                {
                    result.Add(new XElement(z + "SalesHeader",
                        Field(z, "PickingNo", pick.Attribute("No").Value),
                        Field(z, "OrderNo", order.Attribute("No").Value),
                        Field(z, "SellToCustomer", order.Attribute("Customer").Value),
                        Field(z, "CustNo", order.Attribute("CustNo").Value),
                        Field(z, "Country", order.Attribute("Country").Value),
                        Field(z, "Urgent", order.Attribute("Urgent").Value),
                        Field(z, "Type", order.Attribute("Type").Value),
                        Field(z, "SeveralLocation", OpenLines(order).Select(l => (string)l.Attribute("Location")).Distinct().Count() > 1 ? "Yes" : "No"),
                        Field(z, "AvailableAmnt", OpenLines(order).Sum(l => (int)l.Attribute("Amount"))),
                        Field(z, "InternalInfo", order.Attribute("InternalInfo").Value),
                        Field(z, "WarehouseInfo", order.Attribute("WarehouseInfo").Value),
                        Field(z, "PickingInfo", order.Attribute("PickingInfo").Value),
                        Field(z, "PickingStarted", started ? "true" : "false")));
                }
            }
            return result;
        }

        XElement GetItem(string location, string itemRef)
        {
            Location(location);
            XElement ean = data.Elements("Item").Elements("EAN").FirstOrDefault(e => (string)e.Attribute("Code") == itemRef);
            XElement item = ean?.Parent ?? data.Elements("Item").FirstOrDefault(i => (string)i.Attribute("No") == itemRef)
                            ?? throw new Fault("Article inconnu : " + itemRef);
            ean = ean ?? item.Element("EAN");
            XNamespace z = XmlPort(31);
            return new XElement(z + "Item",
                Field(z, "ItemNo", item.Attribute("No").Value),
                Field(z, "Description", item.Attribute("Description").Value),
                Field(z, "EAN", (string)ean?.Attribute("Code") ?? ""),
                Field(z, "UOM", (string)ean?.Attribute("UOM") ?? ""),
                Field(z, "QtyPer", (string)ean?.Attribute("QtyPer") ?? "1"),
                Field(z, "PickBin", PickBin(item, location)),
                data.Elements("Stock").Where(s => (string)s.Attribute("Location") == location && (string)s.Attribute("Item") == item.Attribute("No").Value)
                    .Select(s => new XElement(z + "Bin", Field(z, "BinCode", s.Attribute("Bin").Value), Field(z, "Qty", s.Attribute("Qty").Value))).ToList());
        }

        XElement Pick(string pickNo)
        {
            return data.Elements("Pick").FirstOrDefault(p => (string)p.Attribute("No") == pickNo)
                ?? throw new Fault("Préparation inconnue : " + pickNo);
        }

        System.Collections.Generic.List<XElement> PickLines(string pickNo)
        {
            XNamespace z = XmlPort(34);
            return OpenLines(Pick(pickNo)).Select(l => new { Line = l, Item = Item((string)l.Attribute("Item")) })
                .Select(l => new { l.Line, l.Item, Bin = PickBin(l.Item, (string)l.Line.Attribute("Location")) })
                .OrderBy(l => l.Bin, StringComparer.Ordinal)
                .Select(l => new XElement(z + "SalesLine",
                    Field(z, "PickNo", pickNo),
                    Field(z, "OrderNo", l.Line.Parent.Attribute("No").Value),
                    Field(z, "LineNo", l.Line.Attribute("No").Value),
                    Field(z, "ItemNo", l.Item.Attribute("No").Value),
                    Field(z, "Description", l.Item.Attribute("Description").Value),
                    Field(z, "PickBin", l.Bin),
                    Field(z, "QtyToPick", ToPick(l.Line)),
                    Field(z, "QtyPicked", l.Line.Attribute("Picked").Value),
                    Field(z, "MaintainBackOrder", l.Line.Attribute("MaintainBackOrder").Value),
                    Field(z, "PickInstructions", l.Line.Attribute("Instructions").Value))).ToList();
        }

        /// <summary>Checks every line sent before it moves anything, so a fault leaves the pick as it was.</summary>
        void PostPick(string pickNo, XElement lines)
        {
            XElement pick = Pick(pickNo);
            var posts = lines.Elements().Select(s => new
            {
                Line = OpenLines(pick).FirstOrDefault(l => (string)l.Parent.Attribute("No") == Param(s, "OrderNo") && (string)l.Attribute("No") == Param(s, "LineNo"))
                       ?? throw new Fault("Ligne inconnue : " + Param(s, "OrderNo") + " " + Param(s, "LineNo")),
                Qty = int.Parse(Param(s, "QtyPick")),
                DelBackOrder = Param(s, "DelBackOrder") == "true"
            }).ToList();
            foreach (var group in posts.Where(p => p.Qty != 0).GroupBy(p => (string)p.Line.Attribute("Location") + "|" + (string)p.Line.Attribute("Item")))
            {
                var line = group.First().Line;
                string location = (string)line.Attribute("Location");
                XElement item = Item((string)line.Attribute("Item"));
                string bin = PickBin(item, location);
                int qty = group.Sum(p => p.Qty);
                if (group.Any(p => p.Qty < 0 || p.Qty > ToPick(p.Line)))
                    throw new Fault("Quantité préparée invalide pour l'article " + item.Attribute("No").Value + ".");
                int held = Held(location, bin, item.Attribute("No").Value);
                if (held < qty)
                    throw new Fault("L'emplacement " + bin + " ne contient que " + held + " " + item.Attribute("No").Value + ".");
            }
            foreach (var p in posts)
            {
                string location = (string)p.Line.Attribute("Location");
                if (p.Qty > 0)
                    MoveItem(location, Item((string)p.Line.Attribute("Item")), p.Qty, PickBin(Item((string)p.Line.Attribute("Item")), location),
                             (string)Location(location).Attribute("SalesBin"));
                p.Line.SetAttributeValue("Picked", (int)p.Line.Attribute("Picked") + p.Qty);
                if (ToPick(p.Line) == 0 || p.DelBackOrder)
                    p.Line.SetAttributeValue("Closed", "true");
            }
        }
    }
}
