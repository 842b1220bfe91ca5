/*
 * A server command that finds a ball by object name and pushes its Rigidbody with an impulse
 * force.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_KickBall : NetworkBehaviour {
    [Command]
    public void CmdKickBall(string _ballName, Vector3 _force) {
        GameObject.Find(_ballName).GetComponent<Rigidbody>().AddForce(_force, ForceMode.Impulse);
    }
}
