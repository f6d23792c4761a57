/*
 * Builds the game and menu scenes from plain objects and components, setting the fields the scene
 * files would, and hands the parts back in GameScene and MenuScene. BuildGame lays out water round
 * an island, the player with its camera, four family members, a generator with template enemies,
 * six boss places, sounds, effects and the controller's UI. BuildMenu makes level buttons, the
 * family panel, a live scene and three upgrade bars, then calls Controller.Init and Refresh. The
 * helpers at the end create every object with name, parent, position, tag, layer and active state.
 */
using System.Collections.Generic;
using Constants;
using EnergyBarToolkit;
using UnityEngine;

/// <summary>The game scene's parts that the host and the tests reach.</summary>
public class GameScene
{
	public GameController controller;
	public KTPlayer player;
	public KTCamera camera;
	public EnemyGenerator generator;
	public SoundManager sounds;
	/// <summary>
	/// Index i holds family member i + 1.
	/// </summary>
	public FamilyMember[] family;
	/// <summary>
	/// The six boss places in the order BuildPlaces makes them.
	/// </summary>
	public EnemyCreatorPlace[] places;
	public EffectsHandler effects;
	/// <summary>
	/// The same materials GameController gets as its day and night skyboxes.
	/// </summary>
	public Material daySky, nightSky;
}

/// <summary>The menu scene's parts.</summary>
public class MenuScene
{
	/// <summary>
	/// One button per adventure, level i + 1 at index i.
	/// </summary>
	public LevelButton[] levels;
	public FamilyPanel familyPanel;
	public LiveSceneHandler liveScene;
	/// <summary>
	/// Strength, speed and stamina bars, in the order Refresh fills them.
	/// </summary>
	public KTSlider[] upgrades;
}

/// <summary>
/// Builds the two scenes in code from the game's classes, as the scene files would: inactive while
/// the fields are set, then activated.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Host.Load compares against Menu and builds the game for any other name.
	/// </summary>
	public const string Game = "GameScene";
	public const string Menu = "MenuScene";
	/// <summary>
	/// Enemies and their models go on layer 9, and the player's enemyLayer mask is 1 &lt;&lt; 9, so
	/// both follow this value. Trigger zones use layer 2.
	/// </summary>
	public const int EnemyLayer = 9;
	public const int IgnoreRaycastLayer = 2;
	/// <summary>
	/// Height of the water top: each water box is centred 5 below it and is 10 tall, so its top
	/// sits at 50.
	/// </summary>
	public const float WaterLevel = 50f;

	#region Game scene

	public static GameScene BuildGame()
	{
		var s = new GameScene();
		var scene = new GameObject(Game);
		// Inactive while components are added, since Unity runs a component's Awake only once its
		// object is active.
		scene.SetActive(false);
		Transform root = scene.transform;

		// Water round the island in four pieces, so that on the island the player leaves the water.
		// Gaps of 6, wider than the player, between the pieces and round the island: KTPlayer takes
		// leaving any ground piece as leaving the ground, so it must leave one before it meets the next.
		Water(root, new Vector3(0, 0, -483), new Vector3(2000, 10, 1034));
		Water(root, new Vector3(0, 0, 543), new Vector3(2000, 10, 914));
		// Worked bounds: the first piece covers z from -1000 to 34 and the second starts at z 86.
		// The third spans x from -1000 to 34 and z from 40 to 80. The island spans 40 to 80 on x
		// and z, and the fourth starts at x 86, so every gap is 6.
		Water(root, new Vector3(-483, 0, 60), new Vector3(1034, 10, 40));
		Water(root, new Vector3(543, 0, 60), new Vector3(914, 10, 40));
		// Layer 8 is the one the player's terrainLayer mask 1 << 8 selects. The box is centred at
		// 46 and 12 tall, so it reaches 52, above the water top of 50.
		GameObject terrain = Make("Terrain", root, new Vector3(60, WaterLevel - 4, 60), "Terrain", 8);
		terrain.AddComponent<BoxCollider>().size = new Vector3(40, 12, 40);
		// Built inactive; GameController gets it through its terrain field below.
		terrain.SetActive(false);

		// BuildPlayer also makes the camera and returns it through the out parameter.
		s.player = BuildPlayer(root, out s.camera);
		s.family = new FamilyMember[4];
		// found holds each member's starting spot and homes holds spots near the start;
		// BuildFamilyMember adds the water height to both.
		Vector3[] found = { new Vector3(0, 0, 45), new Vector3(40, 0, 20), new Vector3(-40, 0, 20), new Vector3(0, 0, -45) };
		Vector3[] homes = { new Vector3(-8, 0, -8), new Vector3(-4, 0, -10), new Vector3(4, 0, -10), new Vector3(8, 0, -8) };
		for (int i = 0; i < 4; i++)
			s.family[i] = BuildFamilyMember(root, i + 1, found[i], homes[i]);
		// The player and GameScene share the same array.
		s.player.familyMembers = s.family;

		s.generator = BuildGenerator(root);
		BuildPlaces(s, root);
		s.sounds = BuildSounds(root);

		GameObject effects = Make("Effects", root, Vector3.zero);
		s.effects = effects.AddComponent<EffectsHandler>();
		// One inactive rain object and one inactive snow object; Host's Weather reports which is
		// active.
		s.effects.rainEffects = new[] { Make("Rain", effects.transform, Vector3.zero, active: false) };
		s.effects.snowEffects = new[] { Make("Snow", effects.transform, Vector3.zero, active: false) };

		GameObject ui = Make("UI", root, Vector3.zero);
		// Created after the player, generator and sounds, which it receives directly below.
		GameController gc = Make("GameController", root, Vector3.zero).AddComponent<GameController>();
		s.controller = gc;
		gc.player = s.player;
		gc.enemyGenerator = s.generator;
		gc.soundManager = s.sounds;
		GameObject stamina = Make("StaminaBar", ui.transform, Vector3.zero);
		stamina.AddComponent<UISlider>();
		gc.staminaSlider = stamina.AddComponent<KTSlider>();
		gc.adventuresPanel = BuildAdventuresPanel(ui.transform);
		gc.pausePanel = Make("PausePanel", ui.transform, Vector3.zero, active: false);
		gc.gameOverPanel = Make("GameOverPanel", ui.transform, Vector3.zero, active: false);
		// GameOverLabel sits inside the game-over panel. HelpLabel and MsgLabel start inactive.
		gc.gameOverLabel = Label(gc.gameOverPanel.transform, "GameOverLabel", true);
		gc.gameOverSpriteTransform = Make("GameOverSprite", gc.gameOverPanel.transform, Vector3.zero).transform;
		gc.gameOverExtraItems = Make("GameOverExtraItems", gc.gameOverPanel.transform, Vector3.zero, active: false);
		gc.messagePanel = Make("MessagePanel", ui.transform, Vector3.zero, active: false);
		gc.loadingPanel = Make("LoadingPanel", ui.transform, Vector3.zero);
		gc.joystick = Make("Joystick", ui.transform, Vector3.zero, active: false);
		gc.pauseMoreGamesButton = Make("MoreGamesButton", gc.pausePanel.transform, Vector3.zero);
		gc.currencyLabel = Label(ui.transform, "CurrencyLabel", true);
		gc.helpLabel = Label(ui.transform, "HelpLabel", false);
		gc.msgLabel = Label(ui.transform, "MsgLabel", false);
		gc.daySkybox = s.daySky = new Material { name = "DaySky" };
		gc.nightSkybox = s.nightSky = new Material { name = "NightSky" };
		// Terrain bounds for the controller; the player's own movement limits are ±480.
		gc.maxTerrainXPos = 500;
		gc.maxTerrainZPos = 500;
		gc.terrain = terrain;

		scene.SetActive(true);
		return s;
	}

	private static void Water(Transform root, Vector3 center, Vector3 size)
	{
		// Every water piece is tagged "Water".
		GameObject water = Make("Water", root, center + new Vector3(0, WaterLevel - 5, 0), "Water");
		water.AddComponent<BoxCollider>().size = size;
	}

	private static KTPlayer BuildPlayer(Transform root, out KTCamera camera)
	{
		// Tagged "Player" and placed just above the water top of 50, with a 2 by 2 by 4 box.
		GameObject g = Make("Player", root, new Vector3(0, 50.53006f, 0), "Player");
		g.AddComponent<Rigidbody>();
		g.AddComponent<BoxCollider>().size = new Vector3(2, 2, 4);
		GameObject model = Make("Model", g.transform, Vector3.zero);
		model.AddComponent<Renderer>();
		Animation anim = model.AddComponent<Animation>();
		// Clip names and lengths pair by index, so the two arrays must stay the same length.
		string[] clips = { "idle", "walk", "run", "attack1", "attack2", "damage", "death" };
		float[] lengths = { 1.0f, 1.0f, 0.8f, 0.6f, 0.6f, 0.5f, 1.5f };
		for (int i = 0; i < clips.Length; i++)
			anim.AddClip(new AnimationClip { name = clips[i], length = lengths[i] }, clips[i]);

		KTPlayer p = g.AddComponent<KTPlayer>();
		// Movement limits are ±480 on both x and z.
		p.xUpLimit = p.zUpLimit = 480;
		p.xDownLimit = p.zDownLimit = -480;
		p.sphereRadius = 25;
		p.terrainModelYPos = 1;
		p.waterModelYPos = 0;
		p.model = model;
		// Masks for terrain on layer 8 and enemies on layer 9.
		p.terrainLayer = 1 << 8;
		p.enemyLayer = 1 << EnemyLayer;
		// Audio clips the player uses, with lengths in seconds.
		p.startingClip = Clip("start", 2);
		p.attackingClip = Clip("bite", 0.5f);
		p.runningClip = Clip("splash", 1);
		p.deathClip = Clip("death", 2);
		// A radar component is added but left disabled.
		g.AddComponent<RadarSystem>().enabled = false;

		GameObject target = Make("CameraTarget", g.transform, new Vector3(0, 2, 0));
		// The camera is a child of the player, 30 up and 70 behind, pitched 30 degrees down.
		GameObject cam = Make("Main Camera", g.transform, new Vector3(0, 30, -70), "MainCamera");
		cam.transform.localEulerAngles = new Vector3(30, 0, 0);
		cam.AddComponent<Camera>();
		camera = cam.AddComponent<KTCamera>();
		// Disabled at start; Watch and Status print "off" for the camera while it stays disabled.
		camera.enabled = false;
		camera.target = target.transform;
		camera.targetTransform = g.transform;
		camera.speed = 2;
		// Two views: behind at (0, 8, -20) pitched 10, and from above at (0, 40, -10) pitched 70.
		camera.targetPos = new Vector3(0, 8, -20);
		camera.targetRotation = new Vector3(10, 0, 0);
		camera.topTargetPos = new Vector3(0, 40, -10);
		camera.topTargetRotation = new Vector3(70, 0, 0);
		return p;
	}

	private static FamilyMember BuildFamilyMember(Transform root, int number, Vector3 found, Vector3 home)
	{
		// Member 2 starts at (40, 50.5, 20), and its home is at (-4, 50.5, -10).
		GameObject g = Make("FamilyMember" + number, root, found + new Vector3(0, WaterLevel + 0.5f, 0));
		g.AddComponent<Rigidbody>();
		g.AddComponent<BoxCollider>().size = new Vector3(2, 2, 3);
		GameObject model = Make("Model", g.transform, Vector3.zero);
		model.AddComponent<Renderer>();
		Animation anim = model.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "run", "attack" })
			anim.AddClip(new AnimationClip { name = clip, length = 1 }, clip);
		FamilyMember m = g.AddComponent<FamilyMember>();
		m.model = model;
		m.speed = 1500;
		m.familyNumber = number;
		// Homes are separate objects under the scene root, so they do not move with the member.
		m.homeTransform = Make("Home" + number, root, home + new Vector3(0, WaterLevel + 0.5f, 0)).transform;
		// A one-second speaking sound on the member itself.
		m.speakSource = Sound(g, 1);
		return m;
	}

	#endregion

	#region Enemies

	/// <summary>
	/// One row of enemy stats. Unset numbers are 0 and unset flags false, so clownfish and seahorse
	/// have damage 0 and do not attack.
	/// </summary>
	private class Kind
	{
		public string name;
		public EnemyType type;
		public int max, reward, health, damage, speed;
		public bool attacks, small, flies, deathClip;
	}

	/// <summary>
	/// Row order matters: BuildGenerator maps rows 0 to 8 onto maxClownFish through maxOrca, and
	/// BuildPlaces picks bosses and guards by index, so reordering rows changes both.
	/// </summary>
	private static readonly Kind[] kinds =
	{
		new Kind { name = "clownfish", type = EnemyType.kEnemyClownFish, max = 8, reward = 20, health = 40, speed = 600, small = true },
		new Kind { name = "pufferfish", type = EnemyType.kEnemyPufferFish, max = 6, reward = 30, health = 60, damage = 2, speed = 700, attacks = true, small = true },
		new Kind { name = "seahorse", type = EnemyType.kEnemySeaHorse, max = 4, reward = 30, health = 40, speed = 600, small = true },
		new Kind { name = "shark", type = EnemyType.kEnemyShark, max = 3, reward = 60, health = 80, damage = 4, speed = 1000, attacks = true, deathClip = true },
		new Kind { name = "stingray", type = EnemyType.kEnemyStingray, max = 3, reward = 50, health = 80, damage = 3, speed = 900, attacks = true, deathClip = true },
		new Kind { name = "seagull", type = EnemyType.kEnemySeaGull, max = 4, reward = 40, health = 60, damage = 2, speed = 900, attacks = true, small = true, flies = true, deathClip = true },
		new Kind { name = "dolphin", type = EnemyType.kEnemyDolphin, max = 3, reward = 60, health = 80, damage = 3, speed = 1000, attacks = true, deathClip = true },
		new Kind { name = "turtle", type = EnemyType.kEnemyTurtle, max = 3, reward = 50, health = 100, damage = 2, speed = 500, attacks = true, deathClip = true },
		new Kind { name = "orca", type = EnemyType.kEnemyOrca, max = 2, reward = 100, health = 120, damage = 4, speed = 1000, attacks = true, deathClip = true },
	};

	private static EnemyGenerator BuildGenerator(Transform root)
	{
		// The templates live under an inactive object named "Prefabs"; Host.Enemies skips enemies
		// by that parent name.
		GameObject prefabs = Make("Prefabs", root, Vector3.zero, active: false);
		EnemyGenerator gen = Make("EnemyGenerator", root, Vector3.zero).AddComponent<EnemyGenerator>();
		gen.enemyPool = Make("EnemyPool", gen.transform, Vector3.zero).transform;
		gen.placementDifference = 20;
		gen.enemies = new Enemy[kinds.Length];
		for (int i = 0; i < kinds.Length; i++)
		{
			gen.enemies[i] = BuildEnemy(kinds[i], kinds[i].name, prefabs.transform, Vector3.zero);
			gen.enemies[i].extra = ExtraType.kPlayerNone;
		}
		// Each limit copies the same kind's table max, for example 8 clownfish and 2 orcas.
		gen.maxClownFish = kinds[0].max;
		gen.maxPufferFish = kinds[1].max;
		gen.maxSeaHorse = kinds[2].max;
		gen.maxShark = kinds[3].max;
		gen.maxStingray = kinds[4].max;
		gen.maxSeaGull = kinds[5].max;
		gen.maxDolphin = kinds[6].max;
		gen.maxTurtle = kinds[7].max;
		gen.maxOrca = kinds[8].max;
		return gen;
	}

	private static Enemy BuildEnemy(Kind k, string name, Transform parent, Vector3 pos)
	{
		GameObject g = Make(name, parent, pos, layer: EnemyLayer);
		// A drag of 5 on the rigidbody and a 2-unit cube collider.
		g.AddComponent<Rigidbody>().drag = 5;
		g.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		Animation anim = g.AddComponent<Animation>();
		var clips = new List<string> { "idle", "idle2", "run", "attack" };
		// Only kinds with deathClip get a death clip, though deathAnimName is "death" for every
		// kind.
		if (k.deathClip)
			clips.Add("death");
		foreach (string clip in clips)
			anim.AddClip(new AnimationClip { name = clip, length = clip == "attack" ? 1.2f : 1.0f }, clip);

		Enemy e = g.AddComponent<Enemy>();
		e.type = k.type;
		e.maxHealth = k.health;
		e.rewardValue = k.reward;
		e.damageValue = k.damage;
		e.speed = k.speed;
		e.runAnimSpeed = 1;
		e.canAttack = k.attacks;
		e.isSmall = k.small;
		e.canFly = k.flies;
		// Collider heights for swimming and for flying.
		e.normalColliderHeight = 2;
		e.flyingColliderHeight = 4;
		e.idleAnimName = new[] { "idle", "idle2" };
		e.runningAnimName = "run";
		e.attackAnimName = "attack";
		e.deathAnimName = "death";
		e.deathSource = Sound(g, 1);
		e.attackSource = Sound(g, 1);

		GameObject model = Make("Model", g.transform, Vector3.zero, layer: EnemyLayer);
		model.AddComponent<Renderer>();
		// The model's EnemyRenderer points back at its Enemy.
		model.AddComponent<EnemyRenderer>().parent = e;
		// Line-cast end point 4 units ahead of the enemy.
		e.lineCastEnd = Make("LineCastEnd", g.transform, new Vector3(0, 0, 4)).transform;
		GameObject bar = Make("EnergyBar", g.transform, new Vector3(0, 3, 0));
		e.energyBar = bar.AddComponent<EnergyBar>();
		bar.AddComponent<FilledRenderer3D>();
		// Blood and death effects start inactive.
		e.bloodEffect = Make("Blood", g.transform, Vector3.zero, active: false);
		e.dieEffect = Make("DieEffect", g.transform, Vector3.zero, active: false);
		return e;
	}

	/// <summary>Six boss places round the start, each with two small enemies, a big one named as
	/// Enemy.Die expects, and trigger zones for each.</summary>
	private static void BuildPlaces(GameScene s, Transform root)
	{
		string[] bosses = { "orca_Big", "SEAGULLBig", "stingray_Big", "dolphin_Big", "shark_Big", "turtle_anim_fbxBig" };
		// bosses[i] and bossKinds[i] pair up: 8 orca, 5 seagull, 4 stingray, 6 dolphin, 3 shark
		// and 7 turtle, matching the names.
		int[] bossKinds = { 8, 5, 4, 6, 3, 7 };
		s.places = new EnemyCreatorPlace[bosses.Length];
		for (int i = 0; i < bosses.Length; i++)
		{
			// Places sit on a circle of radius 150, 60 degrees apart, 3 above the water. Place 2
			// (i = 1) sits near (129.9, 53, 75).
			float angle = i * 60f * Mathf.Deg2Rad;
			var at = new Vector3(150 * (float)System.Math.Sin(angle), WaterLevel + 3, 150 * (float)System.Math.Cos(angle));
			GameObject placeObject = Make("BossPlace" + (i + 1), root, at);
			EnemyCreatorPlace place = placeObject.AddComponent<EnemyCreatorPlace>();
			// The boss has three times its kind's health, so the orca has 360. The two guards are
			// pufferfish at normal health 60, placed 10 to each side and 10 behind.
			place.bigEnemy = PlaceEnemy(kinds[bossKinds[i]], bosses[i], placeObject.transform, Vector3.zero, 3);
			place.smallEnemies = new[]
			{
				PlaceEnemy(kinds[1], "guard1", placeObject.transform, new Vector3(-10, 0, -10), 1),
				PlaceEnemy(kinds[1], "guard2", placeObject.transform, new Vector3(10, 0, -10), 1)
			};
			s.places[i] = place;
			// Each place gets two triggers: an outer radius-40 one of type kSomeEnemies and an
			// inner radius-20 one of type kBigEnemy.
			Trigger(place, EnemyTriggerType.kSomeEnemies, 40);
			Trigger(place, EnemyTriggerType.kBigEnemy, 20);
		}
	}

	private static Enemy PlaceEnemy(Kind k, string name, Transform parent, Vector3 pos, int strength)
	{
		Enemy e = BuildEnemy(k, name, parent, pos);
		// A placed enemy differs from a template in three ways: it is marked as a collider-trigger
		// enemy, its health is scaled by strength, and its rigidbody is kinematic.
		e.isColliderTriggerEnemy = true;
		e.maxHealth = k.health * strength;
		e.rigidbody.isKinematic = true;
		return e;
	}

	private static void Trigger(EnemyCreatorPlace place, EnemyTriggerType type, float radius)
	{
		// Named after the trigger type, on the ignore-raycast layer, with a sphere trigger of the
		// given radius.
		GameObject g = Make(type.ToString(), place.transform, Vector3.zero, layer: IgnoreRaycastLayer);
		SphereCollider sphere = g.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
		EnemyTrigger t = g.AddComponent<EnemyTrigger>();
		t.creatorPlace = place;
		t.type = type;
	}

	#endregion

	#region UI and sound

	private static SoundManager BuildSounds(Transform root)
	{
		GameObject g = Make("Sounds", root, Vector3.zero);
		SoundManager m = g.AddComponent<SoundManager>();
		// One-shot sources are two seconds long, each with its own clip name, which Watch and
		// Status print. The day and night backgrounds loop and last 60.
		m.battleStartSource = Sound(g, 2, name: "battle start");
		m.loseSource = Sound(g, 2, name: "lose");
		m.winSource = Sound(g, 2, name: "win");
		m.familySource = Sound(g, 2, name: "family");
		m.bossSource = Sound(g, 2, name: "boss");
		m.dayBackgroundSource = Sound(g, 60, true, "day background");
		m.nightBackgroundSource = Sound(g, 60, true, "night background");
		return m;
	}

	private static AdventuresPanel BuildAdventuresPanel(Transform ui)
	{
		// Starts inactive, with three inactive star objects that AdventuresPanelText counts.
		GameObject g = Make("AdventuresPanel", ui, Vector3.zero, active: false);
		AdventuresPanel p = g.AddComponent<AdventuresPanel>();
		p.titleLabel = Label(g.transform, "Title", true);
		p.headingLabel = Label(g.transform, "Heading", true);
		p.descriptionLabel = Label(g.transform, "Description", true);
		p.stars = new GameObject[3];
		for (int i = 0; i < 3; i++)
			p.stars[i] = Make("Star" + (i + 1), g.transform, Vector3.zero, active: false);
		return p;
	}

	#endregion

	#region Menu scene

	public static MenuScene BuildMenu()
	{
		var s = new MenuScene();
		var scene = new GameObject(Menu);
		scene.SetActive(false);
		Transform root = scene.transform;
		// One button per adventure.
		s.levels = new LevelButton[Controller.maxAdventures];
		for (int i = 0; i < s.levels.Length; i++)
		{
			LevelButton b = Make("Level" + (i + 1), root, Vector3.zero).AddComponent<LevelButton>();
			b.starSprites = new UISprite[3];
			// Each button has three star sprites, a lock sprite and a number label.
			for (int j = 0; j < 3; j++)
				b.starSprites[j] = Sprite(b.transform, "Star");
			b.lockSprite = Sprite(b.transform, "Lock");
			b.numberLabel = Label(b.transform, "Number", true);
			s.levels[i] = b;
		}
		s.familyPanel = Make("FamilyPanel", root, Vector3.zero).AddComponent<FamilyPanel>();
		s.familyPanel.familyMembers = new GameObject[4];
		for (int i = 0; i < 4; i++)
			s.familyPanel.familyMembers[i] = Make("Member" + (i + 1), s.familyPanel.transform, Vector3.zero);
		s.liveScene = Make("LiveScene", root, Vector3.zero).AddComponent<LiveSceneHandler>();
		// Two live combinations, both starting inactive.
		s.liveScene.liveCombinations = new[]
		{
			Make("Combination1", s.liveScene.transform, Vector3.zero, active: false),
			Make("Combination2", s.liveScene.transform, Vector3.zero, active: false)
		};
		s.upgrades = new KTSlider[3];
		string[] names = { "Strength", "Speed", "Stamina" };
		for (int i = 0; i < 3; i++)
		{
			// The bar objects are named StrengthBar, SpeedBar and StaminaBar.
			GameObject bar = Make(names[i] + "Bar", root, Vector3.zero);
			bar.AddComponent<UISlider>();
			s.upgrades[i] = bar.AddComponent<KTSlider>();
		}
		scene.SetActive(true);
		// Init runs after activation and before Refresh, which reads Controller's unlocks, stars
		// and points.
		Controller.Init();
		Refresh(s);
		return s;
	}

	/// <summary>What the menu shows from Controller: locks and stars, found family, upgrade points.</summary>
	public static void Refresh(MenuScene s)
	{
		for (int i = 0; i < s.levels.Length; i++)
			s.levels[i].Init(i + 1, Controller.IsAdventureUnlocked(i + 1), Controller.GetLevelStars(i + 1));
		s.familyPanel.CheckForVisibleMembers();
		// Points are set against a maximum of 10, the same cap Host.Upgrade checks.
		s.upgrades[0].SetValue(Controller.GetStrengthPoints(), 10);
		s.upgrades[1].SetValue(Controller.GetSpeedPoints(), 10);
		s.upgrades[2].SetValue(Controller.GetStaminaPoints(), 10);
	}

	#endregion

	#region Helpers

	private static GameObject Make(string name, Transform parent, Vector3 localPos, string tag = "Untagged", int layer = 0, bool active = true)
	{
		// Every object in both scenes is made here. The position is local to the parent, and tag
		// and layer default to "Untagged" and 0.
		var g = new GameObject(name);
		g.SetActive(active);
		g.tag = tag;
		g.layer = layer;
		g.transform.parent = parent;
		g.transform.localPosition = localPos;
		return g;
	}

	private static AudioClip Clip(string name, float length)
	{
		// A clip carrying only a name and a length.
		return new AudioClip { name = name, length = length };
	}

	private static AudioSource Sound(GameObject g, float length, bool loop = false, string name = "sound")
	{
		// Each call adds another AudioSource to the same object, so the Sounds object ends with
		// seven.
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = Clip(name, length);
		a.loop = loop;
		return a;
	}

	private static UILabel Label(Transform parent, string name, bool active)
	{
		// Label on its own object, active or not as asked.
		return Make(name, parent, Vector3.zero, active: active).AddComponent<UILabel>();
	}

	private static UISprite Sprite(Transform parent, string spriteName)
	{
		UISprite sprite = Make(spriteName, parent, Vector3.zero).AddComponent<UISprite>();
		// Sprite name and object name are the same, so star sprites start named "Star".
		sprite.spriteName = spriteName;
		return sprite;
	}

	#endregion
}
