using UnityEngine;
using UnityEngine.Networking;

public class Player_CTF_ScoreChange : NetworkBehaviour {


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Runs on the server, looking up the GAMEMODE object by name on every call.
    /// </summary>
    [Command]
    public void CmdCTF_ScoreChange( int _team, int _pointsToAdd)
    {
        GameObject.Find("GAMEMODE").GetComponent<GAMEMODE>().CTFChangeScore(_team, _pointsToAdd);
    }

    [ClientRpc]
    public void RpcCTF_ScoreChange(int _team, int _pointsToAdd)
    {
    }
}
