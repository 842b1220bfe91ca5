/*
 * Subtracts damage until health reaches zero, then clamps it to zero, marks the player dead and
 * logs who killed them; after that, further damage is ignored.
 */
using UnityEngine;

public class Player_Health : MonoBehaviour {
    public int health = 100;
    public bool isDead;

    /// <summary>
    /// Only _damage and _attackerName affect the result here.
    /// </summary>
    public void TakeDamage(int _damage, string _attackerName, int _distance, int _damageTypeID, int _closeBonus, Vector3 _forceOrPos) {
        if (isDead) {
            return;
        }
        health -= _damage;
        if (health <= 0) {
            health = 0;
            isDead = true;
            DebugConsole.Log(_attackerName + " killed " + name);
        }
    }
}
