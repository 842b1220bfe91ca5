/*
 * Simulates a player's shot as a stepped raycast with a detached tracer chasing it, applying hit
 * effects locally and reporting them through the shooter's network commands. Awake records the
 * start point, detaches the tracer and starts a chain in which each FireBullet run casts one step
 * ahead, handles a hit by collider tag or moves the bullet forward, waits, then starts the next
 * run. Update moves the tracer toward the bullet and destroys both once a hit has happened and the
 * tracer has caught up. The chain destroys both when the tracer is more than 400 m from the start.
 */
using UnityEngine;
using System.Collections;

public class Biplane_PlayerBullet : MonoBehaviour
{

    public LayerMask mask;

    private int bulletIterations;   //how many times the bullet has iterated its position
    private Vector3 bulletStartPos;
    /// <summary>
    /// Update measures this to the tracer, which trails the bullet, so the 400 m cutoff fires a
    /// little after the bullet itself passes 400 m.
    /// </summary>
    private float bulletDist;    //how far has the bullet iterated from its starting positon (meters)
    private float bulletDrop;           //how much the bullet drops while traveling, drop over time as the bullet iterates

    private bool bulletHasHit;

    [SerializeField]
    private GameObject Player;
    [SerializeField]
    private Player_Shoot_secondAttempt ShootersPlayerScript;
    [SerializeField]
    private GameObject bulletTracer;
    private Vector3 bulletTracerTrargetPos;

    [SerializeField]
    private GameObject BulletHolePrefab;
    [SerializeField]
    private GameObject ImpactFragmentsPrefab;
    [SerializeField]
    private GameObject ImpactFragmentsBiplanePrefab;

    private float distCamToTracer;

    private int doDamageOf = 90;                               //if the bullet hits a vehicle

    private float bulletIterDist = 1f;                          //how far the bullet get positonally moved per iteration (meters)
    private float bulletIterWait = 1f;                          //time between each bullet position change (iteration)
    private float bulletTracerMetersPerSecond = 1f;        //how much the bullet tracer goes towards the bullet   
    /// <summary>
    /// Each step moves 1 × 14 = 14 m and waits 1 / 14 s, about 0.071 s, so the bullet travels at
    /// roughly 196 m/s.
    /// </summary>
    private float bulletSpeed = 14f;                        //multiyplies the ammount of meter traveled every iteration
    private int maxBulletIterations = 400;                  //how many times the bullet should iterate its position
    private float maxBulletDist = 400f;                        //the max distance that the bullet gets fired to




    private void Start()
    {
    }

    private void Awake()
    {
        bulletStartPos = transform.position;
        // The tracer is detached so that moving the bullet does not drag it along. Because it is
        // detached, each place that destroys the bullet also has to destroy the tracer.
        bulletTracer.transform.parent = null;

        IterateBullet();
    }

    private void Update()
    {
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);

        // The tracer's speed is 1 × 14 × (1 × 14) = 196 m/s, the bullet's average speed, so it
        // stays about one step behind. At 60 frames per second it moves about 3.3 m per frame.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position,
            bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);

        // After a hit the bullet stays at the impact point, and both objects are removed only when
        // the tracer comes within 0.1 m of it, so the tracer visibly reaches the impact.
        if (bulletHasHit)
        {
            if(Vector3.Distance(bulletTracer.transform.position, transform.position) < .1f)
            {
                Destroy(gameObject);
                Destroy(bulletTracer);
            }
        }
 
        bulletTracer.transform.localScale = new Vector3(2, 2, 30);

    }

    private void FixedUpdate()
    {
    }

    private IEnumerator FireBullet()
    {
        RaycastHit _hit;
        // The ray is exactly one step long, 14 m, so anything the next move would pass through is
        // handled before the bullet is translated.
        if (Physics.Raycast(transform.position, transform.forward, out _hit, bulletIterDist * bulletSpeed, mask))
        {
            // Each handler checks bulletHasHit, so only the first matching handler runs, and later
            // runs of the chain skip every handler once the bullet has stopped.
            if (!bulletHasHit && _hit.collider.tag == "PlayerHitboxes")
            {															
                Player_Hitboxes _hitboxScript = _hit.collider.GetComponent<Player_Hitboxes>();
                string uIdentityShootee = _hitboxScript.playerID.transform.name;

                // Damage is 90 times the hitbox multiplier, kept between 70 and 999: a multiplier
                // of 2 gives 180, and anything that works out below 70 becomes 70. The force sent
                // is 300/15 = 20 along the shot, while the local impulse below is 300.
                ShootersPlayerScript.CmdTellServerWhoWasShot(Player.transform.name, uIdentityShootee,
                    Mathf.RoundToInt(Mathf.Clamp((doDamageOf * _hitboxScript.DamageMultiplier), 70, 999)), 300f * transform.forward / 15);

                // This requires a Rigidbody on the hitbox or one of its ancestors.
                _hit.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(300f * transform.forward, _hit.point, ForceMode.Impulse);

                transform.position = _hit.point;
                bulletHasHit = true;
            }
            if (!bulletHasHit && _hit.collider.tag == "AIHitboxes")
            {
                
                // The AI is killed locally first, then the same kill is sent by command under the
                // AI's object name.
                _hit.collider.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(300f * transform.forward / 15, 0);
                ShootersPlayerScript.CmdShootAIPlayer(_hit.collider.GetComponent<Player_Hitboxes>().playerID.name, 300f * transform.forward / 15, 0);

                transform.position = _hit.point;
                bulletHasHit = true;
            }
            if (!bulletHasHit)
            {
                // Trees take 90 damage, applied locally only; no command is sent for them.
                if (_hit.collider.tag == "Tree")
                {
                    _hit.collider.GetComponentInParent<Environment_Tree>().DamageTree(doDamageOf);

                    transform.position = _hit.point;
                    bulletHasHit = true;
                }
            }
            if (!bulletHasHit)
            {
                // Neither weapon branch sets bulletHasHit. A gun hit therefore also falls through
                // to the general impact block below, which leaves a hole and stops the bullet.
                if (_hit.collider.tag == "WeaponM4")
                {
                    if (_hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned)
                    {
                        ShootersPlayerScript.CmdShootGunOutOfHand(_hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.name, _hit.collider.gameObject.name, 2);
                    }	
                }
            }
            if (!bulletHasHit)
            {
                // AK47-tagged guns are read through the Weapon_M4 component as well.
                if (_hit.collider.tag == "WeaponAK47")
                {
                    if (_hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned)
                    {
                        ShootersPlayerScript.CmdShootGunOutOfHand(_hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.name, _hit.collider.gameObject.name, 2);
                    }
                }
            }
            if (!bulletHasHit)
            {
                // A breakable piece takes 180 damage, locally and by command. The hole is parented
                // to the piece so it moves with it, and its local position is what gets sent, so
                // each receiver places the hole in the same spot on the piece. This branch
                // requires _hit.rigidbody to be set.
                if (_hit.collider.tag == "BBreakPiece")
                {
                    _hit.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(doDamageOf * 2);
                    ShootersPlayerScript.CmdBreakableObjectGeneric(_hit.collider.name, (doDamageOf * 2), 0);


                    GameObject _bulletHolePrefab = Instantiate(BulletHolePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));
                    GameObject _ImpactFragmentsPrefab = Instantiate(ImpactFragmentsBiplanePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));

                    _bulletHolePrefab.transform.parent = _hit.collider.transform;

                    ShootersPlayerScript.CmdBulletHolesBiplane(_bulletHolePrefab.transform.localPosition, _hit.normal, _hit.collider.transform.name);   //INSTANTIATES BULLET HOLE THROUGH CMD

                    // The random value is added to the prefab's existing scale; with a base scale
                    // of 1 and a roll of 3, the hole ends at 4. The fragments get 1.5 times that
                    // amount added.
                    float randomScale = Random.Range(2.8f, 4.2f);
                    float randomRotationZ = UnityEngine.Random.Range(-200f, 200f);

                    _bulletHolePrefab.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                    _bulletHolePrefab.transform.localEulerAngles += new Vector3(0, 0, randomRotationZ);

                    _ImpactFragmentsPrefab.transform.localScale += new Vector3(randomScale * 1.5f, randomScale * 1.5f, randomScale * 1.5f);
                    _ImpactFragmentsPrefab.transform.localEulerAngles += new Vector3(0, 0, randomRotationZ);

                    _hit.rigidbody.AddForceAtPosition( 300f * transform.forward, _hit.point, ForceMode.Impulse);
                    ShootersPlayerScript.CmdAddForceByName(_hit.collider.gameObject.name, 300f * transform.forward);

                    transform.position = _hit.point;
                    bulletHasHit = true;
                }
            }

            if (!bulletHasHit)
            {
                // Colliders tagged Weapon or Animal leave bulletHasHit false, so the bullet moves
                // past them and keeps flying.
                if (_hit.collider.tag != "Weapon")
                {
                    if (_hit.collider.tag != "Animal")
                    {
                        if (_hit.collider.tag == "Vehicle")
                        {
                            string _biplanePartName = _hit.collider.transform.name;
                            // Vehicle damage is round(90 × 0.4 + round(speed × 1.7)); at 30 m/s
                            // that is 36 + 51 = 87, sent with the part's object name. The hit then
                            // continues into the shared hole-and-fragment code below.
                            int _addDamgeBasedOnVelocity = Mathf.RoundToInt(_hit.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.7f);
                            ShootersPlayerScript.CmdTellServerBiplaneWasShot(_biplanePartName, Mathf.RoundToInt(doDamageOf * .4f + _addDamgeBasedOnVelocity));


                            _hit.rigidbody.AddForceAtPosition(300f * transform.forward, _hit.point, ForceMode.Impulse);

                            transform.position = _hit.point;
                            bulletHasHit = true;
                        }
                        // This branch pushes only when the collider's own GameObject has a
                        // Rigidbody, whereas _hit.rigidbody can belong to an ancestor.
                        if (_hit.collider.GetComponent<Rigidbody>() != null)
                        {
                            _hit.rigidbody.AddForceAtPosition(300f * transform.forward, _hit.point, ForceMode.Impulse);
                        }

                        GameObject _bulletHolePrefab = Instantiate(BulletHolePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));
                        GameObject _ImpactFragmentsPrefab = Instantiate(ImpactFragmentsBiplanePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));

                        _bulletHolePrefab.transform.parent = _hit.collider.transform;

                        ShootersPlayerScript.CmdBulletHolesBiplane(_bulletHolePrefab.transform.localPosition, _hit.normal, _hit.collider.transform.name);   //INSTANTIATES BULLET HOLE THROUGH CMD

                        float randomScale = Random.Range(2.8f, 4.2f);
                        float randomRotationZ = UnityEngine.Random.Range(-200f, 200f);

                        _bulletHolePrefab.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                        _bulletHolePrefab.transform.localEulerAngles += new Vector3(0, 0, randomRotationZ);

                        _ImpactFragmentsPrefab.transform.localScale += new Vector3(randomScale * 1.5f, randomScale * 1.5f, randomScale * 1.5f);
                        _ImpactFragmentsPrefab.transform.localEulerAngles += new Vector3(0, 0, randomRotationZ);

                        transform.position = _hit.point;
                        bulletHasHit = true;
                    }
                }
            }
        }

        if (!bulletHasHit)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed);

            transform.localEulerAngles = transform.localEulerAngles + new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
            bulletTracer.transform.localEulerAngles = bulletTracer.transform.localEulerAngles + new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
        }

        // This wait sets the step rate: 1 / 14 s between moves.
        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);

        // Destroy is deferred to the end of the frame, so the chain stops here rather than start
        // one more coroutine.
        if(bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
            yield break;
        }

        // The chain continues after a hit as well. The bullet stays at the impact point with every
        // handler skipped until Update destroys it.
        IterateBullet();
    }




    /// <summary>
    /// Each step is a new coroutine started from the end of the previous one, so only one step runs
    /// at a time.
    /// </summary>
    private void IterateBullet()
    {
        StartCoroutine(FireBullet());
    }
}
