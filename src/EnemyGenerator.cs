/*
 * Keeps a pool of enemy instances and, outside the battles game type, places them around the
 * player in small waves. Init sets the limits, fills the pool through GenerateAllEnemies, places a
 * first, closer wave and then schedules PlaceRegularEnemies every five seconds. For each wave
 * slot, GetEnemyToAdd picks a free instance of a randomly weighted type, and AddEnemy moves it to
 * a point worked out from the player's transform. ReduceEnemies is the way back: it lowers the
 * live count and either resets an enemy for reuse or removes and destroys it. Init must run first,
 * since it creates enemyList and sets maxEnemies.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyGenerator : MonoBehaviour {
	#region Instance variables
	/// <summary>
	/// Container that every generated or special enemy is parented under; Init moves it to the
	/// parent of this object's root.
	/// </summary>
	public Transform enemyPool;
	public Enemy[] enemies;
	/// <summary>
	/// Base distance from the player along the spawn direction, before GetAddValue adds its random
	/// spread.
	/// </summary>
	public float placementDifference;

	/// <summary>
	/// Number of instances of each type made for the pool; Init sums all of these except maxOrca
	/// into maxEnemies.
	/// </summary>
	public int maxClownFish;
	public int maxPufferFish;
	public int maxSeaHorse;
	public int maxShark;
	public int maxStingray;
	public int maxSeaGull;
	public int maxDolphin;
	public int maxTurtle;
	public int maxOrca;

	private int maxEnemies;
	/// <summary>
	/// Enemies placed and not yet passed to ReduceEnemies; PlaceEnemies stops adding once this
	/// reaches maxEnemies.
	/// </summary>
	private int totalEnemies;

	#endregion

	#region Additional variables
	/// <summary>
	/// Every instance this generator created, pooled ones and those from AddSpecialEnemy alike.
	/// </summary>
	private List<Enemy> enemyList;
	#endregion

	#region Instance methods
	private void Start() {
    }

	private void OnDestroy() {
		// Cancels the repeating PlaceRegularEnemies call so it no longer fires once the generator
		// is destroyed.
		StopGeneration();
	}
	
	/// <summary>
	/// The index passed with each count is the prefab slot in enemies, so the array order must
	/// match: slot 0 for the clownfish count through slot 8 for the orca count.
	/// </summary>
	private void GenerateAllEnemies() {
		GenerateEnemies(0, maxClownFish);
		GenerateEnemies(1, maxPufferFish);
		GenerateEnemies(2, maxSeaHorse);
		GenerateEnemies(3, maxShark);
		GenerateEnemies(4, maxStingray);
		GenerateEnemies(5, maxSeaGull);
		GenerateEnemies(6, maxDolphin);
		GenerateEnemies(7, maxTurtle);
		GenerateEnemies(8, maxOrca);
	}
	
	private void GenerateEnemies(int index, int maxCount) {
		for (int i=0; i<maxCount; i++) {
			Enemy newEnemy = Instantiate(enemies[index]) as Enemy;
			newEnemy.Reset();
			// Each copy waits inactive in the pool until AddEnemy moves and activates it.
			newEnemy.gameObject.SetActive(false);
			enemyList.Add(newEnemy);
			newEnemy.transform.parent = enemyPool;
		}	
	}

	// Tries to find a free enemy instance to add to the battle
	private Enemy GetEnemyToAdd() {
		Enemy enemyToReturn = null;
		bool shouldLoop = true;
		// The search starts from a weighted random type. If no free instance of that type exists,
		// GetEnemyTypeToAdd is asked for a different type, and this repeats until an instance is
		// found or kEnemyNone comes back, which returns null.
		Constants.EnemyType enemyType = GetEnemyTypeToAdd(Constants.EnemyType.kEnemyNone);
		do {
		    for (int i=0; i<enemyList.Count; i++) {
			    // The first match in list order wins, so earlier-created instances of a type are
			    // reused before later ones.
			    if (enemyList[i].IsFree() && enemyList[i].Type == enemyType) {
				    enemyToReturn = enemyList[i];
				    break;
			    }
		    }
		    if (enemyToReturn != null) {
			    shouldLoop = false;
		    }
		    else {
				enemyType = GetEnemyTypeToAdd(enemyType);
				if (enemyType == Constants.EnemyType.kEnemyNone) {
					enemyToReturn = null;
					shouldLoop = false;
				}
		    }
		} while (shouldLoop);
		return enemyToReturn;
	}
	
	// Gets enemy type to add in the battle
	private Constants.EnemyType GetEnemyTypeToAdd(Constants.EnemyType oldType) {
		Constants.EnemyType enemyType = Constants.EnemyType.kEnemyNone;
		float value = 0f;
		do {
			// Random.Range with integer bounds excludes the upper one, so enemyRange runs from 1
			// to maxEnemies.
			int enemyRange = Random.Range(0, maxEnemies) + 1;
			// The bands below weight the roll: 1–8 clownfish, 9–14 pufferfish, 15–18 seahorse,
			// 19–21 shark, 22–24 stingray, 25–28 seagull, 29–31 dolphin and 32–34 turtle; a roll
			// above 34 keeps this clownfish default. A roll of 20, for example, lands in the shark
			// band.
			enemyType = Constants.EnemyType.kEnemyClownFish;
			if (enemyRange <= 8) {
				enemyType = Constants.EnemyType.kEnemyClownFish;
			}
			else if (enemyRange <= 14 && enemyRange >= 8) {
				enemyType = Constants.EnemyType.kEnemyPufferFish;
			}
			else if (enemyRange <= 18 && enemyRange >= 14) {
				enemyType = Constants.EnemyType.kEnemySeaHorse;
			}
			else if (enemyRange <= 21 && enemyRange >= 18) {
				enemyType = Constants.EnemyType.kEnemyShark;
			}
			else if (enemyRange <= 24 && enemyRange >= 21) {
				enemyType = Constants.EnemyType.kEnemyStingray;
			}
			else if (enemyRange <= 28 && enemyRange >= 24) {
				enemyType = Constants.EnemyType.kEnemySeaGull;
			}
			else if (enemyRange <= 31 && enemyRange >= 28) {
				enemyType = Constants.EnemyType.kEnemyDolphin;
			}
			else if (enemyRange <= 34 && enemyRange >= 31) {
				enemyType = Constants.EnemyType.kEnemyTurtle;
			}
			// Each roll adds this frame's deltaTime, and once the sum passes 0.24 the search gives
			// up with kEnemyNone; at a deltaTime of 0.05 the fifth roll reaches 0.25 and ends it.
			value += Time.deltaTime;
			float maxValue = 0.12f;
			maxValue *= 2; // to be fair
			if (value > maxValue) {
				enemyType = Constants.EnemyType.kEnemyNone;
				break;
			}
		} while (enemyType == oldType);
		return enemyType;
	}

	private void PlaceRegularEnemies () {
		PlaceEnemies(false);
	}

    private void PlaceEnemies (bool areInitialOnes, int maxEnemiesToPlace = - 1) {
	    // Nothing is placed once the live count has reached maxEnemies.
	    if (totalEnemies < maxEnemies) {
		    int enemiesToBeAdded = 0;
		    int remEnemies = maxEnemies - totalEnemies;
		    // With more than five slots left and no explicit count, a wave is 3 to 5 enemies
		    // (Random.Range(2, 5) gives 2 to 4, plus one). With five or fewer left, enemies come
		    // one at a time; otherwise the caller's count is used. For example, maxEnemies 30 with
		    // totalEnemies 27 leaves 3, so one enemy is added.
		    if (maxEnemiesToPlace == -1 && remEnemies > 5) {
			    enemiesToBeAdded = Random.Range(2, 5) + 1;
		    }
		    else if (remEnemies <= 5) {
			    enemiesToBeAdded = 1;
		    }
		    else {
			    enemiesToBeAdded = maxEnemiesToPlace;
		    }
		    Vector3[] myPositionArray = new Vector3[enemiesToBeAdded];
		    Vector2[] myValueArray = new Vector2[enemiesToBeAdded];
			// Slots in player space: 0 is behind, 1 is left and 2 is right. Slots 3 and 4 are
			// right and left again, plus a random world-space shift of (+x, -z) and (-x, -z), so
			// larger waves spread out.
			myPositionArray[0] = Vector3.back;
			myValueArray[0] = Vector2.zero;
			if (enemiesToBeAdded > 1) {
				myPositionArray[1] = Vector3.left;
				myValueArray[1] = Vector2.zero;
			}
			if (enemiesToBeAdded > 2) {
				myPositionArray[2] = Vector3.right;
				myValueArray[2] = Vector2.zero;
			}
			if (enemiesToBeAdded > 3) {
				myPositionArray[3] = Vector3.right;
				Vector2 addValues = GetXAndZRandomAddValues (areInitialOnes);
				myValueArray[3] = new Vector2 (addValues.x, - addValues.y);
			}
			if (enemiesToBeAdded > 4) {
				myPositionArray[4] = Vector3.left;
				Vector2 addValues =GetXAndZRandomAddValues (areInitialOnes);
				myValueArray[4] = new Vector2 (- addValues.x, - addValues.y);
			}
			for (int val = 0; val < enemiesToBeAdded; val++) {
				// In the battles game type the val-th list entry is used as is, instead of a
				// random free one.
				if (Controller.GetGameType() == Constants.GameType.kGameTypeBattles) {
					AddEnemy (myPositionArray[val], areInitialOnes, myValueArray[val], enemyList[val]);
				}
				else {
					AddEnemy (myPositionArray[val], areInitialOnes, myValueArray[val], null);
				}
			}
			totalEnemies += enemiesToBeAdded;
	    }
    }

    private float GetAddValue(bool areInitialOnes) {
	    // With placementDifference 50, regular waves land 60 to 79 units out; initial ones
	    // subtract a second 10 to 29, giving 31 to 69, closer on average.
	    float addVal = placementDifference;
	    addVal += Random.Range(10, 30);
	    if (areInitialOnes) {
		    addVal -= Random.Range(10, 30);
	    }
	    return addVal;
    }
	
	private Vector2 GetXAndZRandomAddValues(bool areInitialOnes) {
		// Each axis is 30 to 69; for an initial wave 30 to 49 is taken off, leaving -19 to 39, so
		// the first wave's side shift is smaller and may point either way.
		int xValue = Random.Range(30, 70);
		int zValue = Random.Range(30, 70);
		if (areInitialOnes) {
			xValue -= Random.Range(30, 50);
			zValue -= Random.Range(30, 50);
		}
		return new Vector2(xValue, zValue);
	}

    private void AddEnemy (Vector3 dir, bool areInitialOnes, Vector2 addVector, Enemy enemy) {
	    if (enemy == null) {
		    enemy = GetEnemyToAdd();
	    }
	    if (enemy != null) {
		    // dir is scaled in the player's local space and TransformPoint turns it into a world
		    // point, so back means behind wherever the player faces; the addVector shift is then
		    // applied on world x and z.
		    Vector3 lastPos = GameController.SharedController().player.transform.TransformPoint(dir * GetAddValue(areInitialOnes));
			lastPos.x += addVector.x;
			lastPos.z += addVector.y;
            lastPos.y = 200f;
            enemy.transform.position = lastPos;
		    enemy.gameObject.SetActive(true);
		    enemy.Init();
	    }
    }
	
	private void AddColliderDefinedEnemy(Vector3 dir, Enemy enemy) {
		if (enemy == null) {
		    enemy = GetEnemyToAdd();
	    }
	    if (enemy != null) {
			// Same placement as AddEnemy, but at a fixed 30 units with no random shift.
			Vector3 lastPos = GameController.SharedController().player.transform.TransformPoint(dir * 30);
            lastPos.y = 200f;
            enemy.transform.position = lastPos;
	    	enemy.gameObject.SetActive(true);
	    	enemy.Init();
		}		
	}
	
	private void AddSpecialEnemy (Constants.ExtraType extra, int extraCount, Constants.EnemyType parentType) {
		int bigEnemyIndex = 0;
		Enemy parentEnemy = null;
		bool shouldAddTwo = false;
		// dir 0–14 falls into three equal bands that pick where the group appears: 0–4 behind the
		// player, 5–9 to the left and 10–14 to the right.
		int dir = Random.Range(0, 15);
		Vector3 xVal = Vector3.zero;
		Vector3 zVal = Vector3.zero;
		Vector3 zReversedVal = Vector3.zero;
		Vector3 xReversedVal = Vector3.zero;
		// The vectors fan out from the main axis by sideOffset and 1.5 times it. With addVal 50,
		// xVal (-0.04, 0, -1) becomes (-2, 0, -50) in player space, and xReversedVal sits 3 units
		// to the other side.
		float sideOffset = 0.04f;
		if (dir < 5) {
			xVal = new Vector3(-sideOffset, 0, -1);
			zVal = new Vector3(0, 0, -1);
			zReversedVal = new Vector3(sideOffset, 0f, -1);
			xReversedVal = new Vector3(sideOffset * 1.5f, 0f, -1);
		}
		else if (dir < 10) {
			xVal = new Vector3(-1, 0, -sideOffset);
			zVal = new Vector3(-1, 0, 0);
			zReversedVal = new Vector3(-1, 0, sideOffset);
			xReversedVal = new Vector3(-1, 0, sideOffset * 1.5f);
		}
		else if (dir < 15) {
			xVal = new Vector3(1, 0, -sideOffset);
			zVal = new Vector3(1, 0, 0);
			zReversedVal = new Vector3(1, 0, sideOffset);
			xReversedVal = new Vector3(1, 0, sideOffset * 1.5f);
		}
		
	    float addVal = GetAddValue(false);
	    // This adds 30 beyond a regular wave, so the group appears 40 to 59 units beyond
	    // placementDifference.
	    addVal += 30f;
		// One shared shift for all four positions keeps the group's shape intact.
		Vector2 randomAddValues = GetXAndZRandomAddValues(false);
	    Vector3 oneEnemyPos = GameController.SharedController().player.transform.TransformPoint(xVal * addVal);
		Vector3 twoEnemyPos = GameController.SharedController().player.transform.TransformPoint(zVal * addVal);
		Vector3 threeEnemyPos = GameController.SharedController().player.transform.TransformPoint(zReversedVal * addVal);
		Vector3 fourEnemyPos = GameController.SharedController().player.transform.TransformPoint(xReversedVal * addVal);
		
		oneEnemyPos.x += randomAddValues.x;
		oneEnemyPos.z += randomAddValues.y;
			
		twoEnemyPos.x += randomAddValues.x;
		twoEnemyPos.z += randomAddValues.y;
			
		threeEnemyPos.x += randomAddValues.x;
		threeEnemyPos.z += randomAddValues.y;
			
		fourEnemyPos.x += randomAddValues.x;
		fourEnemyPos.z += randomAddValues.y;
		
		AddSpecialEnemy(enemies[bigEnemyIndex], oneEnemyPos);
		AddSpecialEnemy(parentEnemy, twoEnemyPos);
		AddSpecialEnemy(enemies[bigEnemyIndex], threeEnemyPos);
		if (shouldAddTwo) {
			AddSpecialEnemy(enemies[bigEnemyIndex], fourEnemyPos);
		}
	}

	private void AddSpecialEnemy (Enemy prefab, Vector3 pos) {
		// Special enemies are new instances rather than pooled ones, but they join enemyList and
		// enemyPool like the rest so ReduceEnemies can find them.
		Enemy specialEnemy = Instantiate(prefab) as Enemy;
		specialEnemy.Reset();
		specialEnemy.transform.position = pos;
		specialEnemy.gameObject.SetActive(true);	
		enemyList.Add(specialEnemy);
		specialEnemy.transform.parent = enemyPool;
		specialEnemy.Init();
	}

	#endregion
	
	#region Public Methods

    public void Init (Constants.ExtraType extra, int extraCount, Constants.EnemyType parentType) {
		// Moves the pool out of this object's hierarchy, under the parent of its root.
		enemyPool.parent = transform.root.parent;
	    maxEnemies = maxClownFish + maxPufferFish + maxSeaHorse + maxShark + 
	    maxStingray + maxSeaGull + maxDolphin + maxTurtle;
		totalEnemies = 0;
	    enemyList = new List<Enemy>();
		// In the battles game type no pool is built and no waves are scheduled here.
		if (Controller.GetGameType() != Constants.GameType.kGameTypeBattles) {
			GenerateAllEnemies();
       		PlaceEnemies (true);
			// The method is invoked by name, so renaming PlaceRegularEnemies stops the waves
			// without an error; the first call comes after five seconds and then repeats every
			// five.
			InvokeRepeating("PlaceRegularEnemies", 5f, 5f);
		}
    }

    public void ReduceEnemies (Enemy enemy) {	    
		totalEnemies--;
	    // Enemies with no extra go back to the pool through Reset; any other enemy is removed and
	    // destroyed, but only if the list still holds it.
	    if (enemy.extra == Constants.ExtraType.kPlayerNone) {
		    enemy.Reset();
	    }
	    else if (enemyList.Contains(enemy)) {
		    enemyList.Remove(enemy);
		    Destroy(enemy.gameObject);
	    }
    }

    public void StopGeneration () {
	    // CancelInvoke with no name cancels every pending Invoke on this component.
	    CancelInvoke();
    }

	#endregion
}
