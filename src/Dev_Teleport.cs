/*
 * Developer-only movement and spawning for the local player, active only while the level's dev
 * mode is on. Holding extra mouse buttons flies the player along the weapon holder's facing. F3 to
 * F6 ask the server, through a Command, to spawn weapon pickups, a biplane, an ostrich or a crate.
 * The server repeats the dev mode check before spawning, and for the biplane and the ostrich it
 * also moves the player onto the spawned object.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Dev_Teleport : NetworkBehaviour
{
    Transform weaponHolderTrans;

    Player_ScriptsRef pScripts;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();

        weaponHolderTrans = GetComponent<PlayerMovement>().WeaponHolder.transform;
    }

    void Update()
    {
        if (!pScripts.levelSettingsToPlayerScript.isDevMode)
        {
            return;
        }

        // Only the owning client reads input, so other players' copies of this component do
        // nothing.
        if (!isLocalPlayer)
        {
            return;
        }

        

        // Mouse button 4 moves forward at 70 units per second, 35 while crouching and 140 while
        // running; Run is checked last, so holding both gives 140.
        if (Input.GetMouseButton(4))
        {
            int modifer = 70;

            if (Input.GetButton("Crouch"))
            {
                modifer = 35;
            }

            if (Input.GetButton("Run"))
            {
                modifer = 140;
            }



            transform.position += (weaponHolderTrans.forward * modifer) * Time.deltaTime;


            // Zeroing velocity every frame keeps gravity and physics from fighting the direct
            // position change.
            GetComponent<Rigidbody>().velocity = Vector3.zero;

        }
        if (Input.GetMouseButton(3))
        {
            // Backward flight defaults to a slower 10 units per second but uses the same crouch
            // and run speeds.
            int modifer = 10;

            if (Input.GetButton("Crouch"))
            {
                modifer = 35;
            }

            if (Input.GetButton("Run"))
            {
                modifer = 140;
            }

            transform.position -= (weaponHolderTrans.forward * modifer) * Time.deltaTime;
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        // spawn stuff
        if (Input.GetKeyDown(KeyCode.F3))
        {
            CmdSpawnItems("Weapons");
        }

        if(Input.GetKeyDown(KeyCode.F4))
        {
            CmdSpawnItems("Biplane");
        }

        if (Input.GetKeyDown(KeyCode.F5))
        {
            CmdSpawnItems("Ostrich");
        }

        if (Input.GetKeyDown(KeyCode.F6))
        {
            CmdSpawnItems("ParaCrate");
        }
    }

    [Command]
    void CmdSpawnItems(string _items)
    {
        // This runs on the server, so dev mode is checked again on the server's copy of the
        // player.
        if (!pScripts.levelSettingsToPlayerScript.isDevMode)
        {
            return;
        }

        if (_items == "Weapons")
        {
            // Each pickup is created 1 unit ahead and must go through NetworkServer.Spawn to
            // appear on clients.
            GameObject droppedItem = Instantiate(pScripts.playerPickupItemsScript.dropBazookaGM, transform.position + (transform.forward * 1), transform.rotation);
            NetworkServer.Spawn(droppedItem);

            droppedItem = Instantiate(pScripts.playerPickupItemsScript.dropGrenadeGM, transform.position + (transform.forward * 1), transform.rotation);
            NetworkServer.Spawn(droppedItem);

            droppedItem = Instantiate(pScripts.playerPickupItemsScript.dropAKGM, transform.position + (transform.forward * 1), transform.rotation);
            NetworkServer.Spawn(droppedItem);

            droppedItem = Instantiate(pScripts.playerPickupItemsScript.dropM4GM, transform.position + (transform.forward * 1), transform.rotation);
            NetworkServer.Spawn(droppedItem);

            droppedItem = Instantiate(pScripts.playerPickupItemsScript.dropSniperGM, transform.position + (transform.forward * 1), transform.rotation);
            NetworkServer.Spawn(droppedItem);
        }

        if(_items == "Biplane")
        {
            GameObject biplanePrefab = Instantiate(pScripts.levelSettingsToPlayerScript.biplanePrefab, transform.position + (transform.up * 15), transform.rotation);
            // The plane spawns 15 units above the player with 15 units per second of forward
            // velocity, and the player is put at the pilot position with matching velocity so both
            // start moving together.
            biplanePrefab.GetComponent<Rigidbody>().velocity = transform.forward * 15;
            transform.position = biplanePrefab.GetComponent<Biplane>().pilotPos.position;
            pScripts.rb.velocity = transform.forward * 15;

            NetworkServer.Spawn(biplanePrefab);
        }

        if(_items == "Ostrich")
        {
            GameObject droppedItem = Instantiate(pScripts.levelSettingsToPlayerScript.OstrichPrefab, transform.position + (transform.up * 1), transform.rotation);
            transform.position = droppedItem.GetComponent<Animal_Ostrich>().playterAttachTrans.position;
            NetworkServer.Spawn(droppedItem);
        }

        if(_items == "ParaCrate")
        {
            GameObject droppedItem = Instantiate(pScripts.levelSettingsToPlayerScript.ParaCratePrefab, transform.position + (transform.up * 10) + (transform.forward * 5), transform.rotation);
            NetworkServer.Spawn(droppedItem);
        }
    }
}
