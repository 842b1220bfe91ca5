/*
 * Each frame, tracks the player's velocity in local space and aims relVelArrowTrans along it. When
 * moving fast, forced, or carried by a rocket, it sweeps a capsule of the player's height that way
 * and breaks every hit collider tagged BBreakPiece.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_PreBreakWallsForCol : NetworkBehaviour
{

    public Vector3 relVelocity = Vector3.zero;
    public Transform relVelPosTrans;
    private Player_ScriptsRef pScripts;
    public Transform relVelArrowTrans;
    public LayerMask castForWallMask;
    public bool isForcingCastForBreakingWalls;


    // Use this for initialization
    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before CalRelVelVars, so the sweep uses last frame's relVelocity and arrow
        // direction.
        CheckForWallsToBreak();
        CalRelVelVars();
    }
    void CalRelVelVars()
    {
        relVelocity = transform.InverseTransformDirection(pScripts.rb.velocity);
        // Placing the target at one eighth of the local velocity lets LookAt on the arrow point
        // along the direction of travel.
        relVelPosTrans.transform.localPosition = Vector3.zero + (relVelocity / 8.0f);
        relVelArrowTrans.LookAt(relVelPosTrans);
    }
    void CheckForWallsToBreak()
    {

        // The speed threshold drops as the player grows: scale 1 needs over 13, and scale 14 or
        // more needs only 0.1.
        if (pScripts.rb.velocity.magnitude > Mathf.Clamp(14.0f - pScripts.pScale, 0.1f, 14.0f) || isForcingCastForBreakingWalls || pScripts.playerPushedByRocketScript.isPlayerBeingPushedByRocket)
        {
            //NOTE: Now breaks walls that are half size of the players head and all all the way down
            RaycastHit[] myRay = Physics.CapsuleCastAll(transform.position + (transform.up * -0.65f * pScripts.pScale), transform.position + (transform.up * 0.65f * pScripts.pScale), pScripts.playerMovementScript.playerMovementCol0CapUpperBody.radius * pScripts.pScale, relVelArrowTrans.forward, Mathf.Clamp(relVelocity.z / 20.0f, 0.2f, 2.0f) * pScripts.pScale, castForWallMask);

            // The sweep length is relVelocity.z / 20, clamped to 0.2–2 and then scaled, so z = 10
            // at scale 1 sweeps 0.5 units.
            foreach (RaycastHit hit in myRay)
            {
                if (hit.collider.CompareTag("BBreakPiece"))
                {
                    hit.collider.GetComponent<Envi_BreakBuildingPiece>().BreakPiece();
                }
            }
        }
    }
}
