/*
 * Breakable building piece: it takes its FX prefab and shared audio from the parent building
 * script and loses health through DamagePiece or strong collisions. Once broken, it becomes a
 * loose physics body that plays a sound, reports itself to the parent and is destroyed five
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Envi_BreakBuildingPiece : MonoBehaviour
{
    public Environment_BuildingBreakable parentBuildingScript;
    Rigidbody rb;

    public bool isBroken = false;

    int health = 75;

    GameObject breakFX_Prefab;

    public bool isDoor;

    public Transform audioSourceTrans;
    public AudioClip[] breakAndImpactSounds;
    public AudioSource audioSource;

    bool canPlaySound = true;

    public bool isServerMyVar = false;

    void Start()
    {
        // Start requires an Environment_BuildingBreakable on this object or a parent, and the
        // piece reuses that script's FX and audio instead of owning its own.
        parentBuildingScript = GetComponentInParent<Environment_BuildingBreakable>();

        rb = GetComponent<Rigidbody>();

        breakFX_Prefab = parentBuildingScript.breakFX_Prefab;
        
        breakAndImpactSounds = parentBuildingScript.breakAndImpactSounds;

        audioSource = parentBuildingScript.audioSource;

        audioSourceTrans = parentBuildingScript.audioSourceTrans;
       
        

    }

    public void DamagePiece(int _damage)
    {
        if (!isBroken)
        {
            health -= _damage;

            // Health starts at 75, so three hits of 25 break the piece; damage to a piece that is
            // already broken is ignored.
            if (health <= 0)
            {
                BreakPiece();
            }
        }
    }

    public void BreakPiece()
    {
        transform.localScale *= 0.91f;
        isBroken = true;
        rb.isKinematic = false;

        // Spawn FX
        GameObject fx = Instantiate(breakFX_Prefab, transform.position, Quaternion.Euler(Vector3.zero));

        // Take count of broken piece in the master building script list
        parentBuildingScript.CountBrokenPieces(1);

        if (isDoor)
        {
            Destroy(GetComponent<HingeJoint>());
        }

        // audio

        audioSourceTrans.position = transform.position;
        // The audio source is taken from the parent by every piece, so it is moved to this piece
        // before each break sound plays.
        audioSource.clip = breakAndImpactSounds[Random.Range(0, breakAndImpactSounds.Length)];
        audioSource.volume = Random.Range(0.8f, 1f);
        audioSource.pitch = Random.Range(0.6f, 0.8f);
        audioSource.Play();
        StartCoroutine(CanPlaySoundDelay());

        // Set tag to 'out of nav' (untagged)
        gameObject.tag = "Untagged";

        // remove
        Destroy(fx, 5);
        Destroy(gameObject, 5);
    }

    void OnCollisionEnter(Collision _col)
    {
        if (parentBuildingScript.isServer)
        {
            // Impact force is relative speed times impulse, so 10 × 500 = 5000 passes the 4000
            // threshold, and the break goes through the parent building by this object's name.
            float totalDetroyForce = _col.relativeVelocity.magnitude * _col.impulse.magnitude;

            if (totalDetroyForce > 4000)
            {
                parentBuildingScript.CmdBreakSpecificPiece(gameObject.name);
            }
        }
    }

    IEnumerator CanPlaySoundDelay() // stops weird stutting real loud sound
    {
        canPlaySound = false;

        yield return new WaitForSeconds(0.1f);

        canPlaySound = true;
    }



}
