/*
 * Spawns _count copies of a template at this object's position and rotation and activates each
 * one. Each copy is pushed with an impulse along forward plus a random spread of ±0.5 sideways and
 * 0–1 upward, scaled by _forceMultiplier. Copies take the template's active state, which is why
 * SetActive(true) is needed; a count of zero or less spawns nothing.
 */
using UnityEngine;

public class Player_bloodHitEffect : MonoBehaviour {
    public GameObject bloodBubbleTemplate;

    public void SpawnBloodBubbles(int _count, float _forceMultiplier) {
        for (int i = 0; i < _count; i++) {
            GameObject bubble = Instantiate(bloodBubbleTemplate, transform.position, transform.rotation);
            bubble.SetActive(true);
            Vector3 push = transform.forward + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(0f, 1f), Random.Range(-0.5f, 0.5f));
            bubble.GetComponent<Rigidbody>().AddForce(push * _forceMultiplier, ForceMode.Impulse);
        }
    }
}
