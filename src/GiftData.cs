/// <summary>
/// A gift waiting for the player: the item it gives.
/// </summary>
public class GiftData
{
	public string _productID;
}
