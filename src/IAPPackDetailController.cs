/// <summary>
/// The detail of an in-app pack over the store; a back press closes it.
/// </summary>
public class IAPPackDetailController : PackDetailController<IAPPackDetailController>
{
}
