/*
 * Keeps the player's equipped item as a plain string, plus inventory counts, drop prefabs and a
 * pickup sound. PlayPickupSound plays the single assigned clip. CmdItemShotOutOfHands runs on the
 * server and looks up a player by name. It unequips whichever weapon that player's equipped string
 * names, and spawns the matching drop prefab at the hit point, carrying the weapon's ammo. It then
 * knocks the dropped copy away with an impulse.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_PickupItems : NetworkBehaviour {
    /// <summary>
    /// Matched against the exact strings "M4", "AK", "Sniper" and "Bazooka" when an item is shot
    /// out of the hands; any other value, "None" included, drops nothing.
    /// </summary>
    public string EquipedItem = "None";
    public bool hasWeaponM4;
    public bool hasWeaponAK47;
    public int numOfGrenades;
    public int numOfTreeSeeds;
    public Collider[] handsAndArmsCol;
    public GameObject dropBazookaGM;
    public GameObject dropGrenadeGM;
    public GameObject dropAKGM;
    public GameObject dropM4GM;
    public GameObject dropSniperGM;
    public AudioSource pickupAudioSource;
    public AudioClip pickupClip;

    public void PlayPickupSound(string _item) {
        pickupAudioSource.clip = pickupClip;
        pickupAudioSource.Play();
    }

    /// <summary>
    /// As a [Command], this runs on the server when the owning client calls it. The target is found
    /// by name, so it need not be this object, and GameObject.Find returns the first active object
    /// with that name.
    /// </summary>
    [Command]
    public void CmdItemShotOutOfHands(string _playerName, Vector3 _force, Vector3 _hitPoint) {
        GameObject player = GameObject.Find(_playerName);
        Player_PickupItems items = player.GetComponent<Player_PickupItems>();
        Player_ScriptsRef ps = player.GetComponent<Player_ScriptsRef>();
        GameObject dropPrefab = null;
        int ammo = 0;
        int ammoInClip = 0;
        // These four checks are separate, but EquipedItem holds a single string, so at most one
        // branch sets dropPrefab and the ammo pair.
        if (items.EquipedItem == "M4") {
            ps.playerWeaponM4Script.Equip(false);
            dropPrefab = items.dropM4GM;
            ammo = ps.playerWeaponM4Script.ammo;
            ammoInClip = ps.playerWeaponM4Script.ammoInClip;
        }
        if (items.EquipedItem == "AK") {
            ps.playerWeaponAKScript.Equip(false);
            dropPrefab = items.dropAKGM;
            ammo = ps.playerWeaponAKScript.ammo;
            ammoInClip = ps.playerWeaponAKScript.ammoInClip;
        }
        if (items.EquipedItem == "Sniper") {
            ps.playerWeaponSniperScript.Equip(false);
            dropPrefab = items.dropSniperGM;
            ammo = ps.playerWeaponSniperScript.ammo;
            ammoInClip = ps.playerWeaponSniperScript.ammoInClip;
        }
        if (items.EquipedItem == "Bazooka") {
            ps.playerBazookaScript.Equip(false);
            dropPrefab = items.dropBazookaGM;
            ammo = ps.playerBazookaScript.ammo;
            ammoInClip = ps.playerBazookaScript.ammoInClip;
        }
        // An unmatched item returns here, before EquipedItem is cleared, so the player's state is
        // left as it was.
        if (dropPrefab == null) {
            return;
        }
        items.EquipedItem = "None";

        // The copy is placed at the hit point with the player's rotation. Its DropItem gets the
        // weapon's ammo and clip counts before NetworkServer.Spawn, so the server object has them
        // when it is spawned.
        GameObject droppedItem = Instantiate(dropPrefab, _hitPoint, player.transform.rotation);
        DropItem dropScript = droppedItem.GetComponent<DropItem>();
        dropScript.ammo = ammo;
        dropScript.ammoInClip = ammoInClip;
        NetworkServer.Spawn(droppedItem);
        // The impulse is applied at _hitPoint, the same point where the copy was placed.
        droppedItem.GetComponent<Rigidbody>().AddForceAtPosition(_force, _hitPoint, ForceMode.Impulse);
    }
}
