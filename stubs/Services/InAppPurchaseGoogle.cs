// Stand-in for the Google Play billing client; see StoreClientStandIn for what it leaves out.
public class InAppPurchaseGoogle : StoreClientStandIn
{
    protected override string StoreName
    {
        get { return "Google Play"; }
    }
}
