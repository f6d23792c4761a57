/*
 * Runs one play session: Start reads the game type from the static Controller and sets up stamina,
 * currency and, for adventures, the per-target kill counts; coroutines then hide the loading panel
 * and switch on the camera and radar. A single state field gates play. Movement and stamina update
 * only while it is Started, and whichever path reaches Ended first shows the end screen once:
 * stamina running out, enough battle wins, or every adventure count reaching zero. KTCamera finds
 * this instance through SharedController to read UsingControls and the state checks.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour 
{
	public KTPlayer player;	
	public EnemyGenerator enemyGenerator;
	public SoundManager soundManager;
	public KTSlider staminaSlider;
	public AdventuresPanel adventuresPanel;
	public GameObject pausePanel;
	public GameObject gameOverPanel;
	public GameObject messagePanel;
	public GameObject gameOverExtraItems;
	public GameObject loadingPanel;
	public GameObject joystick;
	public GameObject pauseMoreGamesButton;
	public UILabel currencyLabel;
	public UILabel gameOverLabel;
	public UILabel helpLabel;
	public UILabel msgLabel;	
	public Transform gameOverSpriteTransform;
	public Material daySkybox;
	public Material nightSkybox;
	public float gameOverNormalYPos = 60.0f;
	public float gameOverSpecialYPos = 140.0f;
	public float minYPos = 50.53006f;
	public float maxTerrainXPos;
	public float maxTerrainZPos;	
	public GameObject terrain;
	public float keyboardSpeed = 100.0f;
	
	private static GameController sharedInstance;	
	/// <summary>
	/// True while the joystick or keyboard is steering; KTCamera reads it through UsingControls so
	/// a drag meant for movement does not also orbit the camera.
	/// </summary>
	private bool isUsingControls;
	/// <summary>
	/// Set while keys drive the player, so the release branch of CheckKeyboardControls runs once,
	/// on the first frame with no keys, rather than on every idle frame.
	/// </summary>
	private bool isUsingKeyboard;
	/// <summary>
	/// Session total shown in currencyLabel; a completed adventure adds its bonus on top.
	/// </summary>
	private int collectedCurrency;
	/// <summary>
	/// Number of positive UpdateData calls in battle mode, compared against
	/// Controller.battleEnemyCount.
	/// </summary>
	private int battleWonCount;
	private int adventuresCompleteBonus;
	private int achLabelShowCount;
	/// <summary>
	/// NotStarted until the loading or message delay or the adventure start panel ends, then
	/// Started, Paused or Ended; CanInteract and HasGameStarted are read from it.
	/// </summary>
	private Constants.GameState state;
	private Constants.ExtraType adventuresExtra;
	private Constants.EnemyType[] adventuresEnemyTypes;	
	/// <summary>
	/// First target type of the adventure, handed to the enemy generator; kEnemyNone outside
	/// adventures.
	/// </summary>
	private Constants.EnemyType adventuresEnemyParent;
	/// <summary>
	/// Remaining kills per slot, parallel to adventuresEnemyTypes; counts only fall, stop at zero,
	/// and the adventure is won when they sum to zero.
	/// </summary>
	private int[] adventuresCompleteValues;
	private int extraCount;
	
	#region Basic Methods
	
	private void Awake ()
	{
		// Under Unity's overloaded equality a destroyed instance compares equal to null, so the
		// controller of a reloaded scene can take the slot.
		if (sharedInstance == null)
		{
			sharedInstance = this;
		}
	}
	
	private void OnEnable()
	{
		// Stamina running out ends the game through SliderEmpty; OnDisable removes the handler so
		// a disabled controller no longer reacts.
		staminaSlider.SliderEmpty += SliderEmpty;
	}
	
	private void OnDisable()
	{
		staminaSlider.SliderEmpty -= SliderEmpty;
	}
	
	// Use this for initialization
	private void Start () 
	{
		// Controller.Init runs first because the slider's starting value comes from
		// Controller.GetGameTime.
		Controller.Init();		
		isUsingControls = false;
		staminaSlider.Init(Controller.GetGameTime());		
		collectedCurrency = 0;
		battleWonCount = 0;		
		adventuresCompleteBonus = 0;
		extraCount = 0;		
		// Zero only refreshes the label; the counting branches need a positive value, so this does
		// not touch the adventure arrays filled below.
		UpdateData(0);	
		state = Constants.GameState.kGameStateNotStarted;
		adventuresExtra = Constants.ExtraType.kExtraNone;
		adventuresEnemyParent = Constants.EnemyType.kEnemyNone;
		// Only non-adventure sessions raise the play count that later decides interstitials; on
		// phones the message panel goes up at once.
		if (Controller.GetGameType() != Constants.GameType.kGameTypeAdventures)
		{
			Controller.UpdateGamePlayCount();
			if (Application.platform == RuntimePlatform.IPhonePlayer 
				|| Application.platform == RuntimePlatform.Android)
			{
				messagePanel.SetActive(true);
			}
		}
		else
		{
			Constants.AdventuresData data = Controller.GetAdventuresData();
			string heading = data.Heading();
			string desc = data.Description();
			adventuresCompleteBonus = data.BonusValue();
			extraCount = data.ExtraCount();
			adventuresExtra = data.Extra();			
			// Counts are copied into a new array, so decrementing them leaves whatever KillCount
			// returned untouched.
			adventuresCompleteValues = new int[data.KillCount().Length];
			adventuresEnemyTypes = new Constants.EnemyType[data.TargetType().Length];
			// Only the first target type is passed on to the enemy generator.
			adventuresEnemyParent = data.TargetType()[0];
			for (int a = 0 ; a < adventuresCompleteValues.Length ; a++)
			{
				adventuresCompleteValues[a] = data.KillCount()[a];
				adventuresEnemyTypes[a] = data.TargetType()[a];
			}
			// The intro panel gets -1 stars; play stays NotStarted until AdventuresPlayClicked.
			adventuresPanel.Init(Constants.AdventuresPanelType.kAdventuresPanelStart, 
				"Adventure " + Controller.adventureNumber, heading, desc, -1);
		}
		terrain.SetActive(true);
		// HideLoadingPanel waits one second and EnableComps half a second more, so the camera and
		// radar come on about 1.5 s after Start.
		StartCoroutine(HideLoadingPanel());
	}
	
	private IEnumerator HideLoadingPanel()
	{
		yield return new WaitForSeconds(1.0f);
		loadingPanel.SetActive(false);		
		joystick.SetActive(true);
		// Adventures stay NotStarted here. On phones play starts when HideMessagePanel finishes,
		// about 5.5 s after Start; on other platforms it starts now.
		if (Controller.GetGameType() != Constants.GameType.kGameTypeAdventures)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer 
				|| Application.platform == RuntimePlatform.Android)
			{
				messagePanel.SetActive(true);
				StartCoroutine(HideMessagePanel());
			}
			else
			{
				state = Constants.GameState.kGameStateStarted;			
				messagePanel.SetActive(false);
			}
			if (Controller.GetGameType() == Constants.GameType.kGameTypeBattles)
			{
				soundManager.PlayBattleStartSound();
			}
		}
		// FreezeRotation stops physics from tipping the player; it is applied only once loading is
		// over.
		player.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		StartCoroutine(EnableComps());		
		StartCoroutine(player.PlayStartingSound());		
	}
	
	private IEnumerator EnableComps()
	{
		yield return new WaitForSeconds(0.5f);
		Camera.main.GetComponent<KTCamera>().enabled = true;
		player.GetComponent<RadarSystem>().enabled = true;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// Stamina drain and keyboard input apply only while Started, so pausing or the end of the
		// game freezes both.
		if (CanInteract && HasGameStarted)
		{
			staminaSlider.UpdateSlider();			
			CheckKeyboardControls();
		}
		
		// Escape, which is the back button on Android, is honoured in every state. LoadLevel
		// unpauses first, so the time scale is restored.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HomePressed();
		}
	}
	
	private void OnDestroy()
	{
		if (sharedInstance == this)
		{
			Destroy(sharedInstance);
		}
	}
	
	#endregion Basic Methods
	
	#region My Methods
	
	/// <summary>
	/// Raised by the stamina slider. The loss text is set only for battles. In adventures,
	/// ShowGameOverItems with no stars reports a failure. If the game has already ended, the death
	/// still plays but the end screen stays as it was.
	/// </summary>
	private void SliderEmpty()
	{
		player.Die();		
		if (Controller.GetGameType() == Constants.GameType.kGameTypeBattles)
		{
			gameOverLabel.text = "You Lost, Try Again";
			soundManager.PlayLoseSound();
		}		
		ShowGameOverItems();
	}
	
	private void BattleWon()
	{
		// The label and sound are set after the panel opens; UpdateBattleWonCount checks the state
		// first, so this runs at most once.
		ShowGameOverItems();
		gameOverLabel.text = "You Won!";
		soundManager.PlayWinSound();
	}
	
	/// <summary>
	/// stars is 3 only for a completed adventure. The default -1, used on stamina loss, makes an
	/// adventure fail. Other game types show the game-over panel either way.
	/// </summary>
	private void ShowGameOverItems(int stars = -1)
	{
		// State becomes Ended before anything else, so a later loss or win returns here. So does
		// the re-entry through UpdateData below, which can reach ShowGameOverItems again through
		// RegisterAdventure.
		if (state != Constants.GameState.kGameStateEnded)
		{
			state = Constants.GameState.kGameStateEnded;
			enemyGenerator.StopGeneration();
			if (Controller.GetGameType() == Constants.GameType.kGameTypeAdventures)
			{
				if (stars == 3)
				{					
					// Adds the completion bonus to the session total on screen and stores it
					// through Controller.UpdateCurrency.
					UpdateData(adventuresCompleteBonus);
					Controller.UpdateCurrency(adventuresCompleteBonus);					
					adventuresPanel.Init(Constants.AdventuresPanelType.kAdventuresPanelCompleted, 
						"Adventure Complete", string.Empty, "Go Dog", 3);
					// Completion unlocks the next adventure number and always records three stars
					// for this one.
					Controller.UnlockAdventure(Controller.adventureNumber + 1);
					Controller.SetAdventureStars(Controller.adventureNumber, 3);
					player.BecomeIdle(true);
					soundManager.PlayWinSound();					
				}
				else
				{
					adventuresPanel.Init(Constants.AdventuresPanelType.kAdventuresPanelFailed, 
						"Adventure Failed", string.Empty, "Try Again Dog", 0);
					soundManager.PlayLoseSound();
				}				
			}
			else
			{
				gameOverPanel.SetActive(true);
				UpdateGameOverUI();
			}			
			// Shows an interstitial on Android for even play counts from 2 up: counts 2 and 4 show
			// one, 3 does not. Adventures never raise the count, so they reuse the last value.
			int cnt = Controller.GetGamePlayCount();
			if (cnt % 2 == 0 && cnt > 1 && Application.platform == RuntimePlatform.Android)
			{
				AdManager.ShowInterstitial();
			}			
		}		
	}
	
	private void UpdateGameOverUI()
	{
		// Moves the sprite to gameOverNormalYPos and keeps its x and z.
		float yPos = gameOverNormalYPos;		
		gameOverSpriteTransform.localPosition = 
			new Vector3(gameOverSpriteTransform.localPosition.x, yPos, gameOverSpriteTransform.localPosition.z);
	}
	
	private void LoadLevel(string levelName)
	{		
		// Unpausing first puts Time.timeScale back to 1; it is a global setting and would
		// otherwise stay at 0 in the loaded scene.
		if (pausePanel.activeSelf)
		{
			PauseGame(false);
		}
		if (gameOverPanel.activeSelf)
		{
			gameOverPanel.SetActive(false);
		}
		if (adventuresPanel.gameObject.activeSelf)
		{
			adventuresPanel.gameObject.SetActive(false);
		}
		messagePanel.SetActive(true);
		// Frees assets nothing references any more before the next level loads.
		Resources.UnloadUnusedAssets();
		Application.LoadLevel(levelName);
	}
	
	private IEnumerator HideMessagePanel()
	{
		// Play begins 4.5 s after the loading panel hides; WaitForSeconds runs on scaled time.
		yield return new WaitForSeconds(4.5f);
		messagePanel.SetActive(false);
		state = Constants.GameState.kGameStateStarted;
	}
	
	#endregion My Methods	
	
	#region Joystick Callbacks
	
	/// <summary>
	/// Joystick callbacks act only while playing. Starting a drag sets UsingControls, and ending it
	/// idles the player and clears the flag.
	/// </summary>
	private void On_JoystickMoveStart(MovingJoystick move)
	{
		if (CanInteract && HasGameStarted)
		{
			// joystickValue is the movement handed to the player; joystickAxis.y decides walk or
			// run in Move.
			Move(new Vector2(move.joystickValue.x, move.joystickValue.y), move.joystickAxis.y);
			isUsingControls = true;
		}
	}
	
	private void On_JoystickMove(MovingJoystick move)
	{
		if (CanInteract && HasGameStarted)
		{
			Move(new Vector2(move.joystickValue.x, move.joystickValue.y), move.joystickAxis.y);
		}
	}
	
	private void On_JoystickMoveEnd(MovingJoystick move)
	{
		if (CanInteract && HasGameStarted)
		{
			player.Move(Vector2.zero, Constants.PlayerState.kPlayerIdle);
			isUsingControls = false;
		}
	}
	
	#endregion Joystick Callbacks
	
	#region Movement
	
	/// <summary>
	/// Forward input of 0.5 or more runs; anything less, including backward, walks. A stick y of
	/// 0.7 runs, while 0.3 or -0.8 walks. The keyboard passes its vertical axis, so holding forward
	/// runs once Input.GetAxis reports 0.5.
	/// </summary>
	private void Move(Vector2 movingVal, float yAxis)
	{
		Constants.PlayerState playerState = Constants.PlayerState.kPlayerWalking;
		if (yAxis >= 0.5f)
		{
			playerState = Constants.PlayerState.kPlayerRunning;
		}		
		player.Move(movingVal, playerState);
	}
	
	#region Keyboard
	
	private void CheckKeyboardControls()
	{
		// The axes are scaled like the joystick's value; releasing the keys idles the player as
		// the joystick's end does, and no keys held leaves a joystick move alone.
		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");
		if (horizontal != 0.0f || vertical != 0.0f)
		{
			Move(new Vector2(horizontal, vertical) * keyboardSpeed, vertical);
			isUsingControls = true;
			isUsingKeyboard = true;
		}
		else if (isUsingKeyboard)
		{
			player.Move(Vector2.zero, Constants.PlayerState.kPlayerIdle);
			isUsingControls = false;
			isUsingKeyboard = false;
		}
	}
	
	#endregion Keyboard
	
	#endregion Movement
	
	#region Getters
	
	public static GameController SharedController()
	{
		return sharedInstance;
	}	
	
	public bool UsingControls
	{
		get { return isUsingControls; }
	}
	
	/// <summary>
	/// Maps each listed enemy type to a fixed number; any other type, such as kEnemyNone, gives 0.
	/// </summary>
	public int GetEnemyTypeNumber(Constants.EnemyType type)
	{
		int num = 0;
		switch (type)
		{
			case Constants.EnemyType.kEnemyClownFish:
				num = 9;
				break;
			case Constants.EnemyType.kEnemyPufferFish:
				num = 4;
				break;
			case Constants.EnemyType.kEnemySeaHorse:
				num = 7;
				break;
			case Constants.EnemyType.kEnemyShark:
				num = 8;
				break;
			case Constants.EnemyType.kEnemyStingray:
				num = 1;
				break;
			case Constants.EnemyType.kEnemySeaGull:
				num = 6;
				break;
			case Constants.EnemyType.kEnemyDolphin:
				num = 5;
				break;
			case Constants.EnemyType.kEnemyTurtle:
				num = 3;
				break;
			case Constants.EnemyType.kEnemyOrca:
				num = 2;
				break;
		}		
		return num;
	}
	
	/// <summary>
	/// Tag string for each listed type; any other type gives an empty string.
	/// </summary>
	public string GetEnemyTag(Constants.EnemyType type)
	{
		string tag = string.Empty;
		switch (type)
		{
			case Constants.EnemyType.kEnemyClownFish:
				tag = "ClownFish";
				break;
			case Constants.EnemyType.kEnemyPufferFish:
				tag = "PufferFish";
				break;
			case Constants.EnemyType.kEnemySeaHorse:
				tag = "SeaHorse";
				break;
			case Constants.EnemyType.kEnemyShark:
				tag = "Shark";
				break;
			case Constants.EnemyType.kEnemyStingray:
				tag = "Stingray";
				break;
			case Constants.EnemyType.kEnemySeaGull:
				tag = "SeaGull";
				break;
			case Constants.EnemyType.kEnemyDolphin:
				tag = "Dolphin";
				break;
			case Constants.EnemyType.kEnemyTurtle:
				tag = "Turtle";
				break;
			case Constants.EnemyType.kEnemyOrca:
				tag = "Orca";
				break;
		}		
		return tag;
	}
	
	#endregion Getters
	
	#region MyInfo Update
	
	/// <summary>
	/// A zero or negative value only changes the total and label. A positive value also advances
	/// the battle count, or credits an adventure slot for the given type and extra. In other game
	/// types it only adds currency.
	/// </summary>
	public void UpdateData(int val, Constants.EnemyType type = Constants.EnemyType.kEnemyNone, 
		Constants.ExtraType extra = Constants.ExtraType.kExtraNone)
	{		
		collectedCurrency += val;
		currencyLabel.text = collectedCurrency.ToString();
		if (val > 0)
		{
			if (Controller.GetGameType() == Constants.GameType.kGameTypeBattles)
			{
				UpdateBattleWonCount();
			}
			else if (Controller.GetGameType() == Constants.GameType.kGameTypeAdventures)
			{
				UpdateAdventuresCount(type, extra);
			}			
		}
	}
	
	public void ReduceEnemies(Enemy enemy)
	{
		enemyGenerator.ReduceEnemies(enemy);
	}
	
	#endregion MyInfo Update
	
	#region Game Options
	
	/// <summary>
	/// A time scale of 0 also halts WaitForSeconds and Invoke, so the help label and alert blinking
	/// freeze while paused. Unpausing always sets Started, whatever the state was before.
	/// </summary>
	public void PauseGame(bool isPaused)
	{		
		if (isPaused)
		{
			state = Constants.GameState.kGameStatePaused;
			Time.timeScale = 0.0f;
		}
		else
		{
			state = Constants.GameState.kGameStateStarted;
			Time.timeScale = 1.0f;
		}
		pausePanel.SetActive(isPaused);
	}
	
	public void HomePressed()
	{
		LoadLevel("MenuScene");
	}
	
	public void RestartPressed()
	{
		// Reloads the current scene by name, so Start sets every field here afresh.
		LoadLevel(Application.loadedLevelName);
	}
	
	#endregion Game Options
	
	#region Battle Count
	
	/// <summary>
	/// Damage goes to the stamina slider; if the slider then raises SliderEmpty, the game ends.
	/// </summary>
	public void ApplyPlayerDamage(int damageValue)
	{
		staminaSlider.UpdateSliderValue(damageValue);
	}
	
	private void UpdateBattleWonCount()
	{
		battleWonCount++;		
		// Checks for exact equality, so the win fires once, on the kill that reaches
		// battleEnemyCount; later kills pass the count and never fire it again, and a kill
		// credited after the game has ended (a family member's, once stamina ran out) wins nothing.
		if (battleWonCount == Controller.battleEnemyCount && state != Constants.GameState.kGameStateEnded)
		{
			BattleWon();
		}
	}
		
	#endregion Battle Count
	
	#region Adventures
	
	private void UpdateAdventuresCount(Constants.EnemyType type, Constants.ExtraType extra)
	{
		// Credits the first slot whose type matches, provided the kill's extra equals the
		// adventure's extra or the adventure uses kExtraCount. A later slot with the same type is
		// never reached, and types not in the list credit nothing.
		for (int a = 0; a < adventuresEnemyTypes.Length; a++)
		{
			if (adventuresEnemyTypes[a] == type)
			{
				if (extra == adventuresExtra 
					|| adventuresExtra == Constants.ExtraType.kExtraCount)
				{
					RegisterAdventure(type, a);
					break;
				}
			}
		}
	}
	
	private void RegisterAdventure(Constants.EnemyType type, int index)
	{
		// Counts stop at zero, so extra kills of a finished type cannot go negative and offset
		// another slot. With counts {3, 2}, three kills of the first type and two of the second
		// bring the sum to 0 and end the adventure; a fourth first-type kill before that leaves
		// the first slot at 0.
		if (adventuresCompleteValues[index] > 0)
		{
			adventuresCompleteValues[index]--;
		}
		if (ShouldEndAdventure())
		{
			ShowGameOverItems(3);
		}
	}
	
	private bool ShouldEndAdventure()
	{
		// No count is below zero, so a sum of 0 means every slot is done.
		int val = 0;
		for (int a = 0 ; a < adventuresCompleteValues.Length ; a++)
		{
			val += adventuresCompleteValues[a];
		}
		if (val == 0)
		{
			return true;
		}
		return false;
	}
	
	#endregion Adventures
	
	#region AdventuresPanelCallbacks
	
	public void AdventuresPlayClicked()
	{
		// The first call begins play from the start panel. Once started, each call moves on to the
		// next adventure, capped at maxAdventures, and reloads the scene; with adventureNumber 4
		// of a maximum of 4, the same adventure reloads.
		if (!HasGameStarted)
		{
			messagePanel.SetActive(false);
			adventuresPanel.gameObject.SetActive(false);
			state = Constants.GameState.kGameStateStarted;
		}
		else
		{
			if (Controller.adventureNumber < Controller.maxAdventures)
			{
				Controller.adventureNumber++;
			}
			RestartPressed();
		}		
	}
	
	#endregion AdventuresPanelCallbacks
	
	#region Sounds
	
	public void PlayBackgroundSound(bool isDay)
	{
		soundManager.PlayBackgroundSound(isDay);
	}
	
	#endregion Sounds
	
	#region Sky
	
	public void SetSky(bool isDay)
	{
		if (isDay)
		{
			RenderSettings.skybox = daySkybox;
		}
		else
		{
			RenderSettings.skybox = nightSkybox;
		}
	}
	
	#endregion Sky
	
	#region Enemy
	
	public void CallEnemyGenerator()
	{
		// Outside adventures these are kExtraNone, 0 and kEnemyNone, as Start set them.
		enemyGenerator.Init(adventuresExtra, extraCount, adventuresEnemyParent);
	}
	
	#endregion Enemy
	
	#region BasicHouseKeeping
	
	public void UpgradesPressed()
	{
		// The flag is set on the static Controller before the menu loads, since this object goes
		// away with the scene.
		Controller.shouldSwitchToUpgrades = true;
		HomePressed();
	}
	
	#endregion BasicHouseKeeping
	
	#region Help
	
	public void AskForHelp()
	{
		// Nothing is shown for kHelpNoEnemy or when the player is dead.
		Constants.HelpState helpState = player.CallFamilyMembers();
		if (player.State != Constants.PlayerState.kPlayerDead 
			&& helpState != Constants.HelpState.kHelpNoEnemy)
		{
			string msg = "You don't have any Family yet";
			if (helpState == Constants.HelpState.kHelpOn)
			{
				msg = "Help is on the Way";
			}
			helpLabel.text = msg;
			helpLabel.gameObject.SetActive(true);
			// Restarting the timer keeps the label up for 2 s after the latest request, not the
			// first.
			CancelInvoke("RemoveHelpLabel");
			Invoke("RemoveHelpLabel", 2.0f);			
		}
	}
	
	private void RemoveHelpLabel()
	{
		CancelInvoke("RemoveHelpLabel");
		helpLabel.gameObject.SetActive(false);
	}
	
	#endregion Help
	
	#region Achievements
	
	public void ShowFamilyAlert()
	{
		soundManager.PlayFamilySound();
		ShowAchNotification("You found a\nfamily member!!");
	}
	
	public void ShowBossAlert()
	{
		soundManager.PlayBossSound();
		ShowAchNotification("You beat a Boss!!");
	}
	
	public void ShowGameWonAlert()
	{
		// Each of these alerts is delayed one second with Invoke, on scaled time, so a pause
		// postpones it.
		Invoke("ShowGameWon", 1.0f);
	}
	
	public void ShowAllBossesAlert()
	{
		Invoke("ShowAllBosses", 1.0f);
	}
	
	public void ShowAllFamilyAlert()
	{
		Invoke("ShowAllFamily", 1.0f);
	}
	
	private void ShowGameWon()
	{
		soundManager.PlayFamilySound();
		ShowAchNotification("You won the game!!");
	}
	
	private void ShowAllFamily()
	{
		soundManager.PlayFamilySound();
		ShowAchNotification("You found all the\n members of your family!");
	}
	
	private void ShowAllBosses()
	{
		soundManager.PlayBossSound();
		ShowAchNotification("You Defeated all the Bosses!");
	}
	
	/// <summary>
	/// Toggles the label every 0.25 s. Traced from ShowAchNotification: hidden at 0.25 s, shown at
	/// 0.5, hidden at 0.75, shown at 1.0; the fifth step at 1.25 hides it and resets the count,
	/// giving three visible flashes.
	/// </summary>
	private IEnumerator ShowLabel(bool show)
	{
		yield return new WaitForSeconds(0.25f);
		msgLabel.gameObject.SetActive(show);
		achLabelShowCount++;
		
		if (achLabelShowCount >= 5)
		{
			achLabelShowCount = 0;
			msgLabel.gameObject.SetActive(false);
		}
		else
		{			
			CallLabelAgain(!show);
		}
	}
	
	private void CallLabelAgain(bool show)
	{
		// Started by name, because StopCoroutine with a string only stops coroutines that were
		// started by string, as ShowAchNotification needs.
		StartCoroutine("ShowLabel", show);
	}
	
	private void ShowAchNotification(string text)
	{
		// A new alert stops the blink still running and counts its own steps from the start.
		StopCoroutine("ShowLabel");
		achLabelShowCount = 0;
		msgLabel.text = text;
		msgLabel.gameObject.SetActive(true);
		StartCoroutine("ShowLabel", false);
	}
	
	#endregion Achievements
	
	#region States
	
	/// <summary>
	/// True only in Started; paused, ended and not-started states all block input.
	/// </summary>
	public bool CanInteract
	{
		get 
		{
			if (state == Constants.GameState.kGameStateStarted)
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// False only in NotStarted, before play begins; paused and ended count as started.
	/// </summary>
	public bool HasGameStarted
	{
		get
		{
			if (state == Constants.GameState.kGameStateNotStarted)
			{
				return false;
			}
			return true;
		}
	}
	
	#endregion States
}
