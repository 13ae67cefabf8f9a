using UnityEngine;
using Xunit;

// the tests share the stand-in's one scene, so they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start's scene, run for its first frame, with car 1 under control.
/// </summary>
public class SceneTest
{
	protected Game mpGame = new Game();
	protected CarController mpCar;

	public SceneTest()
	{
		mpGame.Frames(1);
		mpCar = mpGame.mapCarCtrls[0];
	}

	// holds an input for some frames, without letting go
	protected void Hold(string sInput, float fValue, int iFrames)
	{
		Host.SetInput(sInput, fValue);
		mpGame.Frames(iFrames);
	}
}
