using UnityEngine;
using System.Collections;
using EnergyBarToolkit;

/// <summary>
/// Pooled enemy driven by a state field: Free after Reset, Idle after Init, Running once provoked,
/// Attacking near the player, Dead after Die. Collider trigger enemies set themselves up in Start
/// and are never deactivated by Reset.
/// </summary>
public class Enemy : MonoBehaviour
{
	public Transform lineCastEnd;
	public int maxHealth = 80;
	public int rewardValue = 60;
	public Constants.EnemyType type;
	public Constants.ExtraType extra;
	public int smallColliderMultiplier = 1;
	public float attackAnimSpeed = 1.0f;
	public EnergyBar energyBar;
	public float distanceCheckValue = 10.0f;
	
	public GameObject bloodEffect;
	public GameObject dieEffect;
	
	public LayerMask linecastTargetLayer;
	
	public bool canAttack;
	public bool isSmall;
	public bool isColliderTriggerEnemy;
	
	public bool canFly;
	public bool canChangeWaterYPos;
	
	public int damageValue;
	public int speed;
	public float runAnimSpeed;
	
	public float normalColliderHeight;
	public float flyingColliderHeight;
	
	public float terrainYPos;
	public float waterYPos;
	
	public string[] idleAnimName;
	public string deathAnimName;
	public string runningAnimName;
	public string attackAnimName;
	
	public AudioSource deathSource;
	public AudioSource attackSource;
	
	private Constants.EnemyState state;
	private int typeNumber;
	private int health;
	private float inAirTime;
	private bool isGrounded;
	private bool isSafe;
	
	private bool shouldStopLooking;
	private bool shouldStop;
	
	private Rigidbody myRigidbody;
	private Transform myTransform;
	private Transform playerTransform;
	private Vector3 targetDir;
	
	private Renderer enemyRenderer;
	
	void Start()
	{
		//Only collider trigger enemies set themselves up
		if (isColliderTriggerEnemy)
		{
			//Reset for later
			Reset();
			//Call Init
			Init();
		}
	}
	
	void OnDestroy()
	{
		//Cancel all invokes
		CancelInvoke();
	}
	
	void OnCollisionEnter(Collision other)
	{
		//If we hit terrain set grounded
		if (other.gameObject.CompareTag("Terrain"))
		{
			isGrounded = true;
			inAirTime = 0.0f;
		}
		//Check for water
		else if (other.gameObject.CompareTag("Water"))
		{
			SetWaterYPos();
		}
	}
	
	void OnCollisionExit(Collision other)
	{
		//Set ungrounded when we leave the terrain
		if (other.gameObject.CompareTag("Terrain"))
		{
			//Unground
			isGrounded = false;
		}
		//Check for water
		else if (other.gameObject.CompareTag("Water"))
		{
			SetTerrainYPos();
		}
	}
	
	void Update()
	{
		//If we are running, changing directions, or attacking, we need to check our position and raycast to make it smooth in game
		if (state == Constants.EnemyState.kEnemyRunning || 
			state == Constants.EnemyState.kEnemyChangingDirection ||
			state == Constants.EnemyState.kEnemyAttacking)
		{
			if (state == Constants.EnemyState.kEnemyAttacking ||
				state == Constants.EnemyState.kEnemyRunning)
			{
				//Check for attack if this enemy can attack
				if (canAttack)
				{
					CheckForAttack ();
				}
			}
			
			if (state == Constants.EnemyState.kEnemyRunning ||
				state == Constants.EnemyState.kEnemyChangingDirection)
			{
				//Steer round what is in front
				CheckInFront ();
			}
			
			if (state != Constants.EnemyState.kEnemyAttacking &&
				GameController.SharedController().CanInteract)
			{
				//Rotate on slope
				RotateOnSlope ();
			}
		}
		
		//Update air time
		UpdateAirTime ();
	}
	
	void FixedUpdate()
	{
		//Do physics
		DoPhysics ();
	}
	
	void IncreaseColliderHeight()
	{
		//Raise collider
		if (canFly)
		{
			BoxCollider collider3D = GetComponent<BoxCollider>();
			collider3D.size = new Vector3 (collider3D.size.x, flyingColliderHeight, collider3D.size.z);
		}
	}
	
	void DecreaseColliderHeight()
	{
		//Lower collider
		if (canFly)
		{
			BoxCollider collider3D = GetComponent<BoxCollider>();
			collider3D.size = new Vector3 (collider3D.size.x, normalColliderHeight, collider3D.size.z);
		}
	}
	
	void CheckForAttack()
	{
		//Get distance between player and enemy
		var distBetween = Vector3.Distance(myTransform.position, playerTransform.position);
		//If we are close enough
		if (distBetween <= distanceCheckValue)
		{
			//If we aren't attacking
			if (state != Constants.EnemyState.kEnemyAttacking)
			{
				//Set attack state
				state = Constants.EnemyState.kEnemyAttacking;
                //Set speed
                animation[attackAnimName].speed = attackAnimSpeed;
                //Cancel idle animation
                CancelInvoke("ContinueIdleAnimation");
                //Run attack animation
                animation.CrossFade(attackAnimName);
				//Decrease collider height
				DecreaseColliderHeight ();
				// Clear any earlier repeat first so re-entering the attack state never stacks two
				// damage timers on the player.
				CancelInvoke ("DecreasePlayerHealth");
				//Instantly check for player rotation
				CheckForPlayerRotation ();
				//Reduce player health by half every half second of attack animation length
				float animLength = animation.GetClip(attackAnimName).length;
				// Damage ticks at half the clip length and applies half of damageValue each time,
				// so one full clip deals about damageValue. With a 1.2 s clip the ticks fall every
				// 0.6 s.
				InvokeRepeating("DecreasePlayerHealth", animLength/2.0f, animLength/2.0f);
				//Freeze rigid body rotation
				if (type != Constants.EnemyType.kEnemySeaGull) {
					myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
				}
				
				//If we have an attack source
				if (attackSource)
				{
					//Play
					attackSource.Play();
				}
			}
			
			//Look at player
			targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
			// Slerp by deltaTime*2 turns gradually toward the player; at 60 fps each frame moves
			// about 3% of the remaining angle.
			myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.deltaTime*2);
		}
		//Player has moved
		else if (state == Constants.EnemyState.kEnemyAttacking &&
				 distBetween >= distanceCheckValue*2.0f)
		{
			//Cancel invokes
			CancelInvoke ("DecreasePlayerHealth");
			
			//If we don't have a collider trigger enemy
			if (!isColliderTriggerEnemy)
			{
				//Allow enemy to be removed
				BecomeSafe ();
			}
			else
			{
				//Otherwise regain aggro
				Provoked (true);
			}
		}
	}
	
	void StopLooking()
	{
		//Get player
		KTPlayer player = playerTransform.GetComponent<KTPlayer>();
		//Stop look at
		player.StopLookAt(this);
	}
	
	void CheckForPlayerRotation()
	{
		//Make look
		KTPlayer player = playerTransform.GetComponent<KTPlayer>();
		// The returned value is kept in shouldStopLooking; CheckForPlayerRotation runs both when
		// the attack starts and on each successful damage tick.
		shouldStopLooking = player.MakeLookAt(this);
		//Freeze rigid body rotation
		if (type != Constants.EnemyType.kEnemySeaGull) {
			myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		}

	}
	
	/// <summary>
	/// Invoked repeatedly from CheckForAttack. Each branch either damages the player or ends the
	/// attack through BecomeSafe, which returns the state to Idle.
	/// </summary>
	void DecreasePlayerHealth()
	{
		//Get distance between player and enemy
		var distBetween = Vector3.Distance(myTransform.position, playerTransform.position);
		//Get our player
		KTPlayer player = playerTransform.GetComponent<KTPlayer>();
		//If we are attacking & we can take damage
		if (state == Constants.EnemyState.kEnemyAttacking &&
			player.CanTakeDamage() &&
			distBetween <= distanceCheckValue)
		{
			//Decrease health
			GameController.SharedController().ApplyPlayerDamage(damageValue/2);
			//Invicibility state for player
			player.TakeDamage();
			//Check for player rotation
			CheckForPlayerRotation();
		}
		//Player is Invincible
		else if (!player.CanTakeDamage())
		{
			// While the player cannot take damage the attack is dropped rather than waiting for
			// the invincibility to end.
			BecomeSafe ();
		}
		//Player got away
		else if (!shouldStop)
		{
			//Stop depending on if this is a boss or not
			BecomeSafe ();
			// Collider trigger enemies are never left idle: once made safe they are provoked again
			// at once.
			if (isColliderTriggerEnemy)
			{
				//Have the boss respawn
				Provoked(true);
			}
		}
	}
	
	/// <summary>
	/// Turns the enemy away from a player, another enemy or terrain found between its collider and
	/// lineCastEnd; only this object itself is ignored.
	/// </summary>
	void CheckInFront()
	{
		//Check in front of enemy for obstacles like player enemy or terrain
		RaycastHit rayHit;
		float heightOffset = 0.0f;
		//Calc our height offset
		if (isSmall)
		{
			// Small enemies cast from above the collider centre, scaled by
			// smallColliderMultiplier, and big ones from below it. Reset moves lineCastEnd to the
			// same height so the line stays level.
			heightOffset = (collider.bounds.extents.y/2.0f) * smallColliderMultiplier;
		}
		else
		{
			heightOffset = -(collider.bounds.extents.y/2.0f);
		}
		//Actually get the collision
		bool collided = Physics.Linecast(new Vector3(collider.bounds.center.x, collider.bounds.center.y + heightOffset, collider.bounds.center.z),
						 lineCastEnd.position, out rayHit );
		//Did we collide
		if (collided)
		{
			//Get the transform for readability
			var hitTransform = rayHit.transform;
			
			//Check to see if we hit the player, an enemy, or terrain
			if (hitTransform.CompareTag("Player") ||
				 hitTransform.GetComponent<Enemy>() ||
				 hitTransform.CompareTag("Terrain"))
			{
				//See if we didn't hit ourselves
				if (hitTransform.gameObject != gameObject)
				{
					//Ensure we are changing directions
					if (state != Constants.EnemyState.kEnemyChangingDirection)
					{
						state = Constants.EnemyState.kEnemyChangingDirection;
					}
					
					//Rotate enemy around axis to steer away
					myTransform.Rotate(Vector3.up * Time.deltaTime * 1000);
				}
			}
		}
		else if (state == Constants.EnemyState.kEnemyChangingDirection)
		{
			//Change of enemy back to running if we weren't colliding
			state = Constants.EnemyState.kEnemyRunning;
		}
	}
	
	/// <summary>
	/// Runs on a timer started in Init. Enemies are made safe when the player is far off: 30 units
	/// for attackers and 100 for the rest.
	/// </summary>
	void CheckForRemoval()
	{
		//Check to see the distance between the player and this enemy
		if (!isSafe)
		{
			//Initialize
			var distanceBetween = Vector3.Distance(myTransform.position, playerTransform.position);
			var removalDistance = 100.0f;
			if (canAttack)
			{
				removalDistance = 30.0f;
			}
			
			//If this is true we know that the player didn't kill it and therefore can remove it
			if (distanceBetween > removalDistance &&
				!isColliderTriggerEnemy)
			{
				BecomeSafe ();
			}
		}
		
		//Check positions to se if we went out of bounds
		if (myTransform.position.x > GameController.SharedController().maxTerrainXPos ||
			myTransform.position.z > GameController.SharedController().maxTerrainZPos)
		{
			//Do just die without reward
			Die(false);
			Remove();
		}
	}
	
	void UpdateAirTime()
	{
		//If we aren't grounded add to the time 
		if (!isGrounded)
		{
			inAirTime += Time.deltaTime;
		}
	}
	
	bool IsPlayerOnLeft()
	{
		//Check to see if the player is on the right of the player or left
		var playerPos = myTransform.InverseTransformPoint(playerTransform.position);
		//Check for player on left/right
		if (playerPos.x < 0)
		{
			//On the left return true
			return true;
		}
		
		//Otherwise return false
		return false;
	}
	
	/// <summary>
	/// Attackers keep their current facing and others copy the player's facing; DoPhysics later
	/// replaces targetDir while running.
	/// </summary>
	void CalculateInitialDirection()
	{
		//If we are an aggressive enemy run straight towards the player
		if (canAttack)
		{
			targetDir = myTransform.forward;
		}
		//Otherwise run in our own path
		else
		{
			targetDir = playerTransform.forward;
		}
	}
	
	void CalculateMoveDirection()
	{
		//Initialize
		var heightDirection = myTransform.position - playerTransform.position;
		heightDirection.Normalize();
		
		var localDirection = myTransform.InverseTransformDirection(myTransform.forward);
		//If enemy is going to hit the player prematurely curve the enemy out of the way
		if (heightDirection.y > 0.02f ||
			heightDirection.y < -0.02f)
		{
			//Check for left/right
			if (IsPlayerOnLeft())
			{
				//Set direction to right
				targetDir = myTransform.TransformDirection(new Vector3(0.4f, localDirection.y, localDirection.z));
			}
			else
			{
				//Set direction to left
				targetDir = myTransform.TransformDirection(new Vector3(-0.4f, localDirection.y, localDirection.z));
			}
		}
	}
	
	void DoPhysics()
	{
		//Check if we are running, or a flyer that died and may still fall
		if (state == Constants.EnemyState.kEnemyRunning ||
			state == Constants.EnemyState.kEnemyIdle ||
			(canFly && state == Constants.EnemyState.kEnemyDead))
		{
			//Just update state if we are running, not idle
			if (state == Constants.EnemyState.kEnemyRunning)
			{
				//If we can attack just chase the player
				if (canAttack)
				{
					//Get direction
					targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
					// Flattening the chase direction keeps ground attackers from pitching toward a
					// player who is higher or lower.
					targetDir.y = 0.0f;
				}
				//Otherwise limit calculations by doing them here
				else
				{
					//Calculate
					CalculateMoveDirection();
				}
				
				//Check to see if we can move
				if (!shouldStop)
				{
					//Set our move direction
					myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.deltaTime*2.0f);
					//Move forward
					myRigidbody.velocity = myTransform.forward * speed * Time.deltaTime;
				}
				else
				{
					//Lerp velocity to 0
					myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, Vector3.zero, Time.fixedDeltaTime*10.0f);
					
					//Play idle animation for aggressive enemy
					if (canAttack)
					{
						if (!animation.IsPlaying(attackAnimName))
						{
							animation.CrossFade(attackAnimName);
						}
					}
					//Play idle for other enemy
					else
					{
						if (!animation.IsPlaying(idleAnimName[0]))
						{
							animation.CrossFade(idleAnimName[0]);
						}
					}
				}
			}
			//Have flying enemies die farther away
			else if (canFly &&
					 state == Constants.EnemyState.kEnemyDead && 
					 !isGrounded)
			{
				myRigidbody.velocity = new Vector3(0, -10.0f, 0);
			}
			
			//Add force if we are in air 
			if (inAirTime > 0.5f)
			{
				//Consume rigidbody z to check for infinite jumping
				var zVelo = myRigidbody.velocity.z;
				
				if (zVelo > 0.0f)
				{
					zVelo *= -1.0f;
				}
				var finalVelo = new Vector3(myRigidbody.velocity.x, zVelo, myRigidbody.velocity.z);
				if (state != Constants.EnemyState.kEnemyRunning)
				{
					finalVelo = new Vector3(0 , -50.0f, 0);
				}
				//Finally assign our rigidbody
				myRigidbody.velocity = finalVelo;
			}
		}
		//Want water bosses to die faster than usual
		else if (state == Constants.EnemyState.kEnemyDead && type == Constants.EnemyType.kEnemyTurtle) 
		{
			// Dead turtles sink at a steady 10 units per second; Die left the Y position free for
			// them.
			myRigidbody.velocity = new Vector3(0, -10.0f, 0);
		}
	}
	
	void RotateOnSlope()
	{
		//Initialize
		RaycastHit hit;
		//Get our ray
		var groundRay = new Ray(collider.bounds.center, Vector3.down);
		//Actually check if we hit the terrain with the ray 
		if (Physics.Raycast(groundRay, out hit, collider.bounds.extents.y*2))
		{
			//Check if it was terrain
			if (hit.transform.tag.Equals("Terrain"))
			{
				//Calc rotation
				Quaternion rot = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
				
				//Set angles for rotation
				rot.eulerAngles = new Vector3(rot.eulerAngles.x, rot.eulerAngles.y, myTransform.eulerAngles.z);
				
				//Finally slow lerp to the position
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, rot, Time.deltaTime*4.0f);
			}
			else
			{
				//Otherwise set the y rotation so we are still
				myTransform.localEulerAngles = new Vector3(0.0f, myTransform.localEulerAngles.y, 0.0f);
			}
		}
	}
	
	/// <summary>
	/// Passing true also plays the death sound and runs the boss unlocks; out-of-bounds and failed
	/// placement pass false, so they get neither.
	/// </summary>
	void Die(bool shouldPlaySound)
	{
		//Disable the energy bar
		energyBar.gameObject.SetActive(false);
		//Set dead state
		state = Constants.EnemyState.kEnemyDead;
		//Stop all movement
		myRigidbody.velocity = Vector3.zero;
		//Check to see if we can fly so we are still allowed to fall
		if (canFly || type == Constants.EnemyType.kEnemyTurtle)
		{
			//Change constraints for rigid body
			myRigidbody.constraints = RigidbodyConstraints.FreezeAll & ~RigidbodyConstraints.FreezePositionY;
		}
		else
		{
			//Change constraints for rigid body
			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
		
		//Check if we have a death sound
		if (shouldPlaySound)
		{
			if (deathSource)
			{
				//Play
				deathSource.Play();
			}
			
			//Unlock the bosses!
			if (myTransform.name.Equals("orca_Big"))
			{
				Controller.UnlockOrcaBoss();
				GameController.SharedController().ShowBossAlert();
			}
			else if (myTransform.name.Equals("SEAGULLBig"))
			{
				Controller.UnlockSeaGullBoss();
				GameController.SharedController().ShowBossAlert();
			}
			else if (myTransform.name.Equals("stingray_Big"))
			{
				Controller.UnlockStingRayBoss();
				GameController.SharedController().ShowBossAlert();
			}
			else if (myTransform.name.Equals("dolphin_Big"))
			{
				Controller.UnlockDolphinBoss();
				GameController.SharedController().ShowBossAlert();
			}
			else if (myTransform.name.Equals("shark_Big"))
			{
				Controller.UnlockSharkBoss();
				GameController.SharedController().ShowBossAlert();
			}
			else if (myTransform.name.Equals("turtle_anim_fbxBig"))
			{
				Controller.UnlockTurtleBoss();
				GameController.SharedController().ShowBossAlert();
			}
		}
		
		//If we have an animation for this type of enemy
		if (animation[deathAnimName] != null)
		{
			//Cancel idle animation
            CancelInvoke("ContinueIdleAnimation");
			//Play animation for death
			animation.CrossFade(deathAnimName);
			
			//Decrease collider height
			DecreaseColliderHeight();
		}
		//Otherwise allow enemy to die - no animation
		//No animation means blood/die effect
		else
		{
			//Instantly die
			if (dieEffect != null)
			{
				//Make the collider a trigger
				collider.isTrigger = true;
				
				//Reset blood if already playing somehow
				if (dieEffect.activeSelf)
				{
					//Stop blood
					dieEffect.SetActive(false);
				}
				
				//Play that blood!
				dieEffect.SetActive(true);
				// Hides the mesh 0.25 s after the die effect starts, so the effect plays over a
				// body that then vanishes.
				StartCoroutine(TurnOffRenderer());
			}
		}
		
		//Update the enemy's tag for OW collision
		gameObject.tag = "Untagged";
		
		//Determine whether we need to do softlocking effect for bosses
		if (type == Constants.EnemyType.kEnemyTurtle)
		{
			//Change to a trigger collider
			GetComponent<BoxCollider>().isTrigger = true;
		}
		
		//Stop looking at player
		StopLooking();
	}
	
	IEnumerator TurnOffRenderer()
	{
		//Wait
		yield return new WaitForSeconds(0.25f);
		//Disable
		if (gameObject.GetComponentInChildren<Renderer>())
		{
			gameObject.GetComponentInChildren<Renderer>().enabled = false;
		}
	}
	
	void UpdateStats()
	{
		//Update the kills for this particular enemy
		Controller.UpdateKills(typeNumber, 1);
		//Update the currency value for the enemy
		Controller.UpdateCurrency(rewardValue);
		//Update GameController UI
		GameController.SharedController().UpdateData(rewardValue, type, extra);
	}
	
	/// <summary>
	/// Idle cycles through idleAnimName[0], then [1], then back to [0] through Invoke; each step
	/// first checks that the state is still Free or Idle.
	/// </summary>
	void PlayIdleAnimation()
	{
		//Play idle animation
		if (state == Constants.EnemyState.kEnemyFree ||
			state == Constants.EnemyState.kEnemyIdle)
		{
			//Play animation
			animation.CrossFade(idleAnimName[0]);
			
			//Decrease collider height
			DecreaseColliderHeight();
			
			
			//Check if we have another animation
			if (idleAnimName.Length > 1)
			{
				//Cancel all invokes before continuing
				CancelInvoke ("ContinueIdleAnimation");
				
				//Calculate times and invoke other idle animation
				float animLength = animation[idleAnimName[0]].length;
				// The chain is only set up with a second idle clip; with one clip the first clip
				// is simply crossfaded once.
				Invoke("ContinueIdleAnimation", animLength);
			}
		}
	}
	
	void ContinueIdleAnimation()
	{
		//Play idle animation
		if (state == Constants.EnemyState.kEnemyFree ||
			state == Constants.EnemyState.kEnemyIdle)
		{
			//Play animation
			animation.CrossFade(idleAnimName[1]);
			
			//Decrease collider height
			DecreaseColliderHeight();
			
			//Calculate times and invoke other idle animation
			float animLength = animation[idleAnimName[1]].length;
			Invoke("RepeatIdleAnimation", animLength);
		}
	}
	
	void RepeatIdleAnimation()
	{
		//Play animation
		PlayIdleAnimation();
	}
	
	void SetTerrainYPos()
	{
		if (canChangeWaterYPos)
		{
			BoxCollider collider3D = GetComponent<BoxCollider>();
			collider3D.center = new Vector3 (collider3D.center.x, terrainYPos, collider3D.center.z);
		}
	}
	
	void SetWaterYPos()
	{
		if (canChangeWaterYPos)
		{
			BoxCollider collider3D = GetComponent<BoxCollider>();
			collider3D.center = new Vector3 (collider3D.center.x, waterYPos, collider3D.center.z);
		}
	}
	
	IEnumerator StopBlood()
	{
		//Wait
		yield return new WaitForSeconds(1.0f);
		
		//Stop!
		bloodEffect.SetActive(false);
	}
	
	void OnDrawGizmos()
	{
        //Unique way to show what enemies will attack the player
        //If any part of this enemy hits the player linecast it will start attacking
        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(collider.bounds.center.x, collider.bounds.center.y - (collider.bounds.extents.y/2.0f), collider.bounds.center.z), lineCastEnd.position);
    }
	
	//Provoke enemy to attack player
	public void Provoked(bool isForced = false)
	{
		//Don't provoke enemy if is in a boss fight
		if (state == Constants.EnemyState.kEnemyIdle ||
			(isForced && state != Constants.EnemyState.kEnemyDead))
		{
			//Say that we are attacking
			CalculateInitialDirection();
			//Set attack state
			state = Constants.EnemyState.kEnemyRunning;
		
			//Invoke attacking animation
			CancelInvoke("ContinueIdleAnimation");
			animation.CrossFade(runningAnimName);
			
			//Increase collider height
			IncreaseColliderHeight();
		}
	}
	
	/// <summary>
	/// Returns a pooled enemy to Free with full health. Non-trigger enemies then deactivate until
	/// placed and Init'd. myTransform and myRigidbody are first assigned here, so nothing may use
	/// them before Reset.
	/// </summary>
	public void Reset()
	{
		//Say that we didn't stop looking
		shouldStopLooking = false;
	
		// Clears leftover damage, removal and idle timers from the previous life.
		CancelInvoke();
		
		//Assign player & grab all components
		if (GameController.SharedController().player != null &&
			playerTransform == null)
		{
			// The player reference is taken only once and only if the controller already has a
			// player.
			playerTransform = GameController.SharedController().player.transform;
		}
		
		//Set free state
		state = Constants.EnemyState.kEnemyFree;
		
		//Play idle animation
		PlayIdleAnimation();
		
		//Assign health
		health = maxHealth;
		inAirTime = 0.0f;
		shouldStop = false;
		isGrounded = true;
		//Make the collider solid
		collider.isTrigger = false;
		myTransform = transform;
		myRigidbody = rigidbody;
        
		//Get renderer if we don't have one
		if (!enemyRenderer)
		{
			enemyRenderer = GetComponentInChildren<Renderer>();
		}
		
		//Get the type
		typeNumber = GameController.SharedController().GetEnemyTypeNumber(type);
		//Set running anim speed
		animation[runningAnimName].speed = runAnimSpeed;
		//Freeze rigid body rotation
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		
		//Grab height offset based on small or big enemy
		var heightOffset = 0.0f;
		if (isSmall)
		{
			heightOffset = (collider.bounds.extents.y/2.0f) * smallColliderMultiplier;
		}
		else
		{
			heightOffset = -(collider.bounds.extents.y/2.0f);
		}
		
		//Make sure our renderer is enabled status dependant
		if (gameObject.GetComponentInChildren<Renderer>() &&
			!gameObject.GetComponentInChildren<Renderer>().enabled)
		{	
			//Enable renderer(s)
			gameObject.GetComponentInChildren<Renderer>().enabled = true;
		}
		
		//Move the end position of the linecast
		lineCastEnd.position = new Vector3(lineCastEnd.position.x, collider.bounds.center.y + heightOffset, lineCastEnd.position.z);
		
		//If we aren't a collider trigger enemy
		if (!isColliderTriggerEnemy)
		{
			//Deactivate until placed
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Must follow Reset: it reads health and myTransform set there. It places the enemy on terrain
	/// or water and starts the removal timer.
	/// </summary>
	public void Init()
	{
		//We want to stop looking at the chracter, but for everything else we don't need to
		shouldStopLooking = false;
		
		//Initialize
		isSafe = true;
		myTransform.eulerAngles = Vector3.zero;
		
		//Assign appropriate tag
		gameObject.tag = GameController.SharedController().GetEnemyTag(type);
		
		//Update move state
		state = Constants.EnemyState.kEnemyIdle;
		//Activate energy bar
		energyBar.gameObject.SetActive(true);
		//Assign max health for energy bar
		energyBar.SetValueMax(maxHealth);
		//Give energy bar health
		energyBar.SetValueCurrent(health);
		//Get the renderer
		FilledRenderer3D fillColor = energyBar.gameObject.GetComponent<FilledRenderer3D>();
		//Set to green
		fillColor.textureBarColor = Color.green;
		
		if (!isColliderTriggerEnemy)
		{
			//Correctly place enemy on y axis
			RaycastHit hit;
			// Only seagulls may stand on terrain; every other enemy must find water straight below
			// or is discarded without a reward.
			if (Physics.Raycast(myTransform.position, Vector3.down, out hit, Mathf.Infinity))
			{
				//Check to see if we hit the terrain
				if (hit.transform.tag.Equals("Terrain") &&
					type == Constants.EnemyType.kEnemySeaGull)
				{
					//Set position to hit
					myTransform.position = hit.point;
					//Check to see if we need to move the wate collider
					SetTerrainYPos();
				}
				//Otherwise we hit water
				else if (hit.transform.tag.Equals("Water"))
				{
					//Set position to hit
					myTransform.position = hit.point;
					//Move up a little bit based on fish size
					myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y + 3, myTransform.position.z);
					//Check to see if we need to move the wate collider
					SetWaterYPos();
				}
				//We didn't hit anything usable
				else
				{
					//Kill everything
					Die (false);
					// Die already set the Dead state, so Remove then hands the enemy back to the
					// controller's count and deactivates it.
					Remove ();
				}
			}
			//We didn't hit anything
			else
			{
				//Kill everything
				Die (false);
				Remove ();
			}
		}
		
		//Decrease our collider height
		DecreaseColliderHeight();
		
		//Declare ground since we just placed ourselves in the scene
		isGrounded = true;
		
		//Want to reactivate the boss for later use
		if (type == Constants.EnemyType.kEnemyTurtle)
		{
			//Change to a solid collider
			GetComponent<BoxCollider>().isTrigger = false;
		}
		
		//Call this every few seconds
		int removalCheckSeconds = 5;
		
		//Change constants for attacking enemies
		if (canAttack)
		{
			removalCheckSeconds = 2;
		}
		
		//Repeat check for removal every 5(2) seconds
		InvokeRepeating("CheckForRemoval", removalCheckSeconds, removalCheckSeconds);
	}
	
	/// <summary>
	/// Only Running or Attacking enemies are affected; Idle, Free and Dead ones ignore this call.
	/// </summary>
	public void BecomeSafe()
	{
		//Only become safe if our state is running into the player or attacking
		if (state == Constants.EnemyState.kEnemyRunning ||
			state == Constants.EnemyState.kEnemyAttacking)
		{
			//Set safezone to true
			isSafe = true;
			//Set state back to idle
			state = Constants.EnemyState.kEnemyIdle;
			//Freeze rotation only
			if (type != Constants.EnemyType.kEnemySeaGull) {
				myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}
			//Play idle animation
			PlayIdleAnimation();
			//Stop looking at enemy
			StopLooking();
		}
	}
	
	public bool ApplyDamage(int playerDamage)
	{
		//Decrease health for each attack
		var killed = false;
		// Damage to a dead enemy is ignored, so a kill is reported and paid once only.
		if (state != Constants.EnemyState.kEnemyDead)
		{
			//Apply health
			health -= playerDamage;
			
			//Update energy bar
			energyBar.SetValueCurrent(health);
			
			//Show blood for a second
			bloodEffect.SetActive(true);
			StartCoroutine(StopBlood());
			
			//Check if we need to die
			if (health <= 0)
			{
				//Die
				Die(true);
				
				//Update gameplay stats
				UpdateStats ();
				//Say that we killed the enemy!
				killed = true;
			}
			//Make energy bar be red when almost dead
			else if (health <= 35)
			{
				//Get the renderer
				FilledRenderer3D fillColor = energyBar.gameObject.GetComponent<FilledRenderer3D>();
				if (fillColor.textureBarColor != Color.red)
				{
					//Update color to red
					fillColor.textureBarColor = Color.red;
				}
			}
		}
		
		//Return the kill state
		return killed;
	}
	
	/// <summary>
	/// Non-trigger enemies are taken off the controller's count only when dead; otherwise nothing
	/// happens.
	/// </summary>
	public void Remove()
	{
		//Only remove if we are dead
		if (state == Constants.EnemyState.kEnemyDead)
		{
			//Decrease enemy count
			if (!isColliderTriggerEnemy)
			{
				//Pass a reference to this enemy
				GameController.SharedController().ReduceEnemies(this);
			}
			
			//Deactivate gameobject
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Collider trigger enemies are never offered for provoking from outside, since they provoke
	/// themselves again.
	/// </summary>
	public bool CanProvoke()
	{
		//Determine whether we can provoke this enemy or not
		if (state == Constants.EnemyState.kEnemyIdle &&
			!isColliderTriggerEnemy)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsFree()
	{
		//Determine whether we can use this enemy or not
		if (state == Constants.EnemyState.kEnemyFree)
		{
			return true;
		}
		
		return false;
	}
	
	public void Stop()
	{
		if (!shouldStop)
		{
			//Update bool
			shouldStop = true;
			//Change constraints for rigid body
			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
	}
	
	//Accessors
	public bool IsSafe
	{
		get
		{
			return isSafe;
		}
		set
		{
			isSafe = value;
		}
	}
	
	public Constants.EnemyType Type
	{
		get
		{
			return type;
		}
	}
	
	public Constants.EnemyState State
	{
		get
		{
			return state;
		}
	}
	
	public bool IsVisible
	{
		get
		{
			//Return if the renderer is visible
			return enemyRenderer.isVisible;
		}
	}
	
	public bool IsHealthZero
	{
		get
		{
			//Return if the health is 0 or less
			if (health <= 0)
			{
				return true;
			}
			
			return false;
		}
	}
}
