// Stand-in for the publisher's other-games store: showing it only writes a log line.
using UnityEngine;

public static class ReferralStoreManager
{
	public static void Show()
	{
		Debug.Log("[ReferralStore] show");
	}
}
