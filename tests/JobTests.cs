/*
 * Checks one player action per test on a fresh scene from the base class, which has already run
 * one frame and holds the first car. Each test drives that car through Hold, which sets an input
 * and advances frames, or through a scripted Game.Run command. It then asserts on wheel torques,
 * steering, fuel, the HUD draw list, lights, sound, the camera and spawned objects. Inputs set by
 * Hold stay set into later calls until changed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test for each thing a player does, each on the start's own scene.
/// </summary>
public class JobTests : SceneTest
{
	[Fact]
	public void Drive()
	{
		// Full throttle for 100 frames gives 40 of motor torque on the two rear wheels and no
		// brake torque.
		Hold("Vertical", 1, 100);
		Assert.True(mpCar.mfCurrentSpeed > 20);
		Assert.Equal(40, mpCar.mpWCollWheelRL.motorTorque);
		Assert.Equal(40, mpCar.mpWCollWheelRR.motorTorque);
		Assert.Equal(0, mpCar.mpWCollWheelRL.brakeTorque + mpCar.mpWCollWheelFL.brakeTorque);
		// With the throttle back at zero for one frame, the rear wheels get 60 of brake torque and
		// lose their motor torque.
		Hold("Vertical", 0, 1);
		Assert.Equal(60, mpCar.mpWCollWheelRL.brakeTorque);
		Assert.Equal(60, mpCar.mpWCollWheelRR.brakeTorque);
		Assert.Equal(0, mpCar.mpWCollWheelRL.motorTorque + mpCar.mpWCollWheelRR.motorTorque);
	}

	[Fact]
	public void Steer()
	{
		Hold("Horizontal", 1, 1);
		Assert.Equal(10, mpCar.mpWCollWheelFL.steerAngle);
		Assert.Equal(10, mpCar.mpWCollWheelFR.steerAngle);
		// Only the car under control steers, so car 2 at index 1 keeps a zero angle.
		Assert.Equal(0, mpGame.mapCarCtrls[1].mpWCollWheelFL.steerAngle);
	}

	[Fact]
	public void HandBrake()
	{
		Hold("Vertical", 1, 50);
		// Throttle is released first so that the hand brake alone sets the torques checked below.
		Host.SetInput("Vertical", 0);
		Hold("HandBrake", 1, 1);
		// The hand brake sets 100 of brake torque on every wheel and drops the grip to 0.04
		// forward and 0.08 sideways; releasing it puts the grip back to 1.
		foreach (WheelCollider pWheel in mpGame.Wheels(mpCar))
		{
			Assert.Equal(100, pWheel.brakeTorque);
			Assert.Equal(0, pWheel.motorTorque);
			Assert.Equal(0.04f, pWheel.forwardFriction.stiffness);
			Assert.Equal(0.08f, pWheel.sidewaysFriction.stiffness);
		}
		Hold("HandBrake", 0, 1);
		Assert.Equal(1, mpCar.mpWCollWheelRR.forwardFriction.stiffness);
		Assert.Equal(1, mpCar.mpWCollWheelRR.sidewaysFriction.stiffness);
	}

	[Fact]
	public void FuelAndOdometer()
	{
		mpGame.Run("up 600");
		Assert.True(mpCar.mfCurOdometerFraction > 41);
		// 1/20 gallon a mile: the tank's first hundredth of a mile takes one, the next is a mile on
		Assert.Equal(4.95f, mpCar.mfCurGallonsGasInTank, 4);
	}

	[Fact]
	public void Refuel()
	{
		mpGame.Run("station 100");
		// The station run leaves six gallons in the tank.
		Assert.Equal(6, mpCar.mfCurGallonsGasInTank, 3);
	}

	[Fact]
	public void HUDDials()
	{
		// Draw order is dial, then needle, for speed and then for gas; at rest the speed needle
		// sits at -90.
		Assert.Equal("Speedometer@0 SpeedNeedle@-90 GasGauge@0 GasNeedle@-15", string.Join(" ", Host.mapDrawn.Select(p => p.mpTexture.name + "@" + p.mfTurn)));
		Hold("Vertical", 1, 100);
		// Needle angle is 180 * speed / 150 - 90: speed 0 gives -90, 75 gives 0 and 150 gives 90.
		Assert.Equal(180 * mpCar.mfCurrentSpeed / 150 - 90, Host.mapDrawn[1].mfTurn, 3);
	}

	[Fact]
	public void TailLights()
	{
		Assert.Equal("TailLightIdle", mpGame.TailLight(mpCar));
		Hold("HandBrake", 1, 1);
		Assert.Equal("TailLightBrake", mpGame.TailLight(mpCar));
		// HandBrake is dropped so the reverse check is not overridden by the brake light.
		Host.SetInput("HandBrake", 0);
		Hold("Vertical", -1, 20);
		Assert.Equal("TailLightReverse", mpGame.TailLight(mpCar));
	}

	[Fact]
	public void EngineSound()
	{
		Hold("Vertical", 1, 30);
		float fNormalized = mpCar.mfCurrentSpeed / 150;
		// Pitch is speed / 150 / 0.2 + 1 and volume the same plus 0.5: speed 15 gives 0.1, so
		// pitch 1.5 and volume 1.
		Assert.Equal(fNormalized / 0.2f + 1, mpCar.audio.pitch, 4);
		Assert.Equal(fNormalized / 0.2f + 0.5f, mpCar.audio.volume, 4);
	}

	[Fact]
	public void Respawn()
	{
		mpGame.Run("up 100");
		mpGame.Run("r");
		Assert.Equal(0, mpCar.transform.position.z);
		Assert.Equal(0, mpCar.mfCurrentSpeed);
		Assert.Equal(0, mpCar.rigidbody.velocity.magnitude);
	}

	[Fact]
	public void WheelVisuals()
	{
		Hold("Vertical", 1, 1);
		// Wheel spin per frame is rpm / 60 * 360 * 0.02 degrees, so 60 rpm turns the mesh 7.2
		// degrees.
		Assert.Equal(mpCar.mpWCollWheelRL.rpm / 60 * 360 * 0.02f, mpCar.mptWheelRL.localEulerAngles.x, 4);
		Assert.Equal(0.3f, mpCar.mptWheelRL.position.y, 4);
		Hold("Horizontal", 1, 1);
		Assert.Equal(mpCar.mpWCollWheelFL.steerAngle, mpCar.mptWheelFL.localEulerAngles.y, 3);
	}

	[Fact]
	public void CollisionEffects()
	{
		mpGame.Run("crash");
		Assert.Equal(2, mpGame.Count("Spark(Clone)"));
		// Both collision sounds must be children of the car's transform.
		Assert.Equal(2, Host.mapGObjs.Count(p => p.name == "CollSound(Clone)" && p.transform.parent == mpCar.transform));
	}

	[Fact]
	public void ChaseCamera()
	{
		Hold("Vertical", 1, 99);
		// the field of view is set from the speed before the frame's physics step
		float fSpeed = mpCar.rigidbody.velocity.magnitude;
		Hold("Vertical", 1, 1);
		Transform ptCamera = mpGame.mpCarCamera.transform;
		// The camera trails 6.4 behind the car and sits 1.4 high; speed 20 gives a field of view
		// of 100.
		Assert.Equal(mpCar.transform.position.z - 6.4f, ptCamera.position.z, 1);
		Assert.Equal(1.4f, ptCamera.position.y, 1);
		Assert.Equal(90 + fSpeed * 0.5f, mpGame.mpCarCamera.camera.fieldOfView, 3);
	}

	[Fact]
	public void SwitchCars()
	{
		// Tab hands control to car 2 and updates the details text to match it.
		mpGame.Run("tab");
		Assert.Same(mpGame.mapCarCtrls[1], mpGame.FollowedCar());
		Assert.True(mpGame.mapCarCtrls[1].mbPlayerControlEnabled);
		Assert.False(mpCar.mbPlayerControlEnabled);
		Assert.Equal("Car 2: front-wheel drive, front steering", mpGame.mpGTextDetails.text);
	}

	[Fact]
	public void CarDetailsText()
	{
		Assert.Equal("Car 1: rear-wheel drive, front steering", mpGame.mpGTextDetails.text);
	}

	[Fact]
	public void ControlsHelpText()
	{
		Assert.Equal("Move: [Arrow Keys]\nHand Brake: [Space]\nSwitch Cars: [Tab]\nRespawn: [R]", mpGame.mpGTextControls.text);
	}

	[Fact]
	public void CollectablesAndScore()
	{
		Assert.Equal("0/2", mpGame.mpGTextScore.text);
		mpGame.Run("pickup 1");
		Assert.Equal("1/2", mpGame.mpGTextScore.text);
		// A picked-up object tests false.
		Assert.False(mpGame.mapGObjPickups[0]);
		mpGame.Run("pickup 2");
		Assert.Equal("You Win!", mpGame.mpGTextScore.text);
	}

	[Fact]
	public void Skids()
	{
		Hold("Vertical", 1, 10);
		// Ten frames on two drive wheels give 20 marks.
		Assert.Equal(20, mpGame.Count("Mark"));
		// a sound every fourth frame a drive wheel
		Assert.Equal(6, mpGame.Count("SkidSound(Clone)"));
		Assert.True(mpCar.mpWCollWheelRL.GetComponent<SkidWheelCollider>().mpGObjEmitSmoke.particleEmitter.emit);
	}
}
