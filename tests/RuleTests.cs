/*
 * Checks the game's rules one class at a time by driving the real code through the Play helpers.
 * Each test begins with Play.FreshStart, directly or through Play.Start or Play.Playing, so prefs,
 * engine objects and Controller's init flag start empty. It then calls the rule methods and moves
 * simulated time on with Host.Wait. Private fields are read and written by reflection through
 * Play.Field and Play.SetField. Tests share static state such as Controller, KTPlayerPrefs, Time
 * and the captured Console output, and the assembly turns parallel test runs off.
 */
using System.Linq;
using Constants;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, grouped by the class that holds them.</summary>
public class ControllerRules
{
	[Fact]
	public void PointsAreCappedAtTenAndPricesKeepDoubling()
	{
		Play.FreshStart();
		Controller.Init();
		// Twelve upgrades go past the cap: points stop at 10, but the price keeps doubling from
		// 100 on every call, so it reaches 100 << 12 = 409600.
		for (int i = 0; i < 12; i++)
			Controller.UpdateStamina();
		Assert.Equal(10, Controller.GetStaminaPoints());
		Assert.Equal(100 << 12, Controller.GetStaminaUpgradePrice());
	}

	[Fact]
	public void RewardVideoValueStepsUpToAThousandAndStays()
	{
		Play.FreshStart();
		Controller.Init();
		var seen = new int[8];
		for (int i = 0; i < seen.Length; i++)
		{
			seen[i] = Controller.GetRewardVideoValue();
			Controller.UpdateRewardVideoValue();
		}
		// The value doubles once, from 100 to 200, then rises by 200 per call until it holds at
		// 1000.
		Assert.Equal(new[] { 100, 200, 400, 600, 800, 1000, 1000, 1000 }, seen);
	}

	[Fact]
	public void UnlockAndStarsShareOneAdventureSlot()
	{
		Play.FreshStart();
		Assert.True(Controller.IsAdventureUnlocked(1));
		Assert.False(Controller.IsAdventureUnlocked(2));
		// -1 below means unlocked but with no stars earned yet.
		Controller.UnlockAdventure(2);
		Assert.True(Controller.IsAdventureUnlocked(2));
		Assert.Equal(-1, Controller.GetLevelStars(2));
		Controller.SetAdventureStars(2, 3);
		// Unlocking again after stars were set leaves the 3 in place, so unlock and stars read the
		// same stored slot.
		Controller.UnlockAdventure(2);
		Assert.Equal(3, Controller.GetLevelStars(2));
	}

	[Fact]
	public void FirstRunSeedingHappensOnce()
	{
		Play.FreshStart();
		Controller.Init();
		Controller.UpdateSpeed();
		// Clearing the static flag makes the next Init run as a new process would. The 17 and 200
		// left by one UpdateSpeed survive, so seeding is skipped once data exists.
		Play.ForgetInit();
		Controller.Init();
		Assert.Equal(17, Controller.GetSpeed());
		Assert.Equal(200, Controller.GetSpeedUpgradePrice());
	}
}

public class KTPlayerPrefsRules
{
	[Fact]
	public void IntsAreStoredUnderAHashedKeyWithACheckValue()
	{
		Play.FreshStart();
		KTPlayerPrefs.SetInt("level", 7);
		// The stored key is the name's hash code followed by the name. The value is the int's hash
		// code, then "$", then the int. The plain key stays empty.
		Assert.Equal(7.GetHashCode() + "$7", PlayerPrefs.GetString("level".GetHashCode() + "level"));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("level"));
		Assert.Equal(7, KTPlayerPrefs.GetInt("level"));
	}

	[Fact]
	public void MissingOrUnparsableIntsReadZero()
	{
		Play.FreshStart();
		Assert.Equal(0, KTPlayerPrefs.GetInt("nothing"));
		// A value with no "$", and one whose part after "$" is not a number, both read as 0, the
		// same as a missing key.
		PlayerPrefs.SetString("bad".GetHashCode() + "bad", "12");
		Assert.Equal(0, KTPlayerPrefs.GetInt("bad"));
		PlayerPrefs.SetString("bad".GetHashCode() + "bad", "1$x");
		Assert.Equal(0, KTPlayerPrefs.GetInt("bad"));
	}

	[Fact]
	public void StringsArePlainAndResetClearsAll()
	{
		Play.FreshStart();
		KTPlayerPrefs.SetString("name", "value");
		KTPlayerPrefs.SetInt("n", 3);
		Assert.Equal("value", PlayerPrefs.GetString("name"));
		// Reset clears plain strings and check-valued ints alike.
		KTPlayerPrefs.Reset();
		Assert.Equal(string.Empty, KTPlayerPrefs.GetString("name"));
		Assert.Equal(0, KTPlayerPrefs.GetInt("n"));
	}
}

public class GameControllerRules
{
	[Fact]
	public void AdventureGoalsStopAtZeroAndEndOnlyWhenAllAreZero()
	{
		Host h = Play.Start();
		Controller.UnlockAdventure(7);
		h.Run("new adventure 7");
		h.Wait(2);
		h.Run("play");
		GameController gc = h.game.controller;
		for (int i = 0; i < 3; i++)
			gc.UpdateData(10, EnemyType.kEnemyClownFish, ExtraType.kPlayerNone);
		gc.UpdateData(10, EnemyType.kEnemyShark, ExtraType.kPlayerNone);
		Assert.True(gc.CanInteract);
		gc.UpdateData(10, EnemyType.kEnemySeaHorse, ExtraType.kPlayerNone);
		Assert.Equal("Adventure Complete", gc.adventuresPanel.titleLabel.text);
	}

	[Fact]
	public void BattleIsWonOnTheExactCountAndGameOverComesOnce()
	{
		Host h = Play.Playing("battle");
		GameController gc = h.game.controller;
		// Three kills end a battle with a win.
		for (int i = 0; i < 3; i++)
			gc.UpdateData(10);
		Assert.Equal("You Won!", gc.gameOverLabel.text);
		// The label is cleared so that a second game over would show. A further kill and lethal
		// damage must not write to it again or start the "lose" clip.
		gc.gameOverLabel.text = string.Empty;
		gc.UpdateData(10);
		gc.ApplyPlayerDamage(1000);
		h.Wait(0.1f);
		Assert.Equal(string.Empty, gc.gameOverLabel.text);
		Assert.False(Play.SoundPlaying(h, "lose"));
	}

	[Fact]
	public void ACompletedAdventureIsNotFailedByStaminaRunningOut()
	{
		Host h = Play.Playing("adventure 1");
		h.Run("play");
		GameController gc = h.game.controller;
		// Two pufferfish complete adventure 1. The stamina drain that follows must neither replace
		// the completion title nor change currency.
		gc.UpdateData(10, EnemyType.kEnemyPufferFish, ExtraType.kPlayerNone);
		gc.UpdateData(10, EnemyType.kEnemyPufferFish, ExtraType.kPlayerNone);
		int currency = Controller.GetCurrency();
		gc.ApplyPlayerDamage(1000);
		h.Wait(0.1f);
		Assert.Equal("Adventure Complete", gc.adventuresPanel.titleLabel.text);
		Assert.Equal(currency, Controller.GetCurrency());
	}

	[Fact]
	public void HelpLabelFollowsTheHelpState()
	{
		Host h = Play.Playing();
		GameController gc = h.game.controller;
		// With no enemy near, asking for help shows no label.
		gc.AskForHelp();
		Assert.False(gc.helpLabel.gameObject.activeSelf);
		Play.Near(h, "turtle", 8);
		// A turtle 8 units ahead with no family unlocked gives the no-family text. The 2.1 second
		// wait shows that the text hides itself after about two seconds.
		gc.AskForHelp();
		Assert.Equal("You don't have any Family yet", gc.helpLabel.text);
		h.Wait(2.1f);
		Assert.False(gc.helpLabel.gameObject.activeSelf);
	}

	[Fact]
	public void PauseStopsTimeAndInvokes()
	{
		Host h = Play.Playing();
		Play.Near(h, "clownfish", 20);
		h.Run("help");
		// Pause sets timeScale to 0, so the 3 second wait does not hide the label. After resume,
		// 2.1 seconds of scaled time do.
		h.Run("pause");
		h.Wait(3);
		Assert.True(h.game.controller.helpLabel.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		h.Run("resume");
		h.Wait(2.1f);
		Assert.False(h.game.controller.helpLabel.gameObject.activeSelf);
	}

	[Fact]
	public void OnMobileTheMessagePanelComesFirst()
	{
		// On a mobile platform the message panel is up and input is blocked at 2 seconds in, and
		// both are cleared by 6 seconds.
		Host h = Play.Start("new free", RuntimePlatform.Android);
		h.Wait(2);
		Assert.True(h.game.controller.messagePanel.activeSelf);
		Assert.False(h.game.controller.CanInteract);
		h.Wait(4);
		Assert.False(h.game.controller.messagePanel.activeSelf);
		Assert.True(h.game.controller.CanInteract);
	}
}

public class EnemyRules
{
	[Fact]
	public void DamageToTheDeadIsIgnoredAndTheBarTurnsRedWhenLow()
	{
		Host h = Play.Playing();
		Enemy e = Play.Near(h, "turtle", 30);
		var bar = e.energyBar.GetComponent<EnergyBarToolkit.FilledRenderer3D>();
		// 64 damage leaves the bar green and one more point turns it red.
		e.ApplyDamage(64);
		Assert.Equal(Color.green, bar.textureBarColor);
		e.ApplyDamage(1);
		Assert.Equal(Color.red, bar.textureBarColor);
		// ApplyDamage returns true only for the killing hit. The second call on the dead enemy
		// pays nothing, so currency is 50 and kills stay at 1.
		Assert.True(e.ApplyDamage(100));
		Assert.False(e.ApplyDamage(100));
		Assert.Equal(50, Controller.GetCurrency());
		Assert.Equal(1, Controller.GetTotalKills());
	}

	[Fact]
	public void OnlyTheDeadAreRemovedAndOutOfBoundsAreRemovedWithoutReward()
	{
		Host h = Play.Playing();
		Enemy e = Play.Near(h, "clownfish", 30);
		// Remove on a living enemy leaves it active.
		e.Remove();
		Assert.True(e.gameObject.activeSelf);
		e.transform.position = new Vector3(600, 53, 0);
		// An enemy moved out of bounds is freed back to the pool within 5.1 seconds and pays no
		// currency.
		h.Wait(5.1f);
		Assert.False(e.gameObject.activeSelf);
		Assert.True(e.IsFree());
		Assert.Equal(0, Controller.GetCurrency());
	}

	[Fact]
	public void TriggerEnemiesAreProvokedAgainWhenThePlayerGetsAway()
	{
		Host h = Play.Playing();
		Enemy guard = h.game.places[0].smallEnemies[0];
		KTPlayer p = h.game.player;
		guard.rigidbody.isKinematic = false;
		// The guard is made non-kinematic and provoked, then the player is put close to it, which
		// turns it to attacking.
		guard.Provoked(true);
		p.transform.position = guard.transform.position + new Vector3(0, -2.47f, -6);
		h.Wait(0.1f);
		Assert.Equal(EnemyState.kEnemyAttacking, guard.State);
		// With the player moved back to the origin, the guard runs and cannot be provoked for the
		// moment.
		p.transform.position = new Vector3(0, p.transform.position.y, 0);
		h.Wait(0.1f);
		Assert.Equal(EnemyState.kEnemyRunning, guard.State);
		Assert.False(guard.CanProvoke());
	}

	[Fact]
	public void ABossTurningRoundToChaseFromBehindStaysLevel()
	{
		Host h = Play.Playing();
		KTPlayer p = h.game.player;
		p.transform.position = new Vector3(0, p.transform.position.y, 60);
		p.transform.rotation = Quaternion.identity;
		// Stick input for 0.9 seconds moves the player away from z 60. The orca is then expected
		// to be attacking at WaterLevel + 3, to one decimal place.
		h.Run("stick 0 1");
		h.Wait(0.9f);
		h.Run("stick off");
		Enemy orca = h.game.places[0].bigEnemy;
		h.Wait(3);
		Assert.Equal(EnemyState.kEnemyAttacking, orca.State);
		Assert.Equal(Scenes.WaterLevel + 3, orca.transform.position.y, 1);
	}
}

public class EnemyGeneratorRules
{
	[Fact]
	public void AWaveIsOneWhenFewerThanSixPlacesAreLeft()
	{
		Host h = Play.Playing(calm: false);
		EnemyGenerator g = h.game.generator;
		// Starting from 30, waves over 5 seconds add exactly one enemy. From 34 they add none.
		Play.SetField(g, "totalEnemies", 30);
		h.Wait(5);
		Assert.Equal(31, Play.Field<int>(g, "totalEnemies"));
		Play.SetField(g, "totalEnemies", 34);
		h.Wait(5);
		Assert.Equal(34, Play.Field<int>(g, "totalEnemies"));
	}

	[Fact]
	public void PooledEnemiesAreResetAndOthersDestroyed()
	{
		Host h = Play.Playing();
		Enemy pooled = Play.Near(h, "shark", 30);
		// The clone is marked kExtraNone and added to the generator's private list, so
		// ReduceEnemies treats it as a non-pool enemy.
		Enemy other = Object.Instantiate(pooled) as Enemy;
		other.extra = ExtraType.kExtraNone;
		Play.Field<System.Collections.Generic.List<Enemy>>(h.game.generator, "enemyList").Add(other);
		GameObject otherObject = other.gameObject;
		h.game.generator.ReduceEnemies(pooled);
		h.game.generator.ReduceEnemies(other);
		h.Wait(0.1f);
		Assert.True(pooled.IsFree());
		Assert.False(pooled.gameObject.activeSelf);
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(otherObject == null);
	}
}

public class KTPlayerRules
{
	[Fact]
	public void TheDeadStayDead()
	{
		Host h = Play.Playing();
		KTPlayer p = h.game.player;
		// After Die, move, idle and attack calls leave the state as dead, and calling family
		// returns kHelpNoEnemy.
		p.Die();
		p.Move(new Vector2(0, 100), PlayerState.kPlayerRunning);
		p.BecomeIdle(true);
		p.Attack();
		Assert.Equal(PlayerState.kPlayerDead, p.State);
		Assert.False(p.CanTakeDamage());
		Assert.Equal(HelpState.kHelpNoEnemy, p.CallFamilyMembers());
	}

	[Fact]
	public void AnAttackRefusedMidAttackDoesNothing()
	{
		Host h = Play.Playing();
		Enemy e = Play.Near(h, "turtle", 5);
		// The second Attack comes while the first is still running and is refused, so the turtle
		// takes one hit and is left at 80.
		h.game.player.Attack();
		h.game.player.Attack();
		Assert.Equal(80, e.energyBar.valueCurrent);
	}

	[Fact]
	public void APlayerCrossingBetweenWaterPiecesStillMeetsWhatIsOnTheWater()
	{
		Host h = Play.Playing();
		KTPlayer p = h.game.player;
		p.transform.position = new Vector3(0, p.transform.position.y, 60);
		// Facing back from z 60 and moving for 1.8 seconds takes the player across to where family
		// member 4 is met and unlocked.
		p.transform.rotation = Quaternion.Euler(0, 180, 0);
		h.Run("stick 0 1");
		h.Wait(1.8f);
		Assert.True(Controller.IsFamilyMemberUnlocked(4));
	}
}

public class FamilyMemberRules
{
	[Fact]
	public void AMemberIsUnlockedOnceAndHelpsOnlyWhenUnlocked()
	{
		Host h = Play.Playing();
		FamilyMember locked = h.game.family[1];
		Play.Near(h, "turtle", 8);
		// No family member is unlocked yet, so a call with a turtle near returns kHelpNoFamily.
		Assert.Equal(HelpState.kHelpNoFamily, h.game.player.CallFamilyMembers());
		Assert.False(locked.IsHelping);

		FamilyMember member = h.game.family[0];
		KTPlayer p = h.game.player;
		Vector3 at = p.transform.position;
		// Standing 3 units from the member briefly unlocks it. After 3 seconds away it can help.
		p.transform.position = member.transform.position + new Vector3(0, 0, -3);
		h.Wait(0.1f);
		p.transform.position = at;
		h.Wait(3);
		Assert.True(member.CanHelp);
		Assert.False(h.game.controller.msgLabel.gameObject.activeSelf);
		// Coming back to an unlocked member shows no message and plays no speech.
		p.transform.position = member.transform.position + new Vector3(0, 0, -3);
		h.Wait(0.1f);
		Assert.False(h.game.controller.msgLabel.gameObject.activeSelf);
		Assert.False(member.speakSource.isPlaying);
	}

	[Fact]
	public void ADeadEnemyInTheWayHomeIsPassedAndAReturnOutlivesItsTarget()
	{
		Host h = Play.Playing();
		FamilyMember member = h.game.family[0];
		KTPlayer p = h.game.player;
		p.transform.position = member.transform.position + new Vector3(0, 0, -3);
		h.Wait(0.5f);
		p.transform.position = member.transform.position + new Vector3(0, 0, 12);
		p.transform.rotation = Quaternion.Euler(0, 180, 0);
		// A shark is killed and placed 3.5 units in front of the member. The member must pass it,
		// reach idle and end within 2 units of home.
		Enemy dead = Play.Near(h, "shark", 8);
		dead.ApplyDamage(1000);
		dead.transform.position = member.transform.position + member.transform.forward * 3.5f;
		h.Wait(0.1f);
		Assert.Equal(FamilyMemberState.kFamilyMemberRunningBack, Play.Field<FamilyMemberState>(member, "state"));
		h.Wait(3);
		Assert.Equal(FamilyMemberState.kFamilyMemberIdle, Play.Field<FamilyMemberState>(member, "state"));
		Assert.True(Vector3.Distance(member.transform.position, member.homeTransform.position) < 2);

		p.transform.position = new Vector3(0, p.transform.position.y, 0);
		p.transform.rotation = Quaternion.identity;
		Enemy shark = Play.Near(h, "shark", 8);
		h.Run("help");
		h.Wait(5);
		Assert.Equal(EnemyState.kEnemyDead, shark.State);
		// The helped-against shark is already dead, yet ReturnBack still brings the member home.
		member.ReturnBack();
		h.Wait(3);
		Assert.True(Vector3.Distance(member.transform.position, member.homeTransform.position) < 2);
	}
}

public class AdManagerRules
{
	[Fact]
	public void NoInterstitialInTheProVersionOrOffMobile()
	{
		// Neither call below shows an interstitial: the first is in the pro version, the second is
		// off mobile. Play.Count finds one "interstitial shown" line in the whole captured output.
		Host h = Play.Start(null, RuntimePlatform.Android);
		h.Wait(0.2f);
		Controller.isProVersion = true;
		AdManager.ShowInterstitial();
		h.Wait(0.2f);
		Application.platform = RuntimePlatform.LinuxPlayer;
		Controller.isProVersion = false;
		AdManager.ShowInterstitial();
		h.Wait(0.2f);
		Assert.Equal(1, Play.Count("interstitial shown"));
	}

	[Fact]
	public void TheRewardGoesOnlyToTheOneRegisteredHandler()
	{
		Play.FreshStart();
		int first = 0, second = 0;
		AdManager.RegisterRewardVideoCompletion(() => first++);
		// The second registration replaces the first handler. After unregistering, GiveAward
		// reaches neither handler.
		AdManager.RegisterRewardVideoCompletion(() => second++);
		AdManager.GiveAward();
		Assert.Equal(0, first);
		Assert.Equal(1, second);
		AdManager.UnRegisterRewardVideoCompletion();
		AdManager.GiveAward();
		Assert.Equal(1, second);
	}
}

public class SceneScriptRules
{
	/// <summary>
	/// Sets the rain count with count calls, builds an inactive Effects object holding one rain and
	/// one snow object, activates it for one frame, and returns the rain and snow active states.
	/// </summary>
	private static bool[] Weather(int count)
	{
		Play.FreshStart();
		for (int i = 0; i < count; i++)
			Controller.SetRainCount();
		var g = new GameObject("Effects");
		g.SetActive(false);
		EffectsHandler e = g.AddComponent<EffectsHandler>();
		e.rainEffects = new[] { new GameObject("Rain") };
		e.snowEffects = new[] { new GameObject("Snow") };
		e.rainEffects[0].SetActive(false);
		e.snowEffects[0].SetActive(false);
		g.SetActive(true);
		Engine.Frame(0.02f);
		return new[] { e.rainEffects[0].activeSelf, e.snowEffects[0].activeSelf };
	}

	[Fact]
	public void RainEveryFifthStartSnowEverySixthAndRainWhenBoth()
	{
		// Rain comes on at a count of 5, snow at 6, and at 30, a multiple of both, rain wins.
		Assert.Equal(new[] { false, false }, Weather(0));
		Assert.Equal(new[] { true, false }, Weather(5));
		Assert.Equal(new[] { false, true }, Weather(6));
		Assert.Equal(new[] { true, false }, Weather(30));
	}

	[Fact]
	public void LevelButtonShowsLockOrEarnedStars()
	{
		Host h = Play.Start();
		LevelButton b = h.menu.levels[3];
		// A locked button shows the lock and no stars. An unlocked button with 2 stars shows two
		// "Star" sprites and one background.
		b.Init(4, false, 0);
		Assert.True(b.lockSprite.gameObject.activeSelf);
		Assert.All(b.starSprites, s => Assert.False(s.gameObject.activeSelf));
		b = h.menu.levels[4];
		b.Init(5, true, 2);
		Assert.False(b.lockSprite.gameObject.activeSelf);
		Assert.Equal(new[] { "Star", "Star", "Star_Background" }, b.starSprites.Select(s => s.spriteName));
	}

	[Fact]
	public void SliderEmptiesOnce()
	{
		Play.FreshStart();
		var g = new GameObject("Bar");
		g.AddComponent<UISlider>();
		KTSlider slider = g.AddComponent<KTSlider>();
		int empty = 0;
		slider.SliderEmpty += () => empty++;
		slider.Init(1);
		// With Init(1) and a 0.6 second step, the slider runs out within the four updates, and
		// SliderEmpty must fire only once.
		Time.deltaTime = 0.6f;
		for (int i = 0; i < 4; i++)
			slider.UpdateSlider();
		Assert.Equal(1, empty);
	}
}

public class HostRules
{
	[Fact]
	public void ButtonsAndKeysDoNothingWhileTheyCannotBePressed()
	{
		Host h = Play.Playing("adventure 1");
		Enemy e = Play.Near(h, "turtle", 5);
		// Before play in adventure mode, attack, resume and the key command change nothing. A
		// second play keeps adventure 1 and leaves the game interactive.
		h.Run("attack");
		h.Run("resume");
		h.Run("keys 1");
		Assert.Equal(e.maxHealth, e.energyBar.valueCurrent);
		Assert.False(h.game.controller.HasGameStarted);
		Assert.Equal(0f, Input.GetAxis("Horizontal"));
		h.Run("play");
		h.Run("play");
		Assert.Equal(1, Controller.adventureNumber);
		Assert.True(h.game.controller.CanInteract);
	}

	[Fact]
	public void AFullStatIsNotSoldAndResetEndsTheSession()
	{
		Host h = Play.Start();
		// Nine UpdateSpeed calls fill the stat, so the upgrade below takes no currency.
		for (int i = 0; i < 9; i++)
			Controller.UpdateSpeed();
		Controller.UpdateCurrency(100000);
		h.Run("upgrade speed");
		Assert.Equal(100000, Controller.GetCurrency());
		// Run returns false for reset, and currency is back to 0 afterwards.
		Assert.False(h.Run("reset"));
		Assert.Equal(0, Controller.GetCurrency());
	}
}
