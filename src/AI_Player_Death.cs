/*
 * Marks the object dead once and pushes its Rigidbody: an explosion force centred on the given
 * point when the damage id is 2, a plain impulse otherwise.
 */
using UnityEngine;

public class AI_Player_Death : MonoBehaviour {
    public bool isDead;

    public void AIPlayerDie(Vector3 _addForceToRagdoll, int _damageID_2Grenade) {
        // Later calls return early, so only the first death pushes the body.
        if (isDead) {
            return;
        }
        isDead = true;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (_damageID_2Grenade == 2) {
            rb.AddExplosionForce(400, _addForceToRagdoll, 5f, 0.0f, ForceMode.Impulse);
        }
        else {
            rb.AddForce(_addForceToRagdoll, ForceMode.Impulse);
        }
    }
}
