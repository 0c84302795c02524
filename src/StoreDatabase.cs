/// <summary>
/// The store side of the item database (ItemDatabase.StoreDatabase); the store entries
/// themselves are StoreDataManager's.
/// </summary>
public class StoreDatabase
{
}
