/*
 * Lets the local player shove physics objects with H. A small box is cast forward from just left
 * of the weapon holder, and an impulse is applied to the first rigidbody it hits. The push is then
 * replayed on the server and other clients, which find the object by its name.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_Push : NetworkBehaviour {

    public LayerMask mask;
    bool isReadyToPush = true;
    private Player_ScriptsRef pScripts;
	
    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

	void Update () 
    {

        // isReadyToPush is only read here.
        if (isLocalPlayer && Input.GetKeyDown(KeyCode.H) && isReadyToPush)
        {
            PushRaycast();        
        }
	}
    void PushRaycast()
    {
        RaycastHit hit;
        //Hands before bazooka so.. a lot faster. (half player scale)
        if (Physics.BoxCast(GetComponent<PlayerMovement>().WeaponHolder.transform.position + ((-GetComponent<PlayerMovement>().WeaponHolder.transform.right) * 0.2f), new Vector3(0.1f,0.1f,0.1f), GetComponent<PlayerMovement>().WeaponHolder.transform.forward, out hit, transform.rotation, 0.7f, mask))
        {
            Rigidbody myHitObject = hit.rigidbody;
            if (myHitObject != null)
            {
                // The impulse is proportional to mass, so every object gets the same 12.5 m/s
                // linear change. For example, mass 4 gives 25 × 2 = 50, and 50 / 4 = 12.5.
                Vector3 force = GetComponent<PlayerMovement>().WeaponHolder.transform.forward * 25 * (myHitObject.mass / 2.0f);

                myHitObject.AddForceAtPosition(force, hit.point, ForceMode.Impulse);

                // The object is sent by name, so on the receiving side GameObject.Find picks
                // whichever object with that name it finds, or nothing.
                CmdPush(hit.point, force, hit.collider.name);
                return;

            }
        }

    }
    [Command]
    void CmdPush(Vector3 _pushPosPoint, Vector3 _pushDirectionForce ,string _nameOfObjectPushed)
    {
        
        RpcPush(_pushPosPoint, _pushDirectionForce, _nameOfObjectPushed);
        // On a host the pusher's own object is local and has already applied the force, so the
        // server must not apply it again.
        if (isLocalPlayer)
        {
            return;
        }
        GameObject myObjectHit = GameObject.Find(_nameOfObjectPushed);
        if (myObjectHit == null || myObjectHit.GetComponent<Rigidbody>() == null)
        {
            return;
        }

        myObjectHit.GetComponent<Rigidbody>().AddForceAtPosition(_pushDirectionForce, _pushPosPoint, ForceMode.Impulse);

    }
    [ClientRpc]
    void RpcPush(Vector3 _pushPosPoint, Vector3 _pushDirectionForce, string _nameOfObjectPushed)
    {
        // The pushing client applied the force itself, so its copy of this call is ignored.
        if (isLocalPlayer)
        {
            return;
        }
        GameObject myObjectHit = GameObject.Find(_nameOfObjectPushed);
        if (myObjectHit == null)
        {
            return;
        }
        if (myObjectHit.GetComponent<Rigidbody>() != null)
        {
            myObjectHit.GetComponent<Rigidbody>().AddForceAtPosition(_pushDirectionForce, _pushPosPoint, ForceMode.Impulse);
        }

    }

}
