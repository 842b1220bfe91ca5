/*
 * Holds ammo counts for a dropped sniper pickup and destroys it timeUntilDestroyed seconds after
 * Awake.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Weapon_Drop_Sniper : NetworkBehaviour {

	public int ammo = 0;
	public int ammoInClip = 0;
	public float timeUntilDestroyed = 20f;

	void Awake () {
		Destroy(gameObject, timeUntilDestroyed);
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
}
