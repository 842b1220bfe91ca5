/*
 * Runs on the server only and polls the lobby. Every 30 seconds it reloads the lobby scene when
 * the count of Player_Team objects differs from the network manager's player count or is zero.
 * Every 0.1 seconds it counts players within 2.2 units of the Town CTF pad, and once enough gather
 * it marks all clients not ready and loads the Town CTF level. isLoadingLevel makes that load
 * happen only once.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Lobby_LevelLoader : NetworkBehaviour {

    public GameObject LvlPad_DM_Test, LvlPad_CTF_Test, LvlPad_Town_CTF, LvlPad_Coop_Test;
    NetworkManager netManagerScript;
    float distFromPadToLoad = 2.2f;
    bool isLoadingLevel = false;



    void Start()
    {
        //Only server calculates this script
        if (!isServer)
        {
            this.enabled = false;
            return;
        }


        InvokeRepeating("CheckNumOfPlayersVsConnections", 30f, 30f);
        InvokeRepeating("CheckPlayerDistToLvlPads", 0.1f, 0.1f);
        //NetworkManager script for the server
        netManagerScript = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();
    }
	
	void Update () {
	
	}

    void CheckNumOfPlayersVsConnections()
    {

        Player_Team[] playerScripts = FindObjectsOfType<Player_Team>();

        //Check if there is missmatching number of connections vs player spawns
        if(playerScripts.Length != netManagerScript.numPlayers)
        {
            //reload level if for some reason there is an mismatch
            netManagerScript.ServerChangeScene("Level0_Lobby");
        }

        if(playerScripts.Length < 1)
        {
            netManagerScript.ServerChangeScene("Level0_Lobby");
        }

    }

    void CheckPlayerDistToLvlPads()
    {
        if (isLoadingLevel)
            return;

        Player_Team[] playerScripts = FindObjectsOfType<Player_Team>();

        //If 0 players are found then dont continue calculations
        if (playerScripts.Length < 1)
            return;

        // Integer division then clamp: 1 player needs 1, and 2 or 3 players need 1. The next line
        // sets 2 for 4 or more, so the clamp's upper bound of 3 is never reached.
        float numOfPlayersRequired = Mathf.Clamp(playerScripts.Length / 2, 1, 3);

        if (playerScripts.Length >= 4)
            numOfPlayersRequired = 2;

        int numOfPlayersThatAreClose = 0;


        foreach (Player_Team plScript in playerScripts)
        {
            if(Vector3.Distance(plScript.transform.position, LvlPad_Town_CTF.transform.position) < distFromPadToLoad)
            {
                numOfPlayersThatAreClose++;
            }
        }

        if (numOfPlayersThatAreClose >= numOfPlayersRequired)
        {
            NetworkServer.SetAllClientsNotReady();
            netManagerScript.ServerChangeScene("Level1_Town_CTF");
            isLoadingLevel = true;
        }

        numOfPlayersThatAreClose = 0;

    }
}
