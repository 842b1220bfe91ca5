/*
 * Recoil pushes the weapon holder back along its local z axis by 0.05 per unit of _amount and adds
 * that offset to kickLeft. Update then returns a share of the remaining offset each frame, so the
 * kick decays smoothly. Recoil needs Start to have run, because the holder Transform is looked up
 * there.
 */
using UnityEngine;

public class Player_WeaponRecoil : MonoBehaviour {
    Transform weaponHolderTrans;
    Vector3 kickLeft = Vector3.zero;

    void Start() {
        weaponHolderTrans = GetComponent<PlayerMovement>().WeaponHolder.transform;
    }

    void Update() {
        // The share is 10 × deltaTime, capped at 1. For example, Recoil(2) gives z −0.1; at 60 fps
        // the first frame returns about 0.0167 and leaves −0.0833. Because the change is applied
        // relative to the current position, moves made by other scripts are kept.
        Vector3 back = kickLeft * Mathf.Clamp(10f * Time.deltaTime, 0f, 1f);
        weaponHolderTrans.localPosition -= back;
        kickLeft -= back;
    }

    public void Recoil(float _amount) {
        Vector3 kick = new Vector3(0, 0, -0.05f * _amount);
        weaponHolderTrans.localPosition += kick;
        kickLeft += kick;
    }
}
