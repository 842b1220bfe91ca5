/*
 * Stores one public name string on the object and has no behaviour of its own.
 */
using UnityEngine;

public class Player_ID : MonoBehaviour {
    public string playerCustomName;
}
