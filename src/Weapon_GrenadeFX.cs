/*
 * Plays a short grenade explosion effect for one spawned instance. Awake resets the sphere
 * material's color, randomizes sound and flash size, aims the flash at the main camera and starts
 * MorphTargetSwitch. FixedUpdate then eases the sphere toward whichever morph target is current,
 * while fading material alpha and light intensity. The coroutine switches targets, hides the
 * sphere, turns off the light, stops the easing and restores the starting color, all within about
 * 0.24 s; the whole object is destroyed after 10 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Weapon_GrenadeFX : MonoBehaviour {


    public Material matExplotionSphere;

    public GameObject explotionSphere;
    public Transform explotionSphereTarget1;
    public Transform explotionSphereTarget2;


    public GameObject spriteFlash;

    public Light lightFlash;


    private Vector3 morphScaleTarget;
    private Vector3 morphPosTarget;
    private float matAlphaMorphTarget;
    private bool isLerping = true;

    public Color matStartingColor;
    public GameObject[] impactFragments;

    public AudioSource audioSource;

	private void Awake () {

        matExplotionSphere.color = matStartingColor;

        // The coroutine runs until its first WaitForSeconds and then pauses, so the target1 values
        // set below are not overwritten until 0.05 s later.
        StartCoroutine(MorphTargetSwitch());
        morphScaleTarget = explotionSphereTarget1.localScale;
        morphPosTarget = explotionSphereTarget1.position;

        //sound

        audioSource.pitch = Random.Range(0.8f, 1.2f);
        audioSource.volume = Random.Range(0.8f, 1.0f);

        


        float fireSpriteScale = Random.Range(0.4f, 0.6f);
        // The random amount is added to each axis, not multiplied: a local scale of 1 plus 0.5
        // becomes 1.5.
        spriteFlash.transform.localScale = spriteFlash.transform.localScale + new Vector3(fireSpriteScale, fireSpriteScale, fireSpriteScale);

        if (Camera.main != null)
        {
            spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
        }
        // The flash sprite is gone after 0.04 s, before the first morph switch.
        Destroy(spriteFlash, 0.04f);


        //cleanup
        Destroy(gameObject, 10.0f);

	}

    private void FixedUpdate()
    {

        //lerp explosion sphere

        if (isLerping)
        {
            // Each step covers a fixed fraction of the remaining gap. With a 0.02 s fixed step, 30
            // × 0.02 = 0.6, so 60% of the remaining distance is closed per step and the target is
            // approached but not reached exactly.
            explotionSphere.transform.localScale = Vector3.Lerp(explotionSphere.transform.localScale, morphScaleTarget, 30 * Time.fixedDeltaTime);
            explotionSphere.transform.position = Vector3.Lerp(explotionSphere.transform.position, morphPosTarget, 30 * Time.fixedDeltaTime);
            // Only alpha fades: with a 0.02 s step, 5 × 0.02 = 0.1, so 10% of the remaining alpha
            // is removed per step.
            matExplotionSphere.color = new Color(matExplotionSphere.color.r, matExplotionSphere.color.g, matExplotionSphere.color.b, Mathf.Lerp(matExplotionSphere.color.a, 0f, 5 * Time.fixedDeltaTime));
            lightFlash.intensity = Mathf.Lerp(lightFlash.intensity, 0, 10 * Time.fixedDeltaTime);
        }
        
    }

    IEnumerator MorphTargetSwitch()
    {
        

        yield return new WaitForSeconds(0.05f);
        morphScaleTarget = explotionSphereTarget2.localScale;
        morphPosTarget = explotionSphereTarget2.position;
        yield return new WaitForSeconds(0.05f);
        explotionSphere.SetActive(false);

        yield return new WaitForSeconds(0.14f);

        lightFlash.enabled = false;

        isLerping = false;

        // The same color Awake sets is written back here, so the material does not stay faded
        // after the effect.
        matExplotionSphere.color = matStartingColor;
    }

}
