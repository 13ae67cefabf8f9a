using UnityEngine;
using System;

/// <summary>
/// Chase camera that follows one car from a set of candidates, hands player control to that car
/// alone, and widens its field of view as the target's speed rises.
/// </summary>
public class CarCamera : MonoBehaviour
{
	//
	// Camera traits:
	// # camera tracks behind the car
	// # because this game mostly has forward progress, no
	//   need to control the yaw rotation as that is limited
	// # turning the wheels to steer doesn't turn the camera,
	//   as the camera tracks more slowly
	// # the camera pitch follows the up/down hill slope,
	//   but only partially so as to not feel like the height
	//   jerks wildly based on small ground bumps 
	// 


	//
	// Public member variables.
	//
	// reference to the target we want to follow
	Transform	mptTarget;  // don't display this in the Unity editor UI
	/// <summary>
	/// Out-of-range values fall back to car 0 in SelectCarForControl, so incrementing past the end
	/// wraps to the first car.
	/// </summary>
	public uint	muCurTargetIndex;  // zero-based index into maCarCtrlPossibleTargets
	public CarController[] maCarCtrlPossibleTargets;  // populated with the cars for which the player can control the camera
	private float	mfRotationAngle;  // don't display this in the UI
	public OnScreenCarDetails	mpOnScreenCarDetails;

	public float	mfFollowDistance	= 6.4f;  // The original Outrun has the dist at 0.4 * the chase height
	public float	mfLookAheadDistance	= 6.4f;  // The original Outrun has the dist the same as the follow distance
	public float	mfHeight			= 1.4f;  // The OutRun original chase height is 3.5 and the num above is for an estimated 9-foot "WCollider_front" wheelbase difference between the Ferrari Testarossa and Mazda MX-5 Club
	public float	mfDampRotation		= 3.0f;
	public float	mfDampHeight		= 2.0f;  // Outrun Industria dampens the height transition a lot more, so as to not track small ground changes
	public float	mfZoomRatio			= 0.5f;  // for zooming in/out as the speed increases/decreases (to make the sense of speed more dramatic)
	private float	mfDefaultFOV		= 90.0f;  // don't display this in the UI


	void Start()
	{
		// ref: CarController.cs::Start(); and: http://wiki.unity3d.com/index.php?title=Loading_Editor_Variable_Data

		// NOTE: after adding or rearranging the order of cars' GameObjects in the Hierarchy, reconfigure this GameObject in the Unity editor again
		SelectCarForControl(muCurTargetIndex);
	}
	
	/// <summary>
	/// Exactly one car ends up with player control; every other car in the list is switched off, so
	/// input never drives two cars. Logs and returns with no target on a null or empty list, which
	/// leaves mptTarget unset for FixedUpdate and LateUpdate.
	/// </summary>
	private void SelectCarForControl(uint uNewTargetIndex)
	{
		if (maCarCtrlPossibleTargets == null || maCarCtrlPossibleTargets.Length == 0)
		{
			Debug.LogError("CarCamera:SelectCarForControl() ERROR: the list of possible targets to select/control is null.");
			return;
		}

		CarController	pCarCtrlCur = null;
		uint			uNumPossTargets = (uint) maCarCtrlPossibleTargets.Length;

   		// The "< 0" test can never be true for a uint; only the upper bound does any work here.
   		if (uNewTargetIndex < 0 || uNewTargetIndex >= uNumPossTargets)
		{
			uNewTargetIndex = 0;
		}
        
		for (uint uIter = 0; uIter < uNumPossTargets; uIter++)
		{			
			pCarCtrlCur = maCarCtrlPossibleTargets[uIter];

			if (uIter == uNewTargetIndex)
			{
				muCurTargetIndex = uNewTargetIndex;

				// set the new transform target for this camera to follow
				pCarCtrlCur.SetPlayerIsInControl(true);
				mptTarget = pCarCtrlCur.transform;
				// Seeds the damped angle from the new car's heading, so the camera starts easing
				// from that heading and does not swing in from the previous car's.
				mfRotationAngle = mptTarget.eulerAngles.y;
			}
			else
			{
				// disable all other cars from responding to player input
				pCarCtrlCur.SetPlayerIsInControl(false);
			}
		}

		// Assumes mpOnScreenCarDetails is assigned in the editor; this call runs on every
		// selection, including the first one from Start.
		mpOnScreenCarDetails.RefreshOnScreenDetails();
	}

	public  CarController GetCurTargetCarController()
	{
		// No bounds check here; this relies on SelectCarForControl having already normalised
		// muCurTargetIndex.
		return maCarCtrlPossibleTargets[muCurTargetIndex];
	}
	
	void Update()
	{
		// control the camera...should also really wrap this functionality in a GUI button or such

		if (Input.GetButtonUp("Switch"))
		{
			// With 3 cars, index 2 becomes 3, and SelectCarForControl resets it to 0.
			muCurTargetIndex += 1;  // rely upon wrap around functionality in SelectCarForControl()
			SelectCarForControl(muCurTargetIndex);
		}
	}

	void FixedUpdate()
	{
		//Get the velocity, as some local direction
		Vector3 localVel = mptTarget.InverseTransformDirection(mptTarget.rigidbody.velocity);
		
		//Check if we are moving backwards
		if (localVel.z<-0.5)
		{
			//If we are, then we should flip the angle, so that the camera goes to the right place.
			mfRotationAngle = Mathf.LerpAngle(mfRotationAngle, mptTarget.eulerAngles.y + 180, mfDampRotation * Time.deltaTime);
		}
		else
		{
			//Otherwise, just lerp the rotation angle, in the same way that the regular camera does.
			mfRotationAngle = Mathf.LerpAngle(mfRotationAngle, mptTarget.eulerAngles.y, mfDampRotation * Time.deltaTime);
		}
		
		// Alter the field of view, to make the player feel more sense of speed, as they approach MaxForwardSpeed
		float	fSpeed = mptTarget.rigidbody.velocity.magnitude;
		// Speed is the rigidbody's velocity magnitude in world units per second. For example, 40
		// units/s with a ratio of 0.5 gives an FOV of 90 + 20 = 110. Nothing clamps this value.
		camera.fieldOfView = mfDefaultFOV + (fSpeed * mfZoomRatio);
	}
       

	/// <summary>
	/// LateUpdate is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void LateUpdate()
	{
		//Set the target angle, and the target height
		float	fTargetAngleXZPlane = mfRotationAngle;
		// Only the height target is taken from the car here; the yaw target comes from
		// mfRotationAngle, which FixedUpdate keeps damped.
		float	fTargetHeightYAxis = mptTarget.position.y + mfHeight;

		//Keep the current angle to ease between rotations.
		float	fCurAngleXZPlane = transform.eulerAngles.y;  // don't use the "RotationAngle" member var's value that gets refreshed by the Update() method!
		// a height in world units, though it is eased with LerpAngle below
		float	fCurHeightYAxis = transform.position.y;  // because that's what I want dampened here

		// Dampen the rotation in the XZ plane
		float	fXZPlaneRotationAngle = Mathf.LerpAngle(fCurAngleXZPlane, fTargetAngleXZPlane, mfDampRotation * Time.deltaTime);

		// Dampen the position of the rotation in the y axis
		float	fNewPosYAxis = Mathf.LerpAngle(fCurHeightYAxis, fTargetHeightYAxis, mfDampHeight * Time.deltaTime);
		
		// Convert the angle into a rotation, by which we then reposition the camera.
		Quaternion currentRotation = Quaternion.Euler(0, fXZPlaneRotationAngle, 0);
		
		// position the camera behind the player, based on the player's rotation
		// (also note, again, that the camera height is a fixed position above the player, should not track small ground changes)
		Vector3	vFollowPosition = mptTarget.position - currentRotation * Vector3.forward * mfFollowDistance;
		// Overrides the Y of the orbit position so the camera height follows its own damped value
		// and not the car's raw height.
		vFollowPosition.y = fNewPosYAxis;
		transform.position = vFollowPosition;
		
		// Always look at the target
		currentRotation = Quaternion.Euler(0, fTargetAngleXZPlane, 0);
		// Aims at a point mfLookAheadDistance ahead of the car along the target yaw, not at the
		// car itself, so the view leads into turns.
		transform.LookAt(mptTarget.position + (currentRotation * Vector3.forward * mfLookAheadDistance));
	}


}
