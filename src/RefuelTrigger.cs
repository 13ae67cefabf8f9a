/// <summary>
/// Refuels a car that sits nearly still inside this trigger, counting each car at most once per
/// frame.
/// </summary>
public class RefuelTrigger : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Holds the cars already handled this frame; it is emptied in Update so that the next frame
    /// starts fresh.
    /// </summary>
    private System.Collections.Stack mpAllObjsConcidered = new System.Collections.Stack();
    public float fGallonsGivenPerSecond = 0.5f;
	
	//---------------------------- MonoBehaviour messages -----------------------------

    // Called when instantiated
    private void Start () {
	
	}
	
	// Called once per frame
	private void Update () {
		// This must run before the physics trigger callbacks of the frame, or a car would be
		// refuelled again or skipped.
		ClearAllObjConcideredThisFrame();
	}
	
	// called when a trigger is over us
	private void OnTriggerStay (UnityEngine.Collider pCollOther) {
		UnityEngine.GameObject pGObjOther = pCollOther.gameObject;
		
		// make sure we have a colliding game object
		if (pGObjOther) {
			// here we loop through all parents from ourself to the root
			// of the collider we collided with
			CarController pCarController = null;
			// A car with several colliders calls OnTriggerStay once per collider, and each call
			// climbs to the same CarController.
			while (pGObjOther) {
				UnityEngine.Debug.Log("has pGObjOther.name: " + pGObjOther.name);
				pCarController = pGObjOther.GetComponent<CarController>();
				if (pCarController) {
					// car controller found in object name: pGObjOther.name
					break;
				}
				// jump to our parents for next iteration
				if (pGObjOther.transform.parent) {
					pGObjOther = pGObjOther.transform.parent.gameObject;
				} else {
					pGObjOther = null;
				}
			}
			
			// if no pGObjOther or pCarController
			if (!pGObjOther || !pCarController) {
				return;
			}
			
			// only consider object useing the refuel once per frame
			if (ObjConcideredThisFrame(pCarController)) {
				// car controller has already been considered for this frame
				return;
			}
			// Recorded before the speed check, so the other colliders of a moving car are skipped
			// as well.
			CacheObjConcideredThisFrame(pCarController);
			
			float fRoundoffErrorMaxSpeed = 0.01f;
			
			// get the controller for the object that hit us
			if (pCarController) {
				UnityEngine.Debug.Log("got car controller: pCarController.mfCurrentSpeed=" + pCarController.mfCurrentSpeed);
				// check if the car is stopped
				// we compare the speed to zero minus an epsilon in case of numerical round off
				if (pCarController.mfCurrentSpeed < fRoundoffErrorMaxSpeed &&
					pCarController.mfCurrentSpeed > -fRoundoffErrorMaxSpeed) {
					UnityEngine.Debug.Log("car stopped in trigger");
					// get some fuel
					float fGallonsGiven = fGallonsGivenPerSecond * UnityEngine.Time.deltaTime;
					pCarController.AddGasToTank(fGallonsGiven);
				}
			}
		}
	}
    
	// checks if this object tripped our trigger for this frame
	private bool ObjConcideredThisFrame (CarController pCarController) {
		return mpAllObjsConcidered.Contains(pCarController);
	}
	// this caches objects we have already considered this frame
	private void CacheObjConcideredThisFrame (CarController pCarController) {
		if (!mpAllObjsConcidered.Contains(pCarController)) {
			mpAllObjsConcidered.Push(pCarController);
		}
	}
	// this clears our list of cached objec
	private void ClearAllObjConcideredThisFrame () {
		while (mpAllObjsConcidered.Count > 0) {
			mpAllObjsConcidered.Pop();
		}
	}
}
