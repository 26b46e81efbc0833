using System.Collections.Generic;
using System.Threading.Tasks;
using NavWMS.Process;
using Xamarin.Forms;
namespace NavWMS.Pages
{
    public class ReceiptScanRef : ContentPage { public ReceiptScanRef(ref AppSetup s, bool p) { } public class Item { public string No; public string Description; public int Qty; } }
    public class ReceiptBin : ContentPage { public ReceiptBin(ref AppSetup s, ref ReceiptScanRef.Item i, bool p) { } }
    public static class Calc { public static Task<int> InputBox(INavigation n) => Task.FromResult(0); }
    public class ItemInfo : ContentPage { public ItemInfo(ref AppSetup s) { } }
    public class InventoryInfo : ContentPage { public InventoryInfo(ref AppSetup s) { } }
    public class ApproPickingInfo : ContentPage { public ApproPickingInfo(ref AppSetup s, string r, string q) { } }
    public class MoveItemTakeSetBin : ContentPage { public MoveItemTakeSetBin(ref AppSetup s, bool p) { } }
    public class MoveItemPutScanRef : ContentPage { public MoveItemPutScanRef(ref AppSetup s, bool p) { } public MoveItemPutScanRef(ref AppSetup s, bool p, string e, int q) { } }
    public class MoveShelfTakeSetBin : ContentPage { public MoveShelfTakeSetBin(ref AppSetup s) { } }
    public class Inventory : ContentPage { public Inventory(ref AppSetup s) { } }
    public class OutPassword : ContentPage { public OutPassword(ref AppSetup s) { } }
    public class OutItemTakeScanRef : ContentPage { public OutItemTakeScanRef(ref AppSetup s, bool p) { } }
    public class SalesOrder : ContentPage { public SalesOrder(ref AppSetup s, ref List<OrderListGroup> o) { } }
}
