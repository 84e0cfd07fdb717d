// Stand-in for the Amazon in-app purchasing client; see StoreClientStandIn for what it leaves out.
public class InAppPurchaseAmazon : StoreClientStandIn
{
    protected override string StoreName
    {
        get { return "Amazon"; }
    }
}
