/*
 * Each frame checks for ground with a short downward ray and, for the local player only, sets
 * isAiming from the Fire2 button. Other calls clear the ledge flag or knock the player over with
 * an impulse.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerMovement : NetworkBehaviour {
    public GameObject WeaponHolder;
    public Transform CameraRotatePivot;
    public float playerMouseSensitivity = 1f;
    public Vector3 v3Rotate;
    public float rotateSpeed = 100f;
    public float moveSpeedMultiplyer = 1f;
    public CapsuleCollider playerMovementCol0CapUpperBody;
    public LayerMask groundMask;
    public bool is_grounded;
    public bool isDiving;
    public bool isAiming;
    public bool isGrabbingLedge;
    public bool isKnockedOver;

    void Update() {
        RaycastHit hit;
        // The ray starts 0.1 above the pivot and reaches 0.25, so ground up to 0.15 below the
        // pivot counts as grounded.
        is_grounded = Physics.Raycast(transform.position + Vector3.up * 0.1f, -Vector3.up, out hit, 0.25f, groundMask);
        if (isLocalPlayer) {
            isAiming = Input.GetButton("Fire2");
        }
    }

    public void LetGoOfLedge() {
        isGrabbingLedge = false;
    }

    public void KnockOverPlayerAndAddforce(Vector3 _force, Vector3 _pos) {
        // An impulse applied at an off-centre point also spins the body.
        isKnockedOver = true;
        GetComponent<Rigidbody>().AddForceAtPosition(_force, _pos, ForceMode.Impulse);
    }
}
