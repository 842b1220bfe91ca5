/*
 * Fires a hitscan bullet in short steps and resolves whatever it first strikes by collider tag.
 * Awake records the start point, detaches the tracer and starts the first step. Each FireBullet
 * coroutine casts a ray one step long, applies the tag's effects, and sends matching server
 * commands through the shooter's script. It then either advances the bullet with growing drop or
 * leaves it parked at the hit point, waits, and starts the next step. Update moves the detached
 * tracer after the logical bullet and destroys both once the tracer reaches a hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


public class Weapon_M4_Bullet : MonoBehaviour
{
    public LayerMask mask;
    private Vector3 bulletStartPos;
    private float bulletDist;
    /// <summary>
    /// The step length is bulletIterDist * bulletSpeed, so with these defaults each step covers
    /// 14.9 m.
    /// </summary>
    private float bulletIterDist = 1;
    private float bulletIterWait = 1;
    private float bulletTracerMetersPerSecond = 1;
    private float bulletSpeed = 14.9f;
    /// <summary>
    /// Limit on the distance from the start point to the tracer, not to the bullet, because
    /// bulletDist is measured in Update from the tracer.
    /// </summary>
    private float maxBulletDist = 350;
    private float bulletDrop = 4;
    /// <summary>
    /// Once set, every tag branch is skipped and the bullet stops moving; the bullet is removed in
    /// Update when the tracer catches up.
    /// </summary>
    private bool bulletHasHit;
    public GameObject Player;
    public Player_Shoot_secondAttempt ShootersPlayerScript;
    [SerializeField] private GameObject bulletTracer;
    [SerializeField] private GameObject bulletTracerMesh;
    private Vector3 bulletTracerTrargetPos;
    [SerializeField] private GameObject BulletHolePrefab;
    [SerializeField] private GameObject ImpactFragmentsPrefab;
    [SerializeField] private GameObject bloodCharacterHitPrefab;
    public bool hasFriendlyFire;

    private void Start()
    {
        
    }

    void Awake()
    {
        bulletStartPos = transform.position;
        // Unparenting lets the tracer lag behind and interpolate instead of jumping with each 14.9
        // m step of this transform.
        bulletTracer.transform.parent = null;
        IterateBullet();
    }
    void Update()
    {
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
        // The tracer's speed is 1 * 14.9 * 14.9 ≈ 222 m/s, which equals one 14.9 m step per 1/14.9
        // s wait, so the tracer keeps pace with the stepping bullet.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);
        // The 0.1 m threshold delays destruction until the tracer has visibly reached the impact
        // point.
        if (bulletHasHit && Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
        }
        bulletTracerMesh.transform.localScale = new Vector3(1, 1, 1 * bulletSpeed);
        // A factor of 20 * deltaTime turns the tracer toward the bullet's drooping heading over a
        // few frames instead of snapping it.
        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20 * Time.deltaTime);
    }
    IEnumerator FireBullet()
    {
        // The cast covers exactly the distance the bullet will move this step, so no gap is left
        // between steps.
        if ((Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, bulletIterDist * bulletSpeed, mask)))
        {
            // Each branch below is guarded by !bulletHasHit, so for a given hit only the first
            // branch that sets the flag applies its effects.
            if (!bulletHasHit && hit.collider.tag == "PlayerHitboxes")
            {
                Player_Hitboxes hitboxScript = hit.collider.GetComponent<Player_Hitboxes>();
                string hitEnemy = hitboxScript.playerID.transform.name;
                // Damage is the weapon damage scaled by the hitbox multiplier and then rounded, so
                // 30 * 1.5 gives 45. The knockback sent is 50/3 ≈ 16.7 along the bullet direction.
                ShootersPlayerScript.CmdTellServerWhoWasShot(Player.name, hitEnemy, Mathf.RoundToInt(ShootersPlayerScript.damage * (hitboxScript.DamageMultiplier)), (50 * transform.forward) / 3);
                hit.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(50 * transform.forward, hit.point, ForceMode.Impulse);

                GameObject MyBloodCharacterHitObj = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                // Parenting to the struck collider makes the local position relative to that named
                // object, which the command uses to place the same effect elsewhere.
                MyBloodCharacterHitObj.transform.parent = hit.collider.transform;
                ShootersPlayerScript.CmdCharacterBloodEffect(MyBloodCharacterHitObj.transform.localPosition, hit.normal, hit.collider.transform.name, 0);

                float randomSizeNumber = Random.Range(0.03f, 0.032f);
                float randomRotationZNumber = Random.Range(-200f, 200f);
                // The random amount is added to the prefab's scale rather than replacing it.
                MyBloodCharacterHitObj.transform.localScale += new Vector3(randomSizeNumber, randomSizeNumber, randomSizeNumber);
                MyBloodCharacterHitObj.transform.localEulerAngles += new Vector3(0, 0, randomRotationZNumber);
                // Snapping to the hit point parks the bullet there, so the tracer's final
                // destination is the impact.
                transform.position = hit.point;
                bulletHasHit = true;
            }
            if (!bulletHasHit && hit.collider.tag == "AIHitboxes")
            {
                // The AI death runs locally and is also sent through the shooter's command.
                hit.collider.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie((50 * transform.forward) / 3, 0);
                ShootersPlayerScript.CmdShootAIPlayer(hit.collider.GetComponent<Player_Hitboxes>().playerID.transform.name, (50 * transform.forward) / 3, 0);
                transform.position = hit.point;
                bulletHasHit = true;
            }
            if (!bulletHasHit && hit.collider.tag == "CoopEnemy")
            {
                _LevelSettingsToPlayer levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
                // The SyncVar count is raised by one from the current value.
                levelSettingsToPlayerScript.COOPEnemiesKilledCount = levelSettingsToPlayerScript.COOPEnemiesKilledCount + 1;
                levelSettingsToPlayerScript.COOP_EnemiesKilledText.text = levelSettingsToPlayerScript.COOPEnemiesKilledCount.ToString();
                hit.collider.GetComponentInParent<AI_CoopEnemy>().isDead = true;
                // Removing the tag keeps later bullets from counting the same enemy again.
                hit.collider.tag = "Untagged";
                // The integer overload of Random.Range excludes its maximum, so the upward impulse
                // is 5 to 9.
                hit.collider.GetComponentInParent<Rigidbody>().AddForce(new Vector3(0, Random.Range(5, 10), 0), ForceMode.Impulse);
                Destroy(hit.collider.gameObject, 5f);

                transform.position = hit.point;
                bulletHasHit = true;
            }
            // These weapon branches do not set bulletHasHit, so the general branch below also runs
            // for the same hit and leaves a hole and fragments on the weapon.
            if (!bulletHasHit && hit.collider.tag == "WeaponM4" && hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned)
            {
                ShootersPlayerScript.CmdShootGunOutOfHand(hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.transform.name, hit.collider.gameObject.transform.name, 2);
            }
            if (!bulletHasHit && hit.collider.tag == "WeaponAK47" && hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned)
            {
                ShootersPlayerScript.CmdShootGunOutOfHand(hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.transform.name, hit.collider.gameObject.transform.name, 2);
            }
            if (!bulletHasHit && hit.collider.tag == "BBreakPiece")
            {
                // Damage is applied to the piece locally and then sent through the command with
                // the same amount.
                hit.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(ShootersPlayerScript.damage);

                ShootersPlayerScript.CmdBreakableObjectGeneric(hit.collider.name, ShootersPlayerScript.damage, 0);
                GameObject MyBulletHoleObj = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                GameObject MyFragmentsObj = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                MyBulletHoleObj.transform.parent = hit.collider.transform;
                ShootersPlayerScript.CmdBulletHoles(MyBulletHoleObj.transform.localPosition, hit.normal, hit.collider.transform.name, true);
                // The same random size and roll are used for both the hole and the fragments, so
                // they match.
                float randomSizeNumber = Random.Range(0.8f, 1.2f);
                float randomRotationZNumber = Random.Range(-200f, 200f);
                MyBulletHoleObj.transform.localScale += new Vector3(randomSizeNumber, randomSizeNumber, randomSizeNumber);
                MyBulletHoleObj.transform.localEulerAngles += new Vector3(0, 0, randomRotationZNumber);
                MyFragmentsObj.transform.localScale += new Vector3(randomSizeNumber, randomSizeNumber, randomSizeNumber);
                MyFragmentsObj.transform.localEulerAngles += new Vector3(0, 0, randomRotationZNumber);

                hit.rigidbody.AddForceAtPosition(50 * transform.forward, hit.point, ForceMode.Impulse);
                ShootersPlayerScript.CmdAddForceByName(hit.collider.gameObject.name, 50 * transform.forward);

                transform.position = hit.point;
                bulletHasHit = true;
            }
            if (!bulletHasHit && hit.collider.tag == "Tree")
            {
                #region hitbullethole
                GameObject MyBulletHoleObj = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                GameObject MyFragmentsObj = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                MyBulletHoleObj.transform.parent = hit.collider.transform;
                ShootersPlayerScript.CmdBulletHoles(MyBulletHoleObj.transform.localPosition, hit.normal, hit.collider.transform.name, true);
                float randomSizeNumber = Random.Range(0.8f, 1.2f);
                float randomRotationZNumber = Random.Range(-200f, 200f);
                MyBulletHoleObj.transform.localScale += new Vector3(randomSizeNumber, randomSizeNumber, randomSizeNumber);
                MyBulletHoleObj.transform.localEulerAngles += new Vector3(0, 0, randomRotationZNumber);
                MyFragmentsObj.transform.localScale += new Vector3(randomSizeNumber, randomSizeNumber, randomSizeNumber);
                MyFragmentsObj.transform.localEulerAngles += new Vector3(0, 0, randomRotationZNumber);
                #endregion

                ShootersPlayerScript.CmdDamageTree(hit.collider.GetComponentInParent<Environment_Tree>().gameObject.transform.name, ShootersPlayerScript.damage);

                transform.position = hit.point;
                bulletHasHit = true;
            }
            // Catch-all for any other surface; colliders tagged Weapon or Animal get no effect
            // here, and the bullet flies on.
            if (!bulletHasHit && hit.collider.tag != "Weapon" && hit.collider.tag != "Animal")
            {
                if (hit.collider.tag == "Vehicle")
                {
                    string BiplaneID = hit.collider.transform.name;
                    // Extra damage grows with the vehicle's speed. At 20 m/s, round(20 * 1.7) = 34
                    // is added, so a weapon damage of 30 sends 64.
                    int bulletDmg = Mathf.RoundToInt(hit.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.7f);
                    ShootersPlayerScript.CmdTellServerBiplaneWasShot(BiplaneID, Mathf.RoundToInt(ShootersPlayerScript.damage + bulletDmg));
                }
                // Force is applied only when the collider's own object has a Rigidbody.
                if (hit.collider.GetComponent<Rigidbody>() != null)
                {
                    hit.rigidbody.AddForceAtPosition(50 * transform.forward, hit.point, ForceMode.Impulse);
                    ShootersPlayerScript.CmdAddForceByName(hit.collider.gameObject.name, 50 * transform.forward);
                }
                GameObject MyBulletHoleObj = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                GameObject MyFragmentsObj = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                MyBulletHoleObj.transform.parent = hit.collider.transform;
                ShootersPlayerScript.CmdBulletHoles(MyBulletHoleObj.transform.localPosition, hit.normal, hit.collider.transform.name, true);
                float randomSizeNumber = Random.Range(0.8f, 1.2f);
                float randomRotationZNumber = Random.Range(-200f, 200f);
                MyBulletHoleObj.transform.localScale += new Vector3(randomSizeNumber, randomSizeNumber, randomSizeNumber);
                MyBulletHoleObj.transform.localEulerAngles += new Vector3(0, 0, randomRotationZNumber);
                MyFragmentsObj.transform.localScale += new Vector3(randomSizeNumber, randomSizeNumber, randomSizeNumber);
                MyFragmentsObj.transform.localEulerAngles += new Vector3(0, 0, randomRotationZNumber);
                transform.position = hit.point;
                bulletHasHit = true;
            }
        }
        if (!bulletHasHit)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed);
            // Pitch grows with the distance already travelled: at 175 m it is 175 / 350 * 4 = 2
            // degrees per step, so the path curves down more and more.
            transform.localEulerAngles += new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
        }
        // With the defaults the wait is 1 / 14.9 ≈ 0.067 s, giving about 222 m/s.
        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
            yield break;
        }
        // Each step starts a fresh coroutine. The chain ends only when the object is destroyed,
        // here or in Update.
        IterateBullet();
    }
    void IterateBullet()
    {

        StartCoroutine(FireBullet());
    }
}
