/*
 * Holds one public Transform field and has no behaviour of its own.
 */
using UnityEngine;

public class Animal_Ostrich : MonoBehaviour {
    public Transform playterAttachTrans;
}
