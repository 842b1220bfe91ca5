/*
 * Lowers a tree's health by the damage and, the first time health reaches zero, makes its
 * Rigidbody dynamic and tips it over with a spin.
 */
using UnityEngine;

public class Environment_Tree : MonoBehaviour {
    public int health = 100;
    public bool isFallen;

    public void DamageTree(int _damage) {
        if (isFallen) {
            return;
        }
        health -= _damage;
        if (health <= 0) {
            isFallen = true;
            Rigidbody rb = GetComponent<Rigidbody>();
            // With kinematic off, physics can move the tree; VelocityChange applies the spin
            // regardless of mass.
            rb.isKinematic = false;
            rb.AddRelativeTorque(2f, 0, 0, ForceMode.VelocityChange);
        }
    }
}
