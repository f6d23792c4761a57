using System.Linq;
using Constants;
using UnityEngine;
using Xunit;

/// <summary>One test a job, from the start as a player plays it.</summary>
public class JobTests
{
	[Fact]
	public void StartsWithLoadingPanelThenIntroCameraThenPlay()
	{
		Host h = Play.Start("new free");
		GameController gc = h.game.controller;
		Assert.True(gc.loadingPanel.activeSelf);
		Assert.False(gc.CanInteract);
		// The loading panel must be gone and input allowed within 1.2 s. The intro camera runs 0.6
		// s later and has settled exactly on its target 7.5 s after that.
		h.Wait(1.2f);
		Assert.False(gc.loadingPanel.activeSelf);
		Assert.True(gc.CanInteract);
		h.Wait(0.6f);
		Assert.True(h.game.camera.enabled);
		h.Wait(7.5f);
		Assert.Equal(h.game.camera.targetPos, h.game.camera.transform.localPosition);
		// A free game begins with ordinary enemies (extra kPlayerNone) already active.
		Assert.Contains(h.Enemies(), e => e.extra == ExtraType.kPlayerNone && e.gameObject.activeSelf);
	}

	[Fact]
	public void JoystickAndKeysWalkRunTurnAndIdleOnWaterAndTerrain()
	{
		Host h = Play.Playing();
		KTPlayer p = h.game.player;
		Vector3 start = p.transform.position;
		h.Run("stick 0 1");
		h.Wait(0.5f);
		Assert.Equal(PlayerState.kPlayerRunning, p.State);
		// Over 20 units in 0.5 s means running covers more than 40 units a second.
		Assert.True(Vector3.Distance(start, p.transform.position) > 20);
		// There is no wait between commands, so each state change must happen within the command
		// itself.
		h.Run("stick 0 0.3");
		Assert.Equal(PlayerState.kPlayerWalking, p.State);
		h.Run("stick off");
		Assert.Equal(PlayerState.kPlayerIdle, p.State);

		float heading = p.transform.eulerAngles.y;
		h.Run("keys 1 0");
		h.Wait(0.5f);
		Assert.Equal(PlayerState.kPlayerWalking, p.State);
		// Repeat folds the change into [0, 360), so a small turn the other way also passes, as a
		// value near 360.
		Assert.True(Mathf.Abs(Mathf.Repeat(p.transform.eulerAngles.y - heading, 360f)) > 10);
		h.Run("keys 0 1");
		Assert.Equal(PlayerState.kPlayerRunning, p.State);
		h.Run("keys 0 0");
		Assert.Equal(PlayerState.kPlayerIdle, p.State);

		p.transform.position = new Vector3(60, p.transform.position.y, 60);
		h.Wait(1);
		// The model's local height shows what is underneath: above 0.9 at (60, 60) and below 0.1
		// at the origin. A second lets it settle.
		Assert.True(p.model.transform.localPosition.y > 0.9f);
		p.transform.position = new Vector3(0, p.transform.position.y, 0);
		h.Wait(1);
		Assert.True(p.model.transform.localPosition.y < 0.1f);
	}

	[Fact]
	public void AttacksAlternateAndHitEveryEnemyWithinTen()
	{
		Host h = Play.Playing();
		Enemy near = Play.Near(h, "shark", 5);
		Enemy side = Play.Near(h, "stingray", 0, 8);
		Enemy far = Play.Near(h, "turtle", 20);
		h.Run("attack");
		// One attack drops both enemies within ten to 60; the turtle at 20 is out of reach and
		// keeps 100.
		Assert.Equal(60, near.energyBar.valueCurrent);
		Assert.Equal(60, side.energyBar.valueCurrent);
		Assert.Equal(100, far.energyBar.valueCurrent);
		Assert.True(Play.SoundPlaying(h, "bite"));
		string first = h.game.player.model.animation.Playing;
		// 0.7 s lets the first attack end, and the second must play another animation.
		h.Wait(0.7f);
		h.Run("attack");
		Assert.NotEqual(first, h.game.player.model.animation.Playing);
		Assert.StartsWith("attack", first);
	}

	[Fact]
	public void WavesOfPooledEnemiesArePlacedOnWaterEveryFiveSeconds()
	{
		Host h = Play.Playing(calm: false);
		int placed = Play.Field<int>(h.game.generator, "totalEnemies");
		// Each wave places 3 to 5 enemies, and the next wave comes 5 s later.
		Assert.InRange(placed, 3, 5);
		h.Wait(5);
		Assert.InRange(Play.Field<int>(h.game.generator, "totalEnemies") - placed, 3, 5);
		foreach (Enemy e in h.Enemies().Where(e => e.extra == ExtraType.kPlayerNone && e.gameObject.activeSelf && e.State == EnemyState.kEnemyIdle))
			Assert.True(Mathf.Abs(e.transform.position.y - 53) < 0.5f || e.type == EnemyType.kEnemySeaGull, e.name);
	}

	[Fact]
	public void EnemiesAreProvokedChaseAttackSteerAndTurnSafe()
	{
		Host h = Play.Playing();
		Enemy shark = Play.Near(h, "shark", 20);
		h.Wait(0.1f);
		Assert.Equal(EnemyState.kEnemyRunning, shark.State);
		Assert.False(shark.IsSafe);
		float stamina = Play.Stamina(h);
		h.Wait(4);
		Assert.Equal(EnemyState.kEnemyAttacking, shark.State);
		// The drain alone takes about 4 over 4 s (see the stamina test), so a drop above 6 needs
		// the shark's bites.
		Assert.True(stamina - Play.Stamina(h) > 6);

		h.game.player.transform.position += new Vector3(0, 0, 60);
		h.Wait(0.1f);
		// Moving the player 60 away must calm the shark within 0.1 s.
		Assert.Equal(EnemyState.kEnemyIdle, shark.State);

		shark.Provoked(true);
		Enemy block = Play.Near(h, "clownfish", 0);
		// A clownfish 3 units straight ahead of the shark must turn it; removing the clownfish
		// lets the shark run again.
		block.transform.position = shark.transform.TransformPoint(new Vector3(0, 0, 3));
		h.Wait(0.05f);
		Assert.Equal(EnemyState.kEnemyChangingDirection, shark.State);
		block.gameObject.SetActive(false);
		h.Wait(0.05f);
		Assert.Equal(EnemyState.kEnemyRunning, shark.State);
	}

	[Fact]
	public void EnemiesBleedDiePayAndGoBackToThePoolOffScreen()
	{
		Host h = Play.Playing();
		Enemy shark = Play.Near(h, "shark", 6);
		h.Wait(0.1f);
		shark.ApplyDamage(20);
		// 20 damage shows blood that clears within 1.1 s.
		Assert.True(shark.bloodEffect.activeSelf);
		h.Wait(1.1f);
		Assert.False(shark.bloodEffect.activeSelf);
		// 20 + 60 = 80 damage kills the shark, and ApplyDamage returns true on the killing blow.
		Assert.True(shark.ApplyDamage(60));
		Assert.Equal(EnemyState.kEnemyDead, shark.State);
		Assert.Equal("death", shark.animation.Playing);
		// A shark pays 60 and its kill is counted under 8; the label shows the new total.
		Assert.Equal(60, Controller.GetCurrency());
		Assert.Equal(1, Controller.GetKills(8));
		Assert.Equal("60", h.game.controller.currencyLabel.text);

		Transform p = h.game.player.transform;
		// 30 along the player's forward from the shark leaves the shark behind the player, which
		// must send it back to the pool.
		p.position = new Vector3(shark.transform.position.x, p.position.y, shark.transform.position.z) + p.forward * 30;
		h.Wait(0.1f);
		Assert.True(shark.IsFree());
		Assert.False(shark.gameObject.activeSelf);
	}

	[Fact]
	public void BossPlacesWakeTheirEnemiesAndABeatenBossIsUnlocked()
	{
		Host h = Play.Playing();
		EnemyCreatorPlace orca = h.game.places[0];
		KTPlayer p = h.game.player;
		// At 35 units the place wakes only its small enemies; 20 closer, at 15, the boss wakes
		// too.
		p.transform.position = new Vector3(orca.transform.position.x, p.transform.position.y, orca.transform.position.z - 35);
		h.Wait(0.1f);
		Assert.All(orca.smallEnemies, e => Assert.NotEqual(EnemyState.kEnemyIdle, e.State));
		Assert.Equal(EnemyState.kEnemyIdle, orca.bigEnemy.State);
		p.transform.position += new Vector3(0, 0, 20);
		h.Wait(0.1f);
		Assert.NotEqual(EnemyState.kEnemyIdle, orca.bigEnemy.State);

		orca.bigEnemy.ApplyDamage(1000);
		Assert.True(Controller.IsOrcaBossUnlocked());
		Assert.Equal("You beat a Boss!!", h.game.controller.msgLabel.text);
		Assert.True(Play.SoundPlaying(h, "boss"));
	}

	[Fact]
	public void TouchingAFamilyMemberUnlocksItAndHelpSendsItAtTheNearestEnemy()
	{
		Host h = Play.Playing();
		KTPlayer p = h.game.player;
		FamilyMember member = h.game.family[0];
		p.transform.position = member.transform.position + new Vector3(0, 0, -3);
		h.Wait(0.1f);
		// family[0] is member 1 in the saved progress.
		Assert.True(Controller.IsFamilyMemberUnlocked(1));
		Assert.True(member.CanHelp);
		Assert.Equal("You found a\nfamily member!!", h.game.controller.msgLabel.text);
		// Within 3 s the member has settled back to idle.
		h.Wait(3);
		Assert.Equal(FamilyMemberState.kFamilyMemberIdle, Play.Field<FamilyMemberState>(member, "state"));

		// At the origin facing +z, the shark at 8 is the nearest enemy to send the member after.
		p.transform.position = Vector3.zero + new Vector3(0, p.transform.position.y, 0);
		p.transform.rotation = Quaternion.identity;
		Enemy shark = Play.Near(h, "shark", 8);
		h.Run("help");
		Assert.Equal(FamilyMemberState.kFamilyMemberRunning, Play.Field<FamilyMemberState>(member, "state"));
		Assert.Equal("Help is on the Way", h.game.controller.helpLabel.text);
		h.Wait(5);
		Assert.Equal(EnemyState.kEnemyDead, shark.State);
	}

	[Fact]
	public void StaminaRunsDownDamageShortensItAndEmptyEndsTheGame()
	{
		Host h = Play.Playing();
		float stamina = Play.Stamina(h);
		h.Wait(2);
		// Stamina drains about one a second, so 2 s takes 1.9 to 2.1.
		Assert.InRange(stamina - Play.Stamina(h), 1.9f, 2.1f);
		stamina = Play.Stamina(h);
		h.game.controller.ApplyPlayerDamage(10);
		// Damage comes straight off stamina, to three decimals.
		Assert.Equal(stamina - 10, Play.Stamina(h), 3);
		h.game.controller.ApplyPlayerDamage(1000);
		h.Wait(0.1f);
		Assert.Equal(PlayerState.kPlayerDead, h.game.player.State);
		Assert.True(h.game.controller.gameOverPanel.activeSelf);
		Assert.False(h.game.controller.CanInteract);
	}

	[Fact]
	public void BattleIsWonAfterTheSetKillsAndLostWhenStaminaEnds()
	{
		Host h = Play.Playing("battle");
		Enemy[] guards = h.game.places.SelectMany(p => p.smallEnemies).Take(3).ToArray();
		guards[0].ApplyDamage(1000);
		guards[1].ApplyDamage(1000);
		Assert.False(h.game.controller.gameOverPanel.activeSelf);
		guards[2].ApplyDamage(1000);
		// The third kill wins the battle at once, with no wait.
		Assert.True(h.game.controller.gameOverPanel.activeSelf);
		Assert.Equal("You Won!", h.game.controller.gameOverLabel.text);
		Assert.True(Play.SoundPlaying(h, "win"));

		h.Run("restart");
		h.Wait(9);
		h.game.controller.ApplyPlayerDamage(1000);
		h.Wait(0.1f);
		Assert.Equal("You Lost, Try Again", h.game.controller.gameOverLabel.text);
		Assert.True(Play.SoundPlaying(h, "lose"));
	}

	[Fact]
	public void AdventureIsCompletedByItsKillsThenTheNextOneStarts()
	{
		Host h = Play.Playing("adventure 1");
		AdventuresPanel panel = h.game.controller.adventuresPanel;
		Assert.Equal("Adventure 1", panel.titleLabel.text);
		h.Run("play");
		Assert.False(panel.gameObject.activeSelf);
		Play.Near(h, "pufferfish", 5).ApplyDamage(1000);
		// With one of the two kills made, the adventure keeps running.
		Assert.False(panel.gameObject.activeSelf);
		Play.Near(h, "pufferfish", 5, 3).ApplyDamage(1000);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal("Adventure Complete", panel.titleLabel.text);
		Assert.Equal(3, panel.stars.Count(s => s.activeSelf));
		// Two kills at 30 each plus 100 for the completion make 160.
		Assert.Equal(2 * 30 + 100, Controller.GetCurrency());
		Assert.True(Controller.IsAdventureUnlocked(2));
		Assert.Equal(3, Controller.GetLevelStars(1));

		h.Run("play");
		Assert.Equal(2, Controller.adventureNumber);
		Assert.Equal("Adventure 2", h.game.controller.adventuresPanel.titleLabel.text);
		h.Run("play");
		h.game.controller.ApplyPlayerDamage(1000);
		h.Wait(0.1f);
		Assert.Equal("Adventure Failed", h.game.controller.adventuresPanel.titleLabel.text);
	}

	[Fact]
	public void PauseResumeEscapeRestartAndUpgrades()
	{
		Host h = Play.Playing();
		float stamina = Play.Stamina(h);
		h.Run("pause");
		h.Wait(2);
		Assert.True(h.game.controller.pausePanel.activeSelf);
		// Two paused seconds must not drain stamina, while one resumed second drains over 0.9.
		Assert.Equal(stamina, Play.Stamina(h));
		h.Run("resume");
		h.Wait(1);
		Assert.True(Play.Stamina(h) < stamina - 0.9f);

		GameScene first = h.game;
		h.Run("restart");
		// Restart must build a new game scene, not reuse the old one.
		Assert.NotSame(first, h.game);
		Assert.Equal(Scenes.Game, Application.loadedLevelName);
		h.Run("press escape");
		Assert.NotNull(h.menu);
		h.Run("new free");
		h.Run("upgrades");
		Assert.NotNull(h.menu);
		Assert.Contains("menu: upgrades", Play.Output.ToString());
	}

	[Fact]
	public void CameraTurnsOnDragEasesBackSwitchesOrbitsAndFollowsTheRagdoll()
	{
		Host h = Play.Playing();
		Transform cam = h.game.camera.transform;
		Vector3 back = cam.localPosition;
		h.Run("drag 30");
		h.Wait(0.3f);
		// A drag of 30 swings the camera over 5 units; within 4 s it eases back to within 0.1.
		Assert.True(Vector3.Distance(back, cam.localPosition) > 5);
		h.Wait(4);
		Assert.True(Vector3.Distance(back, cam.localPosition) < 0.1f);

		h.Run("camera");
		h.Wait(6);
		// The camera command switches to the top view, reached within 6 s, and the second command
		// switches back.
		Assert.Equal(h.game.camera.topTargetPos, cam.localPosition);
		h.Run("camera");
		h.Wait(6);

		Vector3 target = h.game.camera.target.position;
		float distance = Vector3.Distance(cam.position, target);
		Vector3 before = cam.position;
		h.Run("orbit");
		h.Wait(1);
		Assert.True(Vector3.Distance(before, cam.position) > 5);
		// Orbiting keeps the distance to the target, to one decimal.
		Assert.Equal(distance, Vector3.Distance(cam.position, target), 1);

		h.Run("ragdoll");
		Vector3 offset = cam.position - h.game.player.transform.position;
		h.game.player.transform.position += new Vector3(10, 0, 0);
		h.Wait(0.05f);
		// In ragdoll mode the camera keeps its offset from the player to within 0.5 after a 0.05 s
		// move.
		Assert.True(Vector3.Distance(offset, cam.position - h.game.player.transform.position) < 0.5f);
	}

	[Fact]
	public void AlertsForAllFamilyAndAllBossesAndTheWonGameShowOnce()
	{
		Host h = Play.Playing();
		// Members 1 to 4 make up the whole family here, and the six bosses below are all of them.
		for (int i = 1; i <= 4; i++)
			Controller.UnlockFamilyMember(i);
		h.Wait(1.1f);
		Assert.Equal("You found all the\n members of your family!", h.game.controller.msgLabel.text);
		Controller.UnlockOrcaBoss();
		Controller.UnlockSeaGullBoss();
		Controller.UnlockStingRayBoss();
		Controller.UnlockDolphinBoss();
		Controller.UnlockSharkBoss();
		Controller.UnlockTurtleBoss();
		h.Wait(1.1f);
		// Each alert shows once, about a second apart: the won game first, then all bosses.
		// Clearing the label must bring neither back.
		Assert.Equal("You won the game!!", h.game.controller.msgLabel.text);
		h.game.controller.msgLabel.text = string.Empty;
		Assert.False(Controller.IsGameWon());
		h.Wait(1.1f);
		Assert.Equal("You Defeated all the Bosses!", h.game.controller.msgLabel.text);
		h.game.controller.msgLabel.text = string.Empty;
		Assert.False(Controller.IsGameWon());
		h.Wait(1.1f);
		Assert.Equal(string.Empty, h.game.controller.msgLabel.text);
	}

	[Fact]
	public void SkyAndBackgroundSoundFollowDayAndNightAndRainComesByStartCount()
	{
		Host h = Play.Playing();
		h.Run("sky night");
		Assert.Same(h.game.nightSky, RenderSettings.skybox);
		Assert.True(Play.SoundPlaying(h, "night background"));
		h.Run("sky day");
		Assert.Same(h.game.daySky, RenderSettings.skybox);
		Assert.True(Play.SoundPlaying(h, "day background"));
		Assert.False(Play.SoundPlaying(h, "night background"));

		// Four starts counted here plus the restart make five, and every fifth start rains.
		for (int i = 1; i < 5; i++)
			Controller.SetRainCount();
		h.Run("restart");
		Assert.True(h.game.effects.rainEffects[0].activeSelf);
	}

	[Fact]
	public void ProgressIsSeededOnceUpgradedAndKeptBetweenRuns()
	{
		Play.FreshStart();
		Controller.Init();
		Assert.Equal(20, Controller.GetStrength());
		Assert.Equal(100, Controller.GetStrengthUpgradePrice());
		Assert.Equal(100, Controller.GetRewardVideoValue());
		Controller.UpdateStrength();
		Controller.UpdateCurrency(250);
		Controller.UpdateKills(3, 2);

		// The reassignment goes through the setter, and the values below must hold after it, as
		// they would across runs.
		Engine.PrefsPath = Engine.PrefsPath;
		// One strength upgrade takes strength from 20 to 26, the price from 100 to 200 and the
		// points to 2.
		Assert.Equal(26, Controller.GetStrength());
		Assert.Equal(200, Controller.GetStrengthUpgradePrice());
		Assert.Equal(2, Controller.GetStrengthPoints());
		Assert.Equal(250, Controller.GetCurrency());
		Assert.Equal(2, Controller.GetTotalKills());
		Assert.Equal(26, KTPlayerPrefs.GetInt("Sqwedas"));
	}

	[Fact]
	public void MenuShowsLocksStarsFamilyLiveSceneAndUpgradeBars()
	{
		Host h = Play.Start();
		Controller.SetAdventureStars(1, 3);
		Controller.UnlockAdventure(2);
		Controller.UnlockFamilyMember(2);
		Controller.UpdateStrength();
		h.Run("menu");
		MenuScene m = h.menu;
		Assert.All(m.levels[0].starSprites, s => Assert.Equal("Star", s.spriteName));
		Assert.All(m.levels[1].starSprites, s => Assert.Equal("Star_Background", s.spriteName));
		Assert.False(m.levels[1].lockSprite.gameObject.activeSelf);
		Assert.True(m.levels[2].lockSprite.gameObject.activeSelf);
		Assert.Equal(new[] { false, true, false, false }, m.familyPanel.familyMembers.Select(f => f.activeSelf));
		Assert.Equal(0.2f, m.upgrades[0].GetComponent<UISlider>().value, 3);
		bool firstShown = m.liveScene.liveCombinations[0].activeSelf;
		h.Run("menu");
		Assert.NotEqual(firstShown, h.menu.liveScene.liveCombinations[0].activeSelf);
	}

	[Fact]
	public void AndroidShowsStartAdEverySecondGameOverAdAndRewardsVideos()
	{
		Host h = Play.Start(null, RuntimePlatform.Android);
		h.Wait(0.2f);
		// On Android the start itself shows one interstitial.
		Assert.Equal(1, Play.Count("interstitial shown"));
		for (int game = 1; game <= 2; game++)
		{
			h.Run("new free");
			h.Wait(6);
			h.game.controller.ApplyPlayerDamage(1000);
			h.Wait(0.2f);
		}
		// Two game overs add only one more, an ad every second game over.
		Assert.Equal(2, Play.Count("interstitial shown"));
		h.Run("video");
		h.Wait(0.1f);
		Assert.Equal(100, Controller.GetCurrency());
		h.Run("award");
		// The award adds 200 on top of the video's 100.
		Assert.Equal(300, Controller.GetCurrency());

		h = Play.Start(null);
		h.Run("video");
		h.Wait(0.2f);
		// Off Android the video gives nothing and no [heyzap] line is written.
		Assert.Equal(0, Controller.GetCurrency());
		Assert.Equal(0, Play.Count("[heyzap]"));
	}
}
