/*
 * Lets the local player throw a tree seed: the button sends a command, and the server spends one
 * seed, spawns it just ahead of the weapon holder and pushes it forward.
 */
using UnityEngine;
using UnityEngine.Networking;

#pragma warning disable 618
public class Player_TreeSeeds : NetworkBehaviour {

	public GameObject treeSeedPrefab;

	private Player_PickupItems itemsScript;
	private Player_ScriptsRef pScripts;
	// Use this for initialization
	void Start () {
		pScripts = GetComponent<Player_ScriptsRef> ();
		itemsScript = GetComponent<Player_PickupItems> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (isLocalPlayer && Input.GetButtonDown ("ThrowTreeSeed") && itemsScript.numOfTreeSeeds > 0) {
			
			CmdThrowTreeSeed ();

		}


	}

	//Commands
	[Command]
	void CmdThrowTreeSeed(){
		// The server checks the count again, so a request with no seeds spawns nothing.
		if (pScripts.playerPickupItemsScript.numOfTreeSeeds <= 0) {
			return;
		}
		pScripts.playerPickupItemsScript.numOfTreeSeeds = pScripts.playerPickupItemsScript.numOfTreeSeeds - 1;

		// The seed starts 0.7 units in front of the weapon holder.
		GameObject seed = Instantiate (treeSeedPrefab, pScripts.playerMovementScript.WeaponHolder.transform.position + pScripts.playerMovementScript.WeaponHolder.transform.forward * 0.7f, transform.rotation);

		// An impulse of 12 along the recoil base's forward direction.
		seed.GetComponent<Rigidbody> ().AddForce (GetComponent<Player_Shoot_secondAttempt> ().RecoilBaseTrans.forward * 12f, ForceMode.Impulse);

		NetworkServer.Spawn (seed);
	}
}
