/*
 * Makes any Player-tagged collider that enters this trigger a child of biplaneTransform so it
 * moves with the plane, and unparents it when it leaves.
 */
using UnityEngine;

public class Biplane_ParentPlayerToWing : MonoBehaviour {

    public Transform biplaneTransform;

    private void OnTriggerEnter(Collider _col)
    {
        if (_col.CompareTag("Player"))
        {
            _col.transform.parent = biplaneTransform;
        }
    }

    private void OnTriggerExit(Collider _col)
    {
        if (_col.CompareTag("Player"))
        {
            _col.transform.parent = null;
        }
    }

}
