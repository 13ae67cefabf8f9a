/*
 * Builds a scene in the Host's object list, with three cars, a camera, three text lines, three
 * pickups and a refuel station, then drives it from lines typed on standard input. Run splits each
 * line into a command and an optional trailing count. It turns the command into queued trigger or
 * collision messages, a new screen size or held virtual inputs, and runs frames through
 * Host.RunFrame. It then returns Status, a one-line summary of the followed car, the text lines
 * and the textures drawn. The Host's lists and input are static, so the constructor empties them
 * first and everything else assumes it has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the scene a player would load, with the values its editor would hold, and
/// runs it through the stand-in's frames from commands typed one a line.
/// </summary>
public class Game
{
	public CarController[] mapCarCtrls = new CarController[3];
	public CarCamera mpCarCamera;
	public GUIText mpGTextControls;
	public GUIText mpGTextDetails;
	public GUIText mpGTextScore;
	public GameObject[] mapGObjPickups = new GameObject[3];
	public GameObject mpGObjStation;
	public GameObject mpGObjSpark;
	public GameObject mpGObjCollSound;
	public GameObject mpGObjSkidSound;
	/// <summary>
	/// One material shared by the skid component of every wheel on every car.
	/// </summary>
	private Material mpMatSkid = new Material();

	// the keys, as OnScreenControls tells them, and the virtual input each one moves
	private static Dictionary<string, KeyValuePair<string, float>> mapKeys = new Dictionary<string, KeyValuePair<string, float>>
	{
		{"up", new KeyValuePair<string, float>("Vertical", 1)},
		{"down", new KeyValuePair<string, float>("Vertical", -1)},
		{"left", new KeyValuePair<string, float>("Horizontal", -1)},
		{"right", new KeyValuePair<string, float>("Horizontal", 1)},
		{"space", new KeyValuePair<string, float>("HandBrake", 1)},
		{"tab", new KeyValuePair<string, float>("Switch", 1)},
		{"r", new KeyValuePair<string, float>("Reset", 1)},
	};

	public Game()
	{
		// Clears the shared static state, so a second Game starts at frame 0 with no leftover
		// objects, messages or held inputs.
		Host.Empty();
		Host.SetScreen(800, 600);
		Host.mpCollGround = new GameObject("Ground").AddComponent<Collider>();

		mpGObjSpark = MakePrefab("Spark");
		mpGObjCollSound = MakePrefab("CollSound");
		mpGObjSkidSound = MakePrefab("SkidSound");
		mpMatSkid.name = "SkidMark";

		// the camera comes before the cars, so a car switched to lays out its HUD in the same frame
		GameObject pGObjCamera = new GameObject("Camera");
		pGObjCamera.AddComponent<Camera>();
		mpCarCamera = pGObjCamera.AddComponent<CarCamera>();
		// The camera gets this very array while it is still empty, so it sees the cars MakeCar
		// puts into it below.
		mpCarCamera.maCarCtrlPossibleTargets = mapCarCtrls;

		mapCarCtrls[0] = MakeCar(1, -4, false, false, 0, new float[] {0.2f, 0.4f, 0.6f, 0.8f, 1.0f}, "rear-wheel drive, front steering");
		mapCarCtrls[1] = MakeCar(2, 0, true, false, 0, new float[0], "front-wheel drive, front steering");
		mapCarCtrls[2] = MakeCar(3, 4, false, true, 90, new float[0], "rear-wheel drive, four-wheel steering");
		// Only the first car starts under player control.
		mapCarCtrls[0].mbPlayerControlEnabled = true;

		mpGTextControls = MakeText("Controls");
		mpGTextControls.gameObject.AddComponent<OnScreenControls>();
		mpGTextDetails = MakeText("Details");
		mpCarCamera.mpOnScreenCarDetails = mpGTextDetails.gameObject.AddComponent<OnScreenCarDetails>();
		mpCarCamera.mpOnScreenCarDetails.mpCarCamera = mpCarCamera;
		mpGTextScore = MakeText("Score");
		// The score line is tied to the first car whichever car the camera follows.
		mpGTextScore.gameObject.AddComponent<GUIScore>().mpCarCtrl = mapCarCtrls[0];

		for (int iPickup = 0; iPickup < 3; iPickup++)
		{
			mapGObjPickups[iPickup] = new GameObject("Pickup" + (iPickup + 1));
			// Pickups 0 and 1 sit at (-4, 1, 20) and (-4, 1, 40), ahead of the first car at x =
			// -4, and pickup 2 sits at (0, 1, 60) ahead of the second car, matching the owner
			// chosen on the next line.
			mapGObjPickups[iPickup].transform.position = new Vector3(iPickup < 2 ? -4 : 0, 1, 20 + 20 * iPickup);
			mapGObjPickups[iPickup].AddComponent<Collider>();
			mapGObjPickups[iPickup].AddComponent<CollectablePickup>().mpCarCtrl = mapCarCtrls[iPickup < 2 ? 0 : 1];
		}

		mpGObjStation = new GameObject("Station");
		mpGObjStation.transform.position = new Vector3(0, 0, -10);
		mpGObjStation.AddComponent<Collider>();
		mpGObjStation.AddComponent<RefuelTrigger>();
	}

	/// <summary>
	/// Removes the object from the running scene, so it gets no messages and only its Instantiate
	/// copies run.
	/// </summary>
	private GameObject MakePrefab(string sName)
	{
		GameObject pGObj = new GameObject(sName);
		pGObj.AddComponent<SkidDestoryTimer>();
		Host.KeepOut(pGObj);
		return pGObj;
	}

	private GUIText MakeText(string sName)
	{
		return new GameObject(sName).AddComponent<GUIText>();
	}

	/// <summary>
	/// The offset is added to the parent's world position before parenting, so parts made before
	/// the car is moved and turned end up laid out around the origin.
	/// </summary>
	private GameObject MakeChild(GameObject pGObjParent, string sName, float fX, float fY, float fZ)
	{
		GameObject pGObj = new GameObject(sName);
		pGObj.transform.position = pGObjParent.transform.position + new Vector3(fX, fY, fZ);
		pGObj.transform.parent = pGObjParent.transform;
		return pGObj;
	}

	/// <summary>
	/// The fTurn value is a yaw in degrees (the third car faces 90). An empty afGearRatios is
	/// passed for two of the cars.
	/// </summary>
	private CarController MakeCar(int iNum, float fX, bool bFrontDrive, bool bRearSteer, float fTurn, float[] afGearRatios, string sLayout)
	{
		GameObject pGObjCar = new GameObject("Car" + iNum);
		pGObjCar.AddComponent<Rigidbody>();
		pGObjCar.AddComponent<AudioSource>();
		CarController pCarCtrl = pGObjCar.AddComponent<CarController>();
		pCarCtrl.mbIsFrontWheelDrive = bFrontDrive;
		// Exactly one of the two drive flags is set.
		pCarCtrl.mbIsRearWheelDrive = !bFrontDrive;
		pCarCtrl.mbIsRearWheelSteering = bRearSteer;
		pCarCtrl.mpafGearRatios = afGearRatios;
		pCarCtrl.msOnScreenDetails = "Car " + iNum + ": " + sLayout;

		pCarCtrl.mptCenterOfMass = MakeChild(pGObjCar, "CenterOfMass", 0, 0.3f, 0).transform;
		// Wheel centres sit at y = 0.3 on a car at y = 0. This is within radius 0.3 plus
		// suspension 0.2, so GetGroundHit reports ground contact.
		pCarCtrl.mpWCollWheelFL = MakeWheel(pCarCtrl, "FL", -0.8f, 1.3f, bFrontDrive);
		pCarCtrl.mpWCollWheelFR = MakeWheel(pCarCtrl, "FR", 0.8f, 1.3f, bFrontDrive);
		// The rear wheels count as drive wheels for skidding when the car is rear-driven.
		pCarCtrl.mpWCollWheelRL = MakeWheel(pCarCtrl, "RL", -0.8f, -1.3f, !bFrontDrive);
		pCarCtrl.mpWCollWheelRR = MakeWheel(pCarCtrl, "RR", 0.8f, -1.3f, !bFrontDrive);
		pCarCtrl.mptWheelFL = MakeChild(pGObjCar, "WheelFL", -0.8f, 0.3f, 1.3f).transform;
		pCarCtrl.mptWheelFR = MakeChild(pGObjCar, "WheelFR", 0.8f, 0.3f, 1.3f).transform;
		pCarCtrl.mptWheelRL = MakeChild(pGObjCar, "WheelRL", -0.8f, 0.3f, -1.3f).transform;
		pCarCtrl.mptWheelRR = MakeChild(pGObjCar, "WheelRR", 0.8f, 0.3f, -1.3f).transform;

		pCarCtrl.mpGObjTailLightObject = MakeChild(pGObjCar, "TailLight", 0, 0.6f, -2);
		pCarCtrl.mpGObjTailLightObject.AddComponent<MeshRenderer>().material = new Material();
		pCarCtrl.mpTexTailLightIdle = MakeTexture("TailLightIdle", 32, 16);
		pCarCtrl.mpTexTailLightBrake = MakeTexture("TailLightBrake", 32, 16);
		pCarCtrl.mpTexTailLightReverse = MakeTexture("TailLightReverse", 32, 16);
		pCarCtrl.mpTex2dSpeedometerBG = MakeTexture("Speedometer", 128, 128);
		pCarCtrl.mpTex2dSpeedometerNeedle = MakeTexture("SpeedNeedle", 8, 64);
		pCarCtrl.mpTex2dGasGaugeBG = MakeTexture("GasGauge", 128, 64);
		pCarCtrl.mpTex2dGasNeedle = MakeTexture("GasNeedle", 8, 48);
		pCarCtrl.mpGObjSpark = mpGObjSpark;
		pCarCtrl.mpGObjCollSound = mpGObjCollSound;

		// the parts are laid out round the origin, then the car goes to its place with them
		pGObjCar.transform.position = new Vector3(fX, 0, 0);
		pGObjCar.transform.rotation = Quaternion.Euler(0, fTurn, 0);
		return pCarCtrl;
	}

	private WheelCollider MakeWheel(CarController pCarCtrl, string sName, float fX, float fZ, bool bDriveWheel)
	{
		GameObject pGObj = MakeChild(pCarCtrl.gameObject, "WColl" + sName, fX, 0.3f, fZ);
		WheelCollider pWColl = pGObj.AddComponent<WheelCollider>();
		pWColl.radius = 0.3f;
		pWColl.suspensionDistance = 0.2f;
		SkidWheelCollider pSkid = pGObj.AddComponent<SkidWheelCollider>();
		pSkid.mpCarController = pCarCtrl;
		pSkid.mbIsDriveWheel = bDriveWheel;
		pSkid.mpGObjSkidSound = mpGObjSkidSound;
		pSkid.mpMatSkid = mpMatSkid;
		pSkid.mpGObjEmitSmoke = MakeChild(pGObj, "Smoke", 0, 0, 0);
		pSkid.mpGObjEmitSmoke.AddComponent<ParticleEmitter>();
		return pWColl;
	}

	private Texture2D MakeTexture(string sName, int iWidth, int iHeight)
	{
		// blank placeholder art
		Texture2D pTex = new Texture2D(iWidth, iHeight);
		pTex.name = sName;
		return pTex;
	}

	public CarController FollowedCar() { return mpCarCamera.GetCurTargetCarController(); }

	/// <summary>
	/// Always in the order FL, FR, RL, RR.
	/// </summary>
	public WheelCollider[] Wheels(CarController pCar) { return new WheelCollider[] {pCar.mpWCollWheelFL, pCar.mpWCollWheelFR, pCar.mpWCollWheelRL, pCar.mpWCollWheelRR}; }

	public string TailLight(CarController pCar) { return pCar.mpGObjTailLightObject.renderer.material.mainTexture.name; }

	// how many objects of that name the scene holds
	public int Count(string sName) { return Host.mapGObjs.FindAll(p => p.name == sName).Count; }

	public void Frames(int iNum)
	{
		for (int iFrame = 0; iFrame < iNum; iFrame++)
		{
			Host.RunFrame();
		}
	}

	// runs one typed command and tells what the screen shows after it
	public string Run(string sLine)
	{
		// A trailing integer is the count. "up left 30" gives the words up and left with 30, and
		// "screen 1024 768" gives screen and 1024 with 768 as the height.
		List<string> asWords = new List<string>(sLine.Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries));
		int iNum = 1;
		bool bCounted = asWords.Count > 0 && int.TryParse(asWords[asWords.Count - 1], out iNum);
		if (bCounted)
		{
			asWords.RemoveAt(asWords.Count - 1);
		}
		else
		{
			iNum = 1;
		}
		string sCommand = string.Join(" ", asWords);
		CarController pCar = FollowedCar();
		int iWidth;

		// A count outside 1..3 fails here and falls through to the key branch, where "pickup" is
		// not a key, so the line is reported unknown.
		if (sCommand == "pickup" && iNum >= 1 && iNum <= mapGObjPickups.Length)
		{
			// the car drives through it: one of its wheels touches it
			Host.Queue(mapGObjPickups[iNum - 1], "OnTriggerEnter", pCar.mpWCollWheelFL);
			Frames(1);
		}
		else if (sCommand == "station")
		{
			for (int iFrame = 0; iFrame < iNum; iFrame++)
			{
				foreach (WheelCollider pWheel in Wheels(pCar))
				{
					// Queued again every frame, because each RunFrame consumes the whole queue.
					// Each frame gets four stays, one per wheel.
					Host.Queue(mpGObjStation, "OnTriggerStay", pWheel);
				}
				Frames(1);
			}
		}
		else if (sCommand == "crash" && !bCounted)
		{
			// a wall at the car's front, touched at two points
			Collision pColl = new Collision();
			pColl.contacts = new ContactPoint[2];
			// Points 0.5 m either side of centre, 0.5 m up and 2 m ahead, rotated by the car's
			// turn. For the third car, turned 90 degrees, "ahead" is +x.
			pColl.contacts[0].point = pCar.transform.position + pCar.transform.rotation * new Vector3(-0.5f, 0.5f, 2);
			pColl.contacts[1].point = pCar.transform.position + pCar.transform.rotation * new Vector3(0.5f, 0.5f, 2);
			Host.Queue(pCar.gameObject, "OnCollisionEnter", pColl);
			Frames(1);
		}
		else if (asWords.Count == 2 && asWords[0] == "screen" && int.TryParse(asWords[1], out iWidth))
		{
			Host.SetScreen(iWidth, iNum);
			Frames(1);
		}
		else if ((asWords.Count > 0 || bCounted) && asWords.TrueForAll(mapKeys.ContainsKey))
		{
			HoldKeys(asWords, iNum);
		}
		else
		{
			return "unknown: " + sLine;
		}
		return Status();
	}

	private void HoldKeys(List<string> asKeys, int iNum)
	{
		// Values for the same axis add up: "left right" holds Horizontal at 0, and "up up" holds
		// Vertical at 2.
		Dictionary<string, float> mapHeld = new Dictionary<string, float>();
		foreach (string sKey in asKeys)
		{
			KeyValuePair<string, float> pInput = mapKeys[sKey];
			float fValue;
			mapHeld.TryGetValue(pInput.Key, out fValue);
			mapHeld[pInput.Key] = fValue + pInput.Value;
		}
		foreach (KeyValuePair<string, float> pInput in mapHeld)
		{
			Host.SetInput(pInput.Key, pInput.Value);
		}
		Frames(iNum);
		// The release frame lets Input.GetButtonUp see the key as held last frame and not held
		// now. A bare count holds nothing and so releases nothing.
		if (asKeys.Count > 0)
		{
			// let go, and one frame sees it
			foreach (string sName in mapHeld.Keys)
			{
				Host.SetInput(sName, 0);
			}
			Frames(1);
		}
	}

	public string Status()
	{
		CarController pCar = FollowedCar();
		// Lists only what the last Repaint drew, each with its GUI turn. Invariant culture keeps a
		// dot as the decimal mark.
		List<string> asDrawn = Host.mapDrawn.ConvertAll(p => p.mpTexture.name + "@" + p.mfTurn.ToString("F2", CultureInfo.InvariantCulture));
		return string.Format(CultureInfo.InvariantCulture,
			"frame={0} car={1} z={2:F2} speed={3:F2} odo={4:F2} fuel={5:F3} tail={6} pitch={7:F2} fov={8:F2} marks={9} sparks={10} score=\"{11}\" details=\"{12}\" hud={13}",
			Host.miFrameCount, pCar.name, pCar.transform.position.z, pCar.mfCurrentSpeed,
			pCar.miCurOdometerWholeNumber + pCar.mfCurOdometerFraction / 100.0, pCar.mfCurGallonsGasInTank,
			TailLight(pCar), pCar.audio.pitch,
			mpCarCamera.camera.fieldOfView, Count("Mark"), Count(mpGObjSpark.name + "(Clone)"), mpGTextScore.text, mpGTextDetails.text, string.Join(",", asDrawn));
	}

	public static void Main()
	{
		Game pGame = new Game();
		// One frame first, so every behaviour has had Start before its text is printed.
		pGame.Frames(1);
		Console.WriteLine(pGame.mpGTextControls.text);
		string sLine;
		// Runs until standard input ends.
		while ((sLine = Console.ReadLine()) != null)
		{
			Console.WriteLine(pGame.Run(sLine));
		}
	}
}
