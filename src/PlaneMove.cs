/*
 * Loops a flight: each frame the object eases toward mEndPos, covering about 10% of the remaining
 * gap per second, so it slows as it nears. Within 30 units it hides mPlane, and on the next frame
 * it jumps back to mStartPos and shows mPlane again.
 */
using UnityEngine;

public class PlaneMove : MonoBehaviour {

	public GameObject mPlane;
	public Transform mStartPos;
	public Transform mEndPos;

	private bool showPos;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!showPos) {
			transform.position = Vector3.Lerp (transform.position, mEndPos.position, 0.1f * Time.deltaTime);
			transform.rotation = Quaternion.Slerp (transform.rotation, mEndPos.rotation, 0.3f * Time.deltaTime);
			if (Vector3.Distance (transform.position, mEndPos.position) < 30) {
				showPos = true;
				mPlane.SetActive (false);
			}
		} else {
			transform.position = mStartPos.position;
			transform.rotation = mStartPos.rotation;
			mPlane.SetActive (true);
			showPos = false;
		}
	}
}
