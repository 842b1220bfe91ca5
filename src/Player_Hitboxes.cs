/*
 * Holds a hitbox's damage multiplier and finds the Player_ScriptsRef in its parents when none is
 * assigned.
 */
using UnityEngine;

public class Player_Hitboxes : MonoBehaviour {
    public GameObject playerID;
    public float DamageMultiplier = 1f;
    public Player_ScriptsRef hitBoxPScripts;

    void Awake() {
        if (hitBoxPScripts == null) {
            hitBoxPScripts = GetComponentInParent<Player_ScriptsRef>();
        }
    }
}
