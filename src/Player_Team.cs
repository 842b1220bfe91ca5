/*
 * Stores one public int team value; nothing here limits it to 1 or 2.
 */
using UnityEngine;

public class Player_Team : MonoBehaviour {
    public int team1or2;
}
