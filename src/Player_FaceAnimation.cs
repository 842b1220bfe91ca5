/*
 * Plays a face animation by setting an animator bool for a given number of seconds, and Update
 * clears the bool when the time runs out.
 */
using UnityEngine;

public class Player_FaceAnimation : MonoBehaviour {
    public Animator faceAnim;
    string faceAnimName;
    float faceAnimEndTime;

    void Update() {
        if (faceAnimName != null && Time.time >= faceAnimEndTime) {
            faceAnim.SetBool(faceAnimName, false);
            faceAnimName = null;
        }
    }

    public void PlayFaceAnimCall(string _animName, float _seconds) {
        // A different running animation is switched off first; calling again with the same name
        // only extends its end time.
        if (faceAnimName != null && faceAnimName != _animName) {
            faceAnim.SetBool(faceAnimName, false);
        }
        faceAnimName = _animName;
        faceAnimEndTime = Time.time + _seconds;
        faceAnim.SetBool(_animName, true);
    }
}
