/*
 * Runs a networked grenade from fuse to removal. Awake schedules detonation after fuseTime. Start
 * adds a 0.05 s detonation for belt grenades and a deferred name lookup of the thrower's scripts.
 * Detonation runs only on the server: it hides the meshes, schedules network destruction, collects
 * colliders in a 5.4 radius, and applies damage and force by tag to players, AI, building pieces,
 * loose rigidbodies, trees and vehicles. It then sends an RPC. The RPC spawns the effect prefab on
 * every client, and non-server clients repeat only the building-piece damage locally.
 */
using UnityEngine.Networking;
using UnityEngine;

public class Weapon_LiveGrenade : NetworkBehaviour
{

    public LayerMask explotionMask;
    public LayerMask lineCastMask;
    public GameObject grenadeFxPrefab;
    public string nameOfPlayerThatThrewMe;
    public MeshRenderer[] grenadeMeshToHideAfterExploding;
    public AudioSource audioSource;
    private Collider[] hitColliders;

    private bool hasHit;
    private float explotionRadius = 5.4f;
    private float fuseTime = 3.0f;

    public bool isExplodingBeltGrenade;

    Player_ScriptsRef pScripts;


    void Awake () {

        Invoke("GrenadeDetinate_2_ServerSide", fuseTime);

    }

    void Start()
    {

        if (isExplodingBeltGrenade)
        {
            // This is in addition to the fuse Invoke from Awake, which stays scheduled.
            Invoke("GrenadeDetinate_2_ServerSide", 0.05f);
        }


        Invoke("SetupPlayerWhoThrewMeScripts", 0);
    }

    void ChangeLayerToColWithHitboxes()
    {
        gameObject.layer = 9;
    }

    void SetupPlayerWhoThrewMeScripts()
    {
        // GameObject.Find returns null when no object has this name, and the chained GetComponent
        // then throws. pScripts is read in the friendly-fire check during detonation.
        pScripts = GameObject.Find(nameOfPlayerThatThrewMe).GetComponent<Player_ScriptsRef>();
    }

    public void GrenadeDetinate_2_ServerSide()
    {

        //normal damage explotion mgrenade

        if (!isServer)
        {
            // Clients show the explosion only through the RPC sent at the end of this method.
            return;
        }

        foreach (MeshRenderer r in grenadeMeshToHideAfterExploding)
        {
            r.enabled = false;
        }


        // The grenade object remains for 2 s with its meshes hidden before it is removed.
        Invoke("DestroyGrenade", 2f);

        hitColliders = Physics.OverlapSphere(transform.position, explotionRadius, explotionMask);

        foreach (Collider h in hitColliders)
        {

            //---------HITBOXES ------------

            if (h.CompareTag("PlayerHitboxes"))
            {
                Player_Hitboxes hitboxes = h.GetComponent<Player_Hitboxes>();

                // Damage needs both the hit limit's approval and a clear line on lineCastMask from
                // 0.15 above the grenade to the player's root transform.
                if (hitboxes.hitBoxPScripts.playerHitBoxLimitScript.CanAcceptDamageFrom(nameOfPlayerThatThrewMe) && !Physics.Linecast(transform.position + new Vector3(0, 0.15f, 0), h.GetComponent<Player_Hitboxes>().hitBoxPScripts.transform.position, lineCastMask))
                {

                    float distanceToPlayer = Vector3.Distance(h.transform.position, transform.position);

                    h.GetComponent<Player_Hitboxes>().hitBoxPScripts.rb.AddExplosionForce(400, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.VelocityChange);

                    // Damage falls off with distance: 150 / 2 m = 75, 150 / 5 m = 30, 150 / 0.5 m
                    // = 300.
                    int damageToDeal = Mathf.RoundToInt(150 / Vector3.Distance(h.gameObject.transform.position, transform.position));

                    // Same-team damage becomes 0 when friendly fire is off, but the explosion
                    // force above and the knock-over below still apply.
                    if (!pScripts.levelSettingsToPlayerScript.friendlyFire)
                    {
                        if (pScripts.playerTeamScript.team1or2 == h.GetComponent<Player_Hitboxes>().hitBoxPScripts.playerTeamScript.team1or2)
                        {
                            damageToDeal = 0;
                        }
                    }

                        // The two calls differ only in the fifth argument, 1 versus 0.
                        if (Vector3.Distance(h.gameObject.transform.position, transform.position) < 1.1) //extra bonus force if close
                        {
                       
                            h.GetComponent<Player_Hitboxes>().hitBoxPScripts.playerHealthScript.TakeDamage(damageToDeal, nameOfPlayerThatThrewMe, 0, 2,1, gameObject.transform.position);
                            //close damage bonus
                        }
                        else
                        {
                            h.GetComponent<Player_Hitboxes>().hitBoxPScripts.playerHealthScript.TakeDamage(damageToDeal, nameOfPlayerThatThrewMe, 0, 2, 0, gameObject.transform.position);
                            
                    }

                    // Players within 3.5 are knocked over through the RPC, whatever the damage
                    // was.
                    if (distanceToPlayer < 3.5)
                    {
                        h.GetComponent<Player_Hitboxes>().hitBoxPScripts.playerShootScript.RpcKnockOverPlayerAndApplyForce(Vector3.zero, Vector3.zero);
                    }
                }

               

                // This is set for every player hitbox, even one that failed the check above, so
                // the generic push below skips it.
                hasHit = true; //prevent double hitting player
            }

            if (h.tag == "AIHitboxes")
            {
                h.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(gameObject.transform.position, 2);
            }



            //environment bbreak pieces
            if (h.tag == "BBreakPiece")
            {
                int damageToDeal =
                Mathf.RoundToInt(150 / Vector3.Distance(h.gameObject.transform.position, transform.position));

                h.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damageToDeal);
                h.GetComponent<Rigidbody>().AddExplosionForce(100.0f, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.VelocityChange);
            }


            // Building pieces and vehicles get their own force in their branches, so they are
            // excluded here.
            if (!hasHit && h.tag != "BBreakPiece" && h.tag != "Vehicle")
            {
                if (h.attachedRigidbody != null)
                {
                    h.attachedRigidbody.AddExplosionForce(100.0f, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.VelocityChange);
                }
            }
            
            


            //---------------DESTroY TREES------------


            if (h.tag == "Tree")
            {
                // Trees use a larger numerator, so a tree 3 m away takes 600 / 3 = 200. The
                // component is found on the collider or any of its parents.
                int damageToDeal =
                Mathf.RoundToInt(600 / Vector3.Distance(h.gameObject.transform.position, transform.position));
                h.GetComponentInParent<Environment_Tree>().DamageTree(damageToDeal);

            }

            //---------------DESTroY vehichles------------

            if (h.tag == "Vehicle")
            {
                // For example, 50 / 2.5 m = 20.
                int damageToDeal =
                Mathf.RoundToInt(50 / Vector3.Distance(h.gameObject.transform.position, transform.position));
                // Vehicle damage (50 / distance) is dealt here on the server to the hit part.
                h.GetComponent<Biplane_DamagePart>().BiplanePartTakeDamage(damageToDeal);


                h.attachedRigidbody.AddExplosionForce(100.0f, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.VelocityChange);
            }


            // Cleared so the next collider starts unmarked.
            hasHit = false; //resets
        }

        RpcGrenadeDetinate_2_ClientEffectsSide();
    }

    [ClientRpc]
    void RpcGrenadeDetinate_2_ClientEffectsSide()
    {
        // Runs on every client, including a host, so the host also sees the effect.
        Instantiate(grenadeFxPrefab, transform.position, Quaternion.Euler(Vector3.zero));

        if (isServer)
        {
            return;
        }



        // The server already damaged pieces in the loop above, so only non-server clients reach
        // this code.
        hitColliders = Physics.OverlapSphere(transform.position, explotionRadius, explotionMask);

        foreach (Collider h in hitColliders)
        {

            //environment bbreak pieces
            if (h.tag == "BBreakPiece")
            {
                int damageToDeal =
                Mathf.RoundToInt(150 / Vector3.Distance(h.gameObject.transform.position, transform.position));

                //client side collidable pieces dont DIE

                h.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damageToDeal);
                h.GetComponent<Rigidbody>().AddExplosionForce(100.0f, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.VelocityChange);
            }

        }
    }

    void DestroyGrenade()
    {
        // Removes the grenade from the server and from all clients.
        NetworkServer.Destroy(gameObject);
    }
}
