/*
 * A family member that the player unlocks by touching it and can then send to fight enemies. Help
 * starts a run toward a point near the target enemy. FixedUpdate then drives the states (running,
 * attacking, running back home, sidestepping, idle) through the rigidbody. Update tilts the body
 * to the slope, tracks time off the ground, checks for obstacles ahead and eases the model to a
 * terrain or water height. State changes go through SetStateAndAnim, which refuses to leave
 * Attacking unless forced and never leaves Dead, so ending an attack needs BecomeIdle(true).
 */
using UnityEngine;
using System.Collections.Generic;

public class FamilyMember : MonoBehaviour {
	
	#region Instance variables
	public GameObject model;
	public float speed;
	/// <summary>
	/// Local height the model eases to on terrain; waterModelYPos is the same for water, and the
	/// last collision picks which one applies.
	/// </summary>
	public float terrainModelYPos = 1.02174f;
	public float waterModelYPos = 2.0f;
	public Transform homeTransform;
	public AudioSource speakSource;
	public int familyNumber;
	public bool canChangeCollider;
	#endregion
	
	#region Additional variables
	private Transform myTransform;
	private Transform targetTransform;
	private Rigidbody myRigidBody;
	/// <summary>
	/// prevState holds the state to return to when a sidestep around an obstacle ends.
	/// </summary>
	private Constants.FamilyMemberState state;
	private Constants.FamilyMemberState prevState;
	/// <summary>
	/// Animation names in the order the Animation component lists them; callers use index 0 for
	/// idle, 1 for running and 2 for attacking.
	/// </summary>
	private List<string> animations;
	private bool canHelp;
	private bool isGrounded;
	private bool isHelping;
	private bool isWaitingForAttack;
	private float inAirTime;
	/// <summary>
	/// Distance past the target, along the target's own axes, that the run aims for.
	/// </summary>
	private float posChangeVal;
	private float targetYPos;
	private Vector3 targetDirection;
	private Vector3 myLastPos;
	private Renderer childRenderer;
	#endregion 
	
	#region Instance methods
	private void Start() {
		myTransform = transform;
		myRigidBody = rigidbody;
		animations = new List<string>();
		// Names must be loaded before BecomeIdle, which plays animation 0 by index.
		GetAllAnimations();
		state = Constants.FamilyMemberState.kFamilyMemberFree;
		// state is set to Free first because BecomeIdle does nothing from Idle; this way it really
		// enters Idle and freezes the body.
		BecomeIdle();
		if (Controller.IsFamilyMemberUnlocked(familyNumber)) {
			myTransform.position = homeTransform.position;
			// Only the player's yaw is copied, so the member faces the same way as the player.
			myTransform.eulerAngles = new Vector3(myTransform.eulerAngles.x, GameController.SharedController().player.transform.localEulerAngles.y, myTransform.eulerAngles.z);
			SetWaterYPos();
			RaycastHit hit;
			// When the first thing below home is water, the member is placed on its surface.
			if (Physics.Raycast(myTransform.position, Vector3.down, out hit, Mathf.Infinity)) {
				if (hit.transform.tag.Equals("Water")) {
					myTransform.position = hit.point;
				}
			}
			canHelp = true;
		}
		else { 
			canHelp = false;
		}
		isGrounded = true;
		isHelping = false;
		isWaitingForAttack = false;
		childRenderer = GetComponentInChildren<Renderer>();
	}
	
	private void Update() {
		RotateOnSlope();
		UpdateAirTime();
		if (state == Constants.FamilyMemberState.kFamilyMemberRunning ||
		    state == Constants.FamilyMemberState.kFamilyMemberRunningBack ||
		    state == Constants.FamilyMemberState.kFamilyMemberChangingDirection ||
		    state == Constants.FamilyMemberState.kFamilyMemberAttacking) {
			// The obstacle check only runs while the member moves, sidesteps or fights.
			CheckInFront();
		}
		if (GameController.SharedController()) {
			// minYPos acts as a floor: anything below it is lifted back up.
			if (myTransform.position.y < GameController.SharedController().minYPos) {
				myTransform.position = new Vector3(myTransform.position.x, 
													GameController.SharedController().minYPos, 
													myTransform.position.z);
			}
		}
		// Eases the model toward targetYPos at 10 × deltaTime per frame, so a switch between
		// terrain and water heights blends over several frames.
		model.transform.localPosition = Vector3.Lerp(model.transform.localPosition, 
														new Vector3(model.transform.localPosition.x, targetYPos, model.transform.localPosition.z),
														Time.deltaTime * 10f);
	}
	
	private void FixedUpdate() {
		if (state == Constants.FamilyMemberState.kFamilyMemberRunning) {
			Vector3 movementDirection = Vector3.zero;
			// The aim point is the target's position plus posChangeVal along the target's local
			// (targetDirection.x, targetDirection.y, 1), so the member runs to a spot in front of
			// the target, not at it.
			Vector3 targetPosition = targetTransform.position + 
									targetTransform.TransformDirection(new Vector3(targetDirection.x, 
                                                    targetDirection.y, 
                                                    1) ) * posChangeVal;
			float minDist = 6;
			float distance = Vector3.Distance(targetPosition, myTransform.position);
			float myLastDist = Vector3.Distance(myTransform.position, myLastPos);
			// Within 6 units the member stops, turns to the target, halts the enemy and starts
			// attacking.
			if (distance < minDist) {
				myRigidBody.velocity = Vector3.zero;
				myTransform.LookAt(targetTransform);
				targetTransform.GetComponent<Enemy>().Stop();
				SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberAttacking, 2);
			}
			else {
				Vector3 targetDir = (targetPosition - myTransform.position).normalized;
				targetDir.y = 0;
				myTransform.forward = Vector3.Slerp(myTransform.forward,
													targetDir,
													Time.fixedDeltaTime * 5);
				// Slows to three quarters of speed inside 10 units. speed is multiplied by
				// fixedDeltaTime before being set as velocity, so speed 500 at a 0.02 step gives
				// 10 units per second.
				if (distance < 10) {
					movementDirection = myTransform.forward * speed * 0.75f * Time.fixedDeltaTime;
				}
				else {
					movementDirection = myTransform.forward * speed * Time.fixedDeltaTime;
				}
				// After a quarter second off the ground, a downward velocity of 5 replaces the
				// vertical part.
				float value = GetMoveDownValue();
				if (value != -1) {
					movementDirection.y = value;
				}
				myRigidBody.velocity = movementDirection;
			}
			myLastPos = myTransform.position;
		}
		else if (state == Constants.FamilyMemberState.kFamilyMemberAttacking) {
			myRigidBody.velocity = Vector3.zero;
			if (targetTransform.gameObject.activeSelf && targetTransform.GetComponent<Enemy>().State != Constants.EnemyState.kEnemyDead) {
				// Damage is applied every physics step and truncated to an int: strength 100 gives
				// 5 per step, and strength below 20 gives 0.
				bool killed = targetTransform.GetComponent<Enemy>().ApplyDamage((int)(Controller.GetStrength() * 0.05f));
				if (killed) {
					// Forced, because SetStateAndAnim will not leave Attacking otherwise.
					BecomeIdle(true);
				}
			}
			else {
				BecomeIdle(true);
			}
		}
		else if (state == Constants.FamilyMemberState.kFamilyMemberRunningBack) {
			Vector3 movementDirection = Vector3.zero;
			Vector3 targetPosition = homeTransform.position;
			float minDist = 2;
			float distance = Vector3.Distance(targetPosition, myTransform.position);
			// Coming within 2 units of home ends the return; an unforced BecomeIdle works here
			// because RunningBack is not Attacking.
			if (distance < minDist) {
				BecomeIdle();
			}
			else {
				Vector3 targetDir = (targetPosition - myTransform.position).normalized;
				targetDir.y = 0;
				myTransform.forward = Vector3.Slerp(myTransform.forward,
													targetDir,
													Time.fixedDeltaTime * 5);
				movementDirection = myTransform.forward * speed * Time.fixedDeltaTime;
				float value = GetMoveDownValue();
				if (value != -1) {
					movementDirection.y = value;
				}
				myRigidBody.velocity = movementDirection;
			}
		}
		else if (state == Constants.FamilyMemberState.kFamilyMemberChangingDirection) {
			// While sidestepping, movement comes from ChangeDirection in Update; this step only
			// drops out if the target has died or been deactivated.
			if (targetTransform) {
				if (targetTransform.gameObject.activeSelf) {
			     	if (targetTransform.GetComponent<Enemy>().IsHealthZero) {
				    	BecomeIdle(true);
			     	}
				}
				else {
					BecomeIdle(true);
				}
			}
			myLastPos = myTransform.position;
		}
		else if (state == Constants.FamilyMemberState.kFamilyMemberIdle) {
			// Called every step, but PlayAnimation only cross-fades when the clip is not already
			// playing.
			PlayAnimation(0);
		}
	}
	
	private void OnCollisionEnter(Collision other) {
		if (other.transform.CompareTag("Player")) {
			// Touching the player is what unlocks a locked member.
			Unlock();
		}
		else if (other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water")) {
			// Landing resets the air time and picks the model height for the surface touched.
			isGrounded = true;
			inAirTime = 0;
			if (other.gameObject.CompareTag("Terrain")) {
				SetTerrainYPos();
			}
			else {
				SetWaterYPos();
			}
		}
	}
	
	private void OnCollisionExit(Collision other) {
		if (other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water")) {
			isGrounded = false;
		}
	}
	
	private void CheckInFront() {
		RaycastHit hit;
		// The ray starts half the collider's vertical extent below its centre and reaches 2 units
		// forward, so it catches low obstacles in the path.
		float yOffset = -(collider.bounds.extents.y / 2);
		bool isHit = Physics.Raycast(new Vector3(collider.bounds.center.x, 
												collider.bounds.center.y + yOffset,
												collider.bounds.center.z), 
									transform.forward, 
									out hit, 
									2);
		if (isHit) {
			if (hit.transform.GetComponent<Enemy>() || hit.transform.CompareTag("Tree")) {
				// Skips hits on its own collider.
				if (hit.transform.gameObject != gameObject) {
					if (hit.transform.GetComponent<Enemy>()) {
						if (hit.transform.GetComponent<Enemy>().State != Constants.EnemyState.kEnemyDead) {
							ChangeDirection(hit);
						}
						else { 
							// A dead enemy ahead is no obstacle: restore the state saved by
							// ChangeDirection, if sidestepping, and drop out if the target is gone.
							if (state == Constants.FamilyMemberState.kFamilyMemberChangingDirection) {
								state = prevState;
							}
							if (state == Constants.FamilyMemberState.kFamilyMemberIdle) {
								SetStateAndAnim(state, 0);
							}
							else if (state == Constants.FamilyMemberState.kFamilyMemberAttacking) {
								SetStateAndAnim(state, 2);
							}
							if (targetTransform && targetTransform.gameObject.activeSelf) {
								if (targetTransform.GetComponent<Enemy>().IsHealthZero) {
									BecomeIdle(true);
								}
							}
							else if (targetTransform) {
								BecomeIdle(true);
							}
						}
					}
					else {
                        ChangeDirection(hit);
					}
				}
			}
		}
		else {
			// With nothing ahead, a sidestep ends by restoring the saved state; otherwise a dead
			// or inactive target sends the member idle.
			if (state == Constants.FamilyMemberState.kFamilyMemberChangingDirection) {
				state = prevState;
			}
			else if (targetTransform) {
				if (targetTransform.gameObject.activeSelf) {
					if (targetTransform.GetComponent<Enemy>().IsHealthZero) {
						BecomeIdle(true);
					}
				}
				else {
					BecomeIdle(true);
				}
			}
		}
	}
	
	private void ChangeDirection(RaycastHit hit) {
		// prevState is saved only on the first call, so repeated calls during one sidestep do not
		// overwrite it with ChangingDirection.
		if (state != Constants.FamilyMemberState.kFamilyMemberChangingDirection) {
			prevState = state;
			state = Constants.FamilyMemberState.kFamilyMemberChangingDirection;
		}
		Vector3 localPoint = myTransform.InverseTransformPoint(hit.transform.position);
		Vector3 modifierDir = Vector3.zero;
		// Steps away from the obstacle: one on the right (local x above 0) pushes left, and
		// anything else pushes right.
		if (localPoint.x > 0) {
			modifierDir = -myTransform.right;
		}
		else {
			modifierDir = myTransform.right;
		}
		// Moves a fraction 5 × deltaTime of one unit per call, about 0.08 units at 60 frames per
		// second.
		myTransform.position = Vector3.Lerp(myTransform.position,
											myTransform.position + modifierDir,
											Time.deltaTime * 5);
	}
	
	private void GoBackHome() {
		// Unfreezes position, which BecomeIdle froze, while keeping rotation locked.
		myRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
		myRigidBody.velocity = Vector3.zero;
		SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberRunningBack, 1);
	}
	
	private float GetMoveDownValue() {
		// -1 means leave the vertical velocity as computed; callers check for it.
		float value = -1;
		if (inAirTime > 0.25f) {
			value = -5;
		}
		return value;
	}
	
	private void UpdateAirTime() {
		if (!isGrounded) {
			inAirTime  += Time.deltaTime;
		}
	}
	
	private void SetTerrainYPos() {
		targetYPos = terrainModelYPos;
	}
	
	private void SetWaterYPos() {
		targetYPos = waterModelYPos;
	}
	
	public void BecomeIdle(bool isForced = false) {
		// No effect when already Idle or Dead; otherwise it also freezes position so the idle
		// member cannot be pushed around.
		if (state != Constants.FamilyMemberState.kFamilyMemberIdle && state != Constants.FamilyMemberState.kFamilyMemberDead) {
			SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberIdle, 0, isForced);
			myRigidBody.constraints = RigidbodyConstraints.FreezeRotation | 
									RigidbodyConstraints.FreezeRotationZ |
									RigidbodyConstraints.FreezePosition;
		}
	}
	
	private void Unlock() {
		// Only a member that is idle, cannot help yet and is not already unlocked responds; after
		// unlocking it runs home.
		if (state == Constants.FamilyMemberState.kFamilyMemberIdle && !canHelp) {
			if (!Controller.IsFamilyMemberUnlocked(familyNumber)) {
				canHelp = true;
				Controller.UnlockFamilyMember(familyNumber);
				GameController.SharedController().ShowFamilyAlert();
				speakSource.Play();
				GoBackHome();
			}
		}
	}
	
	private void RotateOnSlope() {
		RaycastHit hit;
		Ray ray = new Ray(collider.bounds.center, Vector3.down);
		// The ray reaches twice the collider's half-height below its centre.
		if (Physics.Raycast(ray, out hit, collider.bounds.extents.y * 2)) {
			if (hit.transform.tag.Equals("Terrain") 
				|| hit.transform.tag.Equals("Water")) {
				// Turns the up axis onto the surface normal while keeping the current roll, and
				// blends toward that at 2 × deltaTime.
				Quaternion targetRotation = 
					Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
				targetRotation.eulerAngles = new Vector3(targetRotation.eulerAngles.x, 
														targetRotation.eulerAngles.y,
														myTransform.eulerAngles.z);
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRotation, Time.deltaTime * 2);
			}
			else {
				// Over any other surface, pitch and roll are zeroed at once.
				myTransform.localEulerAngles = new Vector3(0, myTransform.localEulerAngles.y, 0);
			}
		}
	}
	
	private void GetAllAnimations() {
		foreach (AnimationState anim in model.animation) {
			animations.Add(anim.name);
		}
	}
	
	/// <summary>
	/// The state changes when the new one differs and the current one is neither Dead nor
	/// Attacking, or when forced and not Dead; the method returns the clip length, or -1 when it
	/// refuses.
	/// </summary>
	private float SetStateAndAnim(Constants.FamilyMemberState newState, int animNumber, bool isForcing = false) {
		if ((state != newState && state != Constants.FamilyMemberState.kFamilyMemberDead && state != Constants.FamilyMemberState.kFamilyMemberAttacking)||
			(isForcing && state != Constants.FamilyMemberState.kFamilyMemberDead)){
			state = newState;
			return PlayAnimation(animNumber);
		}
		return -1;
	}	
	
	private float PlayAnimation(int index) {
		if (!model.animation.IsPlaying(animations[index])) {
			model.animation.CrossFade(animations[index]);
		}
		// Returns the clip length in seconds even when the clip was already playing.
		return model.animation.GetClip(animations[index]).length;
	}
	
	private void SetHelpingPosition () {
		float value = 0;
		// Members 1 to 4 get sideways fractions -0.1, 0, 0.1 and 0.2; any other number gets 0.
		switch (familyNumber) {
			case 1:
				value = -0.1f;
			break;
			case 2:
				value = 0;
			break;
			case 3:
				value = 0.1f;
			break;
			case 4:
				value = 0.2f;
			break;
		}
		// The spot is twenty units behind the player in its local space; member 4 lands at local
		// (4, 0, -20).
		Vector3 pos = GameController.SharedController().player.transform.TransformPoint(new Vector3(value, 0, -1) * 20f);
        pos.y = 200f;
        RaycastHit hit;
        // Casts down from height 200 and moves the member only if the first hit is terrain.
        if (Physics.Raycast(pos, Vector3.down, out hit)) {
            if (hit.transform.tag.Equals("Terrain")) {
                 myTransform.position = hit.point;
            }
        }
	}
	#endregion
	
	#region Public methods
	
	public bool CanHelp {
		get { return canHelp; }
	}
	
	public void ReturnBack() {
		if (isHelping) {
			isHelping = false;
			// The helped enemy is no longer followed, so its death cannot stop the way home.
			targetTransform = null;
			GoBackHome();
		}
	}
	
	public bool Help(float pChangeVal, Vector3 direction, Transform myTarget) {
		bool shouldShowAlert = false;
		if (canHelp) {
			if (state == Constants.FamilyMemberState.kFamilyMemberIdle || 
				state == Constants.FamilyMemberState.kFamilyMemberRunningBack) {
				myRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
				// Only the size of pChangeVal is kept, so the aim point always lies on the
				// target's forward side.
				pChangeVal = Mathf.Abs(pChangeVal);
				posChangeVal = pChangeVal;
				float distance = Vector3.Distance(myTransform.position, GameController.SharedController().player.transform.position);
				// A member more than 20 units away and off screen is moved behind the player, and
				// true is returned so the caller can show an alert.
				if (distance > 20 && childRenderer &&
					!childRenderer.isVisible) {
						shouldShowAlert = true;
						SetHelpingPosition();
				}
				targetDirection = direction;
				targetTransform = myTarget;
				myLastPos = Vector3.zero;
				SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberRunning, 1);
				isHelping = true;
			}
		}
		return shouldShowAlert;
	}
	public bool IsHelping {
		get { return isHelping; }
	}
	#endregion
}
