using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;//for networking

public class Player_Weapon_M4 : NetworkBehaviour {
    public GameObject weaponGM;//Any weapons cacheing will go on this weapons gameobject, dont ever turn off the whole weaponGM!
    public Transform handTargetL;
    public Transform handTargetR;
    public Transform bulletSpawnTrans;
    public Transform shellEjectSpawnTrans;
    public Transform muzzleFlashTrans;
    public GameObject bulletPrefab;
    public MeshRenderer[] muzzleFlashes;
    private int muzFlashSelector;
    public Light MuzzleFlashLight;
    public GameObject shellPrefab;
    public GameObject bulletClientTracerPrefab;
    public Collider[] col; //list of gun collider so wont hit player when firing, will disable these colliders when equipping weapon
    private Rigidbody rb;//for ejecting bullet shells with initial velocity of gun

    public Transform ZoomedCamTargetTrans;
    public Transform laserTrans;
    public GameObject spriteFlash;

    public Collider[] colToDisableForLocalPlayer;//when equipping this weapon will turn off the colliders on these if it is the local player

    //Weapon reload
    public int ammo = 90;
    public int ammoInClip = 30;
    public int clipSize = 30;
    private Transform weaponGMStartParrent;//store the parent of the weapon prefab so I can reset it after reload.
    private Vector3 weaponGMStartLocalPos;//store the position relative to the parent.
    private Vector3 weaponGMStartLocalEulerRot;//store local rot
    public bool isZoomed;
    //weapon shoot
    [SerializeField] private AudioSource shootAudioSource;
    [SerializeField] private AudioClip shootClip;
    private float rate_of_fire = 0.09f;
    public bool isReadyToShoot = true;
    private bool canPlayDryFireSound = true;
    //for reload sound and anims, and dry fire sound and anim
    [SerializeField] private AudioSource reloadAudioSource;
    [SerializeField] private AudioClip reloadClipStart;
    [SerializeField] private AudioClip reloadClipFinish;
    [SerializeField] private AudioClip dryFireClip;
    private bool isReadyToDryFire = true;
    private float reloadTime = 3.4f;
    public bool isReloading;
    private bool hasStartedReload;//used to run some reload code that needs to be run only once when reload key pressed.
    private float reloadStartTime;
    //ammo hud and text
    public GameObject ammoHudSet;
    public Text ammoText;
    public Text ammoInClipsTexts;
    //weapon breaking
    public AudioSource ShotOutOfHandsAudioSource;

    //Other
    private Player_ScriptsRef pScripts;

    private void Awake() {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void Start() {
        //Cache starting values for resetting reload movement
        weaponGMStartParrent = weaponGM.transform.parent;
        weaponGMStartLocalPos = weaponGM.transform.localPosition;
        weaponGMStartLocalEulerRot = weaponGM.transform.localEulerAngles;
        //so can disable colliders on weapons so player cant shoot themself

        if (isLocalPlayer) {
            // Only the local player loses these colliders, so remote copies keep them.
            foreach (Collider collider in colToDisableForLocalPlayer) {
                collider.enabled = false;
            }
        }
        rb = GetComponent<Rigidbody>();
        LaserSight(false);
        // The weapon starts unequipped. Equip(true) turns the object and the script back on, and
        // Update does nothing until then.
        this.enabled = false;
        weaponGM.SetActive(false);

    }

    void Update() {
        if (isLocalPlayer) {
            if (pScripts.playerVehiclesScript.isBiplanePilot || pScripts.playerMeleeScript.isMelee || pScripts.playerMeleeScript.isPunchCockedBack || pScripts.playerThrowGrenadeScript.isThrowingGrenade) {    // if bipplane pilot or is melee can't use firearm
                return;
            }
            //reload
            Reload();

            if (Input.GetButton("Fire1")) {
                if (ammoInClip > 0) {
                    if (isReadyToShoot)//then allow shooting
                    {
                        Shoot(false);
                    }
                }
                else {
                    // Dry fire is limited to once every 0.4 s by the Invoke in DryFire.
                    if (isReadyToDryFire) {
                        DryFire();
                    }
                    // An empty clip starts a reload automatically. The isReloading check keeps
                    // holding Fire1 from pushing the timer back each frame.
                    if (!isReloading) {
                        isReloading = true;
                        reloadStartTime = Time.time;
                    }
                    // Play dry fire sound and anim, set isReadyToDryFire to false, then back on after X time.
                }

            }

            //Zoom / aim
            if (Input.GetButtonDown("Fire2")) {
                if (!isZoomed) {
                    if (pScripts.playerCamScript.isThirdPerson) {
                        pScripts.playerCamScript.CamTargetTrans = pScripts.playerCamScript.CamTrans3P_aiming;
                    }
                    pScripts.playerCamScript.cam_fov_target = pScripts.playerCamScript.CamZoomFOV;//zoom in
                    LaserSight(true);
                    isZoomed = true;
                }
                else {
                    pScripts.playerCamScript.ResetCamTargetTrans();
                    LaserSight(false);
                    isZoomed = false;
                }
            }

            if (Input.GetButtonDown("Reload")) {
                if (ammoInClip < clipSize) {
                    // There is no isReloading check, so pressing Reload during a reload restarts
                    // the 3.4 s timer.
                    isReloading = true;
                    reloadStartTime = Time.time;
                }
            }
        }//if not local player, then no controls neccesary ...
    }

    public void LaserSight(bool _on) {
        if (_on) {
            laserTrans.gameObject.SetActive(true);
        }
        else {
            laserTrans.gameObject.SetActive(false);
        }
        //Set client too
        if (isLocalPlayer) {
            // Only the owning client sends the state. The RPC guard keeps it from echoing back to
            // the owner.
            CmdLaserSight(_on);
        }
    }

    public void Equip(bool _Equip) {
        if (_Equip) {
            weaponGM.SetActive(true);//before enable the script so ik effectors will assign
            this.enabled = true;
            //Disable collider so wont shoot self
            foreach (Collider myCollider in col) {
                //ignroe each collider the local player owns.
                Collider[] localPlayersColliders = GetComponentsInChildren<Collider>();
                foreach (Collider localPlayerCollider in localPlayersColliders) {
                    // The player's colliders are fetched after weaponGM is activated, so colliders
                    // on the active weapon are included in the ignore pairs.
                    Physics.IgnoreCollision(myCollider, localPlayerCollider, true);
                }
            }
            isReadyToShoot = true; //skips it just countering a bug quick 

            //pickup sound
            pScripts.playerPickupItemsScript.PlayPickupSound("M4");

            //IK
            pScripts.playerAnimScript.ikTargetLeftHand = handTargetL;
            pScripts.playerAnimScript.ikTargetRightHand = handTargetR;
            //
            if (isLocalPlayer) {
                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(true);
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
            }


        }
        else {
            laserTrans.gameObject.SetActive(false);//Turn off the laser light
            if (isLocalPlayer) {
                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(false);
                // Cancelling here clears isReloading, so the OnDisable call triggered by
                // this.enabled = false below does not cancel a second time.
                if (isReloading) {
                    CancelReload();
                }
            }
            //IK
            pScripts.playerAnimScript.ikTargetLeftHand = null;
            pScripts.playerAnimScript.ikTargetRightHand = null;
            //Set players camera back to default position
            if (isZoomed) {
                pScripts.playerCamScript.ResetCamTargetTrans();
                isZoomed = false;
            }

            weaponGM.SetActive(false);
            this.enabled = false;
        }
    }

    /// <summary>
    /// Only 1 or 2 pick a clip. Any other value replays whatever clip the source last held, dry
    /// fire included.
    /// </summary>
    public void PlayReloadSound(int start1_finish2) {
        if (start1_finish2 == 1) {
            reloadAudioSource.clip = reloadClipStart;
        }
        if (start1_finish2 == 2) {
            reloadAudioSource.clip = reloadClipFinish;
        }
        reloadAudioSource.volume = Random.Range(0.7f, 1f);
        reloadAudioSource.pitch = Random.Range(0.78f, 1.1f);
        reloadAudioSource.Play();
    }

    public void CancelReload() {
        if (isLocalPlayer) {
            CmdReloadCancel();
        }

        //Set back player anim also
        pScripts.playerAnimScript.playAnim("Reload", false);
        // These weights were zeroed in ReloadStart so the hands and head follow the reload
        // animation. Setting them to 1 gives IK control back.
        pScripts.playerAnimScript.ikWeightLeftHand = 1;
        pScripts.playerAnimScript.ikWeightRightHand = 1;
        pScripts.playerAnimScript.HeadWeight = 1;
        weaponGM.transform.parent = weaponGMStartParrent;
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;

        isReloading = false;
        reloadStartTime = 0;
        hasStartedReload = false;
        isReadyToShoot = true;
    }

    void Reload() {
        if (isReloading) {
            //cancel firing if reloading
            if (isReadyToShoot) {
                isReadyToShoot = false;
            }
            ReloadStart();// but make sure is only called once
            // reloadStartTime is 0 whenever no reload is pending, because CancelReload and
            // ReloadFinish both reset it. Reload() runs only from the local player's Update, so on
            // other clients the finish arrives through RpcReloadFinished, not this timer.
            if (reloadStartTime > 0.1f)
                if (Mathf.Abs(Time.time - reloadStartTime) > reloadTime)
                {
                    ReloadFinish();//Need a few seconds where stops anim here/retransforms the gun back to this script and updates the ammo;
                }

        }
        else {
            // If the animation flag is still on while this gun is not reloading, it is turned off
            // so the reload pose does not remain.
            if (pScripts.playerAnimScript.playReload) {
                //Means is still playing reload anim, but this gun is not reloading
                pScripts.playerAnimScript.playAnim("Reload", false);
            }
        }
    }

    void OnDisable() {//cancel reload if disabled at this mid way point, if finished already set isReloading to false so wont call this again;)
        if (isReloading) {
            CancelReload();
        }
    }

    void ReloadStart() {
        if (hasStartedReload)//stop this going more than once when reloading
        {
            return;
        }
        if (isLocalPlayer) {
            // This is sent before the ammo check below. ReloadStart on other clients skips that
            // check, so they play the reload sound and animation even when ammo is 0.
            CmdReloadStart();

            // Zoom is dropped at the start of a reload, so it must be toggled on again afterwards.
            pScripts.playerCamScript.ResetCamTargetTrans();
            LaserSight(false);
            isZoomed = false;

            // With no reserve ammo the reload is still marked started, so Reload() finishes it
            // after reloadTime without changing the clip.
            if (ammo <= 0) {
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();//update this before finishing ie aoid it being negative and not updating;)
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();//update this before finishing ie aoid it being negative and not updating;)
                hasStartedReload = true;
                return;//break here so we dont play the sounds or anims
            }
        }

        PlayReloadSound(1);

        pScripts.playerAnimScript.playAnim("Reload", true);
        pScripts.playerAnimScript.ikWeightLeftHand = 0;
        pScripts.playerAnimScript.ikWeightRightHand = 0;
        pScripts.playerAnimScript.HeadWeight = 0;
        // The gun is reparented to the hand during the reload. CancelReload and ReloadFinish must
        // both restore the parent, position and rotation cached in Start.
        weaponGM.transform.parent = pScripts.playerThrowGrenadeScript.grenadeInHandTrans;

        hasStartedReload = true;
    }

    void ReloadFinish() {//bullets get put into place
        //animation exit
        pScripts.playerAnimScript.playAnim("Reload", false);
        pScripts.playerAnimScript.ikWeightLeftHand = 1;
        pScripts.playerAnimScript.ikWeightRightHand = 1;
        pScripts.playerAnimScript.HeadWeight = 1;
        weaponGM.transform.parent = weaponGMStartParrent;
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;

        //them play the the end reload sound
        PlayReloadSound(2);
        hasStartedReload = false;
        //sounds and anim end
        if (isLocalPlayer) {
            CmdReloadFinished();

            //update ammo and display it
            int ammoUsed;
            // Takes only what the clip lacks. For example, ammo 90, ammoInClip 12 and clipSize 30
            // gives ammoUsed 18, a clip of 30 and 72 left. With ammo 5 and clip 12 the else branch
            // gives a clip of 17 and 0 left. With ammo 0 neither branch runs and the clip is
            // unchanged.
            if (ammo >= clipSize - ammoInClip) {
                ammoUsed = clipSize - ammoInClip;
                ammoInClip = clipSize;
                ammo -= ammoUsed;
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
            }
            else if (ammo > 0) {
                ammoInClip += ammo;
                ammo = 0;
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
            }
            //Set ammo on server too (since it is the ammo producer)
            if (isServer == false) {
                CmdSetAmmoForServer(ammo, ammoInClip);
            }

            isReloading = false;
            reloadStartTime = 0;
            isReadyToShoot = true;
        }
    }

    void DryFire() {
        if (isLocalPlayer) {
            CmdDryFire();
        }

        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);

        reloadAudioSource.clip = dryFireClip;
        reloadAudioSource.volume = Random.Range(0.6f, 0.8f);
        reloadAudioSource.pitch = Random.Range(0.8f, 1.1f);
        reloadAudioSource.Play();

        isReadyToDryFire = false;
        Invoke("SetIsReadyToDryFireToTrue", 0.4f);
    }

    void SetIsReadyToDryFireToTrue() {
        isReadyToDryFire = true;
    }

    /// <summary>
    /// Only the local player spawns the real bullet and spends ammo here; other clients reach this
    /// through RpcShoot and spawn only a client tracer. The recoil, flash, sound and shell below
    /// run on every client.
    /// </summary>
    void Shoot(bool _isBulletCam) {
        if (isLocalPlayer) {
            CmdShoot();
            //Spawn Bullet
            GameObject tempBullet = Instantiate(bulletPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
            tempBullet.SetActive(true);

            //Ammo minus > from ui
            ammoInClip -= 1;
            pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();

            //cant fire again until rate of fire counted
            isReadyToShoot = false;
            Invoke("CanFireAgainDelay", rate_of_fire);

            if (_isBulletCam) {
                pScripts.playerCamScript.BulletCamTargetTrans = tempBullet.GetComponent<Weapon_Bullet>().bulletCamTrans;
            }
        }
        else {
            GameObject tempBullet = Instantiate(bulletClientTracerPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
            tempBullet.SetActive(true);
        }
        //Player helmet wobble
        pScripts.playerHelmetWobbleScript.WobbleHelmet();

        //angry face
        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);

        //Recoil
        pScripts.playerWeapRecoilScript.Recoil(1);

        //Muzzle Flash
        MuzzleFlashLight.enabled = true;
        // The integer Range excludes the max, so this is always a valid index while muzzleFlashes
        // is not empty.
        muzFlashSelector = UnityEngine.Random.Range(0, muzzleFlashes.Length);
        muzzleFlashes[muzFlashSelector].enabled = true;
        muzzleFlashes[muzFlashSelector].transform.localScale = new Vector3(Random.Range(1.2f, 1.5f), Random.Range(1.2f, 1.5f), Random.Range(1.2f, 1.5f));
        muzzleFlashes[muzFlashSelector].transform.localEulerAngles = new Vector3(0, 90, Random.Range(-300, 300));
        //Only works if player manually spawned not NPC
        if (Camera.main != null) {
            spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
            float randomScale = UnityEngine.Random.Range(0.5f, 0.7f);
            spriteFlash.transform.localScale = new Vector3(randomScale, randomScale, randomScale);
            spriteFlash.SetActive(true);
        }

        // 0.03 s is shorter than rate_of_fire (0.09 s, about 11 shots per second), so each flash
        // is hidden before the next shot picks a new muzFlashSelector.
        Invoke("HideMuzzleFlashes", 0.03f);

        //audio
        PlayAudioShoot();

        //Spawn bullet shell & eject
        GameObject tempShell = Instantiate(shellPrefab, shellEjectSpawnTrans.position, shellEjectSpawnTrans.rotation);

        //Bullet shell shoot out
        Rigidbody rbTemp = tempShell.GetComponent<Rigidbody>();
        rbTemp.AddRelativeForce(0.28f, 0.3f, 0, ForceMode.Impulse);
        rbTemp.AddRelativeTorque(UnityEngine.Random.Range(10f, 20f), UnityEngine.Random.Range(10f, 20f), UnityEngine.Random.Range(10f, 20f), ForceMode.Impulse);
        // Impulse forces are applied in the next physics step, so the ejection kick adds on top of
        // the player's velocity set here.
        rbTemp.velocity = rb.velocity;

    }

    void PlayAudioShoot() {
        shootAudioSource.clip = shootClip;
        shootAudioSource.volume = UnityEngine.Random.Range(0.6f, 0.8f);
        shootAudioSource.pitch = UnityEngine.Random.Range(0.8f, 1.1f);
        shootAudioSource.rolloffMode = AudioRolloffMode.Linear;
        shootAudioSource.maxDistance = 90;
        shootAudioSource.Play();
    }

    void HideMuzzleFlashes() {
        MuzzleFlashLight.enabled = false;
        muzzleFlashes[muzFlashSelector].enabled = false;
        spriteFlash.SetActive(false);
    }

    void CanFireAgainDelay() {
        isReadyToShoot = true;
    }

    IEnumerator DryFireSoundDelay() {
        canPlayDryFireSound = false;
        yield return new WaitForSeconds(0.3f);
        canPlayDryFireSound = true;
    }

    #region NETWORK CODE

    //------------------------------------------------
    [Command]
    void CmdShoot() {
        RpcShoot();// Just the visuals not the HP etc for that see Player_HealthScript
        // A host's own shot was already taken off ammoInClip in Shoot, so only remote players'
        // shots are counted here on the server copy.
        if (!isLocalPlayer) {
            ammoInClip -= 1;//because counted up above for local player;
        }
    }
    //------------------------------------------------
    [ClientRpc]
    void RpcShoot() {
        // The owning client already ran Shoot locally, so running it again here would fire twice.
        if (!isLocalPlayer) {
            Shoot(false);
        }
        else {
            //dont run it again locally, already run locally and updated the ammos etc
        }
    }
    //------------------------------------------------
    [Command]
    void CmdReloadStart() {
        RpcReloadStart();
    }
    //------------------------------------------------
    [ClientRpc]
    void RpcReloadStart() {
        if (!isLocalPlayer) {
            ReloadStart();
        }
    }
    //------------------------------------------------
    [Command]
    void CmdReloadFinished() {
        RpcReloadFinished();
    }
    //------------------------------------------------
    [ClientRpc]
    void RpcReloadFinished() {
        if (!isLocalPlayer) {
            ReloadFinish();
        }
        else {
            //dont run it again locally, already run locally and updated the ammos etc
        }
    }
    //------------------------------------------------
    [Command]
    void CmdReloadCancel() {
        RpcReloadCancel();
    }

    //------------------------------------------------
    [ClientRpc]
    void RpcReloadCancel() {
        if (!isLocalPlayer) {
            CancelReload();
        }
        else {
            //dont run it again locally, already run locally and updated the ammos etc
        }
    }

    //------------------------------------------------
    [Command]
    void CmdSetAmmoForServer(int _ammo, int _ammoInClip) {
        // The server copy is overwritten with the client's counts after each reload.
        ammo = _ammo;
        ammoInClip = _ammoInClip;
    }

    //------------------------------------------------
    [Command]
    void CmdLaserSight(bool _on) {
        RpcLaserSight(_on);
    }
    //------------------------------------------------
    [ClientRpc]
    void RpcLaserSight(bool _on) {
        if (!isLocalPlayer) {
            LaserSight(_on);
        }
    }
    //------------------------------------------------
    [Command]
    void CmdDryFire() {
        RpcDryFire();
    }
    //------------------------------------------------
    [ClientRpc]
    void RpcDryFire() {
        if (!isLocalPlayer) {
            DryFire();
        }
        else {
            //dont run it again locally, already run locally and updated the ammos etc
        }
    }
    #endregion
}
