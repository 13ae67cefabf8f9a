/// <summary>
/// Shows the details text of whichever car the camera is currently following.
/// </summary>
public class OnScreenCarDetails : UnityEngine.MonoBehaviour {
    public CarCamera mpCarCamera;
	
    //---------------------------- MonoBehaviour messages -----------------------------

    // Called when instantiated
    private void Start () {
		// Only runs once here, so whatever switches the camera target has to call
		// RefreshOnScreenDetails again.
		RefreshOnScreenDetails();
	}
	
	// used to reset the on screen details
	public void RefreshOnScreenDetails () {
		CarController pTargetCar = mpCarCamera.GetCurTargetCarController();
		guiText.text = pTargetCar.msOnScreenDetails;
	}

}
