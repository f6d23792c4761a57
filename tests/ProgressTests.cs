using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgressTests
{
	/// <summary>A fresh start: no objects, an empty prefs file, Controller not yet initialised.</summary>
	internal static void FreshStart()
	{
		Engine.Reset();
		Engine.PrefsPath = Path.GetTempFileName();
		KTPlayerPrefs.Reset();
		typeof(Controller).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	[Fact]
	public void SeedsFirstRunAndUpgradeRaisesStatAndDoublesPrice()
	{
		FreshStart();
		Controller.Init();
		Assert.Equal(20, Controller.GetStrength());
		Assert.Equal(100, Controller.GetStrengthUpgradePrice());
		Assert.Equal(100, Controller.GetRewardVideoValue());

		Controller.UpdateStrength();

		Assert.Equal(26, Controller.GetStrength());
		Assert.Equal(200, Controller.GetStrengthUpgradePrice());
		Assert.Equal(2, Controller.GetStrengthPoints());
		// Read back from the file, as the next run would.
		Engine.PrefsPath = Engine.PrefsPath;
		Assert.Equal(26, KTPlayerPrefs.GetInt("Sqwedas"));
	}
}
