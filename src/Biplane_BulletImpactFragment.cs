/*
 * Throws a spent fragment off with random impulses as soon as it spawns, plays one random clip on
 * its first collision after a short delay, and fixes it to whatever surface it comes to rest on.
 * Awake starts ShellBehavior, which sets secondPassed after 0.02 s and hides the object 10 s later
 * unless OnCollisionStay has already parented it. The object is destroyed after 25 s either way.
 */
using UnityEngine;
using System.Collections;

public class Biplane_BulletImpactFragment : MonoBehaviour
{

    private Rigidbody rb;
    private bool isParented;

    [SerializeField]
    private AudioClip[] audioClip;
    [SerializeField]
    private AudioSource audioSource;

    private bool playedSound;
    private bool secondPassed;

    private void Awake()
    {
        StartCoroutine(ShellBehavior());

        rb = GetComponent<Rigidbody>();
        // These calls use the integer overload of Random.Range, whose upper bound is excluded, so
        // the forward kick is 5 to 9 and each world-axis impulse is -2 to 1.
        rb.AddRelativeForce(0, 0, Random.Range(5, 10), ForceMode.Impulse);
        rb.AddForce((Random.Range(-2, 2)), (Random.Range(-2, 2)), (Random.Range(-2, 2)), ForceMode.Impulse);
        rb.AddRelativeTorque(Random.Range(3, 15), Random.Range(3, 15), Random.Range(3, 15), ForceMode.Impulse);

        Destroy(this.gameObject, 25);
    }

    // Update is called once per frame
    private void Update()
    {

    }

    private IEnumerator ShellBehavior()
    {
        yield return new WaitForSeconds(.02f);

        secondPassed = true;

        yield return new WaitForSeconds(10f);

        if (!isParented)
        {
            gameObject.SetActive(false);
        }
    }


    private void OnCollisionStay(Collision _col)
    {    //if the shell hits a surface, set isKinematic on rigidbody to true
        // Only a fragment that has almost stopped, below 0.01 in speed, is attached to the surface
        // it touches.
        if (rb.velocity.magnitude < .01f)
        {
            if (_col.collider.tag != "PlayerHitboxes" && _col.collider.tag != "Player" && _col.collider.tag != "Weapon")
            {
                transform.parent = _col.transform;
                GetComponent<Rigidbody>().isKinematic = true;
                GetComponent<Collider>().enabled = false;
                // Setting this flag keeps ShellBehavior from deactivating a fragment that has been
                // attached to a surface.
                isParented = true;
                this.enabled = false;
            }
        }
    }

    private void OnCollisionEnter(Collision _col)
    {
        if (!playedSound)
        {
            // Contacts in the first 0.02 s after spawning make no sound, and only one clip ever
            // plays.
            if (secondPassed)
            {
                PlaySound(UnityEngine.Random.Range(0, audioClip.Length));
                playedSound = true;
            }
        }
    }

    private void PlaySound(int _clip)
    {    //so you can play multiple sounds at ones
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(.5f, .7f);
        audioSource.pitch = Random.Range(1.3F, 1.8F);
        audioSource.Play();
    }
}
