/// <summary>
/// Pickup that only the car in mpCarCtrl can collect; each instance raises that car's target count
/// once when it starts.
/// </summary>
public class CollectablePickup : UnityEngine.MonoBehaviour {
    public CarController mpCarCtrl;
	
	//---------------------------- MonoBehaviour messages -----------------------------

    // Called when instantiated
    private void Start () {
		mpCarCtrl.AddScoreMaxCollectable();
	}
	
	// Called once per frame
	private void Update () {
		// rotate
		transform.Rotate(0.5f, 1.0f, 2.0f);
	}
	
	// called when a trigger is over us
	private void OnTriggerEnter (UnityEngine.Collider pCollOther) {
		UnityEngine.GameObject pGObjOther = pCollOther.gameObject;
		
		// make sure we have a colliding game object
		if (pGObjOther) {
			// here we loop through all parents from ourself to the root
			// of the collider we collided with
			CarController pCarController = null;
			// Climb from the touched collider towards the root until an object carrying a
			// CarController turns up, so a hit on a child collider such as a wheel still counts.
			while (pGObjOther) {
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
				// Also leaves when the hierarchy holds no car at all.
				return;
			}
			
			// tell the car we have been picked up
			if (pCarController && pCarController == mpCarCtrl) {
				// make the car record the fact that he has colleted this
				pCarController.CollectedAPickup();
				// and remove ourself from the world
				Destroy(this.gameObject);
			}
		}
	}
    

}
