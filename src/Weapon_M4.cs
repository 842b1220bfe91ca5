/*
 * Drives a networked rifle whose ammo, ownership and laser state are SyncVars. Each hook writes
 * the incoming value back to its field, and the laser hook also shows or hides the laser object.
 * ShootM4 starts the Shoot coroutine while the clip has rounds; otherwise it starts Reload and a
 * dry-fire click limited by a 0.3 s gate. Shoot spawns a real bullet only in mode 0. In every mode
 * it spawns the muzzle flash and a shell, applies recoil, plays sound and takes a round. In mode 0
 * it also clears isReadyToShootM4 for rate_of_fire seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;

public class Weapon_M4 : NetworkBehaviour
{

    public Transform handTargetL;
    public Transform handTargetR;
    public Transform laserSpawnTrans;
    public Transform bulletSpawnTrans;
    public Transform shellEjectSpawnTrans;
    public Transform muzzleFlashTrans;
    public GameObject m4BulletPrefab;
    public GameObject muzzleFlashPrefab;
    public GameObject ShellPrefab;
    public GameObject m4BulletClientTracerPrefab;
    [HideInInspector]
    public Weapon_M4_Bullet weaponM4BulletScript;
    [HideInInspector]
    public Rigidbody rb;
    [SyncVar(hook = "OnIsOwnedChange")]
    public bool isOwned;
    public GameObject Owner;

    [SyncVar(hook = "OnAmmoChange")]
    public int ammo = 90;
    [SyncVar(hook = "OnAmmoInClipChange")]
    public int ammoInClip = 30;
    [SerializeField] AudioSource shootAudioSource;
    [SerializeField] AudioSource reloadAudioSource;
    [SerializeField] AudioClip reloadClipStart;
    [SerializeField] AudioClip reloadClipFinish;
    [SerializeField] AudioClip dryFireClip;
    public AudioSource ShotOutOfHandsAudioSource;
    [SyncVar(hook = "OnIsLaserOnChange")]
    public bool isLaserOn = false;
    GAMEMODE gamemodeScript;
    private float rate_of_fire = 0.07f;
    public bool isReadyToShootM4 = true;
    bool canPlayDryFireSound = true;

    // Use this for initialization
    void Start () {

		
	}

    void Awake()
    {
        // Reads the component from the prefab asset, not from a spawned bullet.
        weaponM4BulletScript = m4BulletPrefab.GetComponent<Weapon_M4_Bullet>();
        rb = GetComponent<Rigidbody>();
        // The laser starts hidden until OnIsLaserOnChange enables it.
        laserSpawnTrans.gameObject.SetActive(false);
    }

    void OnAmmoChange(int _ammo)
    {
        ammo = _ammo;
    }
    void OnAmmoInClipChange(int _ammo)
    {
        ammoInClip = _ammo;
    }
    void OnIsOwnedChange(bool _bool)
    {
        isOwned = _bool;
    }

    void OnIsLaserOnChange(bool _bool)
    {

        isLaserOn = _bool;

        if (isLaserOn)
        {
            laserSpawnTrans.gameObject.SetActive(true);
        }
        else
        {
            laserSpawnTrans.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Any argument other than 0 takes the same path as 1.
    /// </summary>
    public void ShootM4(int _0forlocal1forclient)
    {

        

        // StartCoroutine runs Shoot up to its first yield at once, so the round is taken before
        // ShootM4 returns.
        if (ammoInClip > 0)
        {
            StartCoroutine(Shoot(_0forlocal1forclient));

        }
        else
        {
            // Every empty trigger pull starts another Reload coroutine.
            StartCoroutine(Reload());

            //dryfire
            if (canPlayDryFireSound)
            {
                reloadAudioSource.clip = dryFireClip;
                reloadAudioSource.volume = Random.Range(0.6f, 0.8f);
                reloadAudioSource.pitch = Random.Range(0.8f, 1.1f);
                reloadAudioSource.Play();


                // Blocks further clicks for 0.3 s, so held fire on an empty clip clicks at most
                // about three times per second.
                StartCoroutine(DryFireSoundDelay());
            }

                
        }
        
    }

    /// <summary>
    /// With 1 the start clip is set and with 2 the finish clip; any other value replays whatever
    /// clip is already assigned.
    /// </summary>
    public void PlayReloadSound(int start1_finish2)
    {

        if (start1_finish2 == 1)
        {
            reloadAudioSource.clip = reloadClipStart;
        }
        if (start1_finish2 == 2)
        {
            reloadAudioSource.clip = reloadClipFinish;
        }
        reloadAudioSource.volume = Random.Range(0.7f, 1.0f);
        reloadAudioSource.pitch = Random.Range(0.78f, 1.1f);
        reloadAudioSource.Play();
    }

    //-------------------------------------------COURUTINES

    IEnumerator DryFireSoundDelay()
    {
        canPlayDryFireSound = false;
        yield return new WaitForSeconds(0.3f);
        
            canPlayDryFireSound = true;
        
    }

    IEnumerator Shoot(int _0forlocal1forclient)
    {


        if(_0forlocal1forclient == 0)
        {
            //shootinggggggg

            GameObject _bulletPrefab = Instantiate(m4BulletPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
            // Instantiate copies the prefab's active state, so the clone is activated explicitly.
            _bulletPrefab.SetActive(true);
            

        }

        //spawn muzzle flash effect
        Instantiate(muzzleFlashPrefab, muzzleFlashTrans.position, muzzleFlashTrans.rotation);
        // Recoil impulse of 2.1 pushes the rifle backward at the muzzle point.
        rb.AddForceAtPosition(-bulletSpawnTrans.transform.forward * 2.1f, bulletSpawnTrans.position, ForceMode.Impulse);
        // ammoInClip is a SyncVar, so a change made on a non-server instance is not sent to other
        // peers.
        ammoInClip = ammoInClip - 1;

        shootAudioSource.volume = Random.Range(0.6f, 0.8f);
        shootAudioSource.pitch = Random.Range(0.8f, 1.1f);
        shootAudioSource.Play();

        //spawn shell eject

        GameObject _ShellPrefab = Instantiate(ShellPrefab, shellEjectSpawnTrans.position, shellEjectSpawnTrans.rotation);
        Rigidbody _rb = _ShellPrefab.GetComponent<Rigidbody>();
        _rb.AddRelativeForce(0.28f, 0.30f, 0, ForceMode.Impulse);
        _rb.AddRelativeTorque(Random.Range(10f, 20f), Random.Range(10f, 20f), Random.Range(10f, 20f), ForceMode.Impulse);
        // The shell takes on the rifle's current velocity.
        _rb.velocity = rb.velocity;

        if (_0forlocal1forclient == 0)
        {
            // Nothing here checks this flag; callers must test it before calling ShootM4. With
            // 0.07 s, that allows at most about 14 shots per second.
            isReadyToShootM4 = false;
        }

        yield return new WaitForSeconds(rate_of_fire);

        if (_0forlocal1forclient == 0)
        {
            isReadyToShootM4 = true;
        }

    }

    IEnumerator Reload()
    {
        yield return new WaitForSeconds(5f);

    }
}
