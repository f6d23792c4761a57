/*
 * Drives the main camera around the player. After a start-up glide to the back view, it lets the
 * user orbit with mouse or touch and eases back to the saved offset when input stops. It also
 * animates switches between back and top views, spins around the target at the end and can follow
 * a ragdoll instead. LateUpdate runs these steps in order after every Update of the frame. posDiff
 * and angleDiff, the local offset from the target, are recomputed whenever a view settles, and
 * reverting returns to them.
 */
using UnityEngine;

public class KTCamera : MonoBehaviour 
{
	public Transform target;
	public float speed;
	public bool changeZPos;
	public Vector3 targetPos;
	public Vector3 targetRotation;
	public Vector3 topTargetPos;
	public Vector3 topTargetRotation;
	public Transform targetTransform;
	
	/// <summary>
	/// Cleared once the glide from the scene pose to targetPos finishes; live rotation is ignored
	/// until then.
	/// </summary>
	[HideInInspector]
	public bool startingRotation;
	
	/// <summary>
	/// Set by a user orbit and cleared once RevertCamera comes within 0.05 of the saved offset.
	/// </summary>
	private bool shouldRevert;
	private float minYPos;
	private float maxYPos;
	private bool isIndependent;
	private bool shouldChangeZPos;
	private bool rotateEndCamera;
	/// <summary>
	/// Starting at first, then Back; Rotating while a view switch animates toward targetState.
	/// </summary>
	private Constants.CameraState state;
	private Constants.CameraState targetState;
	private Transform ragdoll;
	private Transform myTransform;
	/// <summary>
	/// Local position and Euler offsets from target that RevertCamera restores.
	/// </summary>
	private Vector3 posDiff = Vector3.zero;
	private Vector3 angleDiff = Vector3.zero;
	/// <summary>
	/// World-space offset from the ragdoll, taken in SetupForRagdoll.
	/// </summary>
	private Vector3 rPosDiff = Vector3.zero;
	private Vector3 rAngleDiff = Vector3.zero;
	
	#region BasicMethods
	
	// Use this for initialization
	private void Start () 
	{
		state = Constants.CameraState.kCameraStarting;
		startingRotation = true;
		
		myTransform = transform;
		
		SetUpDiffs();
		SetMinMaxPositions();
	}
	
	private void SetUpDiffs()
	{
		posDiff = new Vector3(myTransform.localPosition.x - target.localPosition.x, 
			myTransform.localPosition.y - target.localPosition.y, 
			myTransform.localPosition.z - target.localPosition.z);
		angleDiff = new Vector3(myTransform.localEulerAngles.x - target.localEulerAngles.x, 
			myTransform.localEulerAngles.y - target.localEulerAngles.y, 
			myTransform.localEulerAngles.z - target.localEulerAngles.z);		
	}
	
	// Update is called once per frame
	private void LateUpdate () 
	{
		if (target == null)
		{
			return;
		}
		
		if (!GetToRotate())
		{
			if (state == Constants.CameraState.kCameraBack || state == Constants.CameraState.kCameraTop)
			{
				CheckForLiveRotation ();
			}
		}
		
		if (state == Constants.CameraState.kCameraRotating)
		{
			ChangeCameraAngles();
		}
		
		if (rotateEndCamera)
		{
			CheckForPreDefinedRotation();
		}
		// Runs last, so once a ragdoll is set, its position and look-at override whatever the
		// steps above did this frame.
		CheckForRagdollMovement();
	}
	
	#endregion BasicMethods
	
	#region MyMethods
	
	private bool GetToRotate()
	{
		bool isRotating = false;
		if (startingRotation)
		{
			// A Lerp by Time.deltaTime closes that fraction of the remaining gap each frame, about
			// 1.7% at 60 fps, so the glide slows as it nears targetPos.
			myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, targetPos, Time.deltaTime);			
			float dis = Vector3.Distance(targetPos, myTransform.localPosition);
			// Rotation joins in only within 25 units, and the pose snaps exactly once closer than
			// 0.1. Diffs and bounds are taken from the final pose before the player is told the
			// intro is done.
			if (dis <= 25)
			{				
				myTransform.localRotation = 
					Quaternion.Lerp(myTransform.localRotation, Quaternion.Euler(targetRotation), Time.deltaTime);
				if (dis < 0.1f)
				{
					myTransform.localEulerAngles = targetRotation;
					myTransform.localPosition = targetPos;
					isRotating = false;
					startingRotation = false;					
					SetUpDiffs();
					SetMinMaxPositions();
					GameController.SharedController().player.CameraRotationComplete();
					state = Constants.CameraState.kCameraBack;
				}
				else
				{
					isRotating = false;
				}
			}
			else
			{
				isRotating = false;
			}
		}
		return isRotating;
	}
	
	private void CheckForPreDefinedRotation()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer 
			|| Application.platform == RuntimePlatform.Android)
		{
			// Turns a fixed number of degrees per frame around the target's world position: 2.5 on
			// phones and 1 elsewhere.
			myTransform.RotateAround(target.position, Vector3.down, 2.5f);
		}
		else
		{
			myTransform.RotateAround(target.position, Vector3.down, 1.0f);	
		}
	}
	
	private void CheckForLiveRotation()
	{
		if (startingRotation)
		{
			return;
		}
		
		if (Application.platform != RuntimePlatform.IPhonePlayer 
			&& Application.platform != RuntimePlatform.Android)
		{				
			// A held left button orbits by the mouse's horizontal motion unless the player is
			// steering; releasing it lets the camera revert.
			if (Input.GetMouseButton(0) && !GameController.SharedController().UsingControls)
			{
				RotateCamera(Input.GetAxis("Mouse X"), false);
			}
			else if (posDiff != Vector3.zero && !GameController.SharedController().UsingControls 
				&& shouldRevert)
			{
				RevertCamera();
			}
		}
		else
		{
			// A one-finger drag orbits. A finger held still neither rotates nor reverts, because
			// the revert branch runs only when this test fails.
			if (!GameController.SharedController().UsingControls && Input.touchCount == 1)
			{				
				Touch touch = Input.GetTouch(0); 
				if (touch.phase == TouchPhase.Moved)
				{			
					// A 20 pixel drag to the right gives -2, which turns around Vector3.down the
					// same way +2 turns around up, matching the mouse; with speed 3 that is 6
					// degrees.
					RotateCamera(-touch.deltaPosition.x * 0.1f, true);
				}
			}
			else if (posDiff != Vector3.zero && !GameController.SharedController().UsingControls 
				&& shouldRevert)
			{
				RevertCamera();
			}
		}
	}
	
	private void CheckForRagdollMovement()
	{
		if (isIndependent)
		{
			Vector3 ragPos = new Vector3(ragdoll.position.x + rPosDiff.x, 
				ragdoll.position.y + rPosDiff.y, ragdoll.position.z + rPosDiff.z);
			myTransform.position = ragPos;
			myTransform.LookAt(ragdoll.position);
		}
	}
	
	private void DetachCamera()
	{
		myTransform.parent = GameController.SharedController().player.transform.parent;
		target = target.parent;
		SetUpDiffs();
	}
	
	private void RotateCamera(float val, bool touch)
	{
		// Orbiting needs a game that has started and is not paused or ended.
		if (!GameController.SharedController().CanInteract 
			|| !GameController.SharedController().HasGameStarted)
		{
			return;
		}
		
		if (!shouldRevert)
		{
			SetMinMaxPositions();
		}
		Vector3 vec = Vector3.zero;
		Vector3 myChangingPos = target.position;
		if (touch)
		{
			vec = Vector3.down;
		}
		else
		{
			vec = Vector3.up;	
		}
		if (changeZPos)
		{
			myChangingPos = targetTransform.position;
		}
		myTransform.RotateAround(myChangingPos, vec, val * speed);
		shouldRevert = true;
	}
	
	private void RevertCamera()
	{
		//New Position
		Vector3 pos = new Vector3(target.localPosition.x + posDiff.x, 
			target.localPosition.y + posDiff.y, target.localPosition.z + posDiff.z);
		
		// Uses three times deltaTime, so the return is faster than the intro glide; rotation
		// slerps at the same rate.
		transform.localPosition = Vector3.Lerp(transform.localPosition, pos, Time.deltaTime * 3);
		
		//New Rotation
		Vector3 rotPos = new Vector3(target.localEulerAngles.x + angleDiff.x, 
			target.localEulerAngles.y + angleDiff.y, target.localEulerAngles.z + angleDiff.z);
		myTransform.localRotation = 
			Quaternion.Slerp(myTransform.localRotation, Quaternion.Euler(rotPos), Time.deltaTime * 3);		
		
		float dist = Vector3.Distance(myTransform.localPosition, pos);
		if (dist < 0.05f)
		{
			shouldRevert = false;
		}
	}
	
	private void SetMinMaxPositions()
	{
		minYPos = myTransform.localPosition.y - 0.9f;
		maxYPos = myTransform.localPosition.y + 0.6f;
	}
	
	private void ChangeCameraAngles()
	{
		Vector3 pos = Vector3.zero;
		Vector3 rotation = Vector3.zero;
		if (targetState == Constants.CameraState.kCameraBack)
		{
			pos = targetPos;
			rotation = targetRotation;
		}
		else if (targetState == Constants.CameraState.kCameraTop)
		{
			pos = topTargetPos;
			rotation = topTargetRotation;
		}
		myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, pos, Time.deltaTime * 2);
		myTransform.localRotation = 
			Quaternion.Lerp(myTransform.localRotation, Quaternion.Euler(rotation), Time.deltaTime * 2);
		float dist = Vector3.Distance(myTransform.localPosition, pos);
		// Snaps once closer than 0.1, adopts the new view and saves its offset, so later reverts
		// return to this view and not the old one.
		if (dist <= 0.1f)
		{
			state = targetState;
			myTransform.localPosition = pos;
			myTransform.localEulerAngles = rotation;
			SetUpDiffs();
			SetMinMaxPositions();
		}
	}
	
	#endregion MyMethods
	
	public void SwitchCamera()
	{
		// Only a settled back or top view switches; calls made during the intro or a switch are
		// ignored.
		if (state == Constants.CameraState.kCameraBack)
		{
			state = Constants.CameraState.kCameraRotating;
			targetState = Constants.CameraState.kCameraTop;
		}
		else if (state == Constants.CameraState.kCameraTop)
		{
			state = Constants.CameraState.kCameraRotating;
			targetState = Constants.CameraState.kCameraBack;
		}
	}
	
	public void SetupForRagdoll(Transform trg)
	{
		ragdoll = trg;
		// Offset captured in world space now; CheckForRagdollMovement keeps it each frame and
		// looks at the ragdoll.
		rPosDiff = new Vector3(transform.position.x - trg.position.x, 
			transform.position.y - trg.position.y, transform.position.z - trg.position.z);
		rAngleDiff = new Vector3(transform.eulerAngles.x - trg.eulerAngles.x, 
			transform.eulerAngles.y - trg.eulerAngles.y, transform.eulerAngles.z - trg.eulerAngles.z);
		isIndependent = true;
	}
	
	public void RotateEndCamera()
	{
		// Nothing here clears the flag, so the end spin runs every LateUpdate from now on.
		rotateEndCamera = true;		
	}
}
