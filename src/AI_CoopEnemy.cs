/*
 * Holds only a public isDead flag, which this class never sets itself.
 */
using UnityEngine;

public class AI_CoopEnemy : MonoBehaviour {
    public bool isDead;
}
