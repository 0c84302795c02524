/// <summary>
/// A price in hard currency (gems) and soft currency (coins).
/// </summary>
public class Cost
{
	public int HardCurrency;

	public int SoftCurrency;

	public Cost(int hardCurrency, int softCurrency)
	{
		HardCurrency = hardCurrency;
		SoftCurrency = softCurrency;
	}
}
