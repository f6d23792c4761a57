/*
 * Drives the game one frame at a time from typed commands. The constructor makes Engine build
 * scenes through Load and opens the menu. Each line goes through Run and Command, either to a
 * menu-level action or, while the game scene is up, to GameCommand. Most accepted commands end in
 * one Frame, which replays held input, steps Engine by a thirtieth of a second, then lets Watch
 * print changed values. game and menu hold the scene Load built last; stick and the drag fields
 * carry input across frames; watched keeps the previous snapshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Constants;
using UnityEngine;

/// <summary>
/// The engine's host for the game: builds the scene Application.LoadLevel names, runs frames, and
/// turns typed commands into the input and button presses that the engine, NGUI and EasyTouch
/// would deliver, printing what the scripts did.
/// </summary>
public class Host
{
	/// <summary>
	/// Fixed step for every frame; Wait turns seconds into a count of these, so 2 seconds is 60
	/// frames.
	/// </summary>
	private const float FrameTime = 1f / 30f;
	/// <summary>The on-screen joystick's speed: its value is the axis times this.</summary>
	private static readonly Vector2 JoystickSpeed = new Vector2(100, 100);
	/// <summary>
	/// A drag is spread over this many frames; Frame plays them and the drag command starts them.
	/// </summary>
	private const int DragFrames = 10;

	/// <summary>
	/// At most one of game and menu is non-null, because Load clears both before building the
	/// requested scene.
	/// </summary>
	public GameScene game;
	public MenuScene menu;
	private readonly TextWriter output;
	/// <summary>
	/// Current joystick; while non-null, every Frame in the game scene sends it as a move message.
	/// Cleared by "stick off" and by NewGame.
	/// </summary>
	private MovingJoystick stick;
	/// <summary>
	/// Drag frames still to play, counted down at the start of each Frame; zero means no drag is in
	/// progress.
	/// </summary>
	private int dragFramesLeft;
	private float dragStep;
	/// <summary>
	/// Previous snapshot from Watch, keyed by display name, compared against each new one.
	/// </summary>
	private Dictionary<string, string> watched = new Dictionary<string, string>();
	/// <summary>
	/// Set by Load, so Frame can tell that a scene was built during its Engine.Frame.
	/// </summary>
	private bool loaded;

	/// <summary>
	/// Engine.Reset comes first so the platform, seed and prefs path are set on a fresh engine.
	/// SceneLoader must be assigned before LoadLevel so the menu is built through Load. The closing
	/// Frame steps once after the menu request and prints the first watched values.
	/// </summary>
	public Host(TextWriter output, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, int seed = 1, string prefsPath = null)
	{
		this.output = output;
		Engine.Reset();
		Application.platform = platform;
		UnityEngine.Random.seed = seed;
		Engine.PrefsPath = prefsPath;
		Engine.SceneLoader = Load;
		Application.LoadLevel(Scenes.Menu);
		Frame();
	}

	/// <summary>
	/// Registered as Engine.SceneLoader. Any name other than the menu's builds the game scene. A
	/// set shouldSwitchToUpgrades flag is consumed here, so "menu: upgrades" prints once per
	/// request.
	/// </summary>
	private void Load(string level)
	{
		loaded = true;
		game = null;
		menu = null;
		if (level == Scenes.Menu)
		{
			menu = Scenes.BuildMenu();
			if (Controller.shouldSwitchToUpgrades)
			{
				Controller.shouldSwitchToUpgrades = false;
				output.WriteLine("menu: upgrades");
			}
		}
		else
			game = Scenes.BuildGame();
	}

	#region Frames

	private void Frame()
	{
		// Resent every frame, as a held stick would be, but only while the game scene exists.
		if (stick != null && game != null)
			game.controller.gameObject.SendMessage("On_JoystickMove", stick);
		// Trace of "drag 50": 11 frames left and a step of 5. The first ten frames hold the mouse
		// on desktop, or send a moved touch of 50 along x on Android and iPhone, with Mouse X at
		// 5. The eleventh releases the button, zeroes the axis and clears the touches.
		if (dragFramesLeft > 0)
		{
			dragFramesLeft--;
			bool touch = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
			Input.SetMouseButton(0, !touch && dragFramesLeft > 0);
			Input.SetAxis("Mouse X", dragFramesLeft > 0 ? dragStep : 0f);
			if (touch)
				Input.SetTouches(dragFramesLeft > 0 ? new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(dragStep * 10, 0) } } : new Touch[0]);
		}
		// Reset before stepping, so only a Load inside this Engine.Frame triggers the second step,
		// and the new scene is stepped once before Watch reads it.
		loaded = false;
		Engine.Frame(FrameTime);
		if (loaded)
			Engine.Frame(FrameTime);
		Watch();
	}

	public void Wait(float seconds)
	{
		// The frame count is rounded: 0.5 s is 15 frames, and anything under half a frame runs
		// none.
		for (int i = 0; i < (int)Math.Round(seconds / FrameTime); i++)
			Frame();
	}

	/// <summary>Prints each watched value that changed this frame.</summary>
	private void Watch()
	{
		// Outside the game only the scene name is tracked. The rest is read fresh from the game
		// objects, with private fields read through Private.
		var now = new Dictionary<string, string>();
		now["scene"] = Application.loadedLevelName;
		if (game != null)
		{
			GameController gc = game.controller;
			now["game"] = Private(gc, "state").ToString();
			now["player"] = game.player.State.ToString();
			now["camera"] = game.camera.enabled ? Private(game.camera, "state").ToString() : "off";
			// Panels are keyed by their object names, such as "PausePanel".
			foreach (GameObject panel in new[] { gc.loadingPanel, gc.messagePanel, gc.pausePanel, gc.gameOverPanel })
				now[panel.name] = panel.activeSelf ? "shown" : "hidden";
			now["gameOverLabel"] = gc.gameOverPanel.activeSelf ? gc.gameOverLabel.text : string.Empty;
			now["AdventuresPanel"] = gc.adventuresPanel.gameObject.activeSelf ? AdventuresPanelText(gc.adventuresPanel) : "hidden";
			now["helpLabel"] = gc.helpLabel.gameObject.activeSelf ? gc.helpLabel.text : string.Empty;
			now["alert"] = gc.msgLabel.text;
			now["kills"] = Controller.GetTotalKills().ToString();
			now["collected"] = gc.currencyLabel.text;
			// Comma list of the unlocked family numbers from 1 to 4, for example "1,3".
			now["family found"] = string.Join(",", Enumerable.Range(1, 4).Where(Controller.IsFamilyMemberUnlocked));
			now["weather"] = Weather();
			// One key per clip name; sources sharing a clip name share a key and the last one read
			// wins.
			foreach (AudioSource a in Sounds())
				now["sound " + a.clip.name] = a.isPlaying ? "playing" : string.Empty;
		}
		foreach (KeyValuePair<string, string> pair in now)
		{
			string old;
			watched.TryGetValue(pair.Key, out old);
			// A value prints only when it differs from the last frame and is not empty, so a sound
			// stopping or a label clearing prints nothing. A key first seen as "hidden" is also
			// skipped, which keeps panels that start hidden out of the log. After that, "shown"
			// prints and a later "hidden" prints too.
			if (old != pair.Value && pair.Value != string.Empty && !(old == null && pair.Value == "hidden"))
				output.WriteLine("  [{0,6:F2}s] {1}: {2}", Time.time, pair.Key, pair.Value.Replace("\n", " "));
		}
		// Replacing rather than merging drops keys that are absent now, so on re-entering the game
		// scene every game value counts as new and prints again.
		watched = now;
	}

	#endregion

	#region Commands

	/// <summary>Runs one typed command; returns false for quit.</summary>
	public bool Run(string line)
	{
		// Runs of spaces collapse; a blank line or one starting with # does nothing.
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return true;
		// A missing numeric argument reaches Number as null and is reported the same way as an
		// unparsable one.
		try
		{
			if (!Command(w))
				output.WriteLine("unknown command: " + line.Trim());
		}
		catch (QuitException)
		{
			return false;
		}
		catch (FormatException)
		{
			output.WriteLine("bad number in: " + line.Trim());
		}
		return true;
	}

	/// <summary>
	/// Thrown by quit and reset to unwind out of Command; Run turns it into false.
	/// </summary>
	private class QuitException : Exception { }

	/// <summary>
	/// Commands that need the game scene; Command checks this list before the scene and button
	/// checks.
	/// </summary>
	private static readonly string[] gameCommands = { "stick", "keys", "drag", "press", "attack", "help", "pause", "resume",
		"home", "restart", "upgrades", "play", "camera", "orbit", "ragdoll", "sky" };

	/// <summary>
	/// Returns false only for an unrecognised command or argument, which Run reports. Commands that
	/// break out of the switch then run one Frame. wait and status return early, and refusals
	/// printed in the default branch run no frame.
	/// </summary>
	private bool Command(string[] w)
	{
		string arg = w.Length > 1 ? w[1] : null;
		switch (w[0])
		{
			case "quit":
				throw new QuitException();
			case "wait":
				Wait(Number(arg));
				return true;
			case "status":
				Status();
				return true;
			case "reset":
				// Controller seeds a first run once a process, so the fresh start is the next one.
				KTPlayerPrefs.Reset();
				output.WriteLine("progress reset; the next start begins afresh");
				throw new QuitException();
			case "new":
				// The third word is the adventure number, 1 when it is absent.
				if (!NewGame(arg, w.Length > 2 ? (int)Number(w[2]) : 1))
					return false;
				break;
			case "menu":
				Application.LoadLevel(Scenes.Menu);
				break;
			case "upgrade":
				if (!Upgrade(arg))
					return false;
				break;
			case "video":
				// GiveReward is registered before the ad call, so it is in place however the call
				// completes.
				AdManager.RegisterRewardVideoCompletion(GiveReward);
				AdManager.ShowRewardedVideo();
				break;
			case "award":
				AdManager.RegisterRewardVideoCompletion(GiveReward);
				AdManager.GiveAward();
				break;
			default:
				if (!gameCommands.Contains(w[0]))
					return false;
				if (game == null)
				{
					output.WriteLine("not in the game scene: " + w[0]);
					return true;
				}
				// A button whose holder is not showing is refused with the reason, and no frame
				// runs.
				string hidden = HiddenButton(w[0]);
				if (hidden != null)
				{
					output.WriteLine(hidden + ": " + w[0]);
					return true;
				}
				if (!GameCommand(w[0], arg, w))
					return false;
				break;
		}
		Frame();
		return true;
	}

	/// <summary>
	/// Returns false for an unknown name or an argument a command rejects, such as press with a key
	/// other than escape or sky with anything but day or night; Command then reports it as unknown.
	/// </summary>
	private bool GameCommand(string name, string arg, string[] w)
	{
		GameController gc = game.controller;
		switch (name)
		{
			case "stick":
				// "stick off" sends a move-end message only if a stick was held, then stops the
				// per-frame move messages.
				if (arg == "off")
				{
					if (stick != null)
						gc.gameObject.SendMessage("On_JoystickMoveEnd", stick);
					stick = null;
					return true;
				}
				// Both axis numbers are required. The start message goes now, and Frame sends the
				// moves from then on.
				stick = new MovingJoystick(new Vector2(Number(arg), Number(w.Length > 2 ? w[2] : null)), JoystickSpeed);
				gc.gameObject.SendMessage("On_JoystickMoveStart", stick);
				return true;
			case "keys":
				// Both numbers are required; a missing second one is reported as a bad number.
				float horizontal = Number(arg), vertical = Number(w.Length > 2 ? w[2] : null);
				Input.SetAxis("Horizontal", horizontal);
				Input.SetAxis("Vertical", vertical);
				return true;
			case "drag":
				// One more than DragFrames because Frame counts down before using the value; the
				// extra frame is the release.
				dragFramesLeft = DragFrames + 1;
				// Step per frame, so the Mouse X values over the ten held frames add up to the
				// argument.
				dragStep = Number(arg) / DragFrames;
				return true;
			case "press":
				if (arg != "escape")
					return false;
				Input.PressKey(KeyCode.Escape);
				return true;
			case "attack": game.player.Attack(); return true;
			case "help": gc.AskForHelp(); return true;
			case "pause": gc.PauseGame(true); return true;
			case "resume": gc.PauseGame(false); return true;
			case "home": gc.HomePressed(); return true;
			case "restart": gc.RestartPressed(); return true;
			case "upgrades": gc.UpgradesPressed(); return true;
			case "play": gc.AdventuresPlayClicked(); return true;
			case "camera": game.camera.SwitchCamera(); return true;
			case "orbit": game.camera.RotateEndCamera(); return true;
			case "ragdoll": game.camera.SetupForRagdoll(game.player.transform); return true;
			case "sky":
				if (arg != "day" && arg != "night")
					return false;
				// The skybox and the background sound are both switched to the same choice.
				gc.SetSky(arg == "day");
				gc.PlayBackgroundSound(arg == "day");
				return true;
		}
		return false;
	}

	/// <summary>Why a button can't be pressed now: what holds it is not showing; null if it can.</summary>
	private string HiddenButton(string name)
	{
		GameController gc = game.controller;
		// play needs the adventure panel active in the hierarchy and resume needs the pause panel.
		// pause, attack and help need CanInteract. Every other game command is allowed.
		if (name == "play" && !gc.adventuresPanel.gameObject.activeInHierarchy)
			return "the adventure panel is not showing";
		if (name == "resume" && !gc.pausePanel.activeInHierarchy)
			return "the pause panel is not showing";
		if ((name == "pause" || name == "attack" || name == "help") && !gc.CanInteract)
			return "not playing";
		return null;
	}

	private bool NewGame(string mode, int adventure)
	{
		// Unknown or missing mode returns false. A locked or out-of-range adventure prints a
		// message and returns true, so no scene loads but Command still runs a frame; "new
		// adventure 0" prints "adventure 0 is locked".
		if (mode == "free")
			Controller.SetGameType(GameType.kGameTypeNone);
		else if (mode == "battle")
			Controller.SetGameType(GameType.kGameTypeBattles);
		else if (mode == "adventure")
		{
			if (adventure < 1 || adventure > Controller.maxAdventures || !Controller.IsAdventureUnlocked(adventure))
			{
				output.WriteLine("adventure " + adventure + " is locked");
				return true;
			}
			Controller.SetGameType(GameType.kGameTypeAdventures);
			Controller.adventureNumber = adventure;
		}
		else
			return false;
		// The held stick was started on the old scene's controller, so it is dropped before the
		// game scene is rebuilt.
		stick = null;
		Application.LoadLevel(Scenes.Game);
		return true;
	}

	/// <summary>The menu's upgrade button: pays the price from the currency, then upgrades.</summary>
	private bool Upgrade(string stat)
	{
		// Only these three stat names are accepted; each maps to its price and its current points.
		var prices = new Dictionary<string, Func<int>> {
			{ "strength", Controller.GetStrengthUpgradePrice },
			{ "speed", Controller.GetSpeedUpgradePrice },
			{ "stamina", Controller.GetStaminaUpgradePrice } };
		var points = new Dictionary<string, Func<int>> {
			{ "strength", Controller.GetStrengthPoints },
			{ "speed", Controller.GetSpeedPoints },
			{ "stamina", Controller.GetStaminaPoints } };
		if (stat == null || !prices.ContainsKey(stat))
			return false;
		// Points cap at 10. A full stat and a shortfall both print and return true, so nothing is
		// paid: with currency 80 and price 100 it prints "not enough currency for speed: 80 of
		// 100".
		if (points[stat]() >= 10)
		{
			output.WriteLine(stat + " is full: 10/10");
			return true;
		}
		int price = prices[stat]();
		if (Controller.GetCurrency() < price)
		{
			output.WriteLine("not enough currency for " + stat + ": " + Controller.GetCurrency() + " of " + price);
			return true;
		}
		// Currency is taken before the stat rises, and the printed price is the one read before
		// either.
		Controller.UpdateCurrency(-price);
		if (stat == "strength")
			Controller.UpdateStrength();
		else if (stat == "speed")
			Controller.UpdateSpeed();
		else
			Controller.UpdateStamina();
		output.WriteLine("upgraded " + stat + " for " + price);
		// The menu bars show Controller's points, so they are redrawn when the menu is up.
		if (menu != null)
			Scenes.Refresh(menu);
		return true;
	}

	/// <summary>The reward for a watched video, as the menu's handler gives it.</summary>
	private void GiveReward()
	{
		// Read before UpdateRewardVideoValue changes it, so the printed amount is the one
		// credited.
		int reward = Controller.GetRewardVideoValue();
		Controller.UpdateCurrency(reward);
		Controller.UpdateRewardVideoValue();
		output.WriteLine("reward: " + reward + " currency");
	}

	private static float Number(string s)
	{
		// Null means a missing argument. The invariant culture makes "0.5" parse with a dot under
		// any system locale.
		if (s == null)
			throw new FormatException();
		return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}

	#endregion

	#region Status

	public void Status()
	{
		// Progress from Controller prints in every scene, menu details only with the menu up, and
		// the rest only in the game scene.
		output.WriteLine("scene: {0}  time: {1:F2}s  platform: {2}", Application.loadedLevelName, Time.time, Application.platform);
		output.WriteLine("mode: {0}{1}  currency: {2} (total {3})  kills: {4}", Controller.GetGameType(),
			Controller.GetGameType() == GameType.kGameTypeAdventures ? " " + Controller.adventureNumber : string.Empty,
			Controller.GetCurrency(), Controller.GetTotalCurrency(), Controller.GetTotalKills());
		output.WriteLine("strength {0} ({1}/10, next {2})  speed {3} ({4}/10, next {5})  stamina {6} ({7}/10, next {8})",
			Controller.GetStrength(), Controller.GetStrengthPoints(), Controller.GetStrengthUpgradePrice(),
			Controller.GetSpeed(), Controller.GetSpeedPoints(), Controller.GetSpeedUpgradePrice(),
			Controller.GetStamina(), Controller.GetStaminaPoints(), Controller.GetStaminaUpgradePrice());
		if (menu != null)
			MenuStatus();
		if (game == null)
			return;
		GameController gc = game.controller;
		KTPlayer p = game.player;
		output.WriteLine("game: {0}  player: {1} at {2} facing {3:F0}  stamina: {4:F1}s of {5}", Private(gc, "state"), p.State,
			p.transform.position, p.transform.eulerAngles.y, Private(gc.staminaSlider, "changingVal"), Controller.GetGameTime());
		output.WriteLine("in water: {0}  animation: {1}  collected: {2}", Private(p, "isInWater"), p.model.animation.Playing, gc.currencyLabel.text);
		// Only active enemies count; the summary gives each state with its count.
		var enemies = Enemies().Where(e => e.gameObject.activeInHierarchy).ToList();
		output.WriteLine("enemies: " + string.Join(", ", enemies.GroupBy(e => e.State).Select(g => g.Key + " " + g.Count())));
		// Listed one by one are the enemies that are not free and are within 40 units of the
		// player, with distance and current health.
		foreach (Enemy e in enemies.Where(e => e.State != EnemyState.kEnemyFree && Vector3.Distance(e.transform.position, p.transform.position) < 40))
			output.WriteLine("  {0} {1} {2:F1} away, health {3}", e.name, e.State, Vector3.Distance(e.transform.position, p.transform.position), e.energyBar.valueCurrent);
		output.WriteLine("family: " + string.Join(", ", game.family.Select(f => f.familyNumber + " " + Private(f, "state") + (f.CanHelp ? "" : " (locked)"))));
		output.WriteLine("bosses beaten: orca {0}, seagull {1}, stingray {2}, dolphin {3}, shark {4}, turtle {5}",
			Controller.IsOrcaBossUnlocked(), Controller.IsSeaGullBossUnlocked(), Controller.IsStingRayBossUnlocked(),
			Controller.IsDolphinBossUnlocked(), Controller.IsSharkBossUnlocked(), Controller.IsTurtleBossUnlocked());
		output.WriteLine("camera: {0} at {1} facing {2:F0}  sky: {3}  weather: {4}", game.camera.enabled ? Private(game.camera, "state") : "off",
			game.camera.transform.localPosition, game.camera.transform.localEulerAngles.y,
			RenderSettings.skybox == null ? "none" : RenderSettings.skybox.name, Weather());
		// Any active object whose name ends in "Panel" is listed.
		var shown = Engine.Objects.Where(x => x.name.EndsWith("Panel") && x.activeInHierarchy).Select(x => x.name);
		output.WriteLine("panels: " + string.Join(", ", shown));
		if (gc.adventuresPanel.gameObject.activeSelf)
			output.WriteLine("adventure panel: " + AdventuresPanelText(gc.adventuresPanel));
		foreach (UILabel l in new[] { gc.gameOverLabel, gc.helpLabel, gc.msgLabel })
		{
			if (l.gameObject.activeInHierarchy)
				output.WriteLine("{0}: {1}", l.name, l.text.Replace("\n", " "));
		}
		output.WriteLine("sounds playing: " + string.Join(", ", Sounds().Where(a => a.isPlaying).Select(a => a.clip.name)));
	}

	private void MenuStatus()
	{
		// A level shows [locked] when its lock sprite is active. Otherwise it shows one star per
		// star sprite whose sprite name lacks "Background", for example "2[**]".
		output.WriteLine("levels: " + string.Join(" ", menu.levels.Select(l => l.numberLabel.text + (l.lockSprite.gameObject.activeSelf ? "[locked]" :
			"[" + new string('*', l.starSprites.Count(s => !s.spriteName.Contains("Background"))) + "]"))));
		// Prints "none" when no member object is active.
		output.WriteLine("family panel: " + string.Join(", ", menu.familyPanel.familyMembers.Where(m => m.activeSelf).Select(m => m.name).DefaultIfEmpty("none")));
		output.WriteLine("live scene: " + string.Join(", ", menu.liveScene.liveCombinations.Where(c => c.activeSelf).Select(c => c.name)));
		// The slider value is multiplied by 10 to print points out of 10.
		output.WriteLine("upgrade bars: " + string.Join(", ", menu.upgrades.Select(u => u.name + " " + u.GetComponent<UISlider>().value * 10 + "/10")));
	}

	private static string AdventuresPanelText(AdventuresPanel p)
	{
		// Stars are counted as the active star objects.
		return string.Format("{0} | {1} | {2} | stars {3}", p.titleLabel.text, p.headingLabel.text, p.descriptionLabel.text, p.stars.Count(s => s.activeSelf));
	}

	private string Weather()
	{
		// Rain is reported over snow when both are active.
		return game.effects.rainEffects.Any(e => e.activeSelf) ? "rain" : game.effects.snowEffects.Any(e => e.activeSelf) ? "snow" : "clear";
	}

	public IEnumerable<Enemy> Enemies()
	{
		// Enemies under the object named "Prefabs" are the generator's templates, not live
		// enemies, so they are left out.
		return Engine.Objects.Select(g => g.GetComponent<Enemy>()).Where(e => e != null && e.transform.parent.name != "Prefabs");
	}

	private IEnumerable<AudioSource> Sounds()
	{
		// The scene's sound sources followed by the player's own.
		return game.sounds.gameObject.GetComponents<AudioSource>().Concat(game.player.gameObject.GetComponents<AudioSource>());
	}

	/// <summary>Reads a script's private field for the printout.</summary>
	public static object Private(object o, string field)
	{
		// The name must match a non-public instance field that GetField finds on the object's
		// runtime type; otherwise GetField returns null and GetValue throws.
		return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	#endregion
}
