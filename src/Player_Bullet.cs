/*
 * This code simulates one bullet as a chain of raycast steps. Each step casts bulletIterDist ×
 * bulletSpeed metres ahead, then either reports a hit through the shooter's
 * Player_Shoot_secondAttempt commands or advances the transform and pitches it slightly down. An
 * unparented tracer object chases the bullet transform in FixedUpdate to show the visible streak.
 * Both objects are destroyed together, either when the tracer catches up after a hit or when the
 * tracer's distance from the start exceeds maxBulletDist. FireBullet ends by calling
 * IterateBullet, which starts a fresh FireBullet coroutine.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

//---Main script for a single bullet/projectile prefab--

public class Player_Bullet : MonoBehaviour
{
    [SerializeField]
    private GameObject Player;

    [SerializeField]
    private Player_Shoot_secondAttempt ShootersPlayerScript;

    [SerializeField]
    private GameObject bulletTracer;
    [SerializeField]
    private GameObject bulletTracerMesh;
    private Vector3 bulletTracerTrargetPos;

    [SerializeField]
    private GameObject BulletHolePrefab;
    [SerializeField]
    private GameObject ImpactFragmentsPrefab;

    public LayerMask mask;
    float distCamToTracer;

    float bulletIterDist = 1f;
    float bulletIterWait = 1f;
    float bulletTracerMetersPerSecond = 1f;
    /// <summary>
    /// With the defaults, each step covers 1 × 14.9 = 14.9 m and waits 1 / 14.9 ≈ 0.067 s, which
    /// gives about 223 m/s in practice.
    /// </summary>
    float bulletSpeed = 14.9f; //meters per second

    int maxBulletIterations = 1000;
    int bulletIterations;

    float maxBulletDist = 350f;

    Vector3 bulletStartPos;
    float bulletDist;

    bool bulletHasHit;
    float bulletDrop = 4f;

    // Use this for initialization
    void Start()
    {
    }


    void Awake()
    {
        bulletStartPos = transform.position;
        // Detached so the tracer lags behind the stepping bullet instead of jumping along with it.
        bulletTracer.transform.parent = null;

        // Started in Awake so the first raycast happens as soon as the prefab is instantiated.
        IterateBullet();
    }

    void Update()
    {
        // Destruction waits until the tracer has nearly reached the hit point, so the streak
        // visibly arrives before both objects vanish.
        if (bulletHasHit && Vector3.Distance(bulletTracer.transform.position, this.transform.position) < 0.1f)
        {
            Destroy(this.gameObject);
            Destroy(bulletTracer);
        }
    }

    void FixedUpdate()
    {
        // Range is measured from the tracer, not the bullet, so the max-distance cutoff lags
        // behind the raycast front.
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);

        // Per fixed tick the tracer moves 1 × 14.9 × (1 × 14.9) × fixedDeltaTime metres. With a
        // 0.02 s step that is about 4.44 m per tick, or roughly 222 m/s, close to the bullet's own
        // pace.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.fixedDeltaTime);

        bulletTracerMesh.transform.localScale = new Vector3(1f, 1f, 1f * bulletSpeed);

        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20f * Time.fixedDeltaTime);
    }

    IEnumerator FireBullet()
    { 
        RaycastHit _hit;
        // The cast length equals the step length, so consecutive casts cover the path without
        // gaps.
        if (Physics.Raycast(transform.position, transform.forward, out _hit, bulletIterDist * bulletSpeed, mask))
        {
            // Each branch checks bulletHasHit, so only the first matching case in this order acts
            // on a given cast.
            if (!bulletHasHit && _hit.collider.tag == "PlayerHitboxes")
            {
                _hit.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(50 * transform.forward, _hit.point, ForceMode.Impulse);

                var _hitboxScript = _hit.collider.GetComponent<Player_Hitboxes>();
                string uIdentityShootee = _hitboxScript.playerID.transform.name;
                // Damage is the shooter's damage times the hitbox multiplier, rounded. For
                // example, 20 × 1.3 gives 26. The server receives one third of the local impulse.
                ShootersPlayerScript.CmdTellServerWhoWasShot(Player.name, uIdentityShootee, Mathf.RoundToInt(ShootersPlayerScript.damage * _hitboxScript.DamageMultiplier), (50 * transform.forward) / 3);
                transform.position = _hit.point;

                bulletHasHit = true;
            }

            if (!bulletHasHit && _hit.collider.tag == "BreakableWall"){
                ShootersPlayerScript.CmdDoDamageToTower(1);
                transform.position = _hit.point;
                bulletHasHit = true;
            }

            if (!bulletHasHit && _hit.collider.tag == "Tree")
            {
                transform.position = _hit.point;
                bulletHasHit = true;
            }

            // Hits on Weapon or Animal colliders match no branch, so the bullet keeps travelling
            // and the next cast starts a full step further on.
            if (!bulletHasHit && _hit.collider.tag != "PlayerHitboxes" && _hit.collider.tag != "Weapon" && _hit.collider.tag != "Animal")
            {
                if (_hit.collider.tag == "Vehicle")
                {
                    string _biplanePartName = _hit.collider.transform.name;
                    // Adds 1.7 damage per m/s of the vehicle's speed. For example, a vehicle
                    // moving at 10 m/s adds 17.
                    int _addDamgeBasedOnVelocity = Mathf.RoundToInt(_hit.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.7f);

                    ShootersPlayerScript.CmdTellServerBiplaneWasShot(_biplanePartName, Mathf.RoundToInt(ShootersPlayerScript.damage + _addDamgeBasedOnVelocity));
                }

                if (_hit.collider.GetComponent<Rigidbody>() != null)
                {
                    _hit.rigidbody.AddForceAtPosition(50 * transform.forward, _hit.point, ForceMode.Impulse);
                }

                GameObject bulletHolePrefab = Instantiate(BulletHolePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));
                GameObject _ImpactFragmentsPrefab = Instantiate(ImpactFragmentsPrefab, _hit.point, Quaternion.LookRotation(_hit.normal));

                // The hole is parented to the hit object before its localPosition is read, so the
                // command sends a position relative to that object along with the object's name.
                bulletHolePrefab.transform.parent = _hit.collider.transform;
                ShootersPlayerScript.CmdBulletHoles(bulletHolePrefab.transform.localPosition, _hit.normal, _hit.collider.transform.name, true);
                float randomScale = UnityEngine.Random.Range(0.8f, 1.2f);
                float randomRotationZ = UnityEngine.Random.Range(-200f, 200f);

                // The random amount is added to the existing scale rather than multiplied. A scale
                // of 1 with a roll of 0.9 becomes 1.9.
                bulletHolePrefab.transform.localScale = bulletHolePrefab.transform.localScale + new Vector3(randomScale, randomScale, randomScale);
                bulletHolePrefab.transform.localEulerAngles = bulletHolePrefab.transform.localEulerAngles + new Vector3(0, 0, randomRotationZ);

                _ImpactFragmentsPrefab.transform.localScale = _ImpactFragmentsPrefab.transform.localScale + new Vector3(randomScale, randomScale, randomScale);
                _ImpactFragmentsPrefab.transform.localEulerAngles = _ImpactFragmentsPrefab.transform.localEulerAngles + new Vector3(0, 0, randomRotationZ);

                transform.position = _hit.point;
                bulletHasHit = true;
            }
        }

        if (!bulletHasHit)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, (bulletIterDist * bulletSpeed));
            // Drop grows with distance. At 175 of 350 m, (175 / 350) × 4 adds 2 degrees of
            // downward pitch to this step.
            transform.localEulerAngles = transform.localEulerAngles + new Vector3(((bulletDist / maxBulletDist) * bulletDrop) * 1, 0, 0); //drop amount
        }
        yield return new WaitForSeconds((bulletIterWait / bulletSpeed));

        // Checked after the wait, using the tracer distance that FixedUpdate keeps updating in the
        // meantime.
        if (bulletDist > maxBulletDist)
        {
            Destroy(this.gameObject);
            Destroy(bulletTracer);
            yield break;
        }

        // Steps continue even after a hit. The flag stops further effects and movement, and Update
        // removes the bullet once the tracer catches up.
        IterateBullet();
    }

    void IterateBullet()
    {
        StartCoroutine(FireBullet());
    }
}
