/// <summary>
/// Per wheel: plays skid sounds, lays skid mark quads and turns smoke on while the wheel slips
/// sideways past mfSkidAtFrictionValue, or while a drive wheel peels out.
/// </summary>
public class SkidWheelCollider : UnityEngine.MonoBehaviour {
    public CarController mpCarController;
    public float mfCurFrictionValue;
    public float mfSkidAtFrictionValue = 1.5f;
    public UnityEngine.GameObject mpGObjSkidSound;
    /// <summary>
    /// Cooldown between sounds. It is set to 1 and drops by deltaTime * mfSoundEmitionDelay, so at
    /// 15 a new sound can play about every 1/15 s.
    /// </summary>
    private float mfSoundWaiting;
    public float mfSoundEmitionDelay = 15.0f;
    private bool mbIsSkidding;
    public UnityEngine.Material mpMatSkid;
    public UnityEngine.GameObject mpGObjEmitSmoke;
    // the width of our skid marks, in world space
    public float mfSkidMarkWidth = 0.2f;
    // used for generating skid marks, only within class
    UnityEngine.Vector3[] mpavLastPos = new UnityEngine.Vector3[2];
    public bool mbIsDriveWheel;
    
    //---------------------------- MonoBehaviour messages -----------------------------

    // Called when instantiated
    private void Start () {
	
	}
	
	// Called once per frame
	private void Update () {
		UnityEngine.WheelHit myWheelHit;
		UnityEngine.WheelCollider myWheelCollider =
			transform.GetComponent<UnityEngine.WheelCollider>();
		myWheelCollider.GetGroundHit(out myWheelHit);
		mfCurFrictionValue = UnityEngine.Mathf.Abs(myWheelHit.sidewaysSlip);
		// create skid meshes and sounds
		UpdateCreateSkidSounds(myWheelCollider, myWheelHit);
		UpdateCreateSkidMesh(myWheelCollider, myWheelHit);
	}

	// create skid sounds for the wheel if skidding
	private void UpdateCreateSkidSounds (UnityEngine.WheelCollider pWheelCollider, UnityEngine.WheelHit pWheelHit) {
		float fCarRPMWheelSpeed = pWheelCollider.rpm;
		if (pWheelHit.collider) {
			// The cooldown keeps dropping below zero even while airborne, so the first skid after
			// landing sounds at once.
			if (mfSoundWaiting <= 0) {   
				if (mfCurFrictionValue >= mfSkidAtFrictionValue ||
				    (mbIsDriveWheel && mpCarController.IsPeelingOut(fCarRPMWheelSpeed))) {
					// instantiate a wheel skid sound
					UnityEngine.Object.Instantiate(mpGObjSkidSound, pWheelHit.point, UnityEngine.Quaternion.identity);
					mfSoundWaiting = 1;
				}
			}
		}
		mfSoundWaiting -= UnityEngine.Time.deltaTime * mfSoundEmitionDelay;
	}

	// create new visible skid meshes for the wheel
	void UpdateCreateSkidMesh (UnityEngine.WheelCollider pWheelCollider, UnityEngine.WheelHit pWheelHit) {
		float fCarRPMWheelSpeed = pWheelCollider.rpm;
		if (pWheelHit.collider) {
			// Same test as the sound, so a new mark object is made every frame the wheel skids,
			// each destroyed after 20 s.
			if (mfCurFrictionValue >= mfSkidAtFrictionValue ||
				(mbIsDriveWheel && mpCarController.IsPeelingOut(fCarRPMWheelSpeed))) {
				// Create a new Gameobject named Mark
				UnityEngine.GameObject pNewGObjMark = new UnityEngine.GameObject("Mark");
				// Add mesh components to the Mark Gameobject
				UnityEngine.MeshFilter pMeshFilter = pNewGObjMark.AddComponent<UnityEngine.MeshFilter>();
				UnityEngine.MeshRenderer pMeshRenderer = pNewGObjMark.AddComponent<UnityEngine.MeshRenderer>();
				UnityEngine.Mesh lastMesh = new UnityEngine.Mesh();
				
				// init mesh params
				UnityEngine.Vector3[] avCurVertFrontOfWheelInWorldSpace = new UnityEngine.Vector3[4];
				int[] anIndiciesOfAvCurVertToDraw = new int[6];
				float fRoadHeight = 0.1f; // distance above the ground for the skid mark
				
				// get rotation for skid marks
				UnityEngine.Quaternion	qOrientationFrontAndRightOfWheel	=	UnityEngine.Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);

				// get vertecies for mesh
				if (!mbIsSkidding) {
					mbIsSkidding = true;
					// start new skid mark
					// use hit point for near verts
					avCurVertFrontOfWheelInWorldSpace[0] = pWheelHit.point + qOrientationFrontAndRightOfWheel * new UnityEngine.Vector3(mfSkidMarkWidth, fRoadHeight,0);
					avCurVertFrontOfWheelInWorldSpace[1] = pWheelHit.point + qOrientationFrontAndRightOfWheel * new UnityEngine.Vector3(-mfSkidMarkWidth, fRoadHeight,0);
				} else {
					// continue existing skid mark
					// use last verts for near verts
					avCurVertFrontOfWheelInWorldSpace[0] = mpavLastPos[1];
					avCurVertFrontOfWheelInWorldSpace[1] = mpavLastPos[0];
				}
				
				// generate verts for new quad
				// use hit point for far verts
				avCurVertFrontOfWheelInWorldSpace[2] = pWheelHit.point + qOrientationFrontAndRightOfWheel * new UnityEngine.Vector3(-mfSkidMarkWidth, fRoadHeight,0);
				avCurVertFrontOfWheelInWorldSpace[3] = pWheelHit.point + qOrientationFrontAndRightOfWheel * new UnityEngine.Vector3(mfSkidMarkWidth, fRoadHeight,0);
				// save last verts for next iteration
				mpavLastPos[0] = avCurVertFrontOfWheelInWorldSpace[2];
				mpavLastPos[1] = avCurVertFrontOfWheelInWorldSpace[3];

				// generate mesh indecies between last verts and new verst
				anIndiciesOfAvCurVertToDraw[0] = 0;
				anIndiciesOfAvCurVertToDraw[1] = 1;
				anIndiciesOfAvCurVertToDraw[2] = 2;
				anIndiciesOfAvCurVertToDraw[3] = 0;
				anIndiciesOfAvCurVertToDraw[4] = 2;
				anIndiciesOfAvCurVertToDraw[5] = 3;
				
				// assign verts and mesh indecies to mesh
				lastMesh.vertices = avCurVertFrontOfWheelInWorldSpace; // set list of verticies to mesh
				lastMesh.triangles = anIndiciesOfAvCurVertToDraw; // set order in which vertex should be rendered

				// generate mesh normals
				lastMesh.RecalculateNormals(); //Should be up for all

				// generate UV mapping
				UnityEngine.Vector2[] lastUV = new UnityEngine.Vector2[4];
				lastUV[0]	=	new UnityEngine.Vector2(1,0);
				lastUV[1]	=	new UnityEngine.Vector2(0,0);
				lastUV[2]	=	new UnityEngine.Vector2(0,1);
				lastUV[3]	=	new UnityEngine.Vector2(1,1);
				lastMesh.uv		=	lastUV;

				// assign generated mesh to mesh filter and renderer
				pMeshFilter.mesh	=	lastMesh;
				pMeshRenderer.material = mpMatSkid; // assign our skid material

				// destroy mark gameobject after 20 seconds
				SkidDestoryTimer scriptSkidDestoryTimer = pNewGObjMark.AddComponent("SkidDestoryTimer") as SkidDestoryTimer;
				scriptSkidDestoryTimer.mfDestoryDelaySecs = 20.0f;
				mpGObjEmitSmoke.particleEmitter.emit = mbIsSkidding;
				return;
			}
		}
		// Any frame without a skid ends the mark, so the next skid starts a new strip at the hit
		// point.
		mbIsSkidding = false;
		mpGObjEmitSmoke.particleEmitter.emit = mbIsSkidding;
	}
    

}
