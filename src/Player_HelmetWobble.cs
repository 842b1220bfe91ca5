/*
 * WobbleHelmet tilts the helmet by a random angle of up to 6 degrees on two axes, and Update eases
 * the accumulated tilt back out.
 */
using UnityEngine;

public class Player_HelmetWobble : MonoBehaviour {
    public Transform helmet;
    Vector3 tiltLeft = Vector3.zero;

    void Update() {
        // Removes 8 times deltaTime of the remaining tilt, about 13% per frame at 60 fps, clamped
        // so it never overshoots.
        Vector3 back = tiltLeft * Mathf.Clamp(8f * Time.deltaTime, 0f, 1f);
        helmet.localEulerAngles -= back;
        tiltLeft -= back;
    }

    public void WobbleHelmet() {
        Vector3 tilt = new Vector3(Random.Range(-6f, 6f), 0, Random.Range(-6f, 6f));
        helmet.localEulerAngles += tilt;
        tiltLeft += tilt;
    }
}
