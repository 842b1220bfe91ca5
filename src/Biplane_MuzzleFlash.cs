/*
 * Picks one of muzzleFlashes at random and adds 0.8 to 1.3 to its scale on every axis. It also
 * turns it up to 200 degrees either way about Z, shows it, faces the sprite toward the main camera
 * and destroys the whole flash after 0.04 s.
 */
using UnityEngine;

public class Biplane_MuzzleFlash : MonoBehaviour {

    public GameObject[] muzzleFlashes;
    public GameObject spriteFlash;


    // Use this for initialization
    private void Awake () {

        float randomScale = Random.Range(.8f, 1.3f);
        float random = UnityEngine.Random.Range(-200f, 200f);

        int chooseFlash = Random.Range(0, muzzleFlashes.Length);
        muzzleFlashes[chooseFlash].transform.localScale += new Vector3(randomScale, randomScale, randomScale);
        muzzleFlashes[chooseFlash].transform.localEulerAngles += new Vector3(0, 0, random);
        muzzleFlashes[chooseFlash].SetActive(true);
        spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
        Destroy(this.gameObject, 0.04f);
    }
	
	// Update is called once per frame
	private void Update () {

    }
}
