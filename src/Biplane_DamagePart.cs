/*
 * Turns a hit on one collider of a biplane into health loss on the Biplane found above it.
 * BiplanePartTakeDamage first lowers the overall BiplaneHealth, then lowers the counter of each
 * part whose flag is set. It calls ChangeHealthCheck whenever the overall health or a part counter
 * is at or below zero. Damage comes either from outside callers or from this object's own
 * collisions, and only the server instance converts collisions into damage.
 */
using UnityEngine;

public class Biplane_DamagePart : MonoBehaviour {

    public Biplane biplaneMain;


    public bool isPart_WingTopL2;
    public bool isPart_WingTopL1;
    public bool isPart_WingBottomL1;
    public bool isPart_WingBottomL2;
    public bool isPart_WingTopR2;
    public bool isPart_WingTopR1;
    public bool isPart_WingBottomR1;
    public bool isPart_WingBottomR2;
    public bool isPart_Fuselage;
    public bool isPart_WingTopMid;
    public bool isPart_TailFlapL;
    public bool isPart_TailFlapR;
    public bool isPart_TailRudder;
    public bool isPart_WingRSupportBars;
    public bool isPart_WingLSupportBars;
    public bool isPart_WingMidSupportBars;
    public bool isPart_Propeller;
    public bool isPart_WheelBarBack;
    public bool isPart_WheelBarL;
    public bool isPart_WheelBarR;
    public bool isPart_FuselageBack;


    private void Awake()
    {
        // This is looked up from this GameObject upward in Awake and replaces any Inspector
        // assignment. A part with no Biplane above it throws on null in every damage call and
        // collision.
        biplaneMain = GetComponentInParent<Biplane>();
    }

    public  void BiplanePartTakeDamage(int _damage)
    {
        // Overall health drops on every call, whatever part flags are set. Nothing here clamps it,
        // so it can go below zero.
        biplaneMain.BiplaneHealth -= _damage;   //damage main biplane

        // The check is not one-shot. Once health is at or below zero, every later hit calls
        // ChangeHealthCheck again, and a single hit can call it several times: once for the
        // overall health and once for each part counter at or below zero.
        if (biplaneMain.BiplaneHealth <= 0)
        {
            biplaneMain.ChangeHealthCheck();
        }


        #region Damage Part that was hit
        // The flag tests are separate ifs, not else-ifs. A collider with two flags set loses
        // health on both parts, and one with no flags set lowers only the overall health.
        if (isPart_WingTopL1) {
            biplaneMain.health_WingTopL1 -= _damage;
            if (biplaneMain.health_WingTopL1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingTopL2) {
            biplaneMain.health_WingTopL2 -= _damage;
            if (biplaneMain.health_WingTopL2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingBottomL1) {
            biplaneMain.health_WingBottomL1 -= _damage;
            if (biplaneMain.health_WingBottomL1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingBottomL2) {
            biplaneMain.health_WingBottomL2 -= _damage;
            if (biplaneMain.health_WingBottomL2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingTopR2) {
            biplaneMain.health_WingTopR2 -= _damage;
            if (biplaneMain.health_WingTopR2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingTopR1) {
            biplaneMain.health_WingTopR1 -= _damage;
            if (biplaneMain.health_WingTopR1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingBottomR1) {
            biplaneMain.health_WingBottomR1 -= _damage;
            if (biplaneMain.health_WingBottomR1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingBottomR2) {
            biplaneMain.health_WingBottomR2 -= _damage;
            if (biplaneMain.health_WingBottomR2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingTopMid) {
            biplaneMain.health_WingTopMid -= _damage;
            if (biplaneMain.health_WingTopMid <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_TailFlapL) {
            biplaneMain.health_TailFlapL -= _damage;
            if (biplaneMain.health_TailFlapL <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_TailFlapR) {
            biplaneMain.health_TailFlapR -= _damage;
            if (biplaneMain.health_TailFlapR <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_TailRudder) {
            biplaneMain.health_TailRudder -= _damage;
            if (biplaneMain.health_TailRudder <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_Propeller) {
            biplaneMain.health_Propeller -= _damage;
            if (biplaneMain.health_Propeller <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WheelBarBack) {
            biplaneMain.health_WheelBarBack -= _damage;
            if (biplaneMain.health_WheelBarBack <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WheelBarL) {
            biplaneMain.health_WheelBarL -= _damage;
            if (biplaneMain.health_WheelBarL <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WheelBarR) {
            biplaneMain.health_WheelBarR -= _damage;
            if (biplaneMain.health_WheelBarR <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_FuselageBack) {
            biplaneMain.health_FuselageBack -= _damage;
            if (biplaneMain.health_FuselageBack <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingRSupportBars) {
            biplaneMain.health_WingRSupportBars -= _damage;
            if (biplaneMain.health_WingRSupportBars <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingLSupportBars) {
            biplaneMain.health_WingLSupportBars -= _damage;
            if (biplaneMain.health_WingLSupportBars <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        if (isPart_WingMidSupportBars) {
            biplaneMain.health_WingTopMid -= _damage;
            if (biplaneMain.health_WingTopMid <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }
        #endregion
    }
    

    private void OnCollisionEnter(Collision col)
    {
        // Only the server instance turns physical collisions into damage; on clients these
        // collisions change nothing here.
        if (biplaneMain.isServer)
        {
            // Severity is relative speed times impulse magnitude, and only values above 3000
            // count. For example, 20 m/s with an impulse of 200 gives 4000, which becomes
            // round(4000 / 80) = 50 damage; the smallest collision that counts yields about 38.
            if (col.relativeVelocity.magnitude * col.impulse.magnitude > 3000)
            {
                BiplanePartTakeDamage(Mathf.RoundToInt((col.relativeVelocity.magnitude * col.impulse.magnitude) / 80));
            }
        }
    }
}
