/*
 * Spawned bullet-hole effect that, on creation, optionally plays one random impact clip, enables
 * one random hole variant from its array and removes itself after 25 seconds.
 */
using UnityEngine;

public class BulletHoles : MonoBehaviour
{
    public GameObject[] bulletHolesArray;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] audioClip;

    public bool playSound = true;

    void Start()
    {

    }

    void Awake()
    {
        if (playSound)
        {
            // The integer Random.Range excludes the maximum, so any index from 0 to Length - 1 can
            // be picked.
            PlaySound(Random.Range(0, audioClip.Length));
        }

        // Set random Bullet hole
        bulletHolesArray[Random.Range(0, bulletHolesArray.Length)].SetActive(true);
        

        Destroy(gameObject, 25f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = UnityEngine.Random.Range(0.8f, 1f);
        audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);

        audioSource.Play();

    }
}
