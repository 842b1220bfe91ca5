using UnityEngine;
using UnityEngine.Networking;

public class Player_PushedByRocket : NetworkBehaviour
{

    public float explodeTime;
    public Vector3 pushDirection = Vector3.zero;
    private float pushForce = 900.0f;
    private Player_ScriptsRef pScripts;
    public GameObject pushRocketGM;
    public bool isPlayerBeingPushedByRocket;
    private float pushForceLift;
    public LayerMask castForWallMask;
    public Transform spineToAttachRocketTo;
    public string playerWhoShotTheRocket;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
        pushRocketGM.transform.parent = spineToAttachRocketTo;
        pushRocketGM.transform.position = spineToAttachRocketTo.position;
    }
    void FixedUpdate()
    {
        CarriedByRocket();
    }
    void CarriedByRocket()
    {
        // A zero direction means no push is in progress.
        if (pushDirection == Vector3.zero) return;
        
        pushRocketGM.transform.rotation = Quaternion.LookRotation(pushDirection);
       
        // Remote copies only turn the rocket model to face the push.
        if (!isLocalPlayer)
        {
            //Only the local player moves itself from here
            return;
        }

        //Explode rocket if its time!
        if (Time.time > explodeTime)
        {
            //Local player detected!!!
            ExplodePushRocket(playerWhoShotTheRocket);
        }

        //Clamp max velocity
        if (pScripts.rb.velocity.magnitude < 18.0f)
        {
            //Used to be 26 (before i added wind)
            if (pScripts.playerPreBreakWallsScript.relVelocity.z < 1.5f)
            {
                //If std on ground give the player a small initial jump
                pScripts.rb.AddForceAtPosition(pushDirection * pushForce * 2.0f * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);
            }
            else if (pScripts.playerPreBreakWallsScript.relVelocity.z < 6.0f)
            {
                //Atleast get you some forward just in case you stand/run into the wall
                pScripts.rb.AddForceAtPosition(pushDirection * pushForce * 1.2f * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);
            }
            else
            {
                pScripts.rb.AddForceAtPosition(pushDirection * pushForce * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);
            }

        }

        //Extra lift (just enough to make you slams into a wall if it is in your way

        pScripts.rb.AddForce(0, pushForceLift * Time.fixedDeltaTime, 0, ForceMode.VelocityChange);

        pushRocketGM.transform.rotation = Quaternion.LookRotation(pushDirection);

    }
    void RayCastForWallToCrashInto()
    {
        RaycastHit myHit;
        // Runs every 0.5 s: a 3 m box looks up to 15 m along the velocity arrow.
        if (Physics.BoxCast(transform.position, new Vector3(1.5f, 1.5f, 1.5f), pScripts.playerPreBreakWallsScript.relVelArrowTrans.forward, out myHit, transform.rotation, 15.0f,castForWallMask))
        {
            pushForceLift = 400.0f;
        } else
        {
            pushForceLift = 0;
        }

    }
    [Command]
    public void CmdPushPlayerByRocket(string _hitPlayerName, Vector3 _rocketPos, Vector3 _pushDirection)
    {
        
        // Players are resolved by name on the server; if none is found, no client gets the push.
        if (GameObject.Find(_hitPlayerName) != null)
        {
            //Send to all clients
            GameObject.Find(_hitPlayerName).GetComponent<Player_PushedByRocket>().RpcPushPlayerByRocket(_rocketPos, _pushDirection, transform.name);
        } else
        {
            //Not send to clients
            DebugConsole.Log("Server Failed to find player " + _hitPlayerName + " by name");
        }
      
        
    }
    //NOTE: Only server sees what player is hit at the moment
    [ClientRpc]
    public void RpcPushPlayerByRocket(Vector3 _rocketPos, Vector3 _pushDirection, string _nameOfRocketShooter)
    {
        playerWhoShotTheRocket = _nameOfRocketShooter;
        // Re-enables the FixedUpdate that ExplodePushRocket turned off.
        this.enabled = true;

        // Each push adds another repeat; CancelInvoke by name stops all of them.
        InvokeRepeating("RayCastForWallToCrashInto", 0.5f, 0.5f);

        isPlayerBeingPushedByRocket = true;
        pushRocketGM.transform.position = transform.position;
        pushRocketGM.transform.rotation = Quaternion.LookRotation(_pushDirection);
        pushRocketGM.SetActive(true);
        pushDirection = _pushDirection;

        if (!isLocalPlayer)
        {
            return;
        } 
        //Local player uses this from here!!!

        //Make sure player exists the ostrich as it could cause problems
        if (pScripts.playerRideOstrichScript.isRidingOstrich)
        {
            pScripts.playerRideOstrichScript.Exit();
            pScripts.playerRideOstrichScript.CmdExit();
        }
        if (pScripts.playerMovementScript.isGrabbingLedge)
        {
            pScripts.playerMovementScript.LetGoOfLedge();
        }
        if (pScripts.playerVehiclesScript.isBiplanePilot)
        { 
            //UnRide the biplane if in biplane!
            pScripts.playerVehiclesScript.biplaneScript.ExitPlane(transform.name);
            pScripts.playerVehiclesScript.shouldExitPlane = true;
        }
        if (pScripts.playerVehiclesScript.isBiplaneCoPilot)
        {
            //UnRide the biplane if in biplane!
            pScripts.playerVehiclesScript.biplaneScript.ExitPlaneCoPilot(transform.name);
            pScripts.playerVehiclesScript.shouldExitPlane = true;
        }


        //Explode the rocket with velocity (that kinda doesnt work reliably...)
        explodeTime = Time.time + 7.0f;

        pScripts.rb.velocity += _pushDirection * 6.5f;
        // The rocket was placed at the old position above, so it is moved again after the
        // teleport.
        transform.position = _rocketPos;

        pushRocketGM.transform.position = transform.position;
        pushRocketGM.transform.rotation = Quaternion.LookRotation(_pushDirection);
        pushRocketGM.SetActive(true);

    }
    public void ExplodePushRocket(string _nameOfPlayerWhoShotRocket)
    {
        isPlayerBeingPushedByRocket = false;
        CancelInvoke("RayCastForWallToCrashInto");
        if (isLocalPlayer)
        {
            // Only the owner sends the explosion, so it happens once.
            pScripts.playerBazookaScript.CmdExplode(pushRocketGM.transform.position, string.Empty, _nameOfPlayerWhoShotRocket);
        }
        pushRocketGM.SetActive(false);
        //Dissable script until we need it again...performance!
        this.enabled = false;
    }

}
