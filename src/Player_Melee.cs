/*
 * Holds two public bool flags and one Transform reference for other scripts to read and set; it
 * has no methods.
 */
using UnityEngine;

public class Player_Melee : MonoBehaviour {
    public bool isMelee;
    public bool isPunchCockedBack;
    public Transform handBoneLeft;
}
