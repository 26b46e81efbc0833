/*
 * Loads the picker's sales orders waiting to be picked from a NAV web service, groups their lines
 * by picking number, and shows the groups in a list that can be filtered, re-sorted and opened.
 * The constructor that takes the setup stores it and starts GetSalesList. GetSalesList sends a
 * SOAP request and parses the SalesHeader nodes of the reply into mySalesOrder lines and
 * OrderListGroup groups. It then binds mySalesOrders sorted by CurrSort. The search bar and the
 * sort button both rebind mySalesList from mySalesOrders, and a selection pushes a SalesOrder page
 * with the matching groups.
 */
using NavWMS.Process;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

/// <summary>
/// Gestion des commandes de vente a preparer
/// </summary>

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesList : ContentPage
    {
        /// <summary>
        /// Sort modes that SortClicked steps through in the order None, CustAZ, CustZA, AmtAsc,
        /// AmtDesc and back to None; their numeric values play no part in that order.
        /// </summary>
        private enum SortList
        {
            None = 0,
            CustAZ = 1,
            CustZA = 2,
            AmtDesc = 3,
            AmtAsc = 4
        }

        /// <summary>
        /// Set by the second constructor; GetSalesList sends its Picker to the web service, and it
        /// is passed on to every SalesOrder page opened from here.
        /// </summary>
        private AppSetup MySetup;
        /// <summary>
        /// Collects the lines of the pick currently being read in GetSalesList and is cleared each
        /// time a group is created from it.
        /// </summary>
        private List<mySalesOrder> pickOrderlist;

        /// <summary>
        /// Starts as None, so the first load is ordered by PickOrder; only SortClicked changes it.
        /// </summary>
        private SortList CurrSort;

        private mySalesOrder selectedOrder;

        /// <summary>
        /// Groups currently bound to the list; each sort replaces it with a sorted copy, and it is
        /// the source for filtering and for the groups opened on selection.
        /// </summary>
        List<OrderListGroup> mySalesOrders = new List<OrderListGroup>();

        public SalesList()
        {
            InitializeComponent();

            InitSearchBar();
        }

        /// <summary>
        /// The parameterless constructor runs first, so the controls and search handlers exist
        /// before GetSalesList binds data. GetSalesList is async void, so this constructor returns
        /// at its first await and the list fills in when the reply arrives.
        /// </summary>
        public SalesList(ref AppSetup CurrSetup)
            : this()
        {
            MySetup = CurrSetup;
            pickOrderlist = new List<mySalesOrder>();

            GetSalesList();
        }

        /// <summary>
        /// The reply is a flat list of lines; consecutive lines sharing a PickingNo become one
        /// OrderListGroup. Example: picks P1, P1, P2 give two groups, P1 with two lines and
        /// sortOrder 1, then P2 with one line and sortOrder 2. A PickingNo that reappears after
        /// another one starts a new group.
        /// </summary>
        public async void GetSalesList()
        {
            var WS = new NavWS();
            var ResponseStream = new MemoryStream();

            string req;
            string currPick = "";
            string currCust = "";
            string currCountry = "";
            string currCustNo = "";

            string currPickInfo = "";
            int total = 0;

            int sortOrder = 0;

            bool ismulti = false;
            bool currStart = false;

            // Escape keeps a picker code containing characters such as < or & from breaking the
            // request XML; the reply returns its SalesHeader nodes under the same xmlOrdersToPick
            // element.
            req = WS.NewRequest("<wsp:GetOrderToPick>" +
                                "<wsp:codePrep>" + SecurityElement.Escape(MySetup.Picker) + "</wsp:codePrep>" +
                                "<wsp:xmlOrdersToPick><x50:SalesHeader/></wsp:xmlOrdersToPick>" +
                                "</wsp:GetOrderToPick>",
                                "xmlns:wsp=\"urn:microsoft-dynamics-schemas/codeunit/WSPDA\"" +
                                " xmlns:x50=\"urn:microsoft-dynamics-nav/xmlports/x50033\"");


            ResponseStream = await WS.SendAsyncRequest(req, "Codeunit/WSPDA", "GetOrderToPick", MySetup);

            if (WS.RespOk(ResponseStream))
            {
                try
                {
                    XmlDocument ResDoc = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities named
                    // in the reply.
                    ResDoc.XmlResolver = null;
                    ResDoc.Load(ResponseStream);
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(ResDoc.NameTable);
                    nsmgr.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                    nsmgr.AddNamespace("x", "urn:microsoft-dynamics-schemas/codeunit/WSPDA");
                    nsmgr.AddNamespace("z", "urn:microsoft-dynamics-nav/xmlports/x50033");

                    XmlNodeList lines = ResDoc.SelectNodes("/s:Envelope/s:Body/x:GetOrderToPick_Result" +
                                                            "/x:xmlOrdersToPick/z:SalesHeader", nsmgr);

                    bool urgent;
                    string bgcolor;
                    bool started;

                    // A missing child element makes SelectSingleNode return null and InnerText
                    // throw; the catch below turns that into an alert.
                    foreach (XmlNode line in lines)
                    {
                        // Only the exact text Yes marks an order urgent and red; any other value
                        // is treated as not urgent.
                        if (line.SelectSingleNode("z:Urgent", nsmgr).InnerText == "Yes")
                        {
                            urgent = true;
                            bgcolor = "Red";
                        }
                        else
                        {
                            urgent = false;
                            bgcolor = "#fefee0";
                        }

                        string currInfo = line.SelectSingleNode("z:PickingInfo", nsmgr).InnerText;

                        // A PickingNo that differs from the previous line closes the previous
                        // group, which is added with its running values before the per-group
                        // values are reset. The first line never closes a group because currPick
                        // is still empty.
                        if (!string.IsNullOrEmpty(currPick)
                                && (currPick != (line.SelectSingleNode("z:PickingNo", nsmgr).InnerText)))
                        {
                            sortOrder++;

                            mySalesOrders.Add(new OrderListGroup(currPick, currCust, currCountry, currCustNo, total, sortOrder, ismulti, currStart,
                                                                currPickInfo, pickOrderlist));

                            pickOrderlist.Clear();
                            total = 0;

                            ismulti = false;
                            currStart = false;
                            currPickInfo = "";
                        }

                        // bool.Parse accepts only true or false, in any letter case; other text
                        // throws and is reported by the catch.
                        started = bool.Parse(line.SelectSingleNode("z:PickingStarted", nsmgr).InnerText);

                        // These values are overwritten on every line, so a group keeps those of
                        // its last line, while ismulti stays true once any line has
                        // SeveralLocation set to Yes.
                        currStart = started;
                        currPickInfo = currInfo;

                        string multi;
                        string multiBGColor;
                                                       
                        // The line shows O when the order spans several locations and N otherwise.
                        if (line.SelectSingleNode("z:SeveralLocation", nsmgr).InnerText == "Yes")
                        {
                            multi = "O";
                            multiBGColor = "Red";
                            ismulti = true;                 
                        }
                        else
                        {
                            multi = "N";
                            multiBGColor = "#fefee0";
                        }


                        pickOrderlist.Add(new mySalesOrder
                        {
                            PickNo = line.SelectSingleNode("z:PickingNo", nsmgr).InnerText,
                            Customer = line.SelectSingleNode("z:SellToCustomer", nsmgr).InnerText,
                            CustNo = line.SelectSingleNode("z:CustNo", nsmgr).InnerText,
                            Country = line.SelectSingleNode("z:Country", nsmgr).InnerText,
                            Urgent = urgent,
                            InternalInfo = line.SelectSingleNode("z:InternalInfo", nsmgr).InnerText,
                            WarehouseInfo = line.SelectSingleNode("z:WarehouseInfo", nsmgr).InnerText,
                            PickingInfo = line.SelectSingleNode("z:PickingInfo", nsmgr).InnerText,
                            OrderNo = line.SelectSingleNode("z:OrderNo", nsmgr).InnerText,
                            Typ = line.SelectSingleNode("z:Type", nsmgr).InnerText,
                            Multi = multi,
                            Amount = line.SelectSingleNode("z:AvailableAmnt", nsmgr).InnerText,
                            UrgentColor = bgcolor,
                            MultiColor = multiBGColor,
                            IsStarted = started
                        });

                        currPick = line.SelectSingleNode("z:PickingNo", nsmgr).InnerText;
                        currCust = line.SelectSingleNode("z:SellToCustomer", nsmgr).InnerText;
                        currCountry = line.SelectSingleNode("z:Country", nsmgr).InnerText;
                        currCustNo = line.SelectSingleNode("z:CustNo", nsmgr).InnerText;
                        // AvailableAmnt must parse as an integer; the group total sums it over the
                        // pick's lines, so 3 and 5 give 8.
                        total = total + int.Parse(line.SelectSingleNode("z:AvailableAmnt", nsmgr).InnerText);
                    }
                }
                catch (Exception e)
                {
                    // Groups completed before the error stay in mySalesOrders, and the step after
                    // this branch still adds the pick that was being read.
                    await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + e.Message, "OK");
                }
            }
            else
            {
                StreamReader sr = new StreamReader(ResponseStream);
                // The first six characters of the reply are dropped; padding to six first keeps
                // Substring from throwing on a shorter reply, which then yields an empty message.
                await DisplayAlert("Erreur", "L'erreur suivante s'est produite : " + sr.ReadToEnd().PadRight(6).Substring(6), "OK");
            }
            
            // The loop adds a group only when the next pick begins, so the last pick is added
            // here; after a failed request currPick is empty and nothing is added.
            if (!string.IsNullOrEmpty(currPick))
            {
                sortOrder++;

                mySalesOrders.Add(new OrderListGroup(currPick, currCust, currCountry, currCustNo, total, sortOrder, ismulti, currStart,
                                                    currPickInfo, pickOrderlist));
            }

            // Binding goes through GetListSorted so that a reload keeps the current sort mode.
            mySalesOrders = GetListSorted(CurrSort, mySalesOrders);

            mySalesList.ItemsSource = mySalesOrders;
        }


        /// <summary>
        /// Typing and the search button both run the same filter on the current Search text.
        /// </summary>
        private void InitSearchBar()
        {
            Search.TextChanged += (s, e) =>
            {
                FilterSales(Search.Text);
            };

            Search.SearchButtonPressed += (s, e) =>
            {
                FilterSales(Search.Text);
            };
        }

        private void FilterSales(string filter)
        {
            // Empty or whitespace text restores the full list in its current sort order.
            if (string.IsNullOrWhiteSpace(filter))
            {
                mySalesList.ItemsSource = mySalesOrders;
            }
            else
            {
                // Matching is a case-insensitive substring test on pick number, customer and
                // country, so fr matches a group whose country is France. The results keep the
                // order of mySalesOrders.
                var filteredList = mySalesOrders.Where(x => (x.PickNo.ToLower().Contains(filter.ToLower())
                                                            || (x.Customer.ToLower().Contains(filter.ToLower()))
                                                            || (x.Country.ToLower().Contains(filter.ToLower()))));

                mySalesList.ItemsSource = filteredList;
            }
        }

        /// <summary>
        /// Each press moves to the next sort mode, changes the button glyph and rebinds a newly
        /// sorted copy of mySalesOrders; five presses return to None, which restores PickOrder
        /// order.
        /// </summary>
        private void SortClicked(object sender, EventArgs e)
        {
            switch (CurrSort)
            {
                case SortList.None:
                    CurrSort = SortList.CustAZ;
                    BSort.Text = "\uf15d";
    
                    mySalesOrders = GetListSorted(CurrSort, mySalesOrders);
                    
                    mySalesList.ItemsSource = mySalesOrders;
                    break;

                case SortList.CustAZ:
                    CurrSort = SortList.CustZA;
                    BSort.Text = "\uf881";

                    mySalesOrders = GetListSorted(CurrSort, mySalesOrders);

                    mySalesList.ItemsSource = mySalesOrders;
                    break;

                case SortList.CustZA:
                    CurrSort = SortList.AmtAsc;
                    BSort.Text = "\uf884";

                    mySalesOrders = GetListSorted(CurrSort, mySalesOrders);

                    mySalesList.ItemsSource = mySalesOrders;
                    break;

                case SortList.AmtAsc:
                    CurrSort = SortList.AmtDesc;
                    BSort.Text = "\uf160";

                    mySalesOrders = GetListSorted(CurrSort, mySalesOrders);

                    mySalesList.ItemsSource = mySalesOrders;
                    break;

                case SortList.AmtDesc:
                    CurrSort = SortList.None;
                    BSort.Text = "\uf162";

                    mySalesOrders = GetListSorted(CurrSort, mySalesOrders);

                    mySalesList.ItemsSource = mySalesOrders;
                    break;
            }
        }

        /// <summary>
        /// Returns a new sorted list and leaves m unchanged, or null when m is null. Customer names
        /// are compared in lower case and amounts by Total, so totals 5, 12 and 3 give 3, 5, 12 for
        /// AmtAsc and 12, 5, 3 for AmtDesc. List.Sort is not stable, so groups with equal keys may
        /// swap places.
        /// </summary>
        private List<OrderListGroup> GetListSorted(SortList s, List<OrderListGroup> m)
        {
            if (m is null)
                return null;

            switch (s)
            {
                case SortList.None:
                    List<OrderListGroup> sortedListNone = new List<OrderListGroup>(m);

                    sortedListNone.Sort((p1, p2) => p1.PickOrder.CompareTo(p2.PickOrder));

                    return sortedListNone;

                case SortList.CustAZ:
                    List<OrderListGroup> sortedListCustAZ = new List<OrderListGroup>(m);

                    sortedListCustAZ.Sort((p1, p2) => (p1.Customer.ToLower()).CompareTo(p2.Customer.ToLower()));

                    return sortedListCustAZ;

                case SortList.CustZA:
                    List<OrderListGroup> sortedListCustZA = new List<OrderListGroup>(m);

                    sortedListCustZA.Sort((p1, p2) => (p2.Customer.ToLower()).CompareTo(p1.Customer.ToLower()));

                    return sortedListCustZA;

                case SortList.AmtAsc:
                    List<OrderListGroup> sortedListAmtAsc = new List<OrderListGroup>(m);

                    sortedListAmtAsc.Sort((p1, p2) => p1.Total.CompareTo(p2.Total));

                    return sortedListAmtAsc;

                case SortList.AmtDesc:
                    List<OrderListGroup> sortedListAmtDesc = new List<OrderListGroup>(m);

                    sortedListAmtDesc.Sort((p1, p2) => p2.Total.CompareTo(p1.Total));

                    return sortedListAmtDesc;

                // Reached only for a value outside the enum; the list is then returned as it is,
                // neither sorted nor copied.
                default:
                    return m;
            }
        }

        /// <summary>
        /// The setter assigns only when the value changes and raises no change notification.
        /// </summary>
        public mySalesOrder SelectedSO
        {
            get { return selectedOrder; }
            set 
            {
                if (selectedOrder != value)
                {
                    selectedOrder = value;
                }
            }
        }

        /// <summary>
        /// Navigation opens the selected pick with every group whose PickNo is the selected order's
        /// pick number.
        /// </summary>
        public async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // FirstOrDefault gives null when the selection was cleared, and the as cast gives null
            // for an item that is not a mySalesOrder; in either case nothing opens.
            mySalesOrder currSel = e.CurrentSelection.FirstOrDefault() as mySalesOrder;

            List<OrderListGroup> mySalesOrdersSel = new List<OrderListGroup>();

            if (currSel != null)
            {
                // Every group with this pick number is sent, which is more than one when the
                // pick's lines were not consecutive in the reply.
                mySalesOrdersSel = mySalesOrders.Where(x=> x.PickNo == currSel.PickNo).ToList();                    

                await Navigation.PushAsync(new SalesOrder(ref MySetup, ref mySalesOrdersSel));     
                // Clearing the selection raises this event again with no selection, which opens
                // nothing, and lets the same order be tapped again.
                mySalesList.SelectedItem = null;
            }
        }

        /// <summary>
        /// Opens a SalesOrder page for the given groups with the same setup as this page.
        /// </summary>
        private async void PickClicked(List<OrderListGroup> mySalesOrdersSel)
        {
            await Navigation.PushAsync(new SalesOrder(ref MySetup, ref mySalesOrdersSel));
        }
    }
}
