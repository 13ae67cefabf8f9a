/// <summary>
/// Shows the score as current/max, switching to the win message once current reaches max.
/// </summary>
public class GUIScore : UnityEngine.MonoBehaviour {
    public CarController mpCarCtrl;
	
    //---------------------------- MonoBehaviour messages -----------------------------

    // Called when instantiated
    private void Start () {
	
	}
	
	// Called once per frame
	private void Update () {
		uint nScoreCurCollectables = mpCarCtrl.GetScoreCurCollectables();
		uint nScoreMaxCollectables = mpCarCtrl.GetScoreMaxCollectables();
		// If no pickups have registered, max is 0 and this is already true, so the win message
		// shows at once.
		if (nScoreCurCollectables >= nScoreMaxCollectables) {
			// we got all the collectables
			guiText.text = "You Win!";
		} else {
			// else print out the current score
			guiText.text = nScoreCurCollectables + "/" + nScoreMaxCollectables;
		}
	}
    

}
