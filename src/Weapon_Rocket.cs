/*
 * Moves a rocket forward in accelerating steps, with a detached tracer following it and an
 * explosion requested when it hits. Awake scales the rocket by the player's scale, then starts
 * stepping. FireBullet box-casts one step ahead and handles hits only on the owning instance; a
 * client tracer dummy just stops at the hit. Steps repeat through Invoke until the rocket hits
 * something. Update moves the tracer after the rocket and requests the explosion once the tracer
 * arrives.
 */
using UnityEngine;


public class Weapon_Rocket : MonoBehaviour
{
    public LayerMask mask;
    private Vector3 bulletStartPos;
    private float bulletDist;
    private float bulletIterDist = 1;
    private float bulletIterWait = 1;
    private float bulletTracerMetersPerSecond = 1;
    /// <summary>
    /// Starting speed. It rises by speedUpRate each step until reaching maxRocketSpeed, so it goes
    /// 3, 3.5, … 10 over 14 steps.
    /// </summary>
    private float bulletSpeed = 3f;
    private float speedUpRate = 0.5f;
    private float maxRocketSpeed = 10f;
    public float maxBulletDist = 600;
    private float bulletDrop = 1.5f;
    private bool bulletHasHit;
    public int bloodPrefsIndex;
    private Vector3 posAtStartOfIteration;
    public bool isClientTracerDummy;
    public Player_Shoot_secondAttempt playerShootScript;
    /// <summary>
    /// Set when a vehicle hit has already requested the explosion, so Update does not request a
    /// second one.
    /// </summary>
    private bool isExploded;

    public Player_Camera playerCamScript;
    public int damage = 80;
    public float forceMultiplier = 2;
    public float bulletTracerScale = 1;
    public bool isCamStillFollowingBullet = true;
    public Transform bulletCamTrans;
    public GameObject bulletTracer;
    [SerializeField] private GameObject bulletTracerMesh;
    private Vector3 bulletTracerTrargetPos;
    public Player_ScriptsRef pScripts;

    [SerializeField] private GameObject bloodCharacterHitPrefab;

    void Awake()
    {
        // pScripts must already be assigned when Awake runs.
        transform.localScale *= pScripts.pScale;
        bulletStartPos = transform.position;
        bulletTracer.transform.parent = null;
        IterateBullet();
    }
    void Update()
    {
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
        // The tracer's speed is bulletSpeed squared, which matches one bulletSpeed-metre step
        // every 1/bulletSpeed seconds even as the speed grows.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);
        if (bulletHasHit && Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1)
        {
            if (!isClientTracerDummy && !isExploded)
            {
                pScripts.playerBazookaScript.CmdExplode(transform.position,transform.name, pScripts.name);
            }
            Destroy(gameObject);
            Destroy(bulletTracer);
        }
        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20 * Time.deltaTime);
    }
    public void DestroyRocketShotInAir()
    {
        Destroy(gameObject);
        Destroy(bulletTracer);
    }

    void FireBullet()
    {
        posAtStartOfIteration = transform.position;
        // A box with 0.02 half-extents gives the rocket some thickness, so it can hit thin
        // colliders that a ray might miss.
        if ((Physics.BoxCast(transform.position, new Vector3(0.02f,0.02f,0.02f), transform.forward, out RaycastHit hit, transform.rotation, bulletIterDist * bulletSpeed, mask)))
        {
            if (!isClientTracerDummy)
            {
                // A player hit within 8 m of the launch point pushes the player and removes the
                // rocket without an explosion. The code below still runs in this call, so the hit
                // flag is still set.
                if (Vector3.Distance(bulletStartPos, hit.point) < 8 && hit.collider.CompareTag("PlayerHitboxes"))
                {
                    Player_Hitboxes hitboxScript = hit.collider.GetComponent<Player_Hitboxes>();
                    pScripts.playerPushedByRocketScript.CmdPushPlayerByRocket(hitboxScript.playerID.name, hit.point, transform.forward);
                    Destroy(gameObject);
                    Destroy(bulletTracer);


                }
                if (hit.collider.CompareTag("Vehicle"))
                {
                    pScripts.playerBazookaScript.CmdExplode(hit.point,transform.name, pScripts.name);
                    isExploded = true;
                }
                if (!bulletHasHit)
                {
                    transform.position = hit.point;
                    bulletHasHit = true;
                }
            }
            else
            {
                transform.position = hit.point;
                bulletHasHit = true;

            }
        }
        if (!bulletHasHit)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed);
            // Drop is a constant 1.5 degrees per step, unlike the distance-scaled drop of the
            // bullet.
            transform.localEulerAngles += new Vector3(1 * bulletDrop, 0, 0);
            if (bulletSpeed < maxRocketSpeed)
            {
                bulletSpeed += speedUpRate;
            }

            // The next step is scheduled only while nothing has been hit. At top speed, 10 m every
            // 0.1 s gives 100 m/s.
            Invoke("IterateBullet", bulletIterWait / bulletSpeed);
        }
        
        // The distance is measured to the tracer in Update, so the range limit is checked only
        // when a step runs.
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
        }
    }
    void IterateBullet()
    {

        FireBullet();

    }
}
