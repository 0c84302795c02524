/// <summary>
/// The detail of an item pack over the store; a back press closes it (HomeUIController then
/// returns to the store).
/// </summary>
public class ItemPackDetailController : PackDetailController<ItemPackDetailController>
{
}
