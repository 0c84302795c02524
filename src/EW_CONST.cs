/// <summary>
/// Fixed values of the build. Every server address points at this machine, where the room server
/// listens.
/// </summary>
public class EW_CONST
{
	public const string PRODUCT_ID = "action_rpg";

	public const string PHOTON_CONNECT_VERSION_LIVE = "1.0";

	public const string PHOTON_CONNECT_VERSION_STAGE = "1.0_stage";

	public const string PHOTON_SERVER_US = "127.0.0.1";

	public const string PHOTON_SERVER_EU = "127.0.0.1";

	public const string PHOTON_SERVER_ASIA = "127.0.0.1";
}
