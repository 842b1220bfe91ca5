/*
 * Tracks a biplane's overall health and per-part health values and reacts when they drop.
 * ChangeHealthCheck hides every child Biplane_DamagePart whose flagged piece has health at or
 * below zero. The first time BiplaneHealth reaches zero it marks the plane wrecked and logs it. On
 * the server it also detaches each Player_Vehicles child and destroys the networked object. The
 * health fields are only read here, so whatever lowers them has to call ChangeHealthCheck for the
 * change to show.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Biplane : NetworkBehaviour {
    public Transform pilotPos;
    /// <summary>
    /// Whole-plane health; at or below zero the plane becomes wrecked on the next
    /// ChangeHealthCheck.
    /// </summary>
    public int BiplaneHealth = 1000;
    /// <summary>
    /// Per-part health values, each starting at 100; a part counts as broken once its value is at
    /// or below zero.
    /// </summary>
    public int health_WingTopL1 = 100;
    public int health_WingTopL2 = 100;
    public int health_WingBottomL1 = 100;
    public int health_WingBottomL2 = 100;
    public int health_WingTopR1 = 100;
    public int health_WingTopR2 = 100;
    public int health_WingBottomR1 = 100;
    public int health_WingBottomR2 = 100;
    public int health_WingTopMid = 100;
    public int health_TailFlapL = 100;
    public int health_TailFlapR = 100;
    public int health_TailRudder = 100;
    public int health_Propeller = 100;
    public int health_WheelBarBack = 100;
    public int health_WheelBarL = 100;
    public int health_WheelBarR = 100;
    public int health_FuselageBack = 100;
    public int health_WingRSupportBars = 100;
    public int health_WingLSupportBars = 100;
    /// <summary>
    /// Set once, so the wreck is logged and destroyed only on the first check that finds zero
    /// health.
    /// </summary>
    public bool isWrecked;

    public void ChangeHealthCheck() {
        // GetComponentsInChildren skips inactive objects by default, so parts hidden on an earlier
        // check are not visited again.
        foreach (Biplane_DamagePart part in GetComponentsInChildren<Biplane_DamagePart>()) {
            if (IsPartBroken(part)) {
                part.gameObject.SetActive(false);
            }
        }
        if (BiplaneHealth <= 0 && !isWrecked) {
            isWrecked = true;
            Debug.Log(name + " was wrecked");
            if (isServer) {
                // Riders are unparented through ExitPlane before the destroy, so they are not
                // destroyed along with the plane's hierarchy.
                foreach (Player_Vehicles rider in GetComponentsInChildren<Player_Vehicles>()) {
                    ExitPlane(rider.name);
                }
                NetworkServer.Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// A part breaks when any one of its flags pairs with a health value at or below zero; the mid
    /// support bars share health_WingTopMid with the top middle wing.
    /// </summary>
    bool IsPartBroken(Biplane_DamagePart _part) {
        return (_part.isPart_WingTopL1 && health_WingTopL1 <= 0)
            || (_part.isPart_WingTopL2 && health_WingTopL2 <= 0)
            || (_part.isPart_WingBottomL1 && health_WingBottomL1 <= 0)
            || (_part.isPart_WingBottomL2 && health_WingBottomL2 <= 0)
            || (_part.isPart_WingTopR1 && health_WingTopR1 <= 0)
            || (_part.isPart_WingTopR2 && health_WingTopR2 <= 0)
            || (_part.isPart_WingBottomR1 && health_WingBottomR1 <= 0)
            || (_part.isPart_WingBottomR2 && health_WingBottomR2 <= 0)
            || ((_part.isPart_WingTopMid || _part.isPart_WingMidSupportBars) && health_WingTopMid <= 0)
            || (_part.isPart_TailFlapL && health_TailFlapL <= 0)
            || (_part.isPart_TailFlapR && health_TailFlapR <= 0)
            || (_part.isPart_TailRudder && health_TailRudder <= 0)
            || (_part.isPart_Propeller && health_Propeller <= 0)
            || (_part.isPart_WheelBarBack && health_WheelBarBack <= 0)
            || (_part.isPart_WheelBarL && health_WheelBarL <= 0)
            || (_part.isPart_WheelBarR && health_WheelBarR <= 0)
            || (_part.isPart_FuselageBack && health_FuselageBack <= 0)
            || (_part.isPart_WingRSupportBars && health_WingRSupportBars <= 0)
            || (_part.isPart_WingLSupportBars && health_WingLSupportBars <= 0);
    }

    public void ExitPlane(string _playerName) {
        // Finds the player by object name, so that name must be unique in the scene;
        // GameObject.Find returns null when nothing matches.
        GameObject player = GameObject.Find(_playerName);
        player.GetComponent<Player_Vehicles>().isBiplanePilot = false;
        // Unparenting takes the player out of the plane's hierarchy, so it no longer moves with
        // the plane.
        player.transform.parent = null;
    }

    /// <summary>
    /// Same as ExitPlane, but clears the co-pilot flag instead of the pilot flag.
    /// </summary>
    public void ExitPlaneCoPilot(string _playerName) {
        GameObject player = GameObject.Find(_playerName);
        player.GetComponent<Player_Vehicles>().isBiplaneCoPilot = false;
        player.transform.parent = null;
    }
}
