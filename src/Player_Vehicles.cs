/*
 * Holds biplane seat and exit flags, references to the biplane and its bullet and muzzle-flash
 * prefabs, and two gun audio sources. Each of the two methods calls Play on one source, which
 * restarts that source if it is already playing.
 */
using UnityEngine;

public class Player_Vehicles : MonoBehaviour {
    public bool isBiplanePilot;
    public bool isBiplaneCoPilot;
    public bool shouldExitPlane;
    public Biplane biplaneScript;
    public GameObject biplane;
    public GameObject BiplaneBulletPrefab;
    public GameObject Biplane_MuzzleFlash_Prefab;
    public AudioSource biplaneLeftGunAudioSource;
    public AudioSource biplaneRightGunAudioSource;

    public void PlaySoundBiplaneLeftGun() {
        biplaneLeftGunAudioSource.Play();
    }

    public void PlaySoundBiplaneRightGun() {
        biplaneRightGunAudioSource.Play();
    }
}
