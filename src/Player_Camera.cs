/*
 * Moves the camera in each LateUpdate to a target transform, preferring BulletCamTargetTrans when
 * it is set, and eases the field of view toward cam_fov_target. ResetCamTargetTrans picks the
 * first- or third-person target and restores the default FOV. SetBulletCamHit ends the bullet view
 * two seconds later and puts the camera back under its original parent.
 */
using UnityEngine;

public class Player_Camera : MonoBehaviour {
    public Camera PlayerCam;
    public bool isThirdPerson;
    public Transform CamTrans1P;
    public Transform CamTrans3P;
    public Transform CamTrans3P_aiming;
    public Transform CamTargetTrans;
    public Transform BulletCamTargetTrans;
    public Transform playersPermBulletCamHitTrans;
    public float CamDefaultFOV = 60f;
    public float CamZoomFOV = 30f;
    public float cam_fov_target = 60f;
    Transform playerCamParent;

    void Start() {
        // Captured once at start so EndBulletCam can return the camera to its original parent.
        playerCamParent = PlayerCam.transform.parent;
        ResetCamTargetTrans();
    }

    void LateUpdate() {
        Transform target = CamTargetTrans;
        if (BulletCamTargetTrans != null) {
            target = BulletCamTargetTrans;
        }
        PlayerCam.transform.position = target.position;
        PlayerCam.transform.rotation = target.rotation;
        // With a factor of 10 times deltaTime, about 0.17 of the gap closes per frame at 60 fps;
        // at frame times of 0.1 s or more the factor clamps to 1 and the FOV snaps.
        PlayerCam.fieldOfView = Mathf.Lerp(PlayerCam.fieldOfView, cam_fov_target, 10f * Time.deltaTime);
    }

    public void ResetCamTargetTrans() {
        if (isThirdPerson) {
            CamTargetTrans = CamTrans3P;
        }
        else {
            CamTargetTrans = CamTrans1P;
        }
        cam_fov_target = CamDefaultFOV;
    }

    public void SetBulletCamHit() {
        Invoke("EndBulletCam", 2f);
    }

    void EndBulletCam() {
        BulletCamTargetTrans = null;
        PlayerCam.transform.parent = playerCamParent;
    }
}
