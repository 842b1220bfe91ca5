/*
 * Holds one GameObject reference and has no behaviour.
 */
using UnityEngine;

public class ShootLiveRocketOutOfAir : MonoBehaviour {
    public GameObject RocketGM;
}
