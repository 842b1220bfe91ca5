using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Advances in steps of bulletIterDist * bulletSpeed metres every bulletIterWait / bulletSpeed
/// seconds; with the defaults that is 14.9 m every 1/14.9 s, about 222 m/s. A tracer object chases
/// it for the visuals.
/// </summary>
public class Bullet : MonoBehaviour
{
    public LayerMask mask;

    private int bulletIterations;

    private Vector3 bulletStartPos;
    private float bulletDist;

    private bool bulletHasHit = false;
    public string shooterID;

    [SerializeField] GameObject bulletTracer;
    [SerializeField] GameObject bulletTracerMesh;
    private Vector3 bulletTracerTrargetPos;

    [SerializeField] GameObject BulletHolePrefab;

    [SerializeField] GameObject ImpactFragmentsPrefab;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] audioClip;

    private float distCamToTracer;

    private float bulletIterDist = 1f; // moving along iterations in meters
    private float bulletIterWait = 1f; // time in seconds of wait between iterations
    private float bulletTracerMetersPerSecond = 1f; // units : meters / second

    /// <summary>
    /// Scales both the step length and the wait between steps, so the step count over a given
    /// distance stays the same.
    /// </summary>
    private float bulletSpeed = 14.9f; // in meters per second // should be 14.9
    private int maxBulletIterations = 1000;
    private float maxBulletDist = 350f;
    private float bulletDrop = 4f;

    void Start()
    {

    }

    void Awake()
    {
        // Captured in Awake so the distance is measured from where the bullet spawned.
        bulletStartPos = transform.position;
        // init tracer
        bulletTracer.transform.parent = null;

        // Start iterating bullet positions at time intervals BulletIterWait
        IterateBullet();
        PlaySound(0);
    }

    // Update is called once per frame
    void Update()
    {
        // Measured from the tracer, which trails the bullet. The tracer below moves at 1 * 14.9 *
        // 14.9 ≈ 222 m/s, matching the bullet's speed.
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);

        // Move Tracer towards Bullet
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);

        // Removed only once the tracer has reached the impact point, so the tracer is seen
        // arriving there.
        if (bulletHasHit && Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1f)
        {
            Destroy(gameObject); // destroy bullet
            Destroy(bulletTracer); // destroy tracer
        }

        // Tracer positioning
        bulletTracerMesh.transform.localScale = new Vector3(1f, 1f, (1f * bulletSpeed));
        // Rotate tracer to always be facing bullet
        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20f * Time.deltaTime);


    }

    void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = UnityEngine.Random.Range(0.3f, 0.7f);
        audioSource.pitch = UnityEngine.Random.Range(1.6f, 2f);

        audioSource.Play();

    }

    // Guts of bullet BEHAVIOR
    private IEnumerator FireBullet()
    {
        // check if we are hitting anything
        RaycastHit hit;
        // check for collisions along this iteration's distance with the layer mask
        if (Physics.Raycast(transform.position, transform.forward, out hit, bulletIterDist * bulletSpeed, mask))
        {
            // Snapping to the hit point lets the tracer catch up to the surface. Steps keep being
            // scheduled but no longer move the bullet.
            transform.position = hit.point;
            // Here we have basically stoped iterating for this bullet so it will stay out the frame.
            bulletHasHit = true;
        }

        // Continue Bullet only if it has not hit a target
        if (!bulletHasHit)
        {
            // set tracer trajerctory, so we can base tracer off it
            bulletTracerTrargetPos = transform.position;
            // Move bullet forward and add a little drop over distance
            transform.Translate(0, 0, bulletIterDist * bulletSpeed);
            // The drop grows with distance. At 175 m it adds 175 / 350 * 4 = 2 degrees of pitch
            // per step.
            transform.localEulerAngles += new Vector3(1f * (bulletDist / maxBulletDist) * bulletDrop, 0f, 0f);

        }

        // 1 : wait for BulletIterWait seconds then run code after this
        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);

        // Destory bullet after max dist
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject); // destroy bullet
            Destroy(bulletTracer); // destroy tracer
        }

        // Iterate bullet again
        IterateBullet();

    }
    // Reset bullet and begin Co Routine new bullet coroutinie
    private void IterateBullet()
    {
        // Each step starts a fresh coroutine rather than looping. The chain ends only when the
        // object is destroyed.
        StartCoroutine(FireBullet());
    }
}
