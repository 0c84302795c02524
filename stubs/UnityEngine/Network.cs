// Stand-in for Unity's legacy networking (NetworkView): no peers here, since the game's co-op goes through Photon.
namespace UnityEngine
{
	public class NetworkView : Behaviour { }
}
