/*
 * Drives the game headlessly to the store's moves tab and checks purchase outcomes. The first test
 * runs the whole script through HostRun and reads the captured screens. The second runs commands
 * itself so it can arrange a paying purchase before the tap, then compares the live powerup count
 * with the saved file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The store (J22): opened from the map, buying through the billing stand-in, which answers
/// unpaid unless the test's own call makes the next purchase pay.
/// </summary>
public class StoreTests
{
	/// <summary>
	/// Both tests begin with this script, which ends on the moves tab.
	/// </summary>
	static readonly string[] ToStore = { "wait 1", "tap Continue", "wait 7", "tap Play", "wait 14", "tap ButtonStore", "wait 1", "tap TabMoves", "wait 1" };

	[Fact]
	public void StoreShowsDefaultPricesAndAnUnpaidPurchaseGrantsNothing()
	{
		// Each "screen" adds one view: before buying, after the tap, and after reopening the
		// store.
		string output = HostRun.Run(HostRun.NewDataFolder(), ToStore.Concat(new[] { "screen", "tap StoreButton1", "wait 1", "screen",
			"wait 5", "tap ButtonStore", "wait 1", "tap TabMoves", "wait 1", "screen" }).ToArray());

		// Offline, the store shows only a connection message.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Assert.Contains("No network connection", output);
			return;
		}
		string[] views = HostRun.Views(output);
		Assert.Contains("window StoreMenu (top)", views[0]);
		Assert.Contains("button StoreButton1: 0.99 $", views[0]);
		Assert.Contains("button TabMoves: 0", views[0]);
		Assert.Contains("The purchase was / cancelled.", views[1]);
		Assert.Contains("button TabMoves: 0", views[2]);
		Assert.DoesNotContain("Error:", output);
	}

	[Fact]
	public void APurchaseThatPaysGrantsItsItemsAndSavesThem()
	{
		StringWriter log = new StringWriter();
		Commands.Start(HostRun.NewDataFolder(), log);
		foreach(string command in ToStore)
		{
			Commands.Run(command);
		}
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		// Read before buying, so the later check does not depend on the starting count.
		int before = PowerupManager.Instance.GetPowerupCount(Powerup.Types.AddMoves);

		// Must precede the tap, because it affects only the next purchase.
		InAppPurchaseAndroid.PayNext(true);
		Commands.Run("tap StoreButton1");
		Commands.Run("screen");

		Assert.Contains("Thank you for your / purchase!", log.ToString());
		int after = PowerupManager.Instance.GetPowerupCount(Powerup.Types.AddMoves);
		Assert.True(after > before);
		// Shows the grant also reached the save file.
		Assert.Equal(after, UserData.LoadSavefile(UserData.LOCAL_SAVE_FILE).GetPowerups()[(int)Powerup.Types.AddMoves]);
	}
}
