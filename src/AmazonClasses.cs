/*
 * Builds plain data objects from the Hashtables that an Amazon purchasing layer hands over,
 * reading each entry as a string. AmazonItem copies six product fields. AmazonReceipt copies type,
 * token and sku, and copies the two subscription dates only when the table has them. ToString
 * gives one line for logging.
 */
using UnityEngine;
using System.Collections;

public class AmazonItem
{
    public string description;
    public string type;
    public string price;
    public string sku;
    public string smallIconUrl;
    public string title;
    
    /// <summary>
    /// Every key read here must be present and non-null. The Hashtable indexer yields null for a
    /// missing key, and the ToString call on it then throws.
    /// </summary>
    public AmazonItem(Hashtable ht)
    {
        description = ht ["description"].ToString();
        type 		= ht ["type"].ToString ();
        price 		= ht ["price"].ToString ();
        sku = ht ["sku"].ToString ();
        smallIconUrl = ht ["smallIconUrl"].ToString ();
        title 		= ht ["title"].ToString ();
    }
    
    public override string ToString ()
    {
        return string.Format ("<AmazonItem> type: {0}, sku: {1}, price: {2}, title: {3}, description: {4}",
		                      type, sku, price, title, description );
    }
}



public class AmazonReceipt
{
    public string type;
    public string token;
    public string sku;
	public string subscriptionStartDate;
	public string subscriptionEndDate;
    
    public AmazonReceipt(Hashtable ht)
    {
        
        type 	= ht ["type"].ToString ();

        token 	= ht ["token"].ToString ();
        sku 	= ht ["sku"].ToString ();

		// The subscription dates are read only when their keys exist, so they stay null for
		// receipts that lack them.
		if (ht.ContainsKey("subscriptionStartDate") ) {
			subscriptionStartDate 	= ht ["subscriptionStartDate"].ToString ();
		}
		if (ht.ContainsKey("subscriptionEndDate") ) {
			subscriptionEndDate 	= ht ["subscriptionEndDate"].ToString ();
		}
    }
    
    public override string ToString ()
    {
        return string.Format ("<AmazonReceipt> type: {0}, token: {1}, sku: {2}", type, token, sku);
    }
}
