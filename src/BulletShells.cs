/*
 * Simulates an ejected shell casing: after a 0.02 second grace period, each collision counts as a
 * bounce that adds a small random kick, a spin and a clink, up to a random limit. Once it has
 * bounced and rests on something other than a player or weapon, it parents itself to that object,
 * freezes and turns off its collider. A shell that never settles is hidden about ten seconds
 * later, and every shell is destroyed after 25 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletShells : MonoBehaviour
{
    private bool isParented = false;

    private Rigidbody rb;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] audioClip;

    private bool playedSound;
    private bool secondPassed;

    private int maxBounces;
    private int Bounces;

    void Awake()
    {
        StartCoroutine(ShellBehavior());

        rb = GetComponent<Rigidbody>();

        maxBounces = UnityEngine.Random.Range(1, 2);

        Destroy(gameObject, 25);
    }

    void Update()
    {
    }

    IEnumerator ShellBehavior()
    {

        // Collisions before this delay ends are ignored by OnCollisionEnter and add no bounce.
        yield return new WaitForSeconds(0.02f);
        secondPassed = true;


        yield return new WaitForSeconds(10);
        if (!isParented)
        {
            gameObject.SetActive(false);
        }
    }

    void OnCollisionStay(Collision _col)
    {
        // Settling needs near-zero speed, at least one counted bounce and a surface not tagged
        // PlayerHitboxes, Player or Weapon, so shells never stick to characters or guns.
        if (rb.velocity.magnitude < 0.01f && _col.collider.tag != "PlayerHitboxes" && _col.collider.tag != "Player" && _col.collider.tag != "Weapon" && Bounces >= 1)
        {
            // stick to object
            transform.parent = _col.transform;

            // Sleep rigidbody
            GetComponent<Rigidbody>().isKinematic = true;

            GetComponent<Collider>().enabled = false; // needed for when shells stack ontop of each other

            // Play sound 
            PlaySound(UnityEngine.Random.Range(0, audioClip.Length));

            isParented = true;

            enabled = false;
        }

       
    }

    void OnCollisionEnter(Collision _col)
    {
        if (secondPassed)
        {
            if (Bounces < maxBounces)
            {
                Bounces += 1;
                rb.AddForce(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(0.1f, 0.2f), UnityEngine.Random.Range(-0.1f, 0.1f), ForceMode.Impulse);
                rb.AddRelativeTorque(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), ForceMode.Impulse);

                PlaySound(UnityEngine.Random.Range(0, audioClip.Length));
                playedSound = true;


            }

        }
    }

    void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = UnityEngine.Random.Range(0.7f, 1f);
        audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.1f);
        
        audioSource.Play();
    }
}
