/*
 * Runs a networked rocket launcher for one player. The owning client reads input each frame, fires
 * rockets, runs a timed reload and keeps the ammo HUD current. Commands and client RPCs replay the
 * shot, reload, cancel and dry-fire effects on every other copy of the player. Each rocket gets a
 * name built from the player's name and a counter, so each machine can later find its own copy
 * with GameObject.Find. Explode resolves blast damage on the server and then calls RpcExplode so
 * clients show it. The component starts disabled and hidden, and Equip(true) turns it on.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_Weapon_Bazooka : NetworkBehaviour
{
    public GameObject weaponGM;
    public Transform handTargetL;
    public Transform handTargetR;
    public Transform bulletSpawnTrans;
    public Transform muzzleFlashTrans;
    public GameObject bulletPrefab;
    public Light MuzzleFlashLight;
    public GameObject bulletClientTracerPrefab;
    public Collider[] col;


    public Transform ZoomedCamTargetTrans;

    public GameObject spriteFlash;

    /// <summary>
    /// Start switches these colliders off on the owning client only, so they stay active on other
    /// players' copies.
    /// </summary>
    public Collider[] colToDisableForLocalPlayer;

    public GameObject ExplosionPrefab;

    public LayerMask explotionMask;

    public LayerMask lineCastMask;

    public bool isBeingCarriedByRocket;

    /// <summary>
    /// Start captures this parent, local position and local rotation. ReloadFinish and CancelReload
    /// restore them after ReloadStart moves the weapon to the grenade hand.
    /// </summary>
    Transform weaponGMStartParrent;
    Vector3 weaponGMStartLocalPos;
    Vector3 weaponGMStartLocalEulerRot;

    [SerializeField] private AudioSource shootAudioSource = null;
    [SerializeField] private AudioClip shootClip = null;
    [SerializeField] private AudioSource reloadAudioSource = null;
    [SerializeField] private AudioClip reloadClipStart = null;
    [SerializeField] private AudioClip reloadClipFinish = null;
    [SerializeField] private AudioClip dryFireClip = null;

    /// <summary>
    /// ammo is the reserve outside the clip. ReloadFinish moves rounds from it into ammoInClip, up
    /// to clipSize.
    /// </summary>
    public int ammo = 5;
    public int ammoInClip = 1;
    public int clipSize = 1;
    /// <summary>
    /// Seconds between a shot and CanFireAgainDelay setting isReadyToShoot back to true.
    /// </summary>
    float rate_of_fire = 1.4f;
    public bool isReadyToShoot = true;

    bool isReadyToDryFire = true;

    public bool isZoomed = false;

    public bool isReloading = false;
    /// <summary>
    /// Reload calls ReloadStart every frame, so this flag makes the start run only once per reload.
    /// </summary>
    bool hasStartedReload = false;
    /// <summary>
    /// Zero means no timed reload is running. Reload only finishes a reload when this value is
    /// above 0.1.
    /// </summary>
    float reloadStartTime = 0f;
    [HideInInspector]
    float reloadTime = 3.4f;
    /// <summary>
    /// Counter appended to the player's name to build rocket names.
    /// </summary>
    int uniqueRocketNameIntInter;

    Player_ScriptsRef pScripts;
    
    void Awake()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void Start()
    {
        // store where the weaongm get/sets from/to with reload
        weaponGMStartParrent = weaponGM.transform.parent;
        weaponGMStartLocalPos = weaponGM.transform.localPosition;
        weaponGMStartLocalEulerRot = weaponGM.transform.localEulerAngles;

        if (isLocalPlayer)
        {
            foreach (Collider col in colToDisableForLocalPlayer)
            {
                col.enabled = false;
            }
        }

        pScripts = GetComponent<Player_ScriptsRef>();

        // Disabled until Equip(true), so Update runs only while the weapon is held.
        this.enabled = false;
        weaponGM.SetActive(false);
    }

    void Update()
    {
        // Input and reload timing run only on the owning client. Other copies change only through
        // the RPCs below.
        if (isLocalPlayer)
        {
            // While piloting, meleeing or throwing a grenade, the owner can't shoot, zoom or
            // advance the reload. The reload timer is based on Time.time, so time spent here still
            // counts toward reloadTime.
            if (pScripts.playerVehiclesScript.isBiplanePilot || pScripts.playerMeleeScript.isMelee || pScripts.playerMeleeScript.isPunchCockedBack || pScripts.playerThrowGrenadeScript.isThrowingGrenade)
                return;

            // Reload runs before input, so a reload that finishes this frame has already set
            // isReadyToShoot before Fire1 is checked.
            Reload();

            if (Input.GetButtonDown("Fire1"))
            {
                if (ammoInClip > 0)
                {
                    if (isReadyToShoot)
                    {
                        // calc for unique rocket names
                        string uniqueRocketName = transform.name + uniqueRocketNameIntInter;
                        // Worked example: with the counter at 0 the name is "Name0" and the
                        // counter becomes 1. At 99 the name is "Name99", the counter resets to 0
                        // and then becomes 1. After the first lap, suffixes run from 1 to 99.
                        if (uniqueRocketNameIntInter == 99)
                            uniqueRocketNameIntInter = 0;
                        uniqueRocketNameIntInter++;
                        // set cam to rocket after shot
                        if (Input.GetButton("Run") && isZoomed)
                            Shoot(true, bulletSpawnTrans.position, bulletSpawnTrans.rotation, uniqueRocketName);
                        else
                            Shoot(false, bulletSpawnTrans.position, bulletSpawnTrans.rotation, uniqueRocketName);

                        // shoot again after reload
                        if (ammoInClip < clipSize)
                        {
                            // With clipSize 1, every shot empties the clip, so a reload starts
                            // straight after firing.
                            isReloading = true;
                            reloadStartTime = Time.time;
                        }
                    }
                }
                else
                {
                    // isReadyToDryFire limits the empty click to once per 0.4 seconds.
                    if (isReadyToDryFire)
                        DryFire();

                    // reload and shoot again after reload
                    if (!isReloading)
                    {
                        // This guard keeps repeated clicks on an empty clip from restarting the
                        // reload timer.
                        isReloading = true;
                        reloadStartTime = Time.time;
                    }
                }
            }
            // zoom
            if (Input.GetButtonDown("Fire2") && !isReloading)
            {
                // Zoom swaps the camera target. It is blocked while reloading, and ReloadStart
                // also drops it.
                if (!isZoomed)
                {
                    pScripts.playerCamScript.CamTargetTrans = ZoomedCamTargetTrans;
                    isZoomed = true;
                }
                else
                {
                    pScripts.playerCamScript.ResetCamTargetTrans();
                    isZoomed = false;
                }
            }
            // reload
            if (Input.GetButtonDown("Reload") && ammoInClip < clipSize)
            {
                // A manual reload needs room in the clip. Pressing again during a reload resets
                // reloadStartTime, which restarts the wait.
                isReloading = true;
                reloadStartTime = Time.time;
            }
        }  
    }

    /// <summary>
    /// start1_finish2 picks the clip: 1 for the start sound, 2 for the finish sound. Any other
    /// value replays whatever clip is already set. Random volume and pitch make repeats sound
    /// different.
    /// </summary>
    public void PlayReloadSound(int start1_finish2)
    {
        if (start1_finish2 == 1)
            reloadAudioSource.clip = reloadClipStart;
        if (start1_finish2 == 2)
            reloadAudioSource.clip = reloadClipFinish;
        reloadAudioSource.volume = Random.Range(0.7f, 1.0f);
        reloadAudioSource.pitch = Random.Range(0.78f, 1.1f);
        reloadAudioSource.Play();
    }

    /// <summary>
    /// Shows or hides the weapon on every copy of the player. Hand IK and the camera target change
    /// for all copies, but move speed, the HUD and reload cancelling apply only to the owning
    /// client.
    /// </summary>
    public void Equip(bool _Equip)
    {
        if (_Equip == true)
        {
            // activate weapon and activete update
            weaponGM.SetActive(true);
            this.enabled = true;

            isReadyToShoot = true;
            // call pickup sound
            pScripts.playerPickupItemsScript.PlayPickupSound("M4");
            // set up IK Hands
            pScripts.playerAnimScript.ikTargetLeftHand = handTargetL;
            pScripts.playerAnimScript.ikTargetRightHand = handTargetR;
            // Carrying the launcher slows the owner to 70% move speed and shows the ammo HUD with
            // the current counts.
            if (isLocalPlayer)
            {
                // player speed change
                pScripts.playerMovementScript.moveSpeedMultiplyer = 0.7f;
                // activate weapon HUD
                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(true);
                // update curre player ammo data to hud text
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
            }

        }
        else if (_Equip == false)
        {
            if (isLocalPlayer)
            {
                // deactivate weapon Hud if player is local
                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(false);
                // reset player speed
                pScripts.playerMovementScript.moveSpeedMultiplyer = 1f;

                // Cancelling here also sends CmdReloadCancel, so the other clients put the weapon
                // back too.
                if (isReloading)
                    CancelReload();
            }

            // IK hands reset
            pScripts.playerAnimScript.ikTargetLeftHand = null;
            pScripts.playerAnimScript.ikTargetRightHand = null;

            // reset camTarget when not equiped anymore
            if (isZoomed)
            {
                pScripts.playerCamScript.ResetCamTargetTrans();
                isZoomed = false;
            }

            // deactivate weapon and deactivete update
            weaponGM.SetActive(false);
            // Disabling triggers OnDisable, which cancels any reload still marked as running.
            this.enabled = false;
        }
    }

    /// <summary>
    /// Undoes a reload without touching ammo. It stops the animation, restores full hand and head
    /// IK weight, returns the weapon to its stored transform and clears the reload state. On the
    /// owner it also informs the server, whose RPC repeats this on the other clients.
    /// </summary>
    public void CancelReload()
    {
        if (isLocalPlayer)
            CmdReloadCancel();

        pScripts.playerAnimScript.playAnim("Reload", false);
        pScripts.playerAnimScript.ikWeightLeftHand = 1;
        pScripts.playerAnimScript.ikWeightRightHand = 1;
        pScripts.playerAnimScript.HeadWeight = 1;

        // reset gun from reload position
        weaponGM.transform.parent = weaponGMStartParrent;
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;

        isReloading = false;
        reloadStartTime = 0f;
        hasStartedReload = false;

        isReadyToShoot = true;
    }
    /// <summary>
    /// The owner's Update calls this every frame. While reloading, it blocks firing, starts the
    /// reload once and finishes it after reloadTime. Example: a start time of 10.0 with reloadTime
    /// 3.4 finishes on the first frame after 13.4.
    /// </summary>
    void Reload()
    {
        if (isReloading)
        {
            if (isReadyToShoot)
                isReadyToShoot = false;

            ReloadStart();

            // The 0.1 check treats 0 as "no start time", which is the value CancelReload and
            // ReloadFinish reset it to.
            if (reloadStartTime > 0.1f && Mathf.Abs(Time.time - reloadStartTime) > reloadTime)
            {
                ReloadFinish();
            }
        }
        else if (pScripts.playerAnimScript.playReload)
        {
            // When no reload is running but the animation script still reports one playing, the
            // animation is switched off.
            pScripts.playerAnimScript.playAnim("Reload", false);
        }
    }

    /// <summary>
    /// Runs whenever the component is disabled, for example by Equip(false). This keeps a half-done
    /// reload from leaving the weapon parented to the hand slot.
    /// </summary>
    void OnDisable()
    {
        // when weapon is switched to call reload method and reset gun IK hands and gun position
        if (isReloading)
            CancelReload();
    }

    /// <summary>
    /// Sets up the visible reload once. On the owner it informs the server and drops zoom. With no
    /// reserve ammo, the owner only refreshes the HUD and marks the reload as started: no sound,
    /// animation or reparenting, but the timer still runs out into ReloadFinish. Other clients
    /// don't check ammo and always animate.
    /// </summary>
    void ReloadStart()
    {
        if (hasStartedReload)
            return;

        if (isLocalPlayer)
        {
            CmdReloadStart();

            // reset camTarget when reloading and is zoomed
            pScripts.playerCamScript.ResetCamTargetTrans();
            isZoomed = false;

            if (ammo <= 0)
            {
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
                hasStartedReload = true;
                return;
            }
        }

        PlayReloadSound(1);

        pScripts.playerAnimScript.playAnim("Reload", true);
        // Zero IK and head weights let the reload animation, not IK, place the hands and head.
        pScripts.playerAnimScript.ikWeightLeftHand = 0f;
        pScripts.playerAnimScript.ikWeightRightHand = 0f;
        pScripts.playerAnimScript.HeadWeight = 0;

        // set gun to reload position
        weaponGM.transform.parent = pScripts.playerThrowGrenadeScript.grenadeInHandTrans;

        hasStartedReload = true;
    }

    /// <summary>
    /// Ends a reload. Every copy plays the finish sound and restores the weapon and IK. Only the
    /// owner moves ammo, syncs it and re-enables firing.
    /// </summary>
    void ReloadFinish()
    {
        PlayReloadSound(2);

        pScripts.playerAnimScript.playAnim("Reload", false);
        pScripts.playerAnimScript.ikWeightLeftHand = 1f;
        pScripts.playerAnimScript.ikWeightRightHand = 1f;
        pScripts.playerAnimScript.HeadWeight = 1;

        // set back gun from reload position
        weaponGM.transform.parent = weaponGMStartParrent;
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
        hasStartedReload = false;

        if (isLocalPlayer)
        {
            CmdReloadFinished();

            if (ammo >= clipSize)
            {
                // Example: ammo 5, ammoInClip 0 and clipSize 1 give ammoToAdd 1, so the clip
                // becomes 1 and the reserve 4.
                int ammoToAdd = (clipSize - ammoInClip);
                ammoInClip = clipSize;
                ammo -= ammoToAdd;
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
            }
            else if (ammo > 0)
            {
                // If the reserve holds less than a full clip, all of it goes into the clip. With
                // ammo 0, neither branch runs and both counts stay the same.
                ammoInClip = ammo;
                ammo = 0;
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
            }

            // A host already holds the true values. A remote owner pushes its counts so the server
            // copy matches after the reload.
            if (!isServer)
                CmdSetAmmoForServer(ammo, ammoInClip);

            // Only the owner clears isReloading and re-enables firing. On other copies,
            // ReloadFinish only restores visuals.
            isReloading = false;
            reloadStartTime = 0f;

            isReadyToShoot = true;
        }
    }

    /// <summary>
    /// On the owner, this also asks the server to replay the click on other clients. Every copy
    /// plays the angry face and the sound.
    /// </summary>
    void DryFire()
    {
        if (isLocalPlayer)
        {
            CmdDryFire();
        }

        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);

        // play dry fire sound
        reloadAudioSource.clip = dryFireClip;
        reloadAudioSource.volume = Random.Range(0.6f, 0.8f);
        reloadAudioSource.pitch = Random.Range(0.8f, 1.1f);
        reloadAudioSource.Play();

        isReadyToDryFire = false;
        // Invoke takes the method name as a string, so renaming SetIsReadyToDryFireToTrue means
        // changing this string too.
        Invoke("SetIsReadyToDryFireToTrue", 0.4f);
    }

    void SetIsReadyToDryFireToTrue()
    {
        isReadyToDryFire = true;
    }

    /// <summary>
    /// The owner spawns the real bulletPrefab rocket, uses a round and starts the rate_of_fire
    /// cooldown. Other clients reach this through RpcShoot and spawn only the tracer prefab. Both
    /// name the object the same way, so later lookups by name find it on each machine. Recoil,
    /// helmet wobble, face and sound play on every copy.
    /// </summary>
    void Shoot(bool _isBulletCam, Vector3 _bulletPos, Quaternion _bulletRot, string _uniqueRocketName)
    {
        if (isLocalPlayer)
        {
            // The server relays this command to the other clients. The owner skips it in RpcShoot
            // because it spawns its rocket here.
            CmdShoot(_bulletPos, _bulletRot, _uniqueRocketName);

            // instantiate local bullet
            GameObject rocketObj = Instantiate(bulletPrefab, _bulletPos, _bulletRot);
            rocketObj.transform.name = _uniqueRocketName;
            rocketObj.SetActive(true);

            ammoInClip--;

            // update new ammo amount from player script to hud
            pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();

            isReadyToShoot = false;

            Invoke("CanFireAgainDelay", rate_of_fire);

            if (_isBulletCam)
            {
                pScripts.playerCamScript.BulletCamTargetTrans = rocketObj.GetComponent<Weapon_Rocket>().bulletCamTrans;
                // Unparenting the player camera lets it follow the rocket's bulletCamTrans instead
                // of the player.
                pScripts.playerCamScript.PlayerCam.transform.parent = null;
            }
        }
        else
        {
            GameObject rocketObj = Instantiate(bulletClientTracerPrefab, _bulletPos, _bulletRot);
            rocketObj.transform.name = _uniqueRocketName;
            rocketObj.SetActive(true);
        }

        pScripts.playerHelmetWobbleScript.WobbleHelmet();

        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);

        pScripts.playerWeapRecoilScript.Recoil(2.5f);

        PlayAudioShoot();
    }

    void PlayAudioShoot()
    {
        shootAudioSource.clip = shootClip;
        shootAudioSource.volume = Random.Range(0.6f, 0.8f);
        shootAudioSource.pitch = Random.Range(0.8f, 1.1f);
        // Linear rolloff with maxDistance 90 fades the shot to silence 90 units away.
        shootAudioSource.rolloffMode = AudioRolloffMode.Linear;
        shootAudioSource.maxDistance = 90f;
        shootAudioSource.Play();
    }

    void HideMuzzleFlashes()
    {
        MuzzleFlashLight.enabled = false;
        spriteFlash.SetActive(false);
    }

    void CanFireAgainDelay()
    {
        isReadyToShoot = true;
    }




    // CMD and RPC use reliable channel -- transfer more for sure... can be used very seldom

    #region CMD and RPC SHOOT

    // shoot
    [Command]
    void CmdShoot(Vector3 _bulletPos, Quaternion _bulletRot, string _uniqueRocketName)
    {
        RpcShoot(_bulletPos, _bulletRot, _uniqueRocketName);
        // On a host, the shooter already decremented its own ammoInClip in Shoot. Otherwise the
        // server's copy is decremented here to stay in step.
        if (!isLocalPlayer)
            ammoInClip--;
    }
    [ClientRpc]
    void RpcShoot(Vector3 _bulletPos, Quaternion _bulletRot, string _uniqueRocketName)
    {
        // The owner already ran Shoot locally, so only the other clients replay it.
        if (!isLocalPlayer)
            Shoot(false, _bulletPos, _bulletRot, _uniqueRocketName);
    }
    // reload start
    [Command]
    void CmdReloadStart()
    {
        RpcReloadStart();
    }
    [ClientRpc]
    void RpcReloadStart()
    {
        // The same pattern holds for every RPC below: the owner has already acted locally, so only
        // the other clients repeat the action.
        if (!isLocalPlayer)
            ReloadStart();
    }
    // reload finish
    [Command]
    void CmdReloadFinished()
    {
        RpcReloadFinished();
    }
    [ClientRpc]
    void RpcReloadFinished()
    {
        if (!isLocalPlayer)
            ReloadFinish();
    }
    // reload cancel
    [Command]
    void CmdReloadCancel()
    {
        RpcReloadCancel();
    }
    [ClientRpc]
    void RpcReloadCancel()
    {
        if (!isLocalPlayer)
            CancelReload();
    }
    // set correct ammo for server
    [Command]
    void CmdSetAmmoForServer(int _ammo, int _ammoInClip)
    {
        // Overwrites the server's counts with the values the owner sends after a reload.
        ammo = _ammo;
        ammoInClip = _ammoInClip;
    }
    // dry fire
    [Command]
    void CmdDryFire()
    {
        RpcDryFire();
    }
    [ClientRpc]
    void RpcDryFire()
    {
        if (!isLocalPlayer)
            DryFire();
    }


    [Command]
    public void CmdExplode(Vector3 explosionPOS, string _rocketDummyToDeleteName, string _nameOfPlayerWhoShotRocket)
    {
        // Server entry point for a rocket impact. Explode resolves the damage, and then the
        // server's copy of the named rocket is removed if a name was given and the object is
        // found.
        Explode(explosionPOS, _rocketDummyToDeleteName, _nameOfPlayerWhoShotRocket);
        // delete rocket dummy from server
        if (_rocketDummyToDeleteName != string.Empty)
        {
            if (GameObject.Find(_rocketDummyToDeleteName) != null)
                GameObject.Find(_rocketDummyToDeleteName).GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
        }
    }
    [ClientRpc]
    void RpcExplode(Vector3 explosionPOS, string _rocketDummyToDeleteName)
    {
        // Every client, the host included, spawns the explosion effect and removes its own rocket
        // copy by name.
        Instantiate(ExplosionPrefab, explosionPOS, Quaternion.Euler(Vector3.zero));

        // delete rocket dummy
        if (_rocketDummyToDeleteName != string.Empty)
        {
            if (GameObject.Find(_rocketDummyToDeleteName) != null)
                GameObject.Find(_rocketDummyToDeleteName).GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
        }

        // server only needs to play exposion
        if (isServer)
            return;

        // The host has returned by this point, because Explode already damaged building pieces on
        // the server. Other clients repeat the same 5-unit sphere and apply building damage and
        // force locally.
        float RadiusOfSphere = 5f;
        Collider[] cols = Physics.OverlapSphere(explosionPOS, RadiusOfSphere, explotionMask);
        foreach (Collider col in cols)
        {
            // reset in foreach
            bool isProof = true;
            // break building pieces -- do not call rp bodies
            if (isProof)
            {
                if (col.tag == "BBreakPiece")
                {
                    // Damage falls off as 150 divided by distance: a piece 3 units away takes 50,
                    // one 2 units away takes 75.
                    int damageAmount = Mathf.RoundToInt(150 / Vector3.Distance(col.gameObject.transform.position, explosionPOS));
                    col.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damageAmount);
                    col.GetComponent<Rigidbody>().AddExplosionForce(100, explosionPOS, RadiusOfSphere, 0.0f, ForceMode.Impulse);
                    isProof = false;
                }
            }
        }
    }

    /// <summary>
    /// Resolves the blast on the server only. Each collider in a 5-unit sphere on explotionMask is
    /// handled by its tag. Then any non-player collider with an attached rigidbody gets a general
    /// push. Finally, RpcExplode shows the blast on clients at the already offset position.
    /// </summary>
    public void Explode(Vector3 explosionPOS, string _rocketDummyToDeleteName, string _nameOfPlayerWhoShotRocket)
    {
        
        if(!isServer)
            return;
        // offset explosion so rp bodies does not get a force to go into the ground
        explosionPOS = explosionPOS + new Vector3(0, 0.15f, 0);
        // checkedBodie marks player hitboxes so they skip the general push at the end of the loop,
        // since their force goes to the player's own rigidbody. It is reset for each collider.
        bool checkedBodie = false;
        float RadiusOfSphere = 5f;
        Collider[] cols = Physics.OverlapSphere(explosionPOS, RadiusOfSphere, explotionMask);
        foreach (Collider col in cols)
        {
            if (col.CompareTag("PlayerHitboxes"))
            {
                Player_Hitboxes enemyPScripts = col.GetComponent<Player_Hitboxes>();
                // A player is hit only when their hit limiter accepts damage from this shooter and
                // no lineCastMask collider lies between the blast and the player's root.
                if (enemyPScripts.hitBoxPScripts.playerHitBoxLimitScript.CanAcceptDamageFrom(this.transform.name) &&
                    !Physics.Linecast(explosionPOS, col.GetComponent<Player_Hitboxes>().hitBoxPScripts.transform.position, lineCastMask))
                {
                    // get distance
                    float dist = Vector3.Distance(col.gameObject.transform.position, explosionPOS);
                    // AddExplosionForce to rb of hitbox
                    enemyPScripts.hitBoxPScripts.rb.AddExplosionForce(400, explosionPOS, RadiusOfSphere, 0.0f, ForceMode.Impulse);

                    int damageAmount = Mathf.RoundToInt(150 / Vector3.Distance(col.gameObject.transform.position, explosionPOS));
                    // With friendly fire off, a teammate of the named shooter takes 0 damage but
                    // still gets the force and the knockover below. If the shooter isn't found,
                    // the damage stays.
                    if (!pScripts.levelSettingsToPlayerScript.friendlyFire)
                    {
                        GameObject shooterObj = GameObject.Find(_nameOfPlayerWhoShotRocket);
                        if (shooterObj != null)
                        {
                            Player_Team team = shooterObj.GetComponent<Player_Team>();
                            if (enemyPScripts.hitBoxPScripts.playerTeamScript.team1or2 == team.team1or2)
                                damageAmount = 0;
                        }
                    }
                    if (Vector3.Distance(col.gameObject.transform.position, explosionPOS) < 1.1f)
                        enemyPScripts.hitBoxPScripts.playerHealthScript.TakeDamage(damageAmount, this.gameObject.name, 0, 2, 1, explosionPOS);
                    else
                        enemyPScripts.hitBoxPScripts.playerHealthScript.TakeDamage(damageAmount, this.gameObject.name, 0, 2, 0, explosionPOS);

                    // knockover if close
                    if (dist < 4)
                    {
                        // An accepted hitbox closer than 4 units knocks its player over through an
                        // RPC.
                        enemyPScripts.hitBoxPScripts.playerShootScript.RpcKnockOverPlayerAndApplyForce(Vector3.zero, Vector3.zero);
                    }
                }
                checkedBodie = true;
            }

            if (col.tag == "AIHitboxes")
            {
                // AI hitboxes in range die outright, with no distance or line-of-sight check.
                col.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(explosionPOS, 2);
            }
            if (col.tag == "BBreakPiece")
            {
                int damageAmount = Mathf.RoundToInt(150 / Vector3.Distance(col.gameObject.transform.position, explosionPOS));
                col.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damageAmount);
                col.GetComponent<Rigidbody>().AddExplosionForce(100, explosionPOS, RadiusOfSphere, 0.0f, ForceMode.Impulse);
            }
            if(col.tag == "Tree")
            {
                
                // Trees take 600 divided by distance: 300 at 2 units. Vehicles below take 50
                // divided by distance (25 at 2 units) plus a push of 220.
                int damageAmount = Mathf.RoundToInt(600 / Vector3.Distance(col.gameObject.transform.position, explosionPOS));
                col.GetComponentInParent<Environment_Tree>().DamageTree(damageAmount);
            }
            if (col.tag == "Vehicle")
            {
                int dmg = Mathf.RoundToInt(50 / Vector3.Distance(col.gameObject.transform.position, explosionPOS));
                col.GetComponent<Biplane_DamagePart>().BiplanePartTakeDamage(dmg);
                col.attachedRigidbody.AddExplosionForce(220, explosionPOS, RadiusOfSphere, 0.0f, ForceMode.Impulse);
            }



            if (!checkedBodie && col.attachedRigidbody != null)
            {
                col.attachedRigidbody.AddExplosionForce(140, explosionPOS, RadiusOfSphere, 0.0f, ForceMode.Impulse);
            }

            checkedBodie = false;
        }

        RpcExplode(explosionPOS, _rocketDummyToDeleteName);
    }

    // destroys a (rocket) dummy... to much to spawn on client
    [Command]
    public void CmdShootLiveRocketOutOfAir(string _RocketName, Vector3 _explosionPos)
    {
        // Handles a rocket hit in flight on the server. If the server's copy of the rocket isn't
        // found, nothing happens. Otherwise it runs Explode, destroys its copy and tells clients
        // to do the same.
        if (GameObject.Find(_RocketName) == null)
            return;

        Explode(_explosionPos, _RocketName, string.Empty);

        GameObject.Find(_RocketName).GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();

        RpcShootLiveRocketOutOfAir(_RocketName, _explosionPos);
    }
    [ClientRpc]
    public void RpcShootLiveRocketOutOfAir(string _RocketName, Vector3 _explosionPos)
    {
        // spawn exposion
        Instantiate(ExplosionPrefab, _explosionPos, Quaternion.Euler(Vector3.zero));

        // server only needs to play exposion
        if (isServer)
            return;

        // destroy rocket body
        if (GameObject.Find(_RocketName) == null)
            return;

        // Clients other than the host destroy their copy of the rocket if it still exists. The
        // host's copy was already removed in the command.
        GameObject.Find(_RocketName).GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
    }
    #endregion
}
