/*
 * Runs a networked player's gun handling with UNet. On the owning client, Update reads the Reload
 * and Fire1 buttons, fires the held M4 or AK47 through its weapon script, and sends Commands. The
 * server turns these into ClientRpcs so other clients replay the shot, tracer, reload animation
 * and sounds. Most effect Rpcs return early for the local player, which has already shown the
 * effect itself. Other players, weapons and hit objects are found with GameObject.Find by name, so
 * those names must match on every peer. Each shot raises recoilLevel and kicks
 * RecoilLerpFireTrans, and FixedUpdate cools the level and eases RecoilLerpRecoverTrans after it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;



/// <summary>
/// One instance sits on every player object on every peer; isLocalPlayer separates the owner's
/// copy, which reads input, from copies that only replay networked events.
/// </summary>
public class Player_Shoot_secondAttempt : NetworkBehaviour {

	private const string PLAYER_TAG = "Player";

	public Transform weaponAttachTransM4;				// the position on the model where the weapon will be (prefab that is)


	// gui object refrences to cache
	private Text reloadingText;
	public Text ammoInClipText;
	public Text ammoText;

	private LineRenderer laserLR;							// lerp lr points to look like a laser, in real time
	private WeaponLaserSight laserScript;	
	public Transform bullet_spawn_pos;
	public Transform grenadeHandTrans;

	public LayerMask mask;

	public GameObject[] muzzle_flash;

	public GameObject muzzleFlashSprite;
	public GameObject Biplane_MuzzleFlash_Prefab;
	public Light muzzleFlashLight;

	private bool can_fire = false;

	public Transform newBulletSpawnPos;
	/// <summary>
	/// Multiplier for each shot's random recoil: starts at 1, rises by recoilHeatUpRate per shot
	/// while below recoilLevelMax, and falls by recoilCoolDownRate per second in RecoilLevel.
	/// </summary>
	private float recoilLevel = 1;
	/// <summary>
	/// Growth stops once the level reaches this cap, but the last step can pass it: 1, 1.9, 2.8,
	/// 3.7, then 4.6, because 3.7 is still below 4.2.
	/// </summary>
	private float recoilLevelMax = 4.2f;
	private float recoilHeatUpRate = 0.9f;
	private float recoilCoolDownRate = 7f;
	/// <summary>
	/// Recovery rates used while RecoilLerpRecoverTrans eases back; Recoil swaps in the fire rates
	/// below for rate_of_fire seconds after a shot and restores these afterwards.
	/// </summary>
	private float recoilPosLerpRate = 7f;
	private float recoilRotLerpRate = 3f;
	/// <summary>
	/// Multiplied by Time.fixedDeltaTime to form a Lerp factor; with a 0.02 s step that gives 3,
	/// which Lerp clamps to 1, so the position reaches the kicked pose in one physics step.
	/// </summary>
	private float recoilFirePosLerpRate = 150f;
	private float recoilFireRotLerpRate = 11f;

	// weapon info
	public float rate_of_fire = 0.07f;			// higher value = slower fire rate
	public float range = 200f;					// the range each raycast shot can go, the bullets travel distance
	public int damage = 17;
	public int NumOfClips = 4;
	/// <summary>
	/// Clip size written by SetAmmoText; the reload and fire checks in this class compare against a
	/// literal 30 rather than reading this field.
	/// </summary>
	public int ammo_clip = 30;
	private float reloadSeconds = 3.5f;

	private bool dryFireSoundDelay = true;
	/// <summary>
	/// Cleared for 0.7 s by SendAngryAnimDelay, so holding Fire1 starts the angry face at most once
	/// per 0.7 s.
	/// </summary>
	private bool isReadyToSendAngryAnim = true;

	// bullet holes
	[SerializeField]
	private GameObject BulletHolePrefab;
	[SerializeField]
	private GameObject BulletHoleNoSoundPrefab;
	[SerializeField]
	private GameObject BulletPrefab;
	[SerializeField]
	private GameObject BulletFXPrefab;
	[SerializeField]
	private GameObject BulletFXBiplanePrefab;
	[SerializeField]
	private GameObject bloodCharacterHitPrefab;
	[SerializeField]
	private GameObject ImpactFragmentsPrefab;
	[SerializeField]
	private GameObject ImpactFragmentsBiplanePrefab;




	[SerializeField]
	public Transform RecoilBaseTrans;
	[SerializeField]
	private Transform RecoilLerpRecoverTrans;
	[SerializeField]
	public Transform RecoilLerpFireTrans;

	/// <summary>
	/// Lerp rates read by RecoilLevel on each physics step; Recoil switches them between the fire
	/// and recovery values.
	/// </summary>
	private float recoilCurrentPosLerpRate;
	private float recoilCurrentRotLerpRate;

	[SerializeField]
	private Transform ShellEjectSpawnPos;
	[SerializeField]
	private GameObject ShellPrefab;

	[SerializeField]
	private GameObject metalHitEffectPrefab;


	private Player_Network networkScript;
	private Player_Animation playerAnimScript;
	private Player_Team playerTeamScript;
	private Player_ThrowGrenade playerThrowGrenadeScript;


	[SerializeField]
	private AudioSource audioSource;
	[SerializeField]
	private AudioClip [] audioClip;

	private Rigidbody rb;
	private PlayerMovement playerMovementScript;
	/// <summary>
	/// Last aiming state sent by LaserSight, so laser Commands go out only when aiming changes.
	/// </summary>
	private bool AimingOn;
	private Player_FaceAnimation playerFaceAnimScript;
	[HideInInspector]
	public Player_PickupItems playerItemsScript;

	[HideInInspector]
	public Weapon_M4 weaponM4Script;

	[HideInInspector]
	public Weapon_M4 weaponAK47Script;



	public GameObject grenadePrefab;
	private Player_Melee playerMeleeScript;
	private Player_HelmetWobble playerHelmetWobbleScript;

	public GameObject AmmoHudSet;

	/// <summary>
	/// True from a reload's start until it completes or is interrupted; while set, CheckIfShooting
	/// blocks both firing and new reloads.
	/// </summary>
	public bool isReloading;
	/// <summary>
	/// Set by the interrupt Rpcs; the reload coroutines check it at each timed checkpoint, restore
	/// the animation weights and clear it together with isReloading.
	/// </summary>
	public bool isReloadingInturpted;
	/// <summary>
	/// While true, RecoilLevel eases the recover transform toward the fire transform; each shot
	/// sets it and CancelRecoilLerp clears it.
	/// </summary>
	public bool isLerpingRecoil;

	public GameObject m4BulletClientTracerPrefab;
	public GameObject sniperBulletClientTracerPrefab;
	public bool isAiming;
	public bool isAimingOn;
	private Player_Camera playerCamScript;
	private _LevelSettingsToPlayer levelSettingsToPlayerScript;
	private Player_ScriptsRef pScripts;

    /// <summary>
    /// Caches sibling components and scene UI; the order matters only in that
    /// levelSettingsToPlayerScript must be found before its texts are read.
    /// </summary>
    private void Start()
    {

		pScripts = GetComponent<Player_ScriptsRef>();

		levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();

		playerCamScript = GetComponent<Player_Camera>();

		if (isLocalPlayer)
        {
			// HUD texts come from the level settings only on the owning client; remote copies keep
			// whatever the inspector assigned.
			ammoText = levelSettingsToPlayerScript.ammoText;
			ammoInClipText = levelSettingsToPlayerScript.ammoInClipText;
		}

		playerHelmetWobbleScript = GetComponent<Player_HelmetWobble>();
		playerThrowGrenadeScript = GetComponent<Player_ThrowGrenade>();

		playerTeamScript = GetComponent<Player_Team>();

		playerItemsScript = GetComponent<Player_PickupItems>();

		playerMeleeScript = GetComponent<Player_Melee>();

		// cache vehcile prefabs
		Biplane_MuzzleFlash_Prefab = GetComponent<Player_Vehicles>().Biplane_MuzzleFlash_Prefab;

		// Takes the first LineRenderer and WeaponLaserSight among the children; LaserSightOn and
		// LaserSightOff toggle this renderer.
		laserLR = GetComponentInChildren<LineRenderer>();
		laserScript = GetComponentInChildren<WeaponLaserSight>();

		// cache UI stuff for this client user
		reloadingText = levelSettingsToPlayerScript.reloadingText;

		// if localplayer and reload text object exsits
		if (reloadingText != null) 
		{
			reloadingText.text = string.Empty;
		}

		playerMovementScript = GetComponent<PlayerMovement>();
		networkScript = GetComponent<Player_Network>();
		playerAnimScript = GetComponentInChildren<Player_Animation>();
		playerFaceAnimScript = GetComponent<Player_FaceAnimation>();

		rb = GetComponent<Rigidbody>();

        // Locks and hides the cursor only on the owner's client.
        if (isLocalPlayer) {
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}

	}


	// update
	void Update () {

		// Input and laser edges are handled only on the owning client; other peers get the results
		// through Commands and Rpcs.
		if (isLocalPlayer) { 
			CheckIfShooting();
			LaserSight();
        }

    }


	/// <summary>
	/// Runs on every copy, local or remote, so recoil cools and eases on every peer that replayed a
	/// shot.
	/// </summary>
	void FixedUpdate () {
		RecoilLevel();
	}




	/// <summary>
	/// Server relay for an M4 shot; CheckIfShooting passes 1, which the Rpc hands to the remote
	/// weapon copies.
	/// </summary>
	[Command]
	void CmdShootM4(int _0forlocal1forclient)
	{
		RpcShootM4(_0forlocal1forclient);
	}

	/// <summary>
	/// Runs on every client; the owner skips it because it already fired in CheckIfShooting.
	/// </summary>
	[ClientRpc]
	void RpcShootM4(int _0forlocal1forclient)
	{
		// if not my local player then shoot on all clients

		if (!isLocalPlayer)
		{
			// Replays the shot on this peer's copy of the weapon, then mirrors the owner's face,
			// helmet and recoil effects.
			weaponM4Script.ShootM4 (_0forlocal1forclient);
			playerFaceAnimScript.PlayFaceAnimCall ("Angry", 0.7f);

			// visuals
			if (weaponM4Script.ammoInClip > 0) {
				// The recoil visuals depend on the clip count held by this peer's copy of the
				// weapon script.
				playerHelmetWobbleScript.WobbleHelmet ();
				isLerpingRecoil = true;
				StartCoroutine (Recoil ());

				if (recoilLevel < recoilLevelMax) {
					recoilLevel += recoilHeatUpRate;
				}
			}

		}


	}

	/// <summary>
	/// Runs only on the server and sets the laser flag and the laser spawn object's active state on
	/// the server's copy of the AK47.
	/// </summary>
	[Command]
	void CmdAK47LaserOnOrOff(bool _on)
    {
		weaponAK47Script.isLaserOn = _on;

		if (_on == true)
        {
			weaponAK47Script.laserSpawnTrans.gameObject.SetActive(true);
		}
		else
        {
			weaponAK47Script.laserSpawnTrans.gameObject.SetActive(false);
		}
    }

	[Command]
	void CmdShootAK47(int _0forlocal1forclient)
	{
		RpcShootAK47(_0forlocal1forclient);
	}

	[ClientRpc]
	void RpcShootAK47(int _0forlocal1forclient)
	{
		// if not my local player then shoot on all clients

		if (!isLocalPlayer)
		{
			weaponAK47Script.ShootM4(_0forlocal1forclient);
			playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);

			// visuals
			if (weaponAK47Script.ammoInClip > 0)
			{
				playerHelmetWobbleScript.WobbleHelmet();
				isLerpingRecoil = true;
				StartCoroutine(Recoil());

				if (recoilLevel < recoilLevelMax)
				{
					recoilLevel += recoilHeatUpRate;
				}
			}

		}


	}






	/// <summary>
	/// Polled every frame on the owner while buttons are held. Each branch requires the weapon to
	/// be held and no reload, melee, cocked punch or grenade throw to be in progress.
	/// </summary>
	private void CheckIfShooting()
    {

		// RELOAD M4
		if (Input.GetButton("Reload"))
		{
			// Reloads only when the clip is below 30 and reserve ammo exists; the Command starts
			// the reload animation on other clients, and the coroutine handles the timing and the
			// ammo move here.
			if ( playerItemsScript.hasWeaponM4 && !isReloading && weaponM4Script.ammoInClip < 30 && weaponM4Script.ammo > 0 && !playerMeleeScript.isMelee && !playerMeleeScript.isPunchCockedBack && !playerThrowGrenadeScript.isThrowingGrenade) {

				CmdPlayReloadOnClients(gameObject.name);
				StartCoroutine(ReloadM4());
			}
			if (playerItemsScript.hasWeaponAK47 && !isReloading && weaponAK47Script.ammoInClip < 30 && weaponAK47Script.ammo > 0 && !playerMeleeScript.isMelee && !playerMeleeScript.isPunchCockedBack && !playerThrowGrenadeScript.isThrowingGrenade)
			{

				CmdPlayReloadOnClients(gameObject.name);
				StartCoroutine(ReloadAK47());
			}

		}

		// SHOOT M4
		if (Input.GetButton("Fire1") && playerItemsScript.hasWeaponM4 && !isReloading && weaponM4Script.isReadyToShootM4 && !playerMeleeScript.isMelee && !playerMeleeScript.isPunchCockedBack && !playerThrowGrenadeScript.isThrowingGrenade) {

			if (isReadyToSendAngryAnim) {
				// player angry face
				playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);
				StartCoroutine(SendAngryAnimDelay());
			}


			// isReadyToShootM4 is the weapon's own fire-rate gate; while it is false, holding
			// Fire1 does nothing this frame.
			if (weaponM4Script.isReadyToShootM4)
			{
				

				// shoot on ownclient
				weaponM4Script.ShootM4(0);

				// shoot on network, so all players can see / hear shot, local will be dissableded
				CmdShootM4(1);

				// update hud
				ammoInClipText.text = weaponM4Script.ammoInClip.ToString();

				// visuals
				if (weaponM4Script.ammoInClip > 0)
				{
					// Tracer, wobble and recoil run only while rounds remain after the shot; the
					// tracer Command sends the muzzle pose so other clients spawn their own copy.
					CmdSpawnM4ClientTrancerV2(weaponM4Script.bulletSpawnTrans.position, weaponM4Script.bulletSpawnTrans.rotation);

					playerHelmetWobbleScript.WobbleHelmet();
					isLerpingRecoil = true;
					StartCoroutine(Recoil());

					if (recoilLevel < recoilLevelMax)
					{
						recoilLevel += recoilHeatUpRate;
					}

				} 
				
				else
                {

					// An empty clip after a shot starts an automatic reload when reserve ammo
					// exists and no melee or grenade action is running.
					if (!isReloading && weaponM4Script.ammo > 0 && !playerMeleeScript.isPunchCockedBack && !playerMeleeScript.isMelee && !playerThrowGrenadeScript.isThrowingGrenade)
					{
						StartCoroutine(ReloadM4());
						CmdPlayReloadOnClients(gameObject.name);


					}
				}
			}
		} 	
		
		
		// SHOOT AK47
		if (Input.GetButton("Fire1") && playerItemsScript.hasWeaponAK47 && !isReloading && weaponAK47Script.isReadyToShootM4 && !playerMeleeScript.isMelee && !playerMeleeScript.isPunchCockedBack && !playerThrowGrenadeScript.isThrowingGrenade) {

			if (isReadyToSendAngryAnim) {
				// player angry face
				playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);
				StartCoroutine(SendAngryAnimDelay());
			}


			// Same flow as the M4 branch, but on weaponAK47Script and CmdShootAK47; the AK47 also
			// uses the M4 tracer Command and the weapon method named ShootM4.
			if (weaponAK47Script.isReadyToShootM4)
			{
				

				// shoot on ownclient
				weaponAK47Script.ShootM4(0);

				// shoot on network, so all players can see / hear shot, local will be dissableded
				CmdShootAK47(1);

				// update hud
				ammoInClipText.text = weaponAK47Script.ammoInClip.ToString();

				// visuals
				if (weaponAK47Script.ammoInClip > 0)
				{
					CmdSpawnM4ClientTrancerV2(weaponAK47Script.bulletSpawnTrans.position, weaponAK47Script.bulletSpawnTrans.rotation);
					
					playerHelmetWobbleScript.WobbleHelmet();
					isLerpingRecoil = true;
					StartCoroutine(Recoil());

					if (recoilLevel < recoilLevelMax)
					{
						recoilLevel += recoilHeatUpRate;
					}

				} 
				
				else
                {

					if (!isReloading && weaponAK47Script.ammo > 0 && !playerMeleeScript.isPunchCockedBack && !playerMeleeScript.isMelee && !playerThrowGrenadeScript.isThrowingGrenade)
					{
						StartCoroutine(ReloadAK47());
						CmdPlayReloadOnClients(gameObject.name);


					}
				}
			}
		}


	}

	/// <summary>
	/// Runs a 3.1 s reload as waits of 1, 1, 1 and 0.1 s, checking isReloadingInturpted after each
	/// one; an interrupt undoes the animation and returns without moving ammo. Only the owner
	/// checks reserve, plays the first sound, starts the animation and moves ammo; other copies run
	/// only the timing and the closing animation reset.
	/// </summary>
	public IEnumerator ReloadM4()
	{

		int ammoNeededToFillClip;

		if (isLocalPlayer) {

			// ammo check to make sure there is ammo to reload if 0 cancel reload
			if (weaponM4Script.ammo <= 0) {				
				// With an empty reserve the HUD is refreshed and the coroutine ends before
				// isReloading is set, so firing stays unblocked.
				ammoText.text = weaponM4Script.ammo.ToString();
				ammoInClipText.text = weaponM4Script.ammoInClip.ToString();
				yield break;
			}

			// Set before the first yield, so CheckIfShooting sees it on the next frame and cannot
			// start a second reload.
			isReloading = true;
			weaponM4Script.PlayReloadSound (1);
			playerAnimScript.playAnim ("Reload", true);
			// Left-hand IK and head weights drop to 0 for the reload animation; every exit path
			// below sets them back to 1.
			playerAnimScript.ikWeightLeftHand = 0;
			playerAnimScript.HeadWeight = 0f;
		}
		yield return new WaitForSeconds(1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
		{
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}
		yield return new WaitForSeconds(1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
		{
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}
		yield return new WaitForSeconds(1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
        {
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}
		yield return new WaitForSeconds(0.1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
		{
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}

		// Second-stage sound closes the reload; on remote copies PlayerFinishedReloadOnClients
		// plays the same stage after a matching 3.1 s.
		weaponM4Script.PlayReloadSound(2);

		playerAnimScript.playAnim("Reload", false);
		playerAnimScript.ikWeightLeftHand = 1;
		playerAnimScript.HeadWeight = 1f;


		// update scripts info localy
		if (isLocalPlayer) {

			// if theres enough ammo in reserve to fill the clip, fill it
			if (weaponM4Script.ammo >= 30 - weaponM4Script.ammoInClip) {

				// ammo needed to fill clip that is not full
				ammoNeededToFillClip = 30 - weaponM4Script.ammoInClip;

				// Example: 12 in the clip and 50 in reserve needs 18, so the clip becomes 30 and
				// the reserve 32; the new counts are then mirrored to the server's copy.
				weaponM4Script.ammoInClip = 30;
				weaponM4Script.ammo -= ammoNeededToFillClip;


				ammoText.text = weaponM4Script.ammo.ToString ();
				ammoInClipText.text = weaponM4Script.ammoInClip.ToString ();

				// update scripts info on server
				CmdUpdateM4AmmoOnServer (weaponM4Script.ammoInClip, weaponM4Script.ammo);

			} 

			// else if theres not enough ammo in reserve to fill the clip, add the remaining ammo to it
			else if (weaponM4Script.ammo > 0) {
				// Example: 12 in the clip and only 10 in reserve fails the check above (10 < 18),
				// so the clip becomes 22 and the reserve 0.
				weaponM4Script.ammoInClip += weaponM4Script.ammo;
				weaponM4Script.ammo = 0;
		
				ammoText.text = weaponM4Script.ammo.ToString ();
				ammoInClipText.text = weaponM4Script.ammoInClip.ToString ();

				// update scripts info on server
				CmdUpdateM4AmmoOnServer (weaponM4Script.ammoInClip, weaponM4Script.ammo);

			}

			// Cleared only inside the owner branch; the interrupt paths above clear it on every
			// copy.
			isReloading = false;

		}

	}

	/// <summary>
	/// Overwrites the server copy's counts with the values the owner computed, writing them as
	/// received.
	/// </summary>
	[Command]
	void CmdUpdateM4AmmoOnServer(int _ammoInClip, int _ammo)
	{
		weaponM4Script.ammoInClip = _ammoInClip;
		weaponM4Script.ammo = _ammo;
	}

	[Command]
	void CmdPlayReloadOnClients(string _playerID)
	{
		RpcPlayReloadOnClients(_playerID);
	}

	/// <summary>
	/// Runs on every client's copy of the reloading player; the owner returns because it already
	/// plays its own reload, and the rest find the player by name and start the remote animation.
	/// </summary>
	[ClientRpc]
	void RpcPlayReloadOnClients(string _playerID)
	{
		if (isLocalPlayer) {
			return;
		} else {

			GameObject player = GameObject.Find (_playerID);
			player.GetComponent<Player_Shoot_secondAttempt>().PlayReloadOnClients();

		}
	}

	/// <summary>
	/// Remote reload display: plays the first-stage sound for each weapon flag that is set, starts
	/// the animation and drops the IK and head weights.
	/// </summary>
	public void PlayReloadOnClients()
    {
		if (playerItemsScript.hasWeaponM4)
		{
			weaponM4Script.PlayReloadSound(1);
		}
		if (playerItemsScript.hasWeaponAK47)
		{
			weaponAK47Script.PlayReloadSound(1);
		}

		playerAnimScript.playAnim("Reload", true);

		playerAnimScript.ikWeightLeftHand = 0;
		playerAnimScript.HeadWeight = 0f;

		// The 3.1 s delay matches the sum of the reload coroutines' waits, so remote animations
		// end when the owner's reload does.
		Invoke("PlayerFinishedReloadOnClients", 3.1f);
	}

	/// <summary>
	/// Invoked by name from PlayReloadOnClients; it does not read isReloadingInturpted.
	/// </summary>
	void PlayerFinishedReloadOnClients()
    {
		if (playerItemsScript.hasWeaponM4) {
			weaponM4Script.PlayReloadSound(2);
		}
		if (playerItemsScript.hasWeaponAK47)
		{
			weaponAK47Script.PlayReloadSound(2);
		}
		

		playerAnimScript.playAnim ("Reload", false);
		playerAnimScript.ikWeightLeftHand = 1;
		playerAnimScript.HeadWeight = 1f;
	}

	/// <summary>
	/// Server relay for a reload cancel; the Rpc marks only the named player's copies on non-owner
	/// clients.
	/// </summary>
	[Command]
	public void CmdInturuptReloadM4(string _playerID)
	{
		RpcInturuptReloadM4(_playerID);
	}

	[ClientRpc]
	void RpcInturuptReloadM4(string _playerID)
	{

		if (isLocalPlayer) {
			return;
		} 

		else {

			Debug.Log("network cancel relaod");

			// A missing player is ignored; otherwise the named copy's flag is set, and a running
			// reload coroutine acts on it at its next checkpoint.
			if (GameObject.Find (_playerID) != null) {
				GameObject player = GameObject.Find(_playerID);
				player.GetComponent<Player_Shoot_secondAttempt>().isReloadingInturpted = true;


			} 


		}

	}

	/// <summary>
	/// Same waits, interrupt checks and ammo arithmetic as ReloadM4, applied to weaponAK47Script
	/// and synced through CmdUpdateAK47AmmoOnServer.
	/// </summary>
	public IEnumerator ReloadAK47()
	{

		int ammoNeededToFillClip;

		if (isLocalPlayer)
		{

			// ammo check to make sure there is ammo to reload if 0 cancel reload
			if (weaponAK47Script.ammo <= 0)
			{
				ammoText.text = weaponAK47Script.ammo.ToString();
				ammoInClipText.text = weaponAK47Script.ammoInClip.ToString();
				yield break;
			}

			isReloading = true;
			weaponAK47Script.PlayReloadSound(1);
			playerAnimScript.playAnim("Reload", true);
			playerAnimScript.ikWeightLeftHand = 0;
			playerAnimScript.HeadWeight = 0f;
		}
		yield return new WaitForSeconds(1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
		{
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}
		yield return new WaitForSeconds(1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
		{
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}
		yield return new WaitForSeconds(1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
		{
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}
		yield return new WaitForSeconds(0.1f);

		// if reload is intuputed, cut coroutine off
		if (isReloadingInturpted)
		{
			playerAnimScript.playAnim("Reload", false);
			playerAnimScript.ikWeightLeftHand = 1;
			playerAnimScript.HeadWeight = 1f;
			isReloadingInturpted = false;
			isReloading = false;
			yield break;
		}

		weaponAK47Script.PlayReloadSound(2);

		playerAnimScript.playAnim("Reload", false);
		playerAnimScript.ikWeightLeftHand = 1;
		playerAnimScript.HeadWeight = 1f;


		// update scripts info localy
		if (isLocalPlayer)
		{

			// if theres enough ammo in reserve to fill the clip, fill it
			if (weaponAK47Script.ammo >= 30 - weaponAK47Script.ammoInClip)
			{

				// ammo needed to fill clip that is not full
				ammoNeededToFillClip = 30 - weaponAK47Script.ammoInClip;

				// Example: an empty clip with 30 in reserve needs 30, so the clip becomes 30 and
				// the reserve 0; with 25 in reserve the else branch gives a clip of 25 and a
				// reserve of 0.
				weaponAK47Script.ammoInClip = 30;
				weaponAK47Script.ammo -= ammoNeededToFillClip;


				ammoText.text = weaponAK47Script.ammo.ToString();
				ammoInClipText.text = weaponAK47Script.ammoInClip.ToString();

				// update scripts info on server
				CmdUpdateAK47AmmoOnServer(weaponAK47Script.ammoInClip, weaponAK47Script.ammo);

			}

			// else if theres not enough ammo in reserve to fill the clip, add the remaining ammo to it
			else if (weaponAK47Script.ammo > 0)
			{
				weaponAK47Script.ammoInClip += weaponAK47Script.ammo;
				weaponAK47Script.ammo = 0;

				ammoText.text = weaponAK47Script.ammo.ToString();
				ammoInClipText.text = weaponAK47Script.ammoInClip.ToString();

				// update scripts info on server
				CmdUpdateAK47AmmoOnServer(weaponAK47Script.ammoInClip, weaponAK47Script.ammo);

			}

			isReloading = false;

		}

	}

	[Command]
	void CmdUpdateAK47AmmoOnServer(int _ammoInClip, int _ammo)
	{
		weaponAK47Script.ammoInClip = _ammoInClip;
		weaponAK47Script.ammo = _ammo;
	}



	/// <summary>
	/// Starts the AK47 reload coroutine on this copy; on a non-owner copy that runs only the timing
	/// and the closing animation reset.
	/// </summary>
	public void NetworkReloadAK47()
	{
		StartCoroutine(ReloadAK47());
	}

	[Command]
	public void CmdReloadAK47(string _playerID)
	{
		RpcReloadAK47(_playerID);
	}

	/// <summary>
	/// Non-owner clients find the named player and start the AK47 reload coroutine through
	/// NetworkReloadAK47.
	/// </summary>
	[ClientRpc]
	void RpcReloadAK47(string _playerID)
	{

		if (isLocalPlayer)
		{
			return;
		}

		else
		{
			Debug.Log("play reload anim on network");

			if (GameObject.Find(_playerID) != null)
			{
				GameObject player = GameObject.Find(_playerID);
				player.GetComponent<Player_Shoot_secondAttempt>().NetworkReloadAK47();

				NetworkReloadAK47();
			}


		}

	}

	[Command]
	public void CmdInturuptReloadAK47(string _playerID)
	{
		RpcInturuptReloadAK47(_playerID);
	}

	[ClientRpc]
	void RpcInturuptReloadAK47(string _playerID)
	{

		if (isLocalPlayer)
		{
			return;
		}

		else
		{

			Debug.Log("network cancel relaod");

			if (GameObject.Find(_playerID) != null)
			{
				GameObject player = GameObject.Find(_playerID);
				player.GetComponent<Player_Shoot_secondAttempt>().isReloadingInturpted = true;
			}


		}

	}




	// ===================================================================== PRIVATE FUNCTIONS ===============================


	private IEnumerator SendAngryAnimDelay()
	{
		// Cleared before the wait and set again after 0.7 s, the same length as the face animation
		// passed to PlayFaceAnimCall.
		isReadyToSendAngryAnim = false;

		yield return new WaitForSeconds(0.7f);

		isReadyToSendAngryAnim = true;

	}

	// normal sound on client shoots
	public void PlaySound(int _clip)
    {
		// Clip 0 is a fired shot heard up to 180 units, picking audioClip[0] or [1] because
		// integer Random.Range excludes its maximum. Clip 1 is a dry fire using audioClip[3],
		// heard up to 20. Any other value replays the previous clip with new volume and pitch.
		if (_clip == 0)
        {
			audioSource.maxDistance = 180;

			audioSource.clip = audioClip[UnityEngine.Random.Range(0, 2)];
		}

		// empty dry fire
		if (_clip == 1)
        {
			audioSource.maxDistance = 20;

			audioSource.clip = audioClip[3];

		}



		audioSource.volume = UnityEngine.Random.Range(0.6f, 0.8f);
		audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.1f);
		audioSource.Play();
    }


	// synced across all players
	[Command]
	private void CmdPlaySound(string _uIdenity)
    {
		RpcPlaySound(_uIdenity);
	}
	[ClientRpc]
	private void RpcPlaySound(string _uIdenity)
	{
		// Non-owner clients play the dry-fire clip on the named player's copy.
		if (!isLocalPlayer)
        {
			GameObject owner = GameObject.Find(_uIdenity);

			owner.GetComponent<Player_Shoot_secondAttempt>().PlaySound(1);
		}
	}



	/// <summary>
	/// Called on every physics step. Cools recoilLevel by 0.14 per step at a 0.02 s step, so the
	/// last step can leave it just under 1 (1.1 becomes 0.96). While isLerpingRecoil is set, it
	/// eases the recover transform toward the fire transform that Recoil kicks and then zeroes.
	/// </summary>
	private void RecoilLevel()
	{
		if (recoilLevel > 1)
		{
			recoilLevel -= recoilCoolDownRate * Time.fixedDeltaTime;
		}

		if (isLerpingRecoil)
		{
			// The factor is fixedDeltaTime times the current rate: the fire rate 150 reaches the
			// target in one step, while the recovery rate 7 covers 14 percent of the remaining
			// distance per 0.02 s step.
			RecoilLerpRecoverTrans.position = Vector3.Lerp(RecoilLerpRecoverTrans.position, RecoilLerpFireTrans.position, Time.fixedDeltaTime * recoilCurrentPosLerpRate);

			RecoilLerpRecoverTrans.rotation = Quaternion.Lerp(RecoilLerpRecoverTrans.rotation, RecoilLerpFireTrans.rotation, Time.fixedDeltaTime * recoilCurrentRotLerpRate);

		}
	}

	/// <summary>
	/// Kicks RecoilLerpFireTrans by random rotation and position offsets and holds them with the
	/// fast lerp rates for rate_of_fire seconds. It then zeroes the transform, restores the slow
	/// rates and schedules CancelRecoilLerp for 3 s later.
	/// </summary>
	IEnumerator Recoil()
	{
		recoilCurrentPosLerpRate = recoilFirePosLerpRate;
		recoilCurrentRotLerpRate = recoilFireRotLerpRate;

		float randomRotationX = UnityEngine.Random.Range(-5f, 1f);
		float randomRotationY = UnityEngine.Random.Range(-2f, 2f);
		float randomRotationZ = UnityEngine.Random.Range(-0.2f, 0.2f);

		// Offsets are added and scale with recoilLevel, so quick shots stack until the reset
		// below; at level 4.6 the X offset spans -23 to 4.6 degrees, tilted mostly one way.
		RecoilLerpFireTrans.localEulerAngles += new Vector3(randomRotationX * recoilLevel, randomRotationY * recoilLevel, randomRotationZ * recoilLevel);

		float recoilKickX = UnityEngine.Random.Range(-0.005f, 0.005f);
		float recoilKickY = UnityEngine.Random.Range(-0.005f, 0.005f);
		// The backward Z kick is not scaled by recoilLevel, unlike the sideways X and Y kicks.
		float recoilKickZ = UnityEngine.Random.Range(-0.09f, -0.12f);
		RecoilLerpFireTrans.localPosition += new Vector3(recoilKickX * recoilLevel, recoilKickY * recoilLevel, recoilKickZ);

		yield return new WaitForSeconds(rate_of_fire);

		// Resetting the target to the rest pose lets the recover transform drift back at the
		// slower rates.
		RecoilLerpFireTrans.localEulerAngles = Vector3.zero;
		RecoilLerpFireTrans.localPosition = Vector3.zero;

		recoilCurrentPosLerpRate = recoilPosLerpRate;
		recoilCurrentRotLerpRate = recoilRotLerpRate;

		// Each shot schedules its own cancel; a later shot sets isLerpingRecoil true again before
		// its coroutine starts.
		Invoke("CancelRecoilLerp", 3);
	}

	void CancelRecoilLerp()
	{
		isLerpingRecoil = false;
	}


	/// <summary>
	/// Shows one random muzzle_flash child, enlarged and spun, together with the camera-facing
	/// sprite and the light, for 0.025 s. It then hides them and resets the child to scale 1 and
	/// zero rotation. muzzle_flash must hold at least one element.
	/// </summary>
	IEnumerator MuzzleFlash()
	{
		float randomScale = UnityEngine.Random.Range(0.6f, 0.8f);
		float randomRotationX = UnityEngine.Random.Range(-200f, 200f);

		int mfRandArrayElementSelector = UnityEngine.Random.Range(0, muzzle_flash.Length);

		// muzzle flash randomizer
		muzzle_flash[mfRandArrayElementSelector].transform.localScale += new Vector3(randomScale, randomScale, randomScale);
		muzzle_flash[mfRandArrayElementSelector].transform.localEulerAngles += new Vector3(randomRotationX, 0, 0);
		muzzle_flash[mfRandArrayElementSelector].SetActive(true);
		muzzleFlashLight.enabled = true;

		// do for sprite
		muzzleFlashSprite.transform.LookAt(Camera.main.transform.position, Vector3.up);
		muzzleFlashSprite.SetActive(true);

		yield return new WaitForSeconds(.025f);

		// undo
		muzzleFlashSprite.SetActive(false);

		muzzleFlashLight.enabled = false;
		muzzle_flash[mfRandArrayElementSelector].SetActive(false);
		muzzle_flash[mfRandArrayElementSelector].transform.localScale = new Vector3(1, 1, 1);
		muzzle_flash[mfRandArrayElementSelector].transform.localEulerAngles = Vector3.zero;

		
	}


	/// <summary>
	/// Server-side hit resolution: both players are found by name, and the call does nothing if
	/// either is missing. The rounded distance between them goes to TakeDamage, then an Rpc tells
	/// every client to push the victim.
	/// </summary>
	[Command]
	public void CmdTellServerWhoWasShot(string _uIdentityShooter, string _uIdentityShootee, int _damage, Vector3 _addFOrceToRagdoll)
	{

		// error check
		if (GameObject.Find(_uIdentityShootee) == null || GameObject.Find(_uIdentityShooter) == null)
        {
			return;
        }

		GameObject Shooter = GameObject.Find(_uIdentityShooter);
		GameObject Shootee = GameObject.Find(_uIdentityShootee);


		Player_ScriptsRef pShooterRef = Shooter.GetComponent<Player_ScriptsRef>();
		Player_ScriptsRef pShooteeRef = Shootee.GetComponent<Player_ScriptsRef>();

		// deal with bullet
		float fromShooterToShootee = Vector3.Distance(Shooter.transform.position, Shootee.transform.position);

		// The setting comes from this object's level settings. When friendly fire is on, anyone
		// takes full damage; when it is off, a teammate gets a TakeDamage call with 0 damage and
		// an enemy gets the full amount.
		if (pScripts.levelSettingsToPlayerScript.friendlyFire == true)
		{
			pShooteeRef.playerHealthScript.TakeDamage(_damage, _uIdentityShooter, Mathf.RoundToInt(fromShooterToShootee), 0, 0, _addFOrceToRagdoll);
		} 
		else if (pShooteeRef.playerTeamScript.team1or2 == pShooterRef.playerTeamScript.team1or2)
		{
			pShooteeRef.playerHealthScript.TakeDamage(0, _uIdentityShooter, Mathf.RoundToInt(fromShooterToShootee), 0, 0, _addFOrceToRagdoll);
		}
		else
        {
			pShooteeRef.playerHealthScript.TakeDamage(_damage, _uIdentityShooter, Mathf.RoundToInt(fromShooterToShootee), 0, 0, _addFOrceToRagdoll);
		}

		// rpc send to shootee the force of being hit as rigidbody velocity (for shot)
		int hitForce;
		// Example: damage 17 gives 80 and damage 100 gives 300; exactly 60 still gives 80.
		if (_damage > 60)
        {
			hitForce = 300;
		} 
		else
        {
			hitForce = 80;
		}
		RpcApplyHitForcetoPlayer(_uIdentityShooter, _uIdentityShootee, hitForce);

	}



	/// <summary>
	/// Every client runs this, but only the client owning the shootee applies the push, inside
	/// ApplyHitForcetoPlayer.
	/// </summary>
	[ClientRpc]
	public void RpcApplyHitForcetoPlayer(string _uIdentityShooter, string _uIdentityShootee, int _forceAmount)
    {
		GameObject shootee = GameObject.Find(_uIdentityShootee);

		shootee.GetComponent<Player_Shoot_secondAttempt>().ApplyHitForcetoPlayer(_uIdentityShooter, _forceAmount);

    }

	/// <summary>
	/// Applies an impulse along the shooter's RecoilLerpFireTrans forward at the shootee's origin,
	/// only on the client where the shootee is the local player.
	/// </summary>
	public void ApplyHitForcetoPlayer(string _uIdentityShooter, int _forceAmount)
    {
		if (isLocalPlayer) {
			GameObject shooter = GameObject.Find (_uIdentityShooter);

			Rigidbody shooteeRB = gameObject.GetComponent<Rigidbody> ();

			shooteeRB.AddForceAtPosition (_forceAmount * shooter.GetComponent<Player_Shoot_secondAttempt> ().RecoilLerpFireTrans.transform.forward, transform.position, ForceMode.Impulse);
		}

	}


	/// <summary>
	/// The server applies biplane damage to the named part; unknown names are ignored.
	/// </summary>
	[Command]
	public void CmdTellServerBiplaneWasShot(string _biplanePartName, int _damage)
    {
		GameObject bpPart = GameObject.Find(_biplanePartName);

		if (bpPart != null) {
			bpPart.GetComponent <Biplane_DamagePart> ().BiplanePartTakeDamage (_damage);
		}
    }


	[Command]
	public void CmdHeadOff(string _playerName, Vector3 _force)
	{
		RpcHeadOff(_playerName, _force);
	}



	/// <summary>
	/// Runs on every client, including the owner, and detaches the named player's head with the
	/// given force.
	/// </summary>
	[ClientRpc]
	public void RpcHeadOff(string _playerName, Vector3 _force)
	{
		// find the player with that name we need to turn of head on
		GameObject playerWeNeedToTurnHeadOfOn = GameObject.Find(_playerName);
		playerWeNeedToTurnHeadOfOn.GetComponent<Player_Death>().HeadOff(_force);
	}






	// ================== LASER ======================

	[Client]
	void LaserSight()
	{
		if (!isLocalPlayer) {
			return;
		}

		// Edge detection: a Command is sent only when the movement script's aiming flag differs
		// from AimingOn, which then records the new state.
		if (playerMovementScript.isAiming == true && AimingOn == false)
		{
			CmdLaserSightOn(transform.name);

			AimingOn = true;
		}
		else if (playerMovementScript.isAiming == false && AimingOn == true)
		{
			CmdLaserSightOff(transform.name);
			AimingOn = false;

		}

	}

	[Command]
	void CmdLaserSightOn(string _uIdenity)
	{
		RpcLaserSightOn(_uIdenity);
	}

	[Command]
	public void CmdLaserSightOff(string _uIdenity)
	{
		RpcLaserSightOff(_uIdenity);
	}

	/// <summary>
	/// Runs on all clients, including the owner, so every peer toggles the named player's laser
	/// line.
	/// </summary>
	[ClientRpc]
	void RpcLaserSightOn(string _uIdenity)
	{
		GameObject owner = GameObject.Find(_uIdenity);
		owner.GetComponent<Player_Shoot_secondAttempt>().LaserSightOn();
	}
	[ClientRpc]
	void RpcLaserSightOff(string _uIdenity)
	{
		GameObject owner = GameObject.Find(_uIdenity);
		owner.GetComponent<Player_Shoot_secondAttempt>().LaserSightOff();

	}

	/// <summary>
	/// Toggles only the LineRenderer cached in Start; the laser script is left untouched.
	/// </summary>
	public void LaserSightOn()
	{
		laserLR.enabled = true;
	}

	public void LaserSightOff()
	{
		laserLR.enabled = false;
	}




	// synced bullet hole network 
	[Command]
	public void CmdMetalHitEffect(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal)
	{
		RpcMetalHitEffect(_bulletHolePos, _bulletHoleNormal);

	}

	[ClientRpc]
	void RpcMetalHitEffect(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal)
	{

		// The shooter's own client is skipped; other clients spawn the metal effect facing along
		// the surface normal.
		if (isLocalPlayer) {
			return;
		}

		Instantiate(metalHitEffectPrefab, _bulletHolePos, Quaternion.LookRotation(_bulletHoleNormal));

	}



	// synced bullet hole network 
	[Command]
	public void CmdBulletHoles(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit, bool _playSound)
	{
		RpcBulletHoles(_bulletHolePos, _bulletHoleNormal, _nameOfWhatHit, _playSound);
	}

	[ClientRpc]
	void RpcBulletHoles(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit, bool _playSound)
	{

		// Calls through this object's own component, so BulletHolesClient runs on the shooter's
		// copy on each client, and its isLocalPlayer check skips the shooter's client.
		gameObject.GetComponent<Player_Shoot_secondAttempt>().BulletHolesClient(_bulletHolePos, _bulletHoleNormal, _nameOfWhatHit, _playSound);

	}


	/// <summary>
	/// Spawns a bullet hole parented to the named hit object, plus impact fragments; _playSound
	/// chooses between the prefab with sound and the silent one. Nothing spawns if the name is not
	/// found.
	/// </summary>
	void BulletHolesClient(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit, bool _playSound)
	{

		if (!isLocalPlayer) {
			GameObject objHit = GameObject.Find(_nameOfWhatHit);

			if (objHit == null) {
				return;
			}



			if (_playSound)
			{
				GameObject bulletHole = Instantiate (BulletHolePrefab, _bulletHolePos, Quaternion.LookRotation (_bulletHoleNormal));
				bulletHole.transform.parent = objHit.transform;
				bulletHole.transform.localPosition = _bulletHolePos;

				GameObject impactFragment = Instantiate (ImpactFragmentsPrefab, bulletHole.transform.position, Quaternion.LookRotation (_bulletHoleNormal));

				// rn the randomizer for impactFragment is the same as for regular bullethole, for now
				float randomSize = UnityEngine.Random.Range (0.8f, 1.2f);
				float randRot = UnityEngine.Random.Range (-200f, 200f);
				// The same random size (0.8 to 1.2 added to each axis) and spin around the normal
				// are applied to both the hole and its fragments.
				bulletHole.transform.localScale += new Vector3 (randomSize, randomSize, randomSize);
				bulletHole.transform.localEulerAngles += new Vector3 (0, 0, randRot);

				impactFragment.transform.localScale += new Vector3 (randomSize, randomSize, randomSize);
				impactFragment.transform.localEulerAngles += new Vector3 (0, 0, randRot);
			} 
			else 
			{
				GameObject bulletHoleNS = Instantiate (BulletHoleNoSoundPrefab, _bulletHolePos, Quaternion.LookRotation (_bulletHoleNormal));
				bulletHoleNS.transform.parent = objHit.transform;
				bulletHoleNS.transform.localPosition = _bulletHolePos;

				GameObject impactFragment = Instantiate (ImpactFragmentsPrefab, bulletHoleNS.transform.position, Quaternion.LookRotation (_bulletHoleNormal));

				// rn the randomizer for impactFragment is the same as for regular bullethole, for now
				float randomSize = UnityEngine.Random.Range (0.8f, 1.2f);
				float randRot = UnityEngine.Random.Range (-200f, 200f);
				bulletHoleNS.transform.localScale += new Vector3 (randomSize, randomSize, randomSize);
				bulletHoleNS.transform.localEulerAngles += new Vector3 (0, 0, randRot);

				impactFragment.transform.localScale += new Vector3 (randomSize, randomSize, randomSize);
				impactFragment.transform.localEulerAngles += new Vector3 (0, 0, randRot);

			}

		}


	}

	// character impact effect
	[Command]
	public void CmdCharacterBloodEffect(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit, int _bloodPrefs)
	{
		RpcCharacterBloodEffect(_bulletHolePos, _bulletHoleNormal, _nameOfWhatHit, _bloodPrefs);
	}

	[ClientRpc]
	void RpcCharacterBloodEffect(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit, int _bloodPrefs)
	{
		// Blood appears only on non-owner clients and only when the level settings enable blood
		// effects.
		if (!isLocalPlayer && pScripts.levelSettingsToPlayerScript.bloodEffects) {
			CharacterBloodEffect(_bulletHolePos, _bulletHoleNormal, _nameOfWhatHit, _bloodPrefs);

		}
	}

	/// <summary>
	/// Spawns a blood hit effect parented to the named object, with a bubble burst sized by
	/// _bloodPrefs; nothing happens if the name is not found.
	/// </summary>
	void CharacterBloodEffect(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit, int _bloodPrefs)
	{
		GameObject objHit = GameObject.Find(_nameOfWhatHit);

		if (objHit == null)
		{
			return;
		}



		GameObject bloodChr = Instantiate(bloodCharacterHitPrefab, _bulletHolePos, Quaternion.LookRotation(_bulletHoleNormal));
		bloodChr.transform.parent = objHit.transform;
		bloodChr.transform.localPosition = _bulletHolePos;

		// blood volum
		if (_bloodPrefs == 0)
		{
			// Integer Random.Range excludes its maximum: level 0 spawns 1 or 2 bubbles at 1, level
			// 1 spawns 4 to 6 at 1.5, and level 2 spawns 17 to 20 at 4; other values spawn no
			// bubbles.
			bloodChr.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(UnityEngine.Random.Range(1, 3), 1f);
		}

		if (_bloodPrefs == 1)
		{
			bloodChr.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(UnityEngine.Random.Range(4, 7), 1.5f);
		}

		if (_bloodPrefs == 2)
		{
			bloodChr.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(UnityEngine.Random.Range(17, 21), 4f);
		}


		// Adds 0.03 to 0.032 to each scale axis, plus a random spin around the normal.
		float randomSize = UnityEngine.Random.Range(0.03f, 0.032f);
		float randRot = UnityEngine.Random.Range(-200f, 200f);
		bloodChr.transform.localScale += new Vector3(randomSize, randomSize, randomSize);
		bloodChr.transform.localEulerAngles += new Vector3(0, 0, randRot);




	}


	// synced bullet hole network 
	[Command]
	public void CmdBulletHolesBiplane(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit)
	{
		RpcBulletHolesBiplane(_bulletHolePos, _bulletHoleNormal, _nameOfWhatHit);
	}

	[ClientRpc]
	void RpcBulletHolesBiplane(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit)
	{

		gameObject.GetComponent<Player_Shoot_secondAttempt>().BulletHolesClientBiplane(_bulletHolePos, _bulletHoleNormal, _nameOfWhatHit);

	}


	/// <summary>
	/// Biplane variant: always uses the prefab with sound and the biplane fragments, with a random
	/// size of 2.8 to 4.2 added to the hole and 1.5 times that, 4.2 to 6.3, to the fragments.
	/// </summary>
	void BulletHolesClientBiplane(Vector3 _bulletHolePos, Vector3 _bulletHoleNormal, string _nameOfWhatHit)
	{

		if (!isLocalPlayer) {
			GameObject objHit = GameObject.Find(_nameOfWhatHit);

			if (objHit == null)
			{
				return;
			}

			GameObject bulletHole = Instantiate(BulletHolePrefab, _bulletHolePos, Quaternion.LookRotation(_bulletHoleNormal));
			bulletHole.transform.parent = objHit.transform;
			bulletHole.transform.localPosition = _bulletHolePos;

			GameObject impactFragment = Instantiate(ImpactFragmentsBiplanePrefab, bulletHole.transform.position, Quaternion.LookRotation(_bulletHoleNormal));
			bulletHole.transform.parent = objHit.transform;
			// rn the randomizer for impactFragment is the same as for regular bullethole, for now

			float randomSize = UnityEngine.Random.Range(2.8f, 4.2f);
			float randRot = UnityEngine.Random.Range(-200f, 200f);
			bulletHole.transform.localScale += new Vector3(randomSize, randomSize, randomSize);
			bulletHole.transform.localEulerAngles += new Vector3(0, 0, randRot);

			impactFragment.transform.localScale += new Vector3(randomSize * 1.5f, randomSize * 1.5f, randomSize * 1.5f);
			impactFragment.transform.localEulerAngles += new Vector3(0, 0, randRot);

		}
	}



	/// <summary>
	/// Spawns a shell at the ejection point with a sideways and upward impulse and random spin, and
	/// gives it the player's current velocity.
	/// </summary>
	void ShellEject() {

		GameObject shellInstant = Instantiate(ShellPrefab, ShellEjectSpawnPos.position, ShellEjectSpawnPos.rotation);
		Rigidbody shellRB = shellInstant.GetComponent<Rigidbody>();
		shellRB.AddRelativeForce(0.28f, 0.3f, 0, ForceMode.Impulse); // forward
		shellRB.AddRelativeTorque(UnityEngine.Random.Range(10f, 20f), UnityEngine.Random.Range(10f, 20f), UnityEngine.Random.Range(10f, 20f), ForceMode.Impulse);
		shellRB.velocity = rb.velocity;
	}

	/// <summary>
	/// Writes ammo_clip, the clip-size setting, into the reserve ammo text.
	/// </summary>
	public void SetAmmoText() {
		ammoText.text = ammo_clip.ToString();
	}
	public void SetClipsText() {
	}

	// ======================================================= BULLET TRACERS =======================================================

	[Command]
	public void CmdBulletTracer(Vector3 _bulletTracerPos, Quaternion _bulletTracerRot, string _nameOfShooter, int bulletType_0M4_1Bi, string _L_or_R)
	{
		RpcBulletTracer(_bulletTracerPos, _bulletTracerRot, _nameOfShooter, bulletType_0M4_1Bi, _L_or_R);
	}

	[ClientRpc]
	void RpcBulletTracer(Vector3 _bulletTracerPos, Quaternion _bulletTracerRot, string _nameOfShooter, int bulletType_0M4_1Bi, string _L_or_R)
	{

		// Biplane shot replay on non-owner clients: spawns the biplane bullet and a muzzle flash
		// parented to this player's biplane, then plays the left gun sound for "L" and the right
		// gun sound for any other string.
		if (isLocalPlayer) {
			return;
		}

		GameObject InstBulletBP = Instantiate(pScripts.playerVehiclesScript.BiplaneBulletPrefab, _bulletTracerPos, _bulletTracerRot);
		InstBulletBP.SetActive(true);

		GameObject mF = Instantiate(pScripts.playerVehiclesScript.Biplane_MuzzleFlash_Prefab, _bulletTracerPos, _bulletTracerRot);
		mF.transform.parent = pScripts.playerVehiclesScript.biplane.transform;

		if (_L_or_R == "L") {
			pScripts.playerVehiclesScript.PlaySoundBiplaneLeftGun ();
		} 

		else {
			pScripts.playerVehiclesScript.PlaySoundBiplaneRightGun ();
		}

	}

	/// <summary>
	/// On non-owner copies, type 0 spawns the M4 bullet effect and type 1 spawns the biplane bullet
	/// with its muzzle flash; other types spawn nothing.
	/// </summary>
	void BulletTracerClient(Vector3 _bulletTracerPos, Quaternion _bulletTracerRot, string _nameOfShooter, int bulletType_0M4_1Bi)
	{
		if (!isLocalPlayer) {

			if (bulletType_0M4_1Bi == 0) { 

				Instantiate ( BulletFXPrefab, _bulletTracerPos, _bulletTracerRot);
            }

			if (bulletType_0M4_1Bi == 1)
			{
				GameObject InstBulletBP = Instantiate(BulletFXBiplanePrefab, _bulletTracerPos, _bulletTracerRot);
				InstBulletBP.SetActive(true);

				Instantiate(Biplane_MuzzleFlash_Prefab, _bulletTracerPos, _bulletTracerRot);
			}
        }
	}




	// =============================================================== TOWER ==============================================


	[Command]
	public void CmdDoDamageToTower(int _damage)
	{
		// Server-only; finds the tower by the fixed scene name "Breakable tower", which must exist
		// with a Breakable_Tower component.
		Breakable_Tower towerBreakable = GameObject.Find("Breakable tower").GetComponent<Breakable_Tower>();
		towerBreakable.TowerTakeDamage(_damage);
	}





	// =============================================================== BUILDINGS ==============================================

	// rn just for building but can be used for any breakable objects
	[Command]
	public void CmdBreakableObjectGeneric(string _whatWasHit, int _damage, int _customCommandID)
	{
		// The Rpc reaches other clients, and the server damages its own copy here unless this
		// object is the host's local player.
		RpcBreakableObjectGeneric(_whatWasHit, _damage, _customCommandID);

		if (!isLocalPlayer) {
			GameObject objHit = GameObject.Find(_whatWasHit);


			if (objHit != null)
			{
				// Only objects carrying Envi_BreakBuildingPiece take damage; other hit objects are
				// ignored on the server.
				if (objHit.GetComponent<Envi_BreakBuildingPiece>() != null)
				{
					objHit.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(_damage);
				}
			}
			else
			{
				Debug.LogError("object to damage not found");
			}
		}


	}

	[ClientRpc]
	void RpcBreakableObjectGeneric(string _whatWasHit, int _damage, int _customCommandID)
	{
		// The owner and any host are skipped, since the host's copy is handled in the Command
		// above.
		if (isLocalPlayer || isServer)
        {
			return;

		} 

		else
        {
			GameObject objHit = GameObject.Find(_whatWasHit);

			if (objHit != null)
			{
				GameObject.Find(_whatWasHit).GetComponent<Envi_BreakBuildingPiece>().DamagePiece(_damage);
			
			}

			else
			{
				Debug.LogError("object to damage not found");
			}


		}
	}


	// rn only for grenade
	[Command]
	void CmdSpawnGrenade()
    {
		// Spawned one unit above the player and registered with NetworkServer.Spawn so every
		// client receives it.
		GameObject spawnedgrenade = Instantiate(grenadePrefab, transform.position + new Vector3(0f, 1f, 0f), transform.rotation);

		NetworkServer.Spawn(spawnedgrenade);
	}



	// this is for when a client has collided with a flyer, and that collision isnt registered on the server, we can tell the server we need to add force to that collider who is registered on server 
	// by its name, and the amount of force to apply, it then tells all clients this and they do the same thing!
	[Command]
	public void CmdAddForceByName(string _nameOfColToAddForceTo, Vector3 _vec3vel)
	{
		RpcAddForceByName(_nameOfColToAddForceTo, _vec3vel);
	}

	[ClientRpc]
	void RpcAddForceByName(string _nameOfColToAddForceTo, Vector3 _vec3vel)
	{
		// The reporting client is skipped; other clients apply the impulse to the named object's
		// rigidbody, which requires that object to carry a Collider.
		if (isLocalPlayer)
		{
			return;
		}

		GameObject toForceGO = GameObject.Find(_nameOfColToAddForceTo);

		if (toForceGO != null && toForceGO.GetComponent<Collider>().attachedRigidbody != null)
		{
			toForceGO.GetComponent<Collider>().attachedRigidbody.AddForce(_vec3vel, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// The server drops the named gun: it clears the owner, unparents the gun and makes its
	/// rigidbody dynamic, then clears whichever of the owner's slots referenced it. Only code 2
	/// plays the shot-out sound on clients.
	/// </summary>
	[Command]
	public void CmdShootGunOutOfHand(string playerWhoHasTheGun, string gunName, int _1dropsound_2shotsound)
	{
		Weapon_M4 gunScript = GameObject.Find(gunName).GetComponent<Weapon_M4>();
		Player_Shoot_secondAttempt ownerShootScript = GameObject.Find(playerWhoHasTheGun).GetComponent<Player_Shoot_secondAttempt>();

		gunScript.isOwned = false;
		gunScript.Owner = null;
		gunScript.transform.parent = null;
		gunScript.rb.isKinematic = false;

		// Compared by reference, so only the slot holding this exact weapon is cleared.
		if (ownerShootScript.weaponM4Script == gunScript) {
			ownerShootScript.playerItemsScript.hasWeaponM4 = false;
			ownerShootScript.weaponM4Script = null;
		}
		if (ownerShootScript.weaponAK47Script == gunScript) {
			ownerShootScript.playerItemsScript.hasWeaponAK47 = false;
			ownerShootScript.weaponAK47Script = null;
		}

		if (_1dropsound_2shotsound == 2) {
			RpcPlayGunShotOutOfHandSound(gunName);
		}
    }

	[ClientRpc]
	void RpcPlayGunShotOutOfHandSound(string gunName)
	{
		// The server and any host are skipped; remote clients play the gun's shot-out sound if the
		// gun is found.
		if (isServer) {
			return;
		} 

		GameObject gun = GameObject.Find (gunName);

		if (gun != null) {
			gun.GetComponent<Weapon_M4> ().ShotOutOfHandsAudioSource.Play ();
		}
	}



	// ==============================================  ENVI ==============================================

	[Command]
	public void CmdDamageTree(string _treeName, int _damage)
    {
		// The server damages the named tree; an unknown name is ignored.
		if (GameObject.Find(_treeName) == null) {
			return;
		}
		GameObject.Find(_treeName).GetComponent<Environment_Tree>().DamageTree(_damage);

	}

	// ============================================== AI ==============================================


	[Command]
	public void CmdShootAIPlayer(string botName, Vector3 _addForceToRagdoll, int _damageID_2Grenade)
    {

		RpcShootAIPlayer(botName, _addForceToRagdoll, _damageID_2Grenade);
    }

	[ClientRpc]
	public void RpcShootAIPlayer(string botName, Vector3 _addForceToRagdoll, int _damageID_2Grenade)
    {
		// dont need to tell local, since we already did, send only to other clients, we are already shooting the npc players through the network first, this is just so all players can watch this instead of only the player who shot it
		if (isLocalPlayer) {
			return;
		}

		// Bots are found by name, and a bot that no longer exists is ignored.
		if (GameObject.Find(botName) == null) {
			return;
		}

		GameObject.Find(botName).GetComponent<AI_Player_Death>().AIPlayerDie(_addForceToRagdoll, _damageID_2Grenade);

    }

	/// <summary>
	/// Disables the main camera and its AudioListener if one exists, then asks to add a player for
	/// controller id 0.
	/// </summary>
	private void SpawnPlayer()
	{
		// turn off audiolistner and disable cam when find player object
		if (Camera.main != null)
		{
			Camera.main.GetComponent<AudioListener>().enabled = false;
			Camera.main.enabled = false;
		}

		// spawn player
		ClientScene.AddPlayer(0);
	}



	/// <summary>
	/// Server relay for the rifle tracer; CheckIfShooting calls it for both the M4 and the AK47.
	/// </summary>
	[Command]
	public void CmdSpawnM4ClientTrancerV2(Vector3 _position, Quaternion _rotation)
	{
		RpcSpawnM4ClientTrancerV2(_position, _rotation);
	}

	[ClientRpc]
	void RpcSpawnM4ClientTrancerV2(Vector3 _position, Quaternion _rotation)
	{
		// Non-owner clients spawn and activate a visual tracer at the muzzle pose.
		if (isLocalPlayer) {
			return;
		} 

		GameObject tracerClientInst = Instantiate(m4BulletClientTracerPrefab, _position, _rotation);
		tracerClientInst.SetActive(true);
	}


	/// <summary>
	/// Same relay as the rifle tracer, using the sniper tracer prefab.
	/// </summary>
	[Command]
	public void CmdSpawnSniperClientTrancerV2(Vector3 _position, Quaternion _rotation)
	{
		RpcSpawnSniperClientTrancerV2(_position, _rotation);
	}

	[ClientRpc]
	void RpcSpawnSniperClientTrancerV2(Vector3 _position, Quaternion _rotation)
	{
		if (isLocalPlayer) {
			return;
		}

		GameObject tracerClientInst = Instantiate(sniperBulletClientTracerPrefab, _position, _rotation);
		tracerClientInst.SetActive(true);
	}

	/// <summary>
	/// Invokes the Rpc on the knocked-down player's own component, so it runs on that player's
	/// object on every client rather than on the caller's; the name must resolve.
	/// </summary>
	[Command]
	public void CmdKnockOverPlayerAndApplyForce(string _player, Vector3 _force, Vector3 _pos)
    {
		GameObject playerKnockedDown = GameObject.Find(_player);
		playerKnockedDown.GetComponent<Player_Shoot_secondAttempt>().RpcKnockOverPlayerAndApplyForce(_force, _pos);
	}

	[ClientRpc]
	public void RpcKnockOverPlayerAndApplyForce(Vector3 _force, Vector3 _pos)
    {
		// A rider is dismounted first, then the movement script knocks the player over and applies
		// the force at _pos.
		if (pScripts.playerRideOstrichScript.isRidingOstrich) {
			pScripts.playerRideOstrichScript.Exit();
		}

		pScripts.playerMovementScript.KnockOverPlayerAndAddforce(_force, _pos);
    }
}
