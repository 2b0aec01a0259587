/*
 * Makes an object swim a loop while always facing its current target. It eases toward centerPos
 * until within 1 unit, then picks a random point from swimingRange and eases there, and then heads
 * back to the centre.
 */
using UnityEngine;

public class WhaleSwiming : MonoBehaviour {

	public Transform centerPos;
	public Transform[] swimingRange;

	private bool isNear;
	private Vector3 pos;

	void Update () {
		if (!isNear) {
			transform.LookAt (centerPos);
			transform.position = Vector3.Lerp (transform.position, centerPos.position, 0.1f * Time.deltaTime);
			if (Vector3.Distance (transform.position, centerPos.position) < 1) {
				 // Random.Range with integer arguments excludes the upper bound, so any element of
				 // swimingRange can be picked.
				 pos = swimingRange [Random.Range (0, swimingRange.Length)].position;
				isNear = true;
			}
		} else {
			transform.LookAt (pos);
			transform.position = Vector3.Lerp (transform.position, pos, 0.1f * Time.deltaTime);
			if (Vector3.Distance (transform.position, pos) < 1) {
				isNear = false;
			}
		}
	}
}
