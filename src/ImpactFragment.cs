/*
 * Launches a spawned fragment with a random impulse and spin, plays one impact sound, and sticks
 * it to whatever it settles on. Awake schedules its destruction after 25 seconds and sets
 * secondPassed after 0.02 seconds, and that flag gates OnCollisionEnter so contacts at spawn stay
 * silent. When the body is nearly still against anything not tagged player, weapon or vehicle,
 * OnCollisionStay parents it there, freezes it and disables its collider and this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpactFragment : MonoBehaviour
{

    bool isParented;
    Rigidbody rb;
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip[] audioClip;
    bool playedSound;
    bool secondPassed;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // Integer Random.Range excludes its upper bound, so this impulse is 5 or 6 and each axis
        // of the next push is -1 or 0.
        rb.AddRelativeForce(0, 0, Random.Range(5, 7), ForceMode.Impulse);
        rb.AddForce(Random.Range(-1, 1), Random.Range(-1, 1), Random.Range(-1, 1), ForceMode.Impulse);
        rb.AddRelativeTorque(Random.Range(3, 9), Random.Range(3, 9), Random.Range(3, 9), ForceMode.Impulse);
        Destroy(gameObject, 25);
        Invoke("SetSecondPassedToTrue", 0.02f);

    }

    void Update () {
	
	}

    void SetSecondPassedToTrue()
    {
        secondPassed = true;
    }

    IEnumerator ShellBehavior()
    {
        yield return new WaitForSeconds(0.02f);
        secondPassed = true;
        yield return new WaitForSeconds(10);
        if(!isParented)
        gameObject.SetActive(false);
    }

    private void OnCollisionStay(Collision _col)
    {
        if (rb.velocity.magnitude < 0.01f)
        {
            if (_col.collider.tag != "PlayerHitboxes" && _col.collider.tag != "Player" &&_col.collider.tag != "Weapon"&&_col.collider.tag != "Vehicle")
            {
                transform.parent = _col.transform;
                GetComponent<Rigidbody>().isKinematic = true;
                GetComponent<Collider>().enabled = false;
                isParented = true;
                this.enabled = false;
            }
        }
    }

    private void OnCollisionEnter(Collision _col)
    {
        if (!playedSound && secondPassed)
        {
            PlaySound(Random.Range(0, audioClip.Length));
            playedSound = true;
        }

    }

    private void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.5f, 0.7f);
        audioSource.pitch = Random.Range(1.3f, 1.8f);
        audioSource.Play();
    }
}
