using UnityEngine;

/// <summary>
/// Drives one car: wheel torque, braking, handbrake drift, steering, fuel, odometer, tail lights,
/// engine pitch, the HUD dials and reset when the car falls out of the world. Only the car with
/// mbPlayerControlEnabled reads player input or draws the HUD.
/// </summary>
public class CarController : MonoBehaviour
{
	// internal classes/structs
	enum euWheelIndex
	{
		/// <summary>
		/// These values double as indexes into mabWheelIsOnGround; Total sets the array size, so it
		/// must stay last.
		/// </summary>
		FL,
			FR,
			RL,
			RR,
			Total
			};

    // private member variables
	private	GameObject			mpGObjSpawn;
	private	bool[]				mabWheelIsOnGround;
	public	bool				mbPlayerControlEnabled; // player controls this car if true
	
	// player-configurable member variables, also visible in the Unity3D editor
	
	// Center of Mass
	public Transform			mptCenterOfMass;
	
	// Various wheels
	public WheelCollider		mpWCollWheelFL;
	public WheelCollider		mpWCollWheelFR;
	public WheelCollider		mpWCollWheelRL;
	public WheelCollider		mpWCollWheelRR;
	
	// The wheel transform objects
	public Transform			mptWheelFL;
	public Transform			mptWheelFR;
	public Transform			mptWheelRL;
	public Transform			mptWheelRR;
	/// <summary>
	/// The 150 here is a wheel RPM threshold used by IsPeelingOut.
	/// </summary>
	public float				mfPeelOutRPM = 150;  // maximum engine revolutions before cutting power. Applies only to front-wheel drive cars
	
	// Front or rear wheel drive
	public float				mfMaxTorque			= 40;
	public float				mfBrakeTorque		= 60;
	public bool					mbIsFrontWheelDrive = false;
	public bool					mbIsRearWheelDrive	= true;
	
	// Front or rear wheel steering
	public bool					mbIsFrontWheelSteering	= true;
	public bool					mbIsRearWheelSteering	= false;
	
	// Car steer angles
	public float				mfLowestSteerAtSpeed	= 50;
	public float				mfSteerSpeedAngleHigh	= 1f;
	public float				mfSteerSpeedAngleLow	= 10f;
	
	// Speed
	public float				mfCurrentSpeed = 0;
	public float				mfMaxForwardSpeed = 150;
	public float				mfMaxReverseSpeed = 50;
	
	// NOTE!!!: the mpafGearRatios[] index point to the LAST speed for that gear, i.e. 1st gear ranges from 0 to mpafGearRatios[0]; 2nd gear ranges from mpafGearRatios[0] to mpafGearRatios[1]
	public float[]				mpafGearRatios; // normalized speed values corresponding to a gear, so that speed is [0,1] in each gear. Change these to load a different car's torque and speed curves
	
	// Tail lights
	public GameObject			mpGObjTailLightObject;
	public Texture				mpTexTailLightIdle;
	public Texture				mpTexTailLightBrake;
	public Texture				mpTexTailLightReverse;
	
	// Brakes, etc.
	public float		mfMaxFootBrakeTorque		= 75;
	public float		mfMaxHandBrakeTorque		= 100;
	private bool		mbHandBrakeOn = false;
	
	//
	// Handling the wheel friction based on brake input, or a forward slip for handbrake drifting
	//
	private float		mfDefaultForwardFriction	= 1.0f;
	private float		mfDefaultSidewayFriction	= 1.0f;  // want the slip to be smaller than the forward slip, else you'll also get full slide when you hit the handbrake and also turn
	public float		mfDefaultForwardSlip		= 0.04f;
	public float		mfDefaultSidewaySlip		= 0.08f;
	
	
	//
	// Speedometer
	//Textures	
	public Texture2D			mpTex2dSpeedometerBG;
	public Texture2D			mpTex2dSpeedometerNeedle;
	public Texture2D			mpTex2dGasGaugeBG;
	public Texture2D			mpTex2dGasNeedle;
	
	// GUI
	private float				mfMaxSpeedometerValue = 150;
	public	float				mfOdometerChange;
	private	Rect				mRectDrawSpeedometer = new Rect();
	private	Vector2				mvSpeedNeedlePivot = new Vector2();
	private	Rect				mRectDrawSpeedNeedle = new Rect();
	private	Rect				mRectDrawGasGauge = new Rect();
	private	Vector2				mvGasNeedlePivot = new Vector2();
	private	Rect				mRectDrawGasNeedle = new Rect();
	/// <summary>
	/// The fuel dial reads this value against mfMaxGallonsGasInTank, so a start of 5 of 12 puts the
	/// needle at about 180*5/12-90 = -15 degrees.
	/// </summary>
	public float				mfCurGallonsGasInTank = 5;  // as defined per the Outrun manual, 12 gallon capacity tank
	public float				mfCurFractionGasInTank = 1.0f;
	public float				mfMaxGallonsGasInTank = 12;
	public float				mfMPG = 20;  // miles per gallon. Official city mileage of a 1990 Mazda Miata is 24 mpg, whereas in Outrun it's 20 mpg
	public int					miCurOdometerWholeNumber = 54321;
	public float				mfCurOdometerFraction = 21;  // the odometer can actually enumerate fractional miles (1/100th of mile), plus 20 yuen is fractional cost to go 1/100th of a mile when driving at 156 mph in the Ferrari in Outrun (as instructed at the start of the game level in Outrun)
	private	Vector2				mvHUDCachedWindowSize = new Vector2();
	
	// Explosion Sparks
	public GameObject			mpGObjSpark;
	public GameObject			mpGObjCollSound;
	
	/// <summary>
	/// Checked every frame in UpdateResetCar; any Y position below this sends the car back to its
	/// spawn transform.
	/// </summary>
	private float mfMaxPosYForReset = -50.0f; // drop through the world at this amount or lower to reset the car to its spawn point
	private	bool	mbCarHasNeverTouchedGround = true;
	
	//For access by other scripts, specifically the on screen display.
	public string	msOnScreenDetails = "<undefined on screen details>";

	
	//
	// Public getter/setters
	//
	
	// These get run by each instance of this class separately (i.e. none of these member vars are static)
	private uint		muScoreCurCollectables = 0;
	private uint		muScoreMaxCollectables = 0;

	public uint			GetScoreCurCollectables() {return muScoreCurCollectables;}
	public uint			GetScoreMaxCollectables() {return muScoreMaxCollectables;}
	public void			AddScoreMaxCollectable() {muScoreMaxCollectables++;}
	public void			CollectedAPickup() {muScoreCurCollectables++;}
	
	
	//
	// Functions in execution order
	//

	void Start()
	{
		Debug.Log("devuser: note, todo items in CarController.cs::Start()");

		// This is the this car's spawn point/initial transform

		// NEW transforms donations -- force a safe copy of the transform to begin with
		mpGObjSpawn = new GameObject();
		// A new GameObject keeps the spawn pose, so later movement of this car's transform does
		// not change where ResetCar returns it.
		CopyTransform(mpGObjSpawn.transform, this.transform);
		
		// init the wheels' ground state to know which wheels are crunching on bumps
		InitWheelsOnGroundArray();

		InitCenterOfMass();
		
		InitWheelFrictionDefaults();
		
		if (mbPlayerControlEnabled)
		{
			// The HUD rects are only laid out for the car that is player controlled at Start. A
			// car switched to later relies on UpdateHUD to lay them out only if the screen size
			// differs from the cached size.
			InitHUD();
		}
	}
	
	private void		InitHUD()
	{
		// refresh with current window size, also can call to update any positions based on window size
		mvHUDCachedWindowSize.x = Screen.width;
		mvHUDCachedWindowSize.y = Screen.height;
		InitDrawSpeedometer();
		InitDrawGasGauge();
	}

	private void		UpdateHUD()
	{
		// if there is a window size change, refresh our HUD positions and assets
		if (mvHUDCachedWindowSize.x != Screen.width ||
		    mvHUDCachedWindowSize.y != Screen.height)
		{
			InitHUD();
		}
	}

	public void SetPlayerIsInControl(bool bEnable)
	{
		mbPlayerControlEnabled = bEnable;
	}
	
	private void		InitWheelsOnGroundArray()
	{
		int			iArraySize = (int)euWheelIndex.Total;
		
		mabWheelIsOnGround = new bool[iArraySize];
		// The uint index is compared with an int; C# widens both sides to long, so the loop still
		// runs over all 4 wheels.
		for (uint uIter=0; uIter<iArraySize; uIter++)
		{
			mabWheelIsOnGround[uIter] = false;
		}
	}
	
	private bool		AllWheelsOnGround()
	{	// checks whether all the wheels of the car are in ground contact
		int			iArraySize = (int)euWheelIndex.Total;
		for (uint uIter=0; uIter<iArraySize; uIter++)
		{
			if (!mabWheelIsOnGround[uIter])
			{
				return false;
			}
		}

		return true;
	}
	
	void		InitCenterOfMass()
	{
		// Only the Y of the centre of mass is moved, to the height of mptCenterOfMass in the car's
		// own space; X and Z keep the rigidbody's own values.
		rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, transform.InverseTransformDirection(mptCenterOfMass.position - transform.position).y, rigidbody.centerOfMass.z);
	}

	private void		InitWheelFrictionDefaults()
	{
		// Friction defaults are taken from the FL wheel only, and are later applied to all four
		// wheels, so the four colliders should share their friction settings.
		mfDefaultForwardFriction = mpWCollWheelFL.forwardFriction.stiffness;
		mfDefaultSidewayFriction = mpWCollWheelFL.sidewaysFriction.stiffness;
	}

	private void		SetAllWheelFriction(float fNewForwardFriction, float fNewSidewaysFriction)
	{
		SetWheelForwardFrictionStiffness(mpWCollWheelFL, fNewForwardFriction);
		SetWheelForwardFrictionStiffness(mpWCollWheelFR, fNewForwardFriction);
		SetWheelForwardFrictionStiffness(mpWCollWheelRL, fNewForwardFriction);
		SetWheelForwardFrictionStiffness(mpWCollWheelRR, fNewForwardFriction);
		
		SetWheelSidewaysFrictionStiffness(mpWCollWheelFL, fNewSidewaysFriction);
		SetWheelSidewaysFrictionStiffness(mpWCollWheelFR, fNewSidewaysFriction);
		SetWheelSidewaysFrictionStiffness(mpWCollWheelRL, fNewSidewaysFriction);
		SetWheelSidewaysFrictionStiffness(mpWCollWheelRR, fNewSidewaysFriction);
	}
	
	private void		SetWheelForwardFrictionStiffness(WheelCollider pWColl, float fNewStiffness)
	{
		// to be able to set values within a struct variable, you have to set whole struct, you can't set its internal members directly
		WheelFrictionCurve	sWheelFrictionCurveChange = pWColl.forwardFriction;
		sWheelFrictionCurveChange.stiffness = fNewStiffness;
		pWColl.forwardFriction = sWheelFrictionCurveChange;
	}

	private void		SetWheelSidewaysFrictionStiffness(WheelCollider pWColl, float fNewStiffness)
	{
		// to be able to set values within a struct variable, you have to set whole struct, you can't set its internal members directly
		WheelFrictionCurve	sWheelFrictionCurveChange = pWColl.sidewaysFriction;
		sWheelFrictionCurveChange.stiffness = fNewStiffness;
		pWColl.sidewaysFriction = sWheelFrictionCurveChange;
	}

	void Update()
{
		if (mbPlayerControlEnabled)
		{
			UpdateHUD();
 		}
	
		UpdateWheelVisuals ();
		UpdateTailLights ();
		UpdateEngineSound ();
		UpdateResetCar();
	 }

	private void UpdateResetCar()
	{
		bool	bResetIt = false;

		if (mbPlayerControlEnabled && Input.GetButtonUp("Reset"))
		{
			bResetIt = true;
		}

		// drop through the world at this amount or lower to reset the car to its spawn point
		if (transform.position.y < mfMaxPosYForReset)
		{
			bResetIt = true;
		}

		if (bResetIt)
		{
			ResetCar();
		}
	}

	private	void ResetCar()
	{
		// restore the car back to its spawn point
		CopyTransform(this.transform, mpGObjSpawn.transform);
        
		mfCurrentSpeed = 0;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		mbHandBrakeOn = false;
		// Clearing this flag means sparks and sounds stay suppressed until all four wheels touch
		// the ground again after the reset.
		mbCarHasNeverTouchedGround = true;
	}

	private void CopyTransform(Transform tDest, Transform tSrc)
	{
		tDest.position = tSrc.position;
		tDest.rotation = tSrc.rotation;
		tDest.localScale = tSrc.localScale;
	}
	
	private void UpdateWheelVisuals()
	{
		UpdateWheelVisualRotationSteering();
		UpdateWheelVisualSuspension();

		//
		// the wheels are settling in as the game starts, so don't compute stuff based on their ground state until they've had a chance to touch the ground
		//
		if (mbCarHasNeverTouchedGround && AllWheelsOnGround())
		{
			mbCarHasNeverTouchedGround = false;
		}
	}
	
	private void UpdateWheelVisualRotationSteering()
	{
		// this creates the wheel rotation -- convert from RPM to local degrees per frame rotation
		float	fDegrees = 360 * Time.deltaTime;  //  # of degrees to rotate in a second
		// rpm / 60 turns a second, each turn 360*deltaTime degrees this frame: at 60 fps 600 rpm
		// gives 10 * 6 = 60 degrees per frame.
		mptWheelFL.Rotate(mpWCollWheelFL.rpm / 60 * fDegrees, 0, 0);
		mptWheelFR.Rotate(mpWCollWheelFR.rpm / 60 * fDegrees, 0, 0);
		mptWheelRL.Rotate(mpWCollWheelRL.rpm / 60 * fDegrees, 0, 0);
		mptWheelRR.Rotate(mpWCollWheelRR.rpm / 60 * fDegrees, 0, 0);
		
		// and this just steers the wheels
		// need to do this extra rotation around z axis because the default Unity objs used are exported rotated 90º on the y axis relative to the UnityEditor's world coord,
		// so we need to rotate the wheel an additional 90º to be correct relative to the UnityEditor's world coord
		Vector3	v3LocalEuler;  // need to declare this first, as can't set localEulerAngles.y alone, Unity bines and tells me to cache the y first then reassign when done
		if (mbIsFrontWheelSteering)
		{
			v3LocalEuler = mptWheelFL.localEulerAngles;  // assign locally-cached value
			// Subtracting the local Z angle offsets the 90-degree model export rotation that the
			// comment above describes.
			v3LocalEuler.y = mpWCollWheelFL.steerAngle - mptWheelFL.localEulerAngles.z;  // set-modify
			mptWheelFL.localEulerAngles = v3LocalEuler; // assign locally-cached value

			v3LocalEuler = mptWheelFR.localEulerAngles;
			v3LocalEuler.y = mpWCollWheelFR.steerAngle - mptWheelFR.localEulerAngles.z;
			mptWheelFR.localEulerAngles = v3LocalEuler;
		}

		if (mbIsRearWheelSteering)
		{
			// back wheels seemed to rotate in the opposite direction, still Unity complains it has to cache the euler angle before assigning...so go with it this way
			v3LocalEuler = mptWheelRL.localEulerAngles;
			v3LocalEuler.y = mpWCollWheelRL.steerAngle - mptWheelRL.localEulerAngles.z;
			mptWheelRL.localEulerAngles = v3LocalEuler;
			
			v3LocalEuler = mptWheelRR.localEulerAngles;
			v3LocalEuler.y = mpWCollWheelRR.steerAngle - mptWheelRR.localEulerAngles.z;
			mptWheelRR.localEulerAngles = v3LocalEuler;
		}
	}
	
	private void UpdateWheelVisualSuspension()
	{
		// This puts the visual wheel properly in its collider's suspension
		mptWheelFL.position = GetWheelPosFromSuspension(mpWCollWheelFL, (uint)euWheelIndex.FL);
		mptWheelFR.position = GetWheelPosFromSuspension(mpWCollWheelFR, (uint)euWheelIndex.FR);
		mptWheelRL.position = GetWheelPosFromSuspension(mpWCollWheelRL, (uint)euWheelIndex.RL);
		mptWheelRR.position = GetWheelPosFromSuspension(mpWCollWheelRR, (uint)euWheelIndex.RR);
	}
	
	private Vector3 GetWheelPosFromSuspension(WheelCollider pWCollWheel, uint uWheelIndex)
	{
		Vector3			vFinalPosition;
		RaycastHit		pHitRay = new RaycastHit();
		Transform tWheelColl 		= pWCollWheel.transform;
		
		// The ray reaches radius plus suspension travel below the collider's origin; a hit any
		// farther away counts as airborne.
		if (Physics.Raycast(tWheelColl.position, -tWheelColl.up, out pHitRay, (pWCollWheel.radius + pWCollWheel.suspensionDistance)))
		{
			// wheel is touching the ground -- this should make it "stand on the ground while sitting on roadside boost"
			vFinalPosition 		= pHitRay.point + (tWheelColl.up*pWCollWheel.radius);
			// This per-frame write is the only source of the on-ground state read by
			// AllWheelsOnGround.
			mabWheelIsOnGround[uWheelIndex]  = true;
		}
		else
		{	// wheel isn't touching the ground
			vFinalPosition 		= tWheelColl.position-(tWheelColl.up*pWCollWheel.suspensionDistance);
			mabWheelIsOnGround[uWheelIndex]  = false;
		}
		
		return vFinalPosition;
	}
	
	void FixedUpdate()
	{
		// Get input from the user, and apply it to the car
		GetApplyInputGasBrake();
		GetApplyInputSteering();
		GetApplyInputHandBrake();
	}
	
	private void CalcSpeed()
	{
		// wheel radius (meters) * angular velocity (rotation speed) = linear velocity
		// circumference 2 * (22/7) * radius * rpm * 60 [min/hr] / 1000 [m/km] gives kilometers per hour, hence the shortcut factor
		mfCurrentSpeed = 0.37714285f * mpWCollWheelFR.radius * mpWCollWheelFR.rpm;
	}
	
	private void AdvanceOdometer()
	{
		// Rounding means speeds below 0.5 do not advance the odometer, and reverse never does.
		if (Mathf.RoundToInt (mfCurrentSpeed) > 0)
		{  // advance every frame that the car is moving forward (could extend this system, at differing lower rates scalar per frame, to test for backwards motion)

			// under Outrun the mileage counter should tick at 100hz (valued in 1/100ths of mile units) at 56 mph; therefore 1.79hz @ 1 mph
			// (where 100 / 56 = 1.79; and 56 mph / 100 hz = 0.56).
			//
			// also note: 56 is used when converting pixel distance to game world distance, indicating an original scaling factor of 560 pixels per mile on screen, so this confirms the above calcs...
			// with the additional note that the scaling/spacing of the road markers/lines was likely done on screen (a 2D pixel space) then extruded to 3D later, since a 1:1 distance to
			// pixel scaling isn't really usable and would severely stretch the road markers in the z position counter to the eli screen space
			// (the Testarossa is slightly different, interestingly since the car in the 1990s Outrun is really the Lamborghini Diablo, at 48 mph is ticks at 100 hz, at 96 mph at 200 hz and 144 mph at 300 hz)

			// so convert our mph current speed to hz as per Outrun
			float	fMilesThisFrame = mfCurrentSpeed / 60.0f / 60.0f * Time.deltaTime;  // [miles/sec] = [miles/hr] / 60 [sec/min] / 60 [min/hr] * deltaTime [sec])
			
			// The fraction is in hundredths of a mile. At 60 mph with a 1/60 s frame: 60/3600/60 *
			// 100 is about 0.028 per frame.
			mfOdometerChange = fMilesThisFrame * 100;  // [counter/frame] = [counter/mile] * [miles/sec] * deltaT [sec])

			mfCurOdometerFraction += mfOdometerChange;
			// Only one whole mile is carried per frame; this holds because a single frame's change
			// stays far below 100.
			if (mfCurOdometerFraction > 100)
			{  // got passed 1 odometer mile marker
				mfCurOdometerFraction -= 100;
				miCurOdometerWholeNumber += 1;
			}
		}
	}

	private void ConsumeGas()
	{	// mpg = miles / gallon; gallons per 10 feet = 0.00189393939; gallons per mile = 1 / mpg; gallons per frame = deltaFrame / mpg
		//
		// miles per gallon:
		// 1990 Mazda Miata city/highway mpg:	24/26 mpg	official EPA gov, includes 87 octane
		// Outrun is based on a 1988 Lamborghini Countach	16 mpg		author's custom, doesn't include 87 octane (cool if it did)
		
		float	fCurSpeed = Mathf.RoundToInt (mfCurrentSpeed);

		// ensure we have gas to either provide or consume
		if (fCurSpeed > 0)
		{
			if (mfCurGallonsGasInTank > 0)
			{  // we have gas, don't exceed this level
				
				// miles per hour -> miles per second to deltaTime (same as rapid odometer calcs)
				float	fMilesThisFrame = mfCurrentSpeed / 60.0f / 60.0f * Time.deltaTime;  // [miles/sec] = [miles/hr] / 60 [sec/min] / 60 [min/hr] * deltaTime [sec])
				
				mfOdometerChange = fMilesThisFrame * 100;  // [counter/frame] = [counter/mile] * [miles/sec] * deltaT [sec])
				
				// The fraction drains in odometer units (hundredths of a mile), not gallons. Each
				// time it drops below zero it is refilled by a mile (100) and 1/mfMPG gallon is removed.
				mfCurFractionGasInTank -= mfOdometerChange;
				if (mfCurFractionGasInTank < 0)
				{
					mfCurFractionGasInTank += 100;
					mfCurGallonsGasInTank -= (1 / mfMPG);
				}
			}
			else
			{
				mfCurGallonsGasInTank = 0;
				mfCurFractionGasInTank = 0;
			}
		}
	}
	
	private void		GetApplyInputGasBrake()
	{
		// Speed, odometer and fuel are all updated here before input is read, so this frame's
		// torque decisions use this frame's speed and fuel.
		CalcSpeed ();
		AdvanceOdometer ();
		ConsumeGas ();

		// Brakes -- release all brakes if the hand brake or acceleration button isn't down
		if (!Input.GetButton ("Vertical") || !mbPlayerControlEnabled)
		{
			// Actually use the brakes here, with the motor off so it does not drive against them
			if (mbIsFrontWheelDrive)
			{
				mpWCollWheelFR.brakeTorque = mfBrakeTorque;
				mpWCollWheelFL.brakeTorque = mfBrakeTorque;
				mpWCollWheelFR.motorTorque = 0;
				mpWCollWheelFL.motorTorque = 0;
			}

			if (mbIsRearWheelDrive)
			{
				mpWCollWheelRR.brakeTorque = mfBrakeTorque;
				mpWCollWheelRL.brakeTorque = mfBrakeTorque;
				mpWCollWheelRR.motorTorque = 0;
				mpWCollWheelRL.motorTorque = 0;
			}
		}
		else
		{
			// release all brakes, as there's input to apply
			mpWCollWheelFR.brakeTorque = 0;
			mpWCollWheelFL.brakeTorque = 0;
			mpWCollWheelRR.brakeTorque = 0;
			mpWCollWheelRL.brakeTorque = 0;

			// apply gasoline to speed up
			float	fAxisVert = Input.GetAxis("Vertical");
			float	fTorque = mfMaxTorque * fAxisVert;  // apply torque to simulate acceleration
			
			// if the gas runs out, the gas consumption calc should sap the hp out of the car, then adjust the max allowed speed accordingly, the brakes are working
			float	fPctCurGasInTank = 1;
			// Below 0.1 gallons the car keeps 10% of its power and top speed, so it never fully
			// stalls. Between 0.1 and 1 gallon the power scales with the gallons left, for example
			// 0.5 gallons gives half torque and half top speed.
			if (mfCurGallonsGasInTank < 0.1f)
			{
				fPctCurGasInTank = 0.1f;
			}
			else if (mfCurGallonsGasInTank < 1)
			{
				fPctCurGasInTank = mfCurGallonsGasInTank;
			}
            
			// adjust max speed threshold based on remaining gas and weight of remaining gas
			float	fMaxForwardSpeed = mfMaxForwardSpeed * fPctCurGasInTank;
			float	fMaxReverseSpeed = mfMaxReverseSpeed * fPctCurGasInTank;
			fTorque *= fPctCurGasInTank;
			
			// check the speed limit, prevent acceleration if above limit
			if (mfCurrentSpeed > fMaxForwardSpeed || mfCurrentSpeed < -fMaxReverseSpeed)
			{
				// This cuts power only when over the limit; it adds no braking, so the car coasts
				// back under it.
				fTorque = 0;
			}
			
			// also look for an attempt to forcibly reverse the forward momentum of the car...then we need to use a foot brake torque
			bool	bIsBraking = false;
			float	fSpeedStopThreshold = 0.1f;  // don't use zero, since depending on input can be tricky to hit zero exactly
			// also *** forcing push cmd and current velocity are in conflict, so apply appropriate brake torque instead of applying acceleration torque
			if (
			    (mfCurrentSpeed > fSpeedStopThreshold && fAxisVert < -fSpeedStopThreshold)
			    || (mfCurrentSpeed < -fSpeedStopThreshold && fAxisVert > fSpeedStopThreshold)
			    )
			{
				bIsBraking = true;
			}
			
			// Actually apply the gas input...only if hand brake not on...
			if (!mbHandBrakeOn && !bIsBraking)
			{
				if (mbIsFrontWheelDrive)
				{
					mpWCollWheelFR.motorTorque = fTorque;
					mpWCollWheelFL.motorTorque = fTorque;
				}
				
				if (mbIsRearWheelDrive)
				{
					mpWCollWheelRR.motorTorque = fTorque;
					mpWCollWheelRL.motorTorque = fTorque;
				}
			}
			
			if (bIsBraking)
			{
				// The foot brake goes on all four wheels whatever the drive layout, and motor
				// torque is zeroed so the motor does not fight the brake.
				mpWCollWheelFR.brakeTorque = mfMaxFootBrakeTorque;
				mpWCollWheelFL.brakeTorque = mfMaxFootBrakeTorque;
				mpWCollWheelRR.brakeTorque = mfMaxFootBrakeTorque;
				mpWCollWheelRL.brakeTorque = mfMaxFootBrakeTorque;
				
				mpWCollWheelFR.motorTorque = 0;
				mpWCollWheelFL.motorTorque = 0;
				mpWCollWheelRR.motorTorque = 0;
				mpWCollWheelRL.motorTorque = 0;
			}
		}
	}

	private bool IsAllowedToPeelOut()
	{
		// Running below 1 gallon also disables the peel-out check.
		if (mfCurGallonsGasInTank < 1)
		{
			return false;  // your car is out of gas, you can't peel out
		}

		return true;
	}

	public bool IsPeelingOut(float fRPM)
	{	// turn off power for front wheel drive if peeling out (only involves front wheel drive vehicle types)
    	// this causes the front wheel RPM to exceed the jet speed gear ratio (our max speed calc) and thus the power should be shut down (engine revving without the wheels engaged)
		// !!! wheels don't lose power as soon as they exceed the Fast ratio for 4th gear (being a 5 gear transmission). They lose power the moment the front wheels
		//     are off the ground though (greater than 150rpm with wheels off the ground). Not sure how to represent that measure so just went with
		//     a peel out value of 150 (rpm) so things move faster and peel out is a possible measure (implementers change depending on desired game dynamics).

		if (!IsAllowedToPeelOut())
		{
			return false;
		}

		if (!mbPlayerControlEnabled)
		{
			return false;
		}
		
		// only for popping the wheel from neutral to accelerate in 1st gear and burning the tires (ala peel out)
		return (fRPM < mfPeelOutRPM && Input.GetAxis ("Vertical") > 0.0f);
	}
	
	private void GetApplyInputSteering()
	{
		// Steer speed = high - low etc
		
		// How quickly does the car turn? This allows for full turning at low speeds
		float	fSpeed = rigidbody.velocity.magnitude / mfLowestSteerAtSpeed;
		float	fSteerSpeedAngle = Mathf.Lerp (mfSteerSpeedAngleLow, mfSteerSpeedAngleHigh, fSpeed);
		
		// Steer right based on "Horizontal" input axis
		// (note that the car steering in Outrun is always at least partially applied so can turn at slower speeds (based on the controller's sensitivity definitions in the Unity Editor))
		if (mbPlayerControlEnabled)
		{
			fSteerSpeedAngle *= Input.GetAxis ("Horizontal");
		}
		else
		{
			// Cars that are not controlled have their wheels straightened every physics step.
			fSteerSpeedAngle *= 0.0f;
		}
		
		// Front or rear wheel steering
		if (mbIsFrontWheelSteering)
		{
			mpWCollWheelFR.steerAngle = fSteerSpeedAngle;
			mpWCollWheelFL.steerAngle = fSteerSpeedAngle;
		}
		
		if (mbIsRearWheelSteering)
		{
			// reverse steer for back wheels (car becomes more prone to spinning out, possibly like a harder to drive game mode?)
			mpWCollWheelRR.steerAngle = -fSteerSpeedAngle;
			// Rear wheels steer opposite to the input.
			mpWCollWheelRL.steerAngle = -fSteerSpeedAngle;
		}
	}
	
	private void GetApplyInputHandBrake()
	{
		// Actually apply the hand brake...if only we had one
		if (mbPlayerControlEnabled)
		{
			mbHandBrakeOn = Input.GetButton ("HandBrake");
		} else
		{
			mbHandBrakeOn = false;
		}
        
		bool bAllowSliding = false;  // finalize sliding based on gearbox or handbrake
        
		if (mbHandBrakeOn)
		{
			// This runs after GetApplyInputGasBrake in FixedUpdate, so the handbrake torque
			// overrides whatever the throttle path set this step.
			mpWCollWheelFR.brakeTorque = mfMaxHandBrakeTorque;
			mpWCollWheelFL.brakeTorque = mfMaxHandBrakeTorque;
			mpWCollWheelRR.brakeTorque = mfMaxHandBrakeTorque;
			mpWCollWheelRL.brakeTorque = mfMaxHandBrakeTorque;
			
			mpWCollWheelFR.motorTorque = 0;
			mpWCollWheelFL.motorTorque = 0;
			mpWCollWheelRR.motorTorque = 0;
			mpWCollWheelRL.motorTorque = 0;
			
			// Above 1 unit/s of speed, lower friction lets the car slide. At a standstill the
			// normal friction stays, so the handbrake simply holds the car.
			if (rigidbody.velocity.magnitude > 1)
			{
				bAllowSliding = true;
			}
		}
		
		if (bAllowSliding)
		{
			// set wheel friction stiffness lower, so the car slides around if mid-turn
			SetAllWheelFriction(mfDefaultForwardSlip, mfDefaultSidewaySlip);
		} else
		{
			// Called every physics step, so friction snaps back to the defaults as soon as the
			// handbrake is released.
			SetAllWheelFriction(mfDefaultForwardFriction, mfDefaultSidewayFriction);
		}
	}
	
	private void UpdateTailLights()
	{
		float fTolerance = 0.001f;
		float fAxisVert = 0;
		if (mbPlayerControlEnabled)
		{
			fAxisVert = Input.GetAxis ("Vertical");
		}
        
		// default light texture
		Texture tex = mpTexTailLightIdle;
		// The handbrake takes priority; after that, braking against the direction of motion lights
		// the brake texture and backing up lights the reverse texture.
		if (mbHandBrakeOn)
		{
			tex = mpTexTailLightBrake;
		}
		else if (mfCurrentSpeed > fTolerance)
		{
			// Moving forward -- stand on the gas pedal, keep idle tail light state..hit the brake and the tail light turns on
			if (fAxisVert < -fTolerance)
			{
				tex = mpTexTailLightBrake;
			}
		}
		else if (mfCurrentSpeed < -fTolerance)
		{
			if (fAxisVert > fTolerance)
			{
				tex = mpTexTailLightBrake;
			}
			else if (fAxisVert < -fTolerance)
			{
				tex = mpTexTailLightReverse;
			}
		}
		
		SetTailLightTexture(tex);
	}
	
	private void SetTailLightTexture( Texture pTexNew)
	{
		mpGObjTailLightObject.renderer.material.mainTexture = pTexNew;
	}
	
	private void UpdateEngineSound()
	{
		if (mpafGearRatios == null || mpafGearRatios.Length == 0)
		{
			return;  // no gears configured for this car
		}

		// find the gear that the car's normalized speed falls into
		uint	uLastGearIndex = (uint)(mpafGearRatios.Length <= 0 ? 0 : mpafGearRatios.Length - 1);
		// The gear is chosen by |speed| / mfMaxForwardSpeed, so reversing at the same speed picks
		// the same gear.
		float	fNormalizedSpeed = Mathf.Abs(mfCurrentSpeed / mfMaxForwardSpeed);
		uint	uCurGear = 0;
		// Stops at the first entry above the normalised speed. Speeds past the last entry stay in
		// the last gear, because the loop never tests it.
		for (uCurGear = 0; uCurGear < uLastGearIndex; uCurGear++)
		{
			if (mpafGearRatios[uCurGear] > fNormalizedSpeed)
			{
				break;
			}
		}

		// speed range of the current gear
		float	fGearLowSpeed = 0;
		float	fGearHighSpeed = 0;
		if (uCurGear == 0)
		{
			fGearLowSpeed = 0;
		}
		else
		{
			fGearLowSpeed = mpafGearRatios[uCurGear - 1];
		}
		fGearHighSpeed = mpafGearRatios[uCurGear];

		// quieter engine in the lowest gear, full volume above it
		if (fGearLowSpeed == 0)
		{
			// In first gear the volume runs from 0.5 to 1.5 across the band before the audio
			// source clamps it. This divides by the band width, so two equal neighbouring ratios
			// would divide by zero.
			audio.volume = (fNormalizedSpeed - fGearLowSpeed) / (fGearHighSpeed - fGearLowSpeed) + 0.5f;
		}
		else
		{
			audio.volume = 1;
		}

		// pitch rises within a gear, and a bit more with each higher gear
		audio.pitch = (fNormalizedSpeed - fGearLowSpeed) / (fGearHighSpeed - fGearLowSpeed) + uCurGear * 0.2f + 1;
	}
	
	void OnGUI()
	{
		if (!mbPlayerControlEnabled)
		{
			return;
		}
		
		
		// Drawing only on Repaint avoids doing the GUI draws again for the layout and input
		// events.
		if (Event.current.type.Equals(EventType.Repaint))
		{
			OnGUIDrawSpeedometer();
			OnGUIDrawGasGauge();
			
			OnGUIEngineTroubles ();
			OnGUIDrawOdometer ();
			OnGUIDrawCarName ();
			OnGUIDrawCompass ();
		}
	}
	private void OnGUIDrawCompass()
	{
		// Mini-map and compass code missing -- Industria needs this, but this prototype doesn't, so it's mostly left off
	}
	
	private void OnGUIDrawCarName()
	{
	}
	
	private void OnGUIEngineTroubles()
	{
	}
	
	private void OnGUIDrawOdometer()
	{
		// viable feature to consider, but again Industria needs it, this prototype doesn't, so left off
		// (this shows a counter of how many miles you travelled today, this week, this month and in a second the same for fuel)
	}


	private void InitDrawGasGauge()
	{
		// Fixed to false, so the layout in the else branch always runs.
		bool bRight = false;

		if (bRight)
		{
			//
			// Dash Pod at top right
			//
			
			int iCornerShimOffsetX = -50;
			int iCornerShimOffsetY = iCornerShimOffsetX;  // dynamic values accepted so note: didn't use constant "z"
			int iCornerShimOffsetZ = iCornerShimOffsetX;
			
			float fScale = 1;
			
			mRectDrawGasGauge.width = mpTex2dGasGaugeBG.width*fScale;
			mRectDrawGasGauge.height = mpTex2dGasGaugeBG.height*fScale;
			mRectDrawGasGauge.x = Screen.width - mRectDrawGasGauge.width + iCornerShimOffsetX;
			mRectDrawGasGauge.y = Screen.height - mRectDrawGasGauge.height + iCornerShimOffsetY;
			
			
			
			// position the needle pivot point to the needle's approximate middle
			float fPivotX = Screen.width + iCornerShimOffsetX - mpTex2dGasGaugeBG.width * fScale * 0.5f - mpTex2dGasNeedle.width * fScale * 0.5f;
			float fPivotY = Screen.height + iCornerShimOffsetZ - mpTex2dGasGaugeBG.height*fScale + mpTex2dGasNeedle.height * fScale * 0.01f;
			
			mvGasNeedlePivot.x = fPivotX + mpTex2dGasNeedle.width * fScale * 0.5f;
			mvGasNeedlePivot.y = fPivotY + mpTex2dGasNeedle.height * fScale * 0.95f;
			
			mRectDrawGasNeedle.width = mpTex2dGasNeedle.width * fScale;
			mRectDrawGasNeedle.height = mpTex2dGasNeedle.height * fScale;
			mRectDrawGasNeedle.x = fPivotX;
			mRectDrawGasNeedle.y = fPivotY;
		} else
		{
			//
			// Dash Pod at top left
			//
			int iCornerShimOffsetX = 50;
			int iCornerShimOffsetY = iCornerShimOffsetX;  // dynamic values accepted so note: didn't use constant "z"
			int iCornerShimOffsetZ = -iCornerShimOffsetX;
			
			float fScale = 1;
			
			mRectDrawGasGauge.width = mpTex2dGasGaugeBG.width*fScale;
			mRectDrawGasGauge.height = mpTex2dGasGaugeBG.height*fScale;
			mRectDrawGasGauge.x = 0 + iCornerShimOffsetY;
			mRectDrawGasGauge.y = Screen.height - mRectDrawGasGauge.height + iCornerShimOffsetZ;
			
			
			
			// position the needle pivot point to the needle's approximate middle
			float fPivotX = 0 + iCornerShimOffsetY + mpTex2dGasGaugeBG.width * fScale * 0.5f + mpTex2dGasNeedle.width * fScale * 0.5f;
			float fPivotY = Screen.height + iCornerShimOffsetZ - mpTex2dGasGaugeBG.height*fScale + mpTex2dGasNeedle.height * fScale * 0.01f;
			
			mvGasNeedlePivot.x = fPivotX + mpTex2dGasNeedle.width * fScale * 0.5f;
			mvGasNeedlePivot.y = fPivotY + mpTex2dGasNeedle.height * fScale * 0.95f;
			
			mRectDrawGasNeedle.width = mpTex2dGasNeedle.width * fScale;

			mRectDrawGasNeedle.height = mpTex2dGasNeedle.height * fScale;
			mRectDrawGasNeedle.x = fPivotX;
			mRectDrawGasNeedle.y = fPivotY;
		}
	}

	private void SetGasTankAsFull()
	{
		mfCurGallonsGasInTank = mfMaxGallonsGasInTank;
		mfCurFractionGasInTank = 100;
	}
	
	public bool	AddGasToTank(float fGallons)
	{
		// A fill that would reach or pass capacity sets the tank to exactly full and returns true.
		// Otherwise it adds the fill and returns false.
		if (mfCurGallonsGasInTank + fGallons < mfMaxGallonsGasInTank)
		{  // fill the nozzle will fit
			mfCurGallonsGasInTank += fGallons;
		} else
		{	// fill the nozzle would overfill the tank -- act like the gages are "maxed out"
			SetGasTankAsFull();
			return true;
		}
		return false;
	}
	
	private void	OnGUIDrawGasGauge()
	{
		// create a matrix to remember our draw mode
		Matrix4x4	matrix = GUI.matrix;
		
		// this draws the bg overlay on top of the dash
		GUI.DrawTexture(mRectDrawGasGauge, mpTex2dGasGaugeBG);
		
		// rotate the needle
		float	fAngle = 180.0f * mfCurGallonsGasInTank / mfMaxGallonsGasInTank - 90;  // indicate needle rotation between full and empty (-90 indicates "empty")
		// Rotates the GUI matrix used by later draws; the saved matrix is restored afterwards so
		// the rotation stays on the needle.
		GUIUtility.RotateAroundPivot(fAngle, mvGasNeedlePivot);
		GUI.DrawTexture(mRectDrawGasNeedle, mpTex2dGasNeedle);
		
		// restore our original drawing mode
		GUI.matrix = matrix;
	}

	private void InitDrawSpeedometer()
	{
		// this goes at the bottom right
		int iCornerShimOffsetX = -50;
		int iCornerShimOffsetY = iCornerShimOffsetX;  // dynamic values accepted so note: didn't use constant "z"
		int iCornerShimOffsetZ = iCornerShimOffsetX;
		
		// The speedometer is drawn at twice its texture size; the pivot and needle rect use the
		// same scale so they stay aligned.
		float fScale = 2;
		
		mRectDrawSpeedometer.width = mpTex2dSpeedometerBG.width*fScale;
		mRectDrawSpeedometer.height = mpTex2dSpeedometerBG.height*fScale;
		mRectDrawSpeedometer.x = Screen.width - mRectDrawSpeedometer.width + iCornerShimOffsetX;
		mRectDrawSpeedometer.y = Screen.height - mRectDrawSpeedometer.height + iCornerShimOffsetY;
		
		
		
		// position the needle pivot point to the needle's approximate middle
		float fPivotX = Screen.width + iCornerShimOffsetX - mpTex2dSpeedometerBG.width * fScale * 0.5f - mpTex2dSpeedometerNeedle.width * fScale * 0.5f;
		float fPivotY = Screen.height + iCornerShimOffsetZ - mpTex2dSpeedometerBG.height*fScale + mpTex2dSpeedometerNeedle.height * fScale * 0.01f;
		
		mvSpeedNeedlePivot.x = fPivotX + mpTex2dSpeedometerNeedle.width * fScale * 0.5f;
		mvSpeedNeedlePivot.y = fPivotY + mpTex2dSpeedometerNeedle.height * fScale * 0.95f;
		
		mRectDrawSpeedNeedle.width = mpTex2dSpeedometerNeedle.width * fScale;
		mRectDrawSpeedNeedle.height = mpTex2dSpeedometerNeedle.height * fScale;
		mRectDrawSpeedNeedle.x = fPivotX;
		mRectDrawSpeedNeedle.y = fPivotY;
	}
	
	// Draw the speedometer
	private void	OnGUIDrawSpeedometer()
	{
		// create a matrix to remember our draw mode
		Matrix4x4		matrix = GUI.matrix;
		
		// this draws the bg overlay on top of the dash
		GUI.DrawTexture(mRectDrawSpeedometer, mpTex2dSpeedometerBG);
		
		// rotate the needle and draw it
		float fAngle = 180.0f * Mathf.Abs(mfCurrentSpeed) / mfMaxSpeedometerValue - 90;  // indicate needle rotation between full and empty (-90 indicates "empty")
		GUIUtility.RotateAroundPivot(fAngle, mvSpeedNeedlePivot);
		GUI.DrawTexture(mRectDrawSpeedNeedle, mpTex2dSpeedometerNeedle);
		
		// restore the original draw mode (probably not needed, but because I said so)
		GUI.matrix = matrix;
	}

	
	private void OnCollisionEnter(Collision pCollOther)
	{
		// Impacts during the first settle onto the ground, or right after a reset, produce no
		// sparks or sound.
		if (mbCarHasNeverTouchedGround)
		{
			return;  // the car is just settling onto its wheels, don't spawn static objects or such
		}

		// Spawn collision effects
		if (
		    (pCollOther.transform != transform) // don't collide with ourselves
		    && (pCollOther.contacts.Length > 0)
		)
		{
			for (int iIter=0; iIter<pCollOther.contacts.Length; iIter++)
			{
				// One spark and one sound are spawned per contact point, so a single collision
				// with several contacts creates several of each.
				Instantiate(mpGObjSpark, pCollOther.contacts[iIter].point, Quaternion.identity);

				GameObject pGObj = Instantiate(mpGObjCollSound, pCollOther.contacts[iIter].point, Quaternion.identity) as GameObject;
				// The sound object is parented to this car, so it travels with the car.
				pGObj.transform.parent = this.transform;  // in case of aligning this "listener bound to collider" with moving targets, but I don't think it matters in this game at this time
			}
		}
	}
}
