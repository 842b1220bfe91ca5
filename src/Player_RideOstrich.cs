/*
 * Exit clears the riding flag and unparents the player, keeping its world position. It resets the
 * aim script's ostrich settings before disabling that script; CmdExit runs the same steps on the
 * server.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_RideOstrich : NetworkBehaviour {
    public bool isRidingOstrich;

    public void Exit() {
        isRidingOstrich = false;
        transform.parent = null;
        Player_AimWhileDrivingOrRiding aimScript = GetComponent<Player_AimWhileDrivingOrRiding>();
        aimScript.SetValsForOstrichRide(false);
        aimScript.enabled = false;
    }

    [Command]
    public void CmdExit() {
        Exit();
    }
}
