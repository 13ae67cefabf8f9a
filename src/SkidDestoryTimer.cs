/// <summary>
/// Destroys its game object once it has existed for longer than mfDestoryDelaySecs.
/// </summary>
public class SkidDestoryTimer : UnityEngine.MonoBehaviour {
    public float mfDestoryDelaySecs = 2.0f;
    
    private float mfTotalObjLifeTimeInSecs;
    
    //---------------------------- MonoBehaviour messages -----------------------------

    // Called when instantiated
    private void Start () {
	
	}



    // Called once per frame
    private void Update () {
      // remove old objects
      mfTotalObjLifeTimeInSecs += UnityEngine.Time.deltaTime;
      // Strictly greater, so with the 2 s default the object lasts a little past 2 s, until the
      // first frame after that.
      if (mfTotalObjLifeTimeInSecs > mfDestoryDelaySecs) {
        // a skid mark's mesh is made at run time and does not go with its object
        UnityEngine.MeshFilter pMeshFilter = GetComponent<UnityEngine.MeshFilter>();
        if (pMeshFilter) {
          Destroy(pMeshFilter.mesh);
        }
        Destroy(gameObject);
      }
    }
}
