/*
 * Knocks a player's head off once: hides the attached head, spawns a loose copy at the same pose
 * and throws it with an impulse.
 */
using UnityEngine;

public class Player_Death : MonoBehaviour {
    public GameObject head;
    public GameObject looseHeadPrefab;
    public bool isHeadOff;

    public void HeadOff(Vector3 _force) {
        if (isHeadOff) {
            return;
        }
        isHeadOff = true;
        head.SetActive(false);
        GameObject looseHead = Instantiate(looseHeadPrefab, head.transform.position, head.transform.rotation);
        // Activating the copy covers a prefab that was saved inactive.
        looseHead.SetActive(true);
        looseHead.GetComponent<Rigidbody>().AddForce(_force, ForceMode.Impulse);
    }
}
