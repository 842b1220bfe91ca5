using UnityEngine;
using System.Collections;

/// <summary>
/// Visual-only bullet: steps forward along its own forward axis each iteration, stops at the first
/// hit in the mask, and a detached tracer trails behind it.
/// </summary>
public class Biplane_BulletFX : MonoBehaviour
{

    public LayerMask mask;

    private int bulletIterations;   //how many times the bullet has iterated its position

    [SerializeField]
    private GameObject bulletTracer;
    [SerializeField]
    private GameObject bulletTracerMesh;
    private Vector3 bulletStartPos;
    private float bulletDist;    //how far has the bullet iterated from its starting positon (meters)
    private Vector3 bulletTracerTrargetPos;
    private float bulletDrop;           //how much the bullet drops while traveling, drop over time as the bullet iterates

    private bool bulletHasHit;

    [SerializeField]
    private AudioClip[] audioClip;
    [SerializeField]
    private AudioSource audioSource;

    private int doDamageOf = 90;                               //if the bullet hits a vehicle

    private float bulletIterDist = 1f;                          //how far the bullet get positonally moved per iteration (meters)
    private float bulletIterWait = 1f;                          //time between each bullet position change (iteration)
    private float bulletTracerMetersPerSecond = 1f;        //how much the bullet tracer goes towards the bullet   
    private float bulletSpeed = 14f;                        //multiyplies the ammount of meter traveled every iteration
    private int maxBulletIterations = 400;                  //how many times the bullet should iterate its position
    private float maxBulletDist = 400f;                        //the max distance that the bullet gets fired to


    private void Start()
    {
    }

    private void Awake()
    {
        bulletStartPos = transform.position;
        // Detached so the tracer can lag behind the stepping bullet instead of jumping with it
        // each iteration.
        bulletTracer.transform.parent = null;

        IterateBullet();

        PlaySound(0);
    }


    private void Update()
    {
        // Measured from the tracer, not the bullet, so distance lags the bullet by up to one step.
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);

        // Speed is 1 * 14 * (1 * 14) = 196 m/s, which matches the bullet's 14 m per step every
        // 1/14 s.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position,
            bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);

        bulletTracer.transform.localScale = new Vector3(2, 2, 30);

        // After a hit the bullet stays at the hit point; both objects are removed only once the
        // tracer has caught up to within 0.1 m.
        if (bulletHasHit)
        {
            if (Vector3.Distance(bulletTracer.transform.position, transform.position) < .1f)
            {
                Destroy(gameObject);
                Destroy(bulletTracer);
            }
        }
    }


    private void PlaySound(int _clip)
    {    //so you can play multiple sounds at ones
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(.7f, 1);
        audioSource.pitch = Random.Range(1.5F, 1.8F);
        audioSource.Play();
    }



    private IEnumerator FireBullet()
    {
        RaycastHit _hit;
        // Ray length equals one step (1 * 14 = 14 m), so each iteration checks exactly the span it
        // is about to move across.
        if (Physics.Raycast(transform.position, transform.forward, out _hit, bulletIterDist * bulletSpeed, mask))
        {
            transform.position = _hit.point;
            bulletHasHit = true;
        }


        if (!bulletHasHit)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed);

            // Pitch added grows with distance travelled as a fraction of max range; bulletDrop is
            // never assigned here, so it stays 0 unless changed.
            transform.localEulerAngles = transform.localEulerAngles + new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
            bulletTracer.transform.localEulerAngles = bulletTracer.transform.localEulerAngles + new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
        }


        // 1 / 14 s between steps, about 0.071 s.
        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);

        // 400 m cutoff is checked against the tracer's distance; Destroy takes effect at frame
        // end, so IterateBullet below still runs once.
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
        }

        IterateBullet();
    }




    private void IterateBullet()
    {
        StartCoroutine(FireBullet());
    }
}
