/*
 * Pushes each rigidbody entering the trigger along the wall's forward axis with an impulse of mass
 * times 10.
 */
using UnityEngine;

public class Level_WallBoundry : MonoBehaviour
{

    private void OnTriggerEnter(Collider _col)
    {
        if (_col.attachedRigidbody != null)
        {
            _col.attachedRigidbody.AddForce((_col.attachedRigidbody.mass / 2) * 20f * transform.forward, ForceMode.Impulse);

        }


    }


}
