/// <summary>
/// Shows a fixed four-line list of keyboard controls in the attached GUI text, set once when the
/// object starts.
/// </summary>
public class OnScreenControls : UnityEngine.MonoBehaviour {
	
	//---------------------------- MonoBehaviour messages -----------------------------

	// Called when instantiated
	private void Start () {
		// Each line pairs an action label with its key in brackets, and the lines are separated by
		// newlines.
		guiText.text =
				"Move: " +
				"[Arrow Keys]" + "\n" +
				"Hand Brake: " +
				"[Space]" + "\n" +
				"Switch Cars: "  +
				"[Tab]" + "\n" +
				"Respawn: " +
				"[R]";
	}
    

}
