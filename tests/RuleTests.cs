/*
 * Pins down the branches behind the player actions: power cuts, braking against the motion,
 * odometer carry, refuel limits, steering at speed and rear steer, tail light order, gear pitch,
 * centre of mass, fall respawn, suspension, settling, car switching, camera turning, pickup
 * filtering, HUD layout and timed cleanup. Most tests change one field of the first car, run
 * frames, and compare with a number worked from that field. Two tests build a new Game, so the
 * base class's first frame has not yet run on that scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on, grouped by the part they belong to.
/// </summary>
public class RuleTests : SceneTest
{
	[Fact]
	public void PowerIsCutUnderOneAndUnderATenthOfAGallonAndAtTheSpeedCap()
	{
		// At half a gallon the torque is 20, half of the full 40, and the car does not peel out.
		mpCar.mfCurGallonsGasInTank = 0.5f;
		Hold("Vertical", 1, 1);
		Assert.Equal(20, mpCar.mpWCollWheelRL.motorTorque, 3);
		Assert.False(mpCar.IsPeelingOut(0));
		// At 0.05 gallons the torque is 4, a tenth of the full 40.
		mpCar.mfCurGallonsGasInTank = 0.05f;
		Hold("Vertical", 1, 1);
		Assert.Equal(4, mpCar.mpWCollWheelRL.motorTorque, 3);
		mpCar.mfCurGallonsGasInTank = 5;
		Assert.True(mpCar.IsPeelingOut(0));
		// With the cap at 5, speed settles between 5 and 5.3 and the motor torque is cut to zero.
		mpCar.mfMaxForwardSpeed = 5;
		Hold("Vertical", 1, 100);
		Assert.InRange(mpCar.mfCurrentSpeed, 5, 5.3f);
		Assert.Equal(0, mpCar.mpWCollWheelRL.motorTorque);
	}

	[Fact]
	public void FootBrakeWorksAgainstTheMotionBothWays()
	{
		Hold("Vertical", 1, 50);
		// Reverse input while moving forward brakes all four wheels at 75 instead of driving.
		Hold("Vertical", -1, 1);
		foreach (WheelCollider pWheel in mpGame.Wheels(mpCar))
		{
			Assert.Equal(75, pWheel.brakeTorque);
			Assert.Equal(0, pWheel.motorTorque);
		}
		// Reverse speed is capped at 3, and forward input while backing up also brakes at 75,
		// front wheels included.
		mpCar.mfMaxReverseSpeed = 3;
		Hold("Vertical", -1, 200);
		Assert.InRange(mpCar.mfCurrentSpeed, -3.3f, -3);
		Hold("Vertical", 1, 1);
		Assert.Equal(75, mpCar.mpWCollWheelFL.brakeTorque);
	}

	[Fact]
	public void OdometerCarriesAWholeMilePast100()
	{
		// From 99.99 the fraction passes 100, one whole mile is added, and the fraction drops back
		// to between 0 and 1.
		mpCar.mfCurOdometerFraction = 99.99f;
		Hold("Vertical", 1, 30);
		Assert.Equal(54322, mpCar.miCurOdometerWholeNumber);
		Assert.InRange(mpCar.mfCurOdometerFraction, 0, 1);
	}

	[Fact]
	public void RefuelFillsToCapacityAndGivesNothingWhileMoving()
	{
		// Refuelling stops at 12 gallons, which the percentage reads as 100.
		mpCar.mfCurGallonsGasInTank = 11.999f;
		mpGame.Run("station 1");
		Assert.Equal(12, mpCar.mfCurGallonsGasInTank);
		Assert.Equal(100, mpCar.mfCurFractionGasInTank);

		mpCar.mfCurGallonsGasInTank = 5;
		Hold("Vertical", 1, 20);
		// A station trigger during a moving frame must not add fuel.
		Host.Queue(mpGame.mpGObjStation, "OnTriggerStay", mpCar.mpWCollWheelFL);
		mpGame.Frames(1);
		Assert.True(mpCar.mfCurGallonsGasInTank <= 5);
	}

	[Fact]
	public void SteeringIsLessAtSpeedAndRearWheelsTurnTheOtherWay()
	{
		Hold("Vertical", 1, 100);
		float fSpeed = mpCar.rigidbody.velocity.magnitude;
		Hold("Horizontal", 1, 1);
		// Steering falls from 10 toward 1 as speed nears 50: speed 25 gives 10 - 9 * 0.5 = 5.5.
		Assert.Equal(10 + (1 - 10) * fSpeed / 50, mpCar.mpWCollWheelFL.steerAngle, 3);

		Host.SetInput("Horizontal", 0);
		mpGame.Run("tab tab");
		mpGame.Run("tab");
		// Car 3 steers its rear wheels opposite to the front.
		CarController pCar3 = mpGame.mapCarCtrls[2];
		Hold("Horizontal", 1, 1);
		Assert.Equal(10, pCar3.mpWCollWheelFL.steerAngle);
		Assert.Equal(-10, pCar3.mpWCollWheelRL.steerAngle);
		Assert.Equal(-10, pCar3.mpWCollWheelRR.steerAngle);
	}

	[Fact]
	public void TailLightHandBrakeComesFirstThenBrakingAgainstTheMotion()
	{
		Hold("Vertical", -1, 20);
		// The hand brake outranks the reverse light.
		Hold("HandBrake", 1, 1);
		Assert.Equal("TailLightBrake", mpGame.TailLight(mpCar));
		Host.SetInput("HandBrake", 0);
		Hold("Vertical", -1, 20);
		// Forward input while moving backward lights the brake, and so does reverse input while
		// moving forward; steady forward driving is idle.
		Hold("Vertical", 1, 1);
		Assert.Equal("TailLightBrake", mpGame.TailLight(mpCar));
		Hold("Vertical", 1, 100);
		Assert.Equal("TailLightIdle", mpGame.TailLight(mpCar));
		Hold("Vertical", -1, 1);
		Assert.Equal("TailLightBrake", mpGame.TailLight(mpCar));
	}

	[Fact]
	public void EngineStaysInTheLastGearPastItsRatioAndACarWithNoGearsIsLeftAlone()
	{
		// With ratios 0.05 and 0.1, the expected pitch follows the first ratio past its range:
		// speed 30 gives (0.2 - 0.05) / 0.05 + 1.2 = 4.2, with volume held at 1.
		mpCar.mpafGearRatios = new float[] {0.05f, 0.1f};
		Hold("Vertical", 1, 100);
		Assert.Equal((mpCar.mfCurrentSpeed / 150 - 0.05f) / 0.05f + 1.2f, mpCar.audio.pitch, 3);
		Assert.Equal(1, mpCar.audio.volume);

		Host.SetInput("Vertical", 0);
		mpGame.Run("tab tab");
		Hold("Vertical", 1, 100);
		// The second car's pitch stays at 1 under full throttle.
		Assert.Equal(1, mpGame.mapCarCtrls[1].audio.pitch);
	}

	[Fact]
	public void CentreOfMassIsTheMarkersHeightInTheCarsOwnSpace()
	{
		mpGame = new Game();
		// The car is moved before its first frame, yet the centre of mass is still 0.3 in its own
		// space.
		mpGame.mapCarCtrls[0].transform.position = new Vector3(-4, 10, 0);
		mpGame.Frames(1);
		Assert.Equal(0.3f, mpGame.mapCarCtrls[0].rigidbody.centerOfMass.y, 4);
	}

	[Fact]
	public void DroppingBelowMinus50RespawnsAtTheSpawnPose()
	{
		// Falling below -50 puts the car back at (-4, 0, 0).
		mpCar.transform.position = new Vector3(-4, -60, 30);
		mpGame.Frames(1);
		Assert.Equal(new Vector3(-4, 0, 0), mpCar.transform.position);
	}

	[Fact]
	public void WheelsHangAtTheSuspensionDistanceOffTheGround()
	{
		mpCar.transform.position = new Vector3(-4, 5, 0);
		mpGame.Frames(1);
		// Lifted to height 5, the rear-right wheel hangs at 5.1.
		Assert.Equal(5.1f, mpCar.mptWheelRR.position.y, 4);
	}

	[Fact]
	public void NoCollisionEffectsWhileSettling()
	{
		mpGame = new Game();
		// On a new Game and right after a respawn, the first crash gives no sparks; only the
		// second one does.
		mpGame.Run("crash");
		Assert.Equal(0, mpGame.Count("Spark(Clone)"));
		mpGame.Run("r");
		mpGame.Run("crash");
		Assert.Equal(0, mpGame.Count("Spark(Clone)"));
		mpGame.Run("crash");
		Assert.Equal(2, mpGame.Count("Spark(Clone)"));
	}

	[Fact]
	public void TabWrapsPastTheLastCarAndTheCameraEasesToTheNewCar()
	{
		mpGame.Run("tab tab");
		mpGame.Run("tab");
		Assert.Same(mpGame.mapCarCtrls[2], mpGame.FollowedCar());
		// The camera's yaw lies strictly between 1 and 89 just after the switch, so it has not yet
		// turned fully to the new car.
		Assert.InRange(mpGame.mpCarCamera.transform.eulerAngles.y, 1, 89);
		mpGame.Run("tab");
		Assert.Same(mpCar, mpGame.FollowedCar());
		Assert.True(mpCar.mbPlayerControlEnabled);
		Assert.False(mpGame.mapCarCtrls[2].mbPlayerControlEnabled);
	}

	[Fact]
	public void CameraTurnsRoundWhenTheCarBacksUp()
	{
		Hold("Vertical", -1, 150);
		// After backing up for 150 frames, the camera yaw lies within 30 degrees of 180.
		Assert.InRange(mpGame.mpCarCamera.transform.eulerAngles.y, 150, 210);
	}

	[Fact]
	public void PickupIgnoresAnotherCarAndWhatIsNoCar()
	{
		// A trigger from the ground and a pickup by a car not under control both leave the score
		// and the object unchanged.
		Host.Queue(mpGame.mapGObjPickups[0], "OnTriggerEnter", Host.mpCollGround);
		mpGame.Run("tab");
		mpGame.Run("pickup 1");
		Assert.Equal("0/2", mpGame.mpGTextScore.text);
		Assert.True(mpGame.mapGObjPickups[0]);
	}

	[Fact]
	public void HUDIsLaidOutAgainOnANewScreenSizeAndForACarSwitchedTo()
	{
		// The HUD sits 256 plus 50 in from the right and bottom: 800 gives 494, 1024 gives 718 and
		// 768 gives 462.
		Assert.Equal(800 - 256 - 50, Host.mapDrawn[0].mRect.x);
		mpGame.Run("screen 1024 768");
		Assert.Equal(1024 - 256 - 50, Host.mapDrawn[0].mRect.x);
		Assert.Equal(768 - 256 - 50, Host.mapDrawn[0].mRect.y);
		mpGame.Run("tab");
		// The switch redraws the same four items at the new layout.
		Assert.Equal(4, Host.mapDrawn.Count);
		Assert.Equal(1024 - 256 - 50, Host.mapDrawn[0].mRect.x);
	}

	[Fact]
	public void SkidMarksJoinTheLastQuad()
	{
		Hold("Vertical", 1, 2);
		// marks come a wheel at a time: rear left, rear right, then rear left again
		List<Vector3[]> apVerts = Host.mapGObjs.Where(p => p.name == "Mark").Select(p => p.GetComponent<MeshFilter>().mesh.vertices).ToList();
		// The third mark starts where the first ended, its corners 0 and 1 matching the first
		// mark's 3 and 2.
		Assert.Equal(apVerts[0][3], apVerts[2][0]);
		Assert.Equal(apVerts[0][2], apVerts[2][1]);
	}

	[Fact]
	public void SparksGoAfterTheirDelayAndMarksAfter20Seconds()
	{
		mpGame.Run("crash");
		Hold("Vertical", 1, 1);
		Mesh pMesh = Host.mapGObjs.First(p => p.name == "Mark").GetComponent<MeshFilter>().mesh;
		Host.SetInput("Vertical", 0);
		mpGame.Frames(95);
		// Sparks remain after 95 frames and are gone 10 frames later; the two marks from the one
		// throttle frame last until the final 20 frames.
		Assert.Equal(2, mpGame.Count("Spark(Clone)"));
		mpGame.Frames(10);
		Assert.Equal(0, mpGame.Count("Spark(Clone)"));
		mpGame.Frames(880);
		Assert.Equal(2, mpGame.Count("Mark"));
		mpGame.Frames(20);
		Assert.Equal(0, mpGame.Count("Mark"));
		// the mark's mesh goes with it
		Assert.False(pMesh);
	}
}
