/*
 * Frees a wall piece by removing its FixedJoint and making its Rigidbody dynamic, then destroys
 * the piece 20 seconds later.
 */
using UnityEngine;

public class Breakable_Wall : MonoBehaviour {

    private FixedJoint wallJoint;

	private void Start()
    {
        wallJoint = GetComponent<FixedJoint>();
	}

    public void BreakWall()
    {
        Destroy(wallJoint);
        GetComponent<Rigidbody>().isKinematic = false;
        Destroy(gameObject, 20);
    }
}
