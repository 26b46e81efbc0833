/*
 * Data holders for sales order picking: orders and lines keep values as text apart from the flags,
 * and OrderListGroup bundles orders under one pick header for grouped display.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NavWMS.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class mySalesLine
    {
        public string Ref { get; set; }
        public string Qte { get; set; }
        public string Bin { get; set; }
        public string Desc { get; set; }
    }
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class mySalesOrder
    {
        public string PickNo { get; set; }
        public string OrderNo { get; set; }
        public string Customer { get; set; }
        public string CustNo { get; set; }
        public string Country { get; set; }
        public bool Urgent { get; set; }
        public string Typ { get; set; }
        public string Multi { get; set; }
        public string Amount { get; set; }
        public string InternalInfo { get; set; }
        public string WarehouseInfo { get; set; }
        public string PickingInfo { get; set; }
        public string UrgentColor { get; set; }
        public string MultiColor { get; set; }
        public bool IsStarted { get; set; }
    }
    /// <summary>
    /// Being a List of orders, the group is itself its item collection, with header values carried
    /// alongside.
    /// </summary>
    public class OrderListGroup : List<mySalesOrder>
    {
        /// <summary>
        /// These four header values have private setters, so only the constructor sets them; the
        /// counters and flags below stay writable.
        /// </summary>
        public string PickNo { get; private set; }
        public string Customer { get; private set; }
        public string Country { get; private set; }
        public string CustNo { get; private set; }
        /// <summary>
        /// Total is taken as passed, not counted from the orders held.
        /// </summary>
        public int Total { get; set; }
        public int PickOrder { get; set; }
        public bool IsMulti { get; set; }
        public bool IsStarted { get; set; }
        public string PickingInfo { get; set; }
        /// <summary>
        /// The base List constructor copies orderslist, so later changes to that list don't reach
        /// the group, and null throws; country precedes custNo here.
        /// </summary>
        public OrderListGroup(string pickNo, string customer, string country, string custNo, int total, int pickOrder, bool isMulti, bool isStarted, string pickingInfo, List<mySalesOrder> orderslist) : base(orderslist)
        {
            PickNo = pickNo;
            Customer = customer;
            CustNo = custNo;
            Country = country;
            Total = total;
            PickOrder = pickOrder;
            IsMulti = isMulti;
            IsStarted = isStarted;
            PickingInfo = pickingInfo;
        }
    }
}
