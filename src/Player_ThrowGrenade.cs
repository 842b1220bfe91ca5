/*
 * Runs a networked grenade throw and belt-grenade detonation for a player. A local button press
 * starts the throw at once and sends CmdStartGrenadeThrow, where the server spends a grenade,
 * records a pending release and has other clients play the same throw. Each instance then shows
 * the grenade in hand, releases it and ends the animation on timers. The server spawns a live
 * grenade only for a pending release, and a separate command detonates a grenade on a player's
 * belt.
 */
using UnityEngine;
using UnityEngine.Networking;


#pragma warning disable 618
public class Player_ThrowGrenade : NetworkBehaviour {

	public Transform grenadeInHandTrans;
	public GameObject GrenadeInHandDummy;
	public bool isThrowingGrenade;

	public GameObject BeltGrenade1;
	public GameObject BeltGrenade2;
	public GameObject BeltGrenade3;
	public GameObject liveGrenadeOnServerPrefab;

	private Player_ScriptsRef pScripts;
	private int pendingGrenadeReleases;
	// Use this for initialization
	void Start () {
		pScripts = GetComponent<Player_ScriptsRef> ();
		GrenadeInHandDummy.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		// isThrowingGrenade blocks a second throw until StopThrowAnim clears it 1.5 seconds later.
		if (isLocalPlayer && Input.GetButtonDown ("ThrowGrenade") && pScripts.playerPickupItemsScript.numOfGrenades > 0 && isThrowingGrenade == false && !pScripts.playerSpeechBubble.isTyping) {
			StartGrenadeThrow ();
			CmdStartGrenadeThrow ();

		}
	}

	public void StartGrenadeThrow(){
		isThrowingGrenade = true;
		pScripts.playerAnimScript.playAnim ("GrenadeThrow", true);
		pScripts.playerFaceAnimScript.PlayFaceAnimCall ("Angry", 3f);

		if (pScripts.playerMovementScript.isGrabbingLedge == false) {
			pScripts.playerAnimScript.ikWeightLeftHand = 0;
		}
		pScripts.playerAnimScript.ikWeightRightHand = 0;

		//Change the transform parent so that we have freedom of movement
		pScripts.playerShootScript.RecoilBaseTrans.parent = GetComponent<Player_Melee> ().handBoneLeft;

		// Timers run from this call: hand at 0.2s, release at 0.9s, end at 1.5s.
		Invoke ("StopThrowAnim", 1.5f);
		Invoke ("ReleaseGrenade", 0.9f);
		Invoke ("PutGrenadeInHand", 0.2f);
	}
		

	void PutGrenadeInHand(){
		GrenadeInHandDummy.SetActive (true);

		// With 3 grenades dropping to 2, BeltGrenade3 hides; 1 hides BeltGrenade2, 0 hides
		// BeltGrenade1.
		if (pScripts.playerPickupItemsScript.numOfGrenades == 2) {
			BeltGrenade3.SetActive (false);
		} else if (pScripts.playerPickupItemsScript.numOfGrenades == 1) {
			BeltGrenade2.SetActive (false);
		} else if (pScripts.playerPickupItemsScript.numOfGrenades == 0) {
			BeltGrenade1.SetActive (false);
		}

		if (isLocalPlayer) {
			pScripts.levelSettingsToPlayerScript.GrenadeText.text = pScripts.playerPickupItemsScript.numOfGrenades.ToString();
			if (pScripts.playerPickupItemsScript.numOfGrenades == 0) {
				pScripts.levelSettingsToPlayerScript.GrenadeHudSet.SetActive (false);
			} else {
				pScripts.levelSettingsToPlayerScript.GrenadeHudSet.SetActive (true);
			}
		}
	}

	void ReleaseGrenade(){

		if (isLocalPlayer) {
			// Velocity is forward times 14 plus the player's own velocity: forward (0,0,1) while
			// moving at (2,0,0) gives (2,0,14).
			CmdReleaseLiveGrenadeOnServer (grenadeInHandTrans.position, pScripts.playerMovementScript.WeaponHolder.transform.forward * 14f + pScripts.rb.velocity, transform.name);
		}

		GrenadeInHandDummy.SetActive (false);
	}

	void StopThrowAnim(){
		pScripts.playerAnimScript.playAnim ("GrenadeThrow", false);
		// Restores the hand IK weights and the recoil base that StartGrenadeThrow changed.
		pScripts.playerAnimScript.ikWeightLeftHand = 1;
		pScripts.playerAnimScript.ikWeightRightHand = 1;

		//Reset change the transform parent
		pScripts.playerShootScript.RecoilBaseTrans.parent = GetComponent<PlayerMovement>().WeaponHolder.transform;
		pScripts.playerShootScript.RecoilBaseTrans.position = GetComponent<PlayerMovement> ().WeaponHolder.transform.position;
		pScripts.playerShootScript.RecoilBaseTrans.rotation = GetComponent<PlayerMovement> ().WeaponHolder.transform.rotation;

		isThrowingGrenade = false;
	}


	//Commands
	[Command]
	void CmdReleaseLiveGrenadeOnServer(Vector3 _pos, Vector3 _force, string _nameOfPlayerWhoThrewThisGrenade){
		// Each release must match one CmdStartGrenadeThrow; extra release requests spawn nothing.
		if (pendingGrenadeReleases <= 0) {
			return;
		}
		pendingGrenadeReleases--;

		GameObject grenade = Instantiate (liveGrenadeOnServerPrefab, _pos, Quaternion.Euler (Vector3.zero));

		// Stops the new grenade from colliding with the thrower's hand and arm colliders.
		foreach (Collider col in pScripts.playerPickupItemsScript.handsAndArmsCol) {
			Physics.IgnoreCollision (col, grenade.GetComponent<Collider>(), true);
		}

		grenade.GetComponent<Weapon_LiveGrenade> ().nameOfPlayerThatThrewMe = transform.name;
		grenade.GetComponent<Rigidbody> ().velocity = _force;


		NetworkServer.Spawn (grenade);
	}

	[Command]
	void CmdStartGrenadeThrow(){
		// The server checks the count again instead of relying on the client's check.
		if (pScripts.playerPickupItemsScript.numOfGrenades <= 0) {
			return;
		}

		pScripts.playerPickupItemsScript.numOfGrenades = pScripts.playerPickupItemsScript.numOfGrenades - 1;
		pendingGrenadeReleases++;

		RpcStartGrenadeThrow ();
	}

	//ClientRpc
	[ClientRpc]
	void RpcStartGrenadeThrow(){
		// The local player already started the throw in Update, so it is skipped here.
		if (!isLocalPlayer) {
			StartGrenadeThrow ();
		}
	}


	//Explodive belt grenade
	[Command]
	public void CmdExplodeBletGrenade(string _nameOfPlayerWhoThrewThisGrenade, string _NameOfGrenadeOwner){
		// Finds the owner by object name; if there is no owner or it has no grenades, nothing
		// happens.
		GameObject owner = GameObject.Find (_NameOfGrenadeOwner);
		if (owner == null || owner.GetComponent<Player_PickupItems> ().numOfGrenades <= 0) {
			return;
		}
		owner.GetComponent<Player_PickupItems> ().numOfGrenades = owner.GetComponent<Player_PickupItems> ().numOfGrenades - 1;

		owner.GetComponent<Player_ThrowGrenade> ().RpcExplodeBletGrenade ();

		Vector3 pos = owner.GetComponent<Player_ThrowGrenade> ().BeltGrenade1.transform.position;

		GameObject grenade = Instantiate (liveGrenadeOnServerPrefab, pos, Quaternion.Euler (Vector3.zero));

		// The kill is credited to the player who shot the belt, not to the belt's owner.
		grenade.GetComponent<Weapon_LiveGrenade> ().nameOfPlayerThatThrewMe = transform.name;
		grenade.GetComponent<Weapon_LiveGrenade> ().isExplodingBeltGrenade = true;

		NetworkServer.Spawn (grenade);

	}

	[ClientRpc]
	public void RpcExplodeBletGrenade(){
		if (isLocalPlayer) {
			pScripts.levelSettingsToPlayerScript.ToolTip ("A grenade on your belt was shot!", 4f, 1);
		}

		// The server already lowered the count in the command, so only other instances lower it
		// here.
		if (!isServer) {
			pScripts.playerPickupItemsScript.numOfGrenades = pScripts.playerPickupItemsScript.numOfGrenades - 1;
		}

	}


}
