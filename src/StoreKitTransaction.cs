/// <summary>
/// Plain data holder with public fields and no validation. Strings stay null and quantity 0 until
/// assigned.
/// </summary>
public class StoreKitTransaction
{
	/// <summary>
	/// Identifies the purchased product. Corresponds to the value of the product identifier 
	/// property of the SKPayment object that was added to the payment queue
	/// </summary>
	public string productIdentifier;

	
	/// <summary>
	/// A string that is Base-64 encoded receipt data.
	/// </summary>
	public string base64EncodedTransactionReceipt;
	

	/// <summary>
	/// The number of items the user asked to purchase
	/// </summary>
	public int quantity;
}
