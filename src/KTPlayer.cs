/*
 * Runs the player character as a state machine over Constants.PlayerState, where each change of
 * state plays one clip from a list of animation names gathered at Start. Outside callers drive it
 * through Move, Attack, TakeDamage, Die and CallFamilyMembers. Move has no effect until
 * CameraRotationComplete has been called. Update clamps the position, counts air time, provokes
 * nearby enemies and turns the body. FixedUpdate sets the rigidbody velocity from the state and
 * movingVec. Coroutines bring the state back to idle once a timed clip has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KTPlayer : MonoBehaviour {
	/// <summary>
	/// Bounds on world x and z that CheckLimits enforces every frame; y is not limited by these.
	/// </summary>
	public float		xUpLimit, xDownLimit;
	public float		zUpLimit, zDownLimit;
	/// <summary>
	/// Radius of the sphere used both to provoke enemies each frame and to pick the nearest target
	/// in CallFamilyMembers.
	/// </summary>
	public float		sphereRadius;
	/// <summary>
	/// Local Y of the model while standing on terrain; Update eases the model toward targetYPos,
	/// which takes this value or waterModelYPos.
	/// </summary>
	public float		terrainModelYPos;
	public float		waterModelYPos;
	public GameObject	model;
	public LayerMask	terrainLayer;
	public LayerMask	enemyLayer;
	public float		runAnimSpeed = 1;
	public float		attackAnimSpeed = 1;
	public AudioClip	startingClip;
	public AudioClip	attackingClip;
	public AudioClip	runningClip;
	public AudioClip	deathClip;
	public FamilyMember[]	familyMembers;
	
	private Transform		myTransform;
	private Rigidbody		myRigidBody;
	private Constants.PlayerState	state;
	/// <summary>
	/// Clip names in the order the model's Animation component enumerates them; every index passed
	/// to PlayAnimation points into this list.
	/// </summary>
	private List<string>	animations;
	/// <summary>
	/// Joystick input already scaled by Move: x is the turn rate, y the forward speed.
	/// </summary>
	private Vector2			movingVec;
	private bool			isGrounded;
	/// <summary>
	/// Stays false until CameraRotationComplete runs, and Move ignores all input until then.
	/// </summary>
	private bool			isCameraRotationComplete;
	private float			inAirTime;	// b/c player sometimes starts dangling mid-air
	private float			targetYPos;
	/// <summary>
	/// Taken from Controller.GetStrength once at Start and dealt to each enemy an attack hits.
	/// </summary>
	private int 			damageValue;
	private bool			isInWater;
	/// <summary>
	/// The one enemy the player turns toward while idle, hurt or attacking; MakeLookAt lets only
	/// one enemy hold it at a time.
	/// </summary>
	private Enemy			rotationTargetEnemy;
	private AudioSource		attackSource;
	private AudioSource 	runningSource;
	
	#region Unity Lifecycle
	
	// Use this for initialization
	private void Start ()
	{
		// Get attributes
		myTransform = transform;
		myRigidBody = rigidbody;
		state = Constants.PlayerState.kPlayerIdle;
		// Get animations
		animations = new List<string>();
		// Must run before the speed lines below, which index the list; the model needs at least
		// seven clips because index 6 is played on death.
		GetAllAnimations();
		// Set animation speeds
		model.animation[animations[2]].speed = runAnimSpeed;
		// Indices 3 and 4 are the two attack clips; Attack divides the clip length by
		// attackAnimSpeed so the return to idle matches the sped-up clip.
		model.animation[animations[3]].speed = attackAnimSpeed;
		model.animation[animations[4]].speed = attackAnimSpeed;
		// Init attributes
		movingVec = Vector2.zero;
		isGrounded = true;
		inAirTime = 0.0f;
		isCameraRotationComplete = false;
		damageValue = Controller.GetStrength();
		SetupAudioSources();
		rotationTargetEnemy = null;
		// increase drag, bc otherwise player tends to keep his physics & roll-off, which is undesiable
		IncreaseDrag();
		// The player starts at water height with the running sound allowed, until a Terrain
		// collision changes both.
		targetYPos = waterModelYPos;
		isInWater = true;
	}
	
	private void OnDestroy()
	{
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if(state == Constants.PlayerState.kPlayerRunning ||
			state == Constants.PlayerState.kPlayerWalking)
		{
			// Yaw rate is 2 × movingVec.x degrees per second, e.g. GetSpeed 100 and full input: x
			// = 2, so 4°/s.
			myTransform.Rotate(0.0f, movingVec.x * Time.deltaTime * 2, 0.0f);
		}
		
		// Check limits of the scene
		CheckLimits();
		// Update air time
		UpdateAirTime();
		// Send signal to nearby enemies
		CheckForEnemies();
		
		// Look turns toward the tracked enemy first, then RotateOnSlope tilts to the ground; both
		// write the same rotation.
		Look();
		
		// Rotate according to terrain normal
		RotateOnSlope();
		
		// Fail safe - to not let the Player joy-ride off bounds
		if(GameController.SharedController())
		{
			// Keeps the player from falling below the game's floor, and is skipped when no
			// GameController exists.
			if(myTransform.position.y < GameController.SharedController().minYPos)
			{
				myTransform.position = new Vector3(myTransform.position.x, 
													GameController.SharedController().minYPos, 
													myTransform.position.z);
			}
		}
		
		// Update YPos
		model.transform.localPosition = Vector3.Lerp(model.transform.localPosition, 
														new Vector3(model.transform.localPosition.x, targetYPos, model.transform.localPosition.z),
														Time.deltaTime * 10.0f);
	}
	
	private void FixedUpdate()
	{
		DoPhysics();
	}
	
	/// <summary>
	/// Any touch with terrain or water counts as landing: air time is reset, a downward jump ends
	/// in idle, and the model height and running sound follow the surface.
	/// </summary>
	private void OnCollisionEnter(Collision other)
	{
		if(other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water"))
		{
			isGrounded = true;
			// Reset air time
			inAirTime = 0.0f;
			if(state == Constants.PlayerState.kPlayerJumpingDown)
			{
				state = Constants.PlayerState.kPlayerIdle;
			}
			
			if(other.gameObject.CompareTag("Water"))
			{
				SetWaterYPos();
				isInWater = true;
				if(state == Constants.PlayerState.kPlayerRunning ||
					state == Constants.PlayerState.kPlayerWalking)
				{
					// Resumes the splash loop only while moving; BecomeIdle stops it otherwise.
					PlayRunningSound();
				}
			}
			else
			{
				SetTerrainYPos();
				isInWater = false;
				if(state == Constants.PlayerState.kPlayerRunning ||
					state == Constants.PlayerState.kPlayerWalking)
				{
					// Running sound exists only in water, so stepping onto terrain silences it
					// mid-run.
					StopRunningSound();
				}
			}
		}
	}
	
	private void OnCollisionExit(Collision other)
	{
		if(other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water"))
		{
			// Starts air-time counting; OnCollisionEnter resets it on the next contact.
			isGrounded = false;
		}
	}
	
	#endregion
	
	#region Audio
	private void SetupAudioSources()
	{
		attackSource = GetAudioSource(attackingClip, 0.5f);
		// The running source loops and is started and stopped; the attack source is played once
		// per hit.
		runningSource = GetAudioSource(runningClip, 0.35f, true);
	}
	
	/// <summary>
	/// Must be started as a coroutine; after 0.5 s it plays the start clip on a temporary source
	/// that is removed once the clip ends.
	/// </summary>
	public IEnumerator PlayStartingSound()
	{
		yield return new WaitForSeconds(0.5f);
		AudioSource source = GetAudioSource(startingClip, 0.5f);
		source.Play();
		Destroy(source, source.clip.length);
	}
	
	private AudioSource GetAudioSource(AudioClip clip, float volume, bool loop = false)
	{
		// Adds a new component on every call, so one-shot sources must be destroyed by the caller.
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.playOnAwake = false;
		source.loop = loop;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.volume = volume;
		return source;
	}
	#endregion
	
	#region Baby's first walk
	private void Walk()
	{
		PlayRunningSound();
		// Zero drag so the velocity DoPhysics sets each step is not damped.
		DecreaseDrag();
		SetStateAndAnim(Constants.PlayerState.kPlayerWalking, 1);
	}
	
	private void Run()
	{
		PlayRunningSound();
		DecreaseDrag();
		SetStateAndAnim(Constants.PlayerState.kPlayerRunning, 2);
	}
	
	/// <summary>
	/// Returns the new clip's length in seconds, or -1 when refused. A normal change needs a
	/// different state and a current state that is not jumping, attacking or dead. Forcing skips
	/// every check except dead. Example: while attacking, Walk returns -1, but the forced GoToIdle
	/// at the end of the attack gets through. Asking for the current state again neither restarts
	/// the clip nor returns its length.
	/// </summary>
	private float SetStateAndAnim(Constants.PlayerState newState, int animNumber, bool isForcing = false)
	{
		if(
			(state != newState &&
			state != Constants.PlayerState.kPlayerJumpingUp && 
			state != Constants.PlayerState.kPlayerJumpingDown && 
			state != Constants.PlayerState.kPlayerAttacking && 
			state != Constants.PlayerState.kPlayerDead) 
			|| (isForcing && state != Constants.PlayerState.kPlayerDead))
		{
			state = newState;
			return PlayAnimation(animNumber);
		}
		return -1;
	}
	#endregion
	
	#region Physics Update
	/// <summary>
	/// Velocity is replaced rather than added each fixed step, so a walking player keeps no
	/// momentum of its own.
	/// </summary>
	private void DoPhysics()
	{
		// Move in the required state
		if(state == Constants.PlayerState.kPlayerWalking ||
			state == Constants.PlayerState.kPlayerRunning)
		{
			
			Vector3 moveDirection = transform.TransformDirection(Vector3.forward);
			// Move along according to the joystick
			Vector3 newVelocity = moveDirection * movingVec.y;

			// FAILSAFE: player should not fly uncontrollably 
			if(inAirTime > 0.5f)
			{
				// After 0.5 s airborne the y velocity is forced down from the z velocity: z 3
				// gives y -6, and z -3 also gives -6 because positives are negated.
				float yVel = myRigidBody.velocity.z * 2;
				if(yVel > 0.0f)
				{
					yVel *= -1;
				}
				newVelocity = new Vector3(newVelocity.x, yVel, newVelocity.z);
			}
			myRigidBody.velocity = newVelocity;
		}
		// Jumping up example
		else if(state == Constants.PlayerState.kPlayerJumpingUp)
		{
			
			// Inside FixedUpdate Time.deltaTime is the fixed step, so this is a constant push per
			// physics step while jumping up.
			myRigidBody.AddForce(Vector3.up * Time.deltaTime * 30000);
		}
		// Jumping down example
		if(state == Constants.PlayerState.kPlayerJumpingDown)
		{
			
			myRigidBody.AddForce(Vector3.down * Time.deltaTime * 50000);
		}
	}
	#endregion
	
	#region Animation Update
	private void GetAllAnimations()
	{
		// Get all animations
        foreach(AnimationState anim in model.animation)
        {
        	animations.Add(anim.name);
        }
	}
	#endregion
	
	#region Waits
	/// <summary>
	/// Skips the change if the player died during the wait.
	/// </summary>
	private IEnumerator GoToIdle(float delay, bool isForcing = false)
	{
		yield return new WaitForSeconds(delay);
		if(state != Constants.PlayerState.kPlayerDead)
		{
			BecomeIdle(isForcing);
		}
	}
	
	/// <summary>
	/// Started by name in TakeDamage so StopCoroutine("GoToIdleForced") can cancel an earlier
	/// pending timer.
	/// </summary>
	private IEnumerator GoToIdleForced(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(state != Constants.PlayerState.kPlayerDead)
		{
			BecomeIdle(true);
		}
	}
	#endregion
	
	#region Animation Section
	private float PlayAnimation(int index)
	{
		model.animation.CrossFade(animations[index]);
		// Length at normal speed; an animation speed set at Start is not applied here.
		return model.animation.GetClip(animations[index]).length;
	}

	#endregion
	
	#region Checkers
	/// <summary>
	/// x and z are clamped on their own, so a corner clamps both.
	/// </summary>
	private void CheckLimits()
	{
		if(myTransform.position.x > xUpLimit)
		{
			myTransform.position = new Vector3(xUpLimit, myTransform.position.y, myTransform.position.z);
		}
		else 
		if(myTransform.position.x < xDownLimit)
		{
			myTransform.position = new Vector3(xDownLimit, myTransform.position.y, myTransform.position.z);
		}
		
		if(myTransform.position.z > zUpLimit)
		{
			myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, zUpLimit);
		}
		else 
		if(myTransform.position.z < zDownLimit)
		{
			myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, zDownLimit);
		}
	}
	
	private void UpdateAirTime()
	{
		if(!isGrounded)
		{
			inAirTime += Time.deltaTime;
		}
	}
	
	private void CheckForEnemies()
	{
		if(state != Constants.PlayerState.kPlayerDead)
		{
			// Runs every frame: every Enemy in the sphere except mates is provoked when it allows
			// it and marked not safe.
			Collider[] colliders = Physics.OverlapSphere(collider.bounds.center, sphereRadius, enemyLayer.value);
			for(int i = 0; i < colliders.Length; i++)
			{
				if(colliders[i].gameObject.GetComponent<Enemy>())
				{
					Enemy enemy = colliders[i].gameObject.GetComponent<Enemy>();
					// Do not provoke if it's a family member
					if(enemy.extra != Constants.ExtraType.kExtraMate)
					{
						if(enemy.CanProvoke())
						{
							enemy.Provoked(false);
						}
						enemy.IsSafe = false;
					}
				}
			}
		}
	}
	
	#endregion
	
	#region Drag
	private void IncreaseDrag()
	{
		myRigidBody.drag = 10;
	}
	
	private void DecreaseDrag()
	{
		myRigidBody.drag = 0;
	}
	#endregion

	#region Change YPos of model
	private void SetTerrainYPos()
	{
		targetYPos = terrainModelYPos;
	}

	private void SetWaterYPos()
	{
		targetYPos = waterModelYPos;
	}
	#endregion
	
	#region Rotation
	// ROTATE
	// http://forum.unity3d.com/threads/139762-Matching-a-3D-Model-s-rotation-to-the-terrain-it-s-walking-on
	private void RotateOnSlope()
	{
		RaycastHit hit;
		Ray ray = new Ray(collider.bounds.center, Vector3.down);
		// Ray reaches twice the collider's half-height from its center; with no hit the rotation
		// is left alone.
		if(Physics.Raycast(ray, out hit, collider.bounds.extents.y * 2))
		{
			if(hit.transform.tag.Equals("Terrain"))
			{
				// Aligns the up axis with the ground normal but keeps the current z angle,
				// blending at a rate of deltaTime per frame.
				Quaternion newRotation = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
				newRotation.eulerAngles = new Vector3(newRotation.eulerAngles.x, newRotation.eulerAngles.y, myTransform.eulerAngles.z);
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, newRotation, Time.deltaTime);
			}
			else
			{
				// Any other surface below levels x and z and keeps the heading.
				myTransform.localEulerAngles = new Vector3(0, myTransform.localEulerAngles.y, 0);
			}
		}
	}
	
	private void Look()
	{
		if(state == Constants.PlayerState.kPlayerIdle || 
			state == Constants.PlayerState.kPlayerTakingDamage ||
			state == Constants.PlayerState.kPlayerAttacking)
		{
			if(rotationTargetEnemy != null)
			{
				// Only yaw toward the enemy is taken; pitch and roll stay as RotateOnSlope left
				// them.
				Quaternion newRotation = Quaternion.LookRotation(rotationTargetEnemy.transform.position - myTransform.position);
				newRotation.eulerAngles = new Vector3(myTransform.eulerAngles.x, newRotation.eulerAngles.y, myTransform.eulerAngles.z);
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, newRotation, Time.deltaTime * 5);
			}
		}
	}
	#endregion
	
	#region Running Sound
	private void PlayRunningSound()
	{
		// Plays only in water, so running on terrain is silent.
		if(!runningSource.isPlaying && isInWater)
		{
			runningSource.Play();
		}
	}
	
	private void StopRunningSound()
	{
		if(runningSource.isPlaying)
		{
			runningSource.Stop();
		}
	}
	#endregion
	
	#region Family
	/// <summary>
	/// Invoked by name from Die one second after death.
	/// </summary>
	private void SendBackFamilyMembers()
	{
		for(int i = 0; i < familyMembers.Length; i++)
		{
			familyMembers[i].BecomeIdle(true);
		}
	}
	#endregion
	
	#region Enemy Tracking
	/// <summary>
	/// True only when the slot was empty; asking again with the holder or another enemy both return
	/// false.
	/// </summary>
	public bool MakeLookAt(Enemy enemy)
	{
		if(rotationTargetEnemy == null)
		{
			rotationTargetEnemy = enemy;
			return true;
		}
		else if(rotationTargetEnemy != enemy)
		{
			return false;
		}
		return false;
	}
	
	public void StopLookAt(Enemy enemy)
	{
		if(rotationTargetEnemy != null && rotationTargetEnemy == enemy)
		{
			rotationTargetEnemy = null;
		}
	}
	#endregion
	
	#region Public Methods
	public Constants.PlayerState State
	{
		get { return state; }
	}
	
	
	public void Move(Vector2 movingVal, Constants.PlayerState currentState)
	{
		if(isCameraRotationComplete)
		{
			movingVec = movingVal;
			// Example: GetSpeed 50 and full forward input give movingVec.y = 2.25 units/s; any
			// state other than walking, running or dead goes to idle.
			movingVec.x *= (Controller.GetSpeed() * 0.02f);
			movingVec.y *= (Controller.GetSpeed() * 0.045f);
			if(currentState == Constants.PlayerState.kPlayerWalking)
			{
				Walk();
			}
			else if(currentState == Constants.PlayerState.kPlayerRunning)
			{
				Run();
			}
			else if(currentState != Constants.PlayerState.kPlayerDead)
			{
				BecomeIdle();
			}
		}
	}
	
	public void BecomeIdle(bool isForcing = false)
	{
		// Set state and animation
		SetStateAndAnim(Constants.PlayerState.kPlayerIdle, 0, isForcing);
		StopRunningSound();
		IncreaseDrag();
	}
	
	public void Attack()
	{
		int attackType = Controller.GetPlayerAttackType();
		Controller.SetPlayerAttackType();
		
		int attackAnimNumber = 4;
		
		if(attackType == 1)
		{
			attackAnimNumber = 3;
		}
		
		// When refused, -1 divided by a positive attackAnimSpeed is negative and the whole attack
		// is skipped; e.g. a 1.2 s clip at speed 2 forces idle after 0.6 s.
		float duration = SetStateAndAnim(Constants.PlayerState.kPlayerAttacking, attackAnimNumber) / attackAnimSpeed;
		if(duration >= 0)
		{
			StopRunningSound();
			IncreaseDrag();
			// Halves the velocity; with drag at 10 the player slows to a halt while striking.
			myRigidBody.velocity /= 2;
			// Wait and then go to idle state
			StartCoroutine(GoToIdle(duration, true));
			
			// Check if any hit possible
			bool isHit = false;
			// The hit radius is a fixed 10, separate from sphereRadius; every living Enemy inside
			// takes full damage, and the sound plays only if one was hit.
			Collider[] colliders = Physics.OverlapSphere(collider.bounds.center, 10.0f, enemyLayer.value);
			for (int i = 0; i < colliders.Length; i++)
			{
				if(colliders[i].gameObject.GetComponent<Enemy>())
				{
					Enemy enemy = colliders[i].gameObject.GetComponent<Enemy>();
					if(enemy.State != Constants.EnemyState.kEnemyDead)
					{
						enemy.ApplyDamage(damageValue); 
						isHit = true;
					}
				}
			}
			
			if(isHit)
			{
				attackSource.Play();
			}
		}
	}
	
	public void Die()
	{
		// Set state and animation
		SetStateAndAnim(Constants.PlayerState.kPlayerDead, 6, true);
		rigidbody.velocity = Vector3.zero;
		
		StopRunningSound();
		IncreaseDrag();
		
		AudioSource source = GetAudioSource(deathClip, 1.0f);
		source.Play();
		Destroy(source, source.clip.length);
		
		// Cancelling first keeps repeated Die calls from queueing several recalls.
		CancelInvoke("SendBackFamilyMembers");
		Invoke("SendBackFamilyMembers", 1.0f);
	}
	
	public float GetXJoystickValue()
	{
		// Scaled turn value, not the raw joystick axis.
		return movingVec.x;
	}
	
	public bool CanTakeDamage()
	{
		if(state == Constants.PlayerState.kPlayerDead)
		{
			return false;
		}
		return true;
	}
	
	public void TakeDamage()
	{
		if(state == Constants.PlayerState.kPlayerIdle)
		{
			// Only an idle player reacts; the forced idle comes 0.05 s after the hurt clip ends.
			float duration = SetStateAndAnim(Constants.PlayerState.kPlayerTakingDamage, 5, true);
			// Stop running sound
			StopRunningSound();
			// Increase Drag
			IncreaseDrag();
			// Wait and then go to idle state
			StopCoroutine("GoToIdleForced");
			StartCoroutine("GoToIdleForced", duration + 0.05f);
		}
	}
	
	public void CameraRotationComplete()
	{
		isCameraRotationComplete = true;
		// Opens Move to input and starts enemy spawning.
		GameController.SharedController().CallEnemyGenerator();
	}
	
	/// <summary>
	/// Finds the nearest living, visible enemy within sphereRadius, returning kHelpNoEnemy if none,
	/// then sends each family member at it from its own side. kHelpNoFamily results only when all
	/// four refuse and none is already helping.
	/// </summary>
	public Constants.HelpState CallFamilyMembers()
	{
		if(state == Constants.PlayerState.kPlayerDead)
		{
			return Constants.HelpState.kHelpNoEnemy;
		}
		
		Constants.HelpState retVal = Constants.HelpState.kHelpNoEnemy;
		Enemy nearestEnemy = null;
		float nearestDistance = -1.0f;
		
		Collider[] colliders = Physics.OverlapSphere(collider.bounds.center, sphereRadius, enemyLayer.value);
		for (int i = 0; i < colliders.Length; i++)
		{
			if(colliders[i].gameObject.GetComponent<Enemy>())
			{
				Enemy enemy = colliders[i].gameObject.GetComponent<Enemy>();
				float dist = Vector3.Distance(myTransform.position, enemy.transform.position);
				
				if(enemy.State != Constants.EnemyState.kEnemyDead && enemy.IsVisible)
				{
					// -1 marks that no candidate has been taken yet.
					if(nearestDistance == -1 || dist < nearestDistance)
					{
						nearestDistance = dist;
						nearestEnemy = enemy;
					}
				}
			}
		}
		
		if(nearestEnemy != null)
		{
			retVal = Constants.HelpState.kHelpOn;
			// Move familyMembers
			// Assumes exactly four family members: the direction table and the no-family count of
			// 4 both depend on it.
			Vector3[] directions = new Vector3[familyMembers.Length];
			directions[0] = Vector3.left;
			directions[1] = Vector3.forward;
			directions[2] = Vector3.right;
			directions[3] = Vector3.back;
			int noFamilyReason = 0;
			bool isAlreadyHelping = false;
			// Make family attack
			for(int i = 0; i < familyMembers.Length; i++)
			{
				bool isAttacking = familyMembers[i].Help(1.0f, directions[i], nearestEnemy.transform);
				if(!isAttacking)
				{
					noFamilyReason++;
				}
				
				if(familyMembers[i].IsHelping)
				{
					isAlreadyHelping = true;
				}
			}
			
			if(isAlreadyHelping)
			{
				retVal = Constants.HelpState.kHelpOn;
			}
			else if(noFamilyReason == 4)
			{
				retVal = Constants.HelpState.kHelpNoFamily;
			}
			else
			{
				retVal = Constants.HelpState.kHelpOn;
			}
		}
		
		return retVal;
	}
	#endregion
	public float Speed{
		// movingVec.y already includes GetSpeed × 0.045, so speed is applied twice here.
		get {return movingVec.y * Controller.GetSpeed (); }
	}
}
