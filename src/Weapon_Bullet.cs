/*
 * Simulates a bullet as a chain of short raycast steps rather than as a physics body. Awake
 * applies the player's scale and starts the chain. Each FireBullet step casts ahead and reacts to
 * what it hits by collider tag. It then either advances the bullet and pitches it down, or parks
 * it on the hit point, and reschedules itself through IterateBullet with Invoke. Update runs
 * separately each frame, sliding the detached tracer after the bullet and destroying both once
 * hits or range run out. The isServerBullet and isClientTracerDummy flags decide how much of the
 * hit handling runs.
 */
using UnityEngine;

public class Weapon_Bullet : MonoBehaviour {

	 //Scene Refs
	public LayerMask mask;
	Vector3 bulletStartPos;
	float bulletDist;
	/// <summary>
	/// Together with bulletSpeed these set the step size: each FireBullet casts and moves
	/// bulletIterDist * bulletSpeed metres (15.7 with defaults) and waits bulletIterWait /
	/// bulletSpeed seconds (about 0.064) before the next step, so the bullet covers roughly 246
	/// metres per second.
	/// </summary>
	float bulletIterDist = 1f;
	float bulletIterWait = 1f;
	float bulletTracerMetersPerSecond = 1f;
	public float bulletSpeed = 15.7f;
	/// <summary>
	/// Compared against bulletDist, which is measured from the start point to the tracer, not to
	/// the bullet itself.
	/// </summary>
	public float maxBulletDist = 600;
	/// <summary>
	/// Degrees of downward pitch per step at full range; each step adds bulletDrop scaled by the
	/// fraction of maxBulletDist already covered.
	/// </summary>
	public float bulletDrop = 1.7f;
	/// <summary>
	/// Scaled by the player scale in Awake, then divided by 1.37 each time the bullet continues
	/// past a surface.
	/// </summary>
	public int damage = 80;
	public float forceMultiplier = 2f;
	/// <summary>
	/// True when the current step stopped on a surface; each tag block checks it, so only the first
	/// matching block handles a hit.
	/// </summary>
	bool bulletHasHit = false;
	int bulletHitCount = 0;
	/// <summary>
	/// Number of surfaces the bullet may stop on before the step chain ends; a terrain hit jumps
	/// the count straight to this value.
	/// </summary>
	public int bulletHitCountMax = 5;
	public int bloodPrefsIndex = 0;
	public bool knocksPlayerOver = false;
	public float bloodPartcleForceMultiplier = 1f;
	public int minBloodParticlesToSpawn = 2;
	public int maxBloodParticlesToSpawn = 3;
	Vector3 posAtStartOfIteration;
	/// <summary>
	/// Tracer dummies only stop at surfaces and count hits, with no damage, effects or commands,
	/// and they play the whiz sound.
	/// </summary>
	public bool isClientTracerDummy = false;
	/// <summary>
	/// Server bullets still move and count hits but skip every effect, force and command, and they
	/// keep an unscaled size.
	/// </summary>
	public bool isServerBullet = false;
	public AudioSource bulletWizzAudio;

	 //Prefab Refs
	public GameObject Player;
	public Player_Shoot_secondAttempt ShootersPlayerScript;
	public Player_Camera playerCamScript;
	public Player_ScriptsRef pScripts;
	public Transform bulletCamTrans;
	public GameObject bulletTracer;
	[SerializeField]
	GameObject bulletTracerMesh;
	Vector3 bulletTracerTrargetPos;
	[SerializeField]
	GameObject BulletHolePrefab;
	[SerializeField]
	GameObject BulletHoleNoSoundPrefab;
	[SerializeField]
	GameObject ImpactFragmentsPrefab;
	[SerializeField]
	GameObject bloodCharacterHitPrefab;
	[SerializeField]
	Transform ExitHoleRayCastTrans;
	[SerializeField]
	GameObject metalHitEffectPrefab;

	 //Scale Settings
	public bool isCamStillFollowingBullet = true;
	/// <summary>
	/// Player scale copied in Awake; used to size the tracer mesh in Update.
	/// </summary>
	float scale = 1;
	Vector3 lastPosOfSoundPlayed = Vector3.zero;
	/// <summary>
	/// Impact sound gating: after the first hit, bullet holes use the silent prefab until the
	/// bullet is more than 14 units from lastPosOfSoundPlayed.
	/// </summary>
	bool canPlaySoundOnImpactYet = true;

	void Awake(){
		if(!isServerBullet) {
			// Local bullets take their force, damage and size from the shooter's scale; with
			// pScale 0.5, the default damage of 80 becomes 40.
			forceMultiplier = forceMultiplier * pScripts.pScale;
			damage = Mathf.RoundToInt(damage * pScripts.pScale);
			scale = pScripts.pScale;
		} else {
			scale = 1;
		}
		bulletStartPos = transform.position;
		// Detaching the tracer lets it lag behind and glide after the bullet in Update instead of
		// jumping with each step.
		bulletTracer.transform.parent = null;
		// Starts the step chain at once; every later step is scheduled by FireBullet itself.
		IterateBullet();
		if(isClientTracerDummy) {
			bulletWizzAudio.rolloffMode = AudioRolloffMode.Linear;
			bulletWizzAudio.maxDistance = 21;
			bulletWizzAudio.volume = Random.Range(0.8f, 1f);
			bulletWizzAudio.pitch = Random.Range(1.8f, 2f);
			bulletWizzAudio.Play();
		}
	}

	void Update () {
		// Distance is taken to the tracer, so the range check follows what is drawn rather than
		// the stepped bullet.
		bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
		 //Bullet & Tracer Alignment
		bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);
		// Both objects are removed only once hits are used up and the tracer has closed to within
		// 1.1 units, so the tracer visibly reaches the final impact.
		if(bulletHitCount >= bulletHitCountMax && Vector3.Distance(bulletTracer.transform.position, transform.position) < 1.1f) {
			Destroy(gameObject);
			Destroy(bulletTracer);
		}
		// Stretches the mesh along its forward axis by bulletSpeed so it reads as a streak.
		bulletTracerMesh.transform.localScale = new Vector3(scale, scale, scale * bulletSpeed);
		// Turns the tracer smoothly toward the bullet's current pitch, so the drop shows as a
		// curve.
		bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20 * Time.deltaTime);
	}

	 //Bullet Physics Check/Place
	void FireBullet () {
		// When continuing after a hit, the 0.1 nudge starts the next ray past the surface just
		// struck so it is not found again. Damage also falls with each surface, from 80 to 58 to
		// 42.
		if(bulletHasHit && bulletHitCount < bulletHitCountMax) {
			transform.position = transform.position + (transform.forward * 0.1f);
			damage = Mathf.RoundToInt(damage / 1.37f);
		}
		bulletHasHit = false;
		// Re-enables the impact sound once the bullet is more than 14 units from the recorded
		// sound position.
		if(bulletHitCount > 0 && Vector3.Distance(lastPosOfSoundPlayed, transform.position) > 14) {
			canPlaySoundOnImpactYet = true;
		}
		// Kept so the delay after a hit can use the distance covered in this step.
		posAtStartOfIteration = transform.position;
		RaycastHit hit;
		// Casts exactly the length the bullet will move if nothing is hit.
		if(Physics.Raycast(transform.position, transform.forward, out hit, bulletIterDist * bulletSpeed, mask)) {
			 // if bullet hits a player hitbox
			if(!isClientTracerDummy) {
				if(!bulletHasHit && hit.collider.tag == "PlayerHitboxes") {
					if(!isServerBullet) {
						Player_Hitboxes hitboxScript = hit.collider.GetComponent<Player_Hitboxes>();
						Player_ScriptsRef otherPlayerScripts = hitboxScript.playerID.GetComponent<Player_ScriptsRef>();
						bool sameTeam = false;

						if(pScripts.playerTeamScript.team1or2 == otherPlayerScripts.playerTeamScript.team1or2){
							sameTeam = true;
						}
						bool friendlyFire = pScripts.levelSettingsToPlayerScript.friendlyFire;

						int finalDamageWithFriendlyFire = damage;
						// With friendly fire off, teammates take zero damage, but the shot still
						// counts as a hit and still stops the bullet.
						if(!friendlyFire && sameTeam) {
							finalDamageWithFriendlyFire = 0;
						}
						if(pScripts.levelSettingsToPlayerScript.isCTF && sameTeam) {
							pScripts.levelSettingsToPlayerScript.ToolTip("Same Team!", 3, 1);
						}

						string otherPlayerStringID = hitboxScript.playerID.transform.name;

						// Head removal needs a hitbox multiplier of exactly 2 and more than 100
						// final damage. The default 80 gives 160 and qualifies; after one
						// pass-through, 58 gives 116, but after two, 42 gives only 84.
						if(hitboxScript.DamageMultiplier == 2f && (finalDamageWithFriendlyFire * hitboxScript.DamageMultiplier) > 100) {
							ShootersPlayerScript.CmdHeadOff(otherPlayerStringID, 50 * transform.forward);
						}

						if(knocksPlayerOver) {
							ShootersPlayerScript.CmdKnockOverPlayerAndApplyForce(otherPlayerStringID, 50 * transform.forward * forceMultiplier, hit.point);
						}

						// Sends the friendly-fire-adjusted damage times the hitbox multiplier,
						// rounded.
						ShootersPlayerScript.CmdTellServerWhoWasShot(Player.name, otherPlayerStringID, Mathf.RoundToInt(finalDamageWithFriendlyFire * hitboxScript.DamageMultiplier), 50 * transform.forward / 3 * forceMultiplier);
						
						hit.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(50 * transform.forward, hit.point, ForceMode.Impulse);
						// The blood effect is attached to the struck collider, and its local
						// position is sent with the collider name so the same effect can be placed
						// elsewhere.
						GameObject bloodPart = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));

						if(pScripts.levelSettingsToPlayerScript.bloodEffects) {
							bloodPart.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range(minBloodParticlesToSpawn, maxBloodParticlesToSpawn), bloodPartcleForceMultiplier);
						}
						bloodPart.transform.parent = hit.collider.transform;
						ShootersPlayerScript.CmdCharacterBloodEffect(bloodPart.transform.localPosition, hit.normal, hit.collider.transform.name, bloodPrefsIndex);
						float scaRand = Random.Range(0.03f, 0.032f);
						float scaRandRot = Random.Range(-200f, 200f);
						bloodPart.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
						bloodPart.transform.localEulerAngles += new Vector3(0, 0, scaRandRot);
						// With blood effects disabled, the local effect is removed only after the
						// command has already been sent.
						if(!pScripts.levelSettingsToPlayerScript.bloodEffects) {
							Destroy(bloodPart);
						}
							
					}

					// Every hit block ends the same way: park the bullet on the hit point, flag
					// the hit, count it and try to mark the far side.
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();

				}
				 // if bullet hits a bleedswhenshot object (ie. rb with bloody ornaments)
				if(!bulletHasHit && (hit.collider.tag == "BleedsWhenShot")) {
					if(!isServerBullet) {
						if(hit.rigidbody != null) {
							hit.rigidbody.AddForce(transform.forward * 50 * forceMultiplier, ForceMode.Impulse);
							ShootersPlayerScript.CmdAddForceByName(hit.collider.name, transform.forward * 50 * forceMultiplier);
						}

						GameObject bloodPart = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));
						if(pScripts.levelSettingsToPlayerScript.bloodEffects) {
							bloodPart.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range(minBloodParticlesToSpawn, maxBloodParticlesToSpawn), bloodPartcleForceMultiplier);
						}
						bloodPart.transform.parent = hit.collider.transform;
						ShootersPlayerScript.CmdCharacterBloodEffect(bloodPart.transform.localPosition, hit.normal, hit.collider.transform.name, bloodPrefsIndex);
						float scaRand = Random.Range(0.03f, 0.032f);
						float scaRandRot = Random.Range(-200f, 200f);
						bloodPart.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
						bloodPart.transform.localEulerAngles += new Vector3(0, 0, scaRandRot);
						if(!pScripts.levelSettingsToPlayerScript.bloodEffects) {
							Destroy(bloodPart);
						}

					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();
				}
				 // if bullet hits a grenade ON THE NORMAL PLAYER BELT BULLETHOLDER OBJECT
				if(!bulletHasHit && hit.collider.CompareTag("BeltGrenade")) {
					if(!isServerBullet) {
						Player_ScriptsRef otherPlayerScripts = hit.collider.GetComponentInParent<Player_ScriptsRef>();
						bool sameTeam = false;
						if(pScripts.playerTeamScript.team1or2 == otherPlayerScripts.playerTeamScript.team1or2){
							sameTeam = true;
						}
						bool friendlyFire = pScripts.levelSettingsToPlayerScript.friendlyFire;
						// A belt grenade explodes when shot by an enemy, or by a teammate only
						// when friendly fire is on.
						if(sameTeam && friendlyFire){
							pScripts.playerThrowGrenadeScript.CmdExplodeBletGrenade(Player.name, otherPlayerScripts.name);
							pScripts.levelSettingsToPlayerScript.ToolTip("You shot a grenade on " + hit.collider.GetComponentInParent<Player_ID>().playerCustomName + "'s belt!", 3, 1);
						} else if (!sameTeam) {
							pScripts.playerThrowGrenadeScript.CmdExplodeBletGrenade(Player.name, otherPlayerScripts.name);
							pScripts.levelSettingsToPlayerScript.ToolTip("You shot a grenade on " + hit.collider.GetComponentInParent<Player_ID>().playerCustomName + "'s belt!", 3, 1);
						}
					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();
				}
				 // if bullet hits a "LiveRocket" tagged object (non-fixed pos rb object) ie. angled rocket specialized launcher
				if(!bulletHasHit && hit.collider.CompareTag("LiveRocket")) {
					if(!isServerBullet) {
						pScripts.playerBazookaScript.CmdShootLiveRocketOutOfAir(hit.collider.GetComponent<ShootLiveRocketOutOfAir>().RocketGM.name, hit.point);
					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();
				}
				 // if bullet hits an ai player hitbox
				if(!bulletHasHit && hit.collider.tag == "AIHitboxes") {
					if(!isServerBullet) {
						hit.collider.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(50 * transform.forward / 3, 0);
						ShootersPlayerScript.CmdShootAIPlayer(hit.collider.GetComponent<Player_Hitboxes>().playerID.name, 50 * transform.forward / 3, 0);
					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();
				}
				 // if bullet hits a coop enemy
				if(!bulletHasHit && hit.collider.tag == "CoopEnemy") {
					if(!isServerBullet) {
						// Counts the kill, updates the on-screen total, then untags the collider
						// so later rays treat it as an ordinary surface, and destroys it after
						// five seconds.
						_LevelSettingsToPlayer levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
						levelSettingsToPlayerScript.COOPEnemiesKilledCount = levelSettingsToPlayerScript.COOPEnemiesKilledCount + 1;

	                    levelSettingsToPlayerScript.COOP_EnemiesKilledText.text = levelSettingsToPlayerScript.COOPEnemiesKilledCount.ToString();
	                    
	                    hit.collider.GetComponentInParent<AI_CoopEnemy>().isDead = true;
	                    hit.collider.tag = "Untagged";
	                    hit.collider.GetComponentInParent<Rigidbody>().AddForce(new Vector3(0, Random.Range(5, 10), 0), ForceMode.Impulse);
	                    Destroy(hit.collider.gameObject, 5);

					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();
				}
				 // if bullet hits an item in your nearby inventory
				if(!bulletHasHit && hit.collider.CompareTag("ShootPlayerItem")) {
					if(!isServerBullet) {
						Player.GetComponent<Player_PickupItems>().CmdItemShotOutOfHands(hit.collider.GetComponentInParent<PlayerMovement>().gameObject.name, transform.forward * 50 * forceMultiplier, hit.point);
						Instantiate(metalHitEffectPrefab, hit.point, Quaternion.LookRotation(hit.normal));
						ShootersPlayerScript.CmdMetalHitEffect(hit.point, hit.normal);
					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
				}
				 // if bullet hits a football
				if(!bulletHasHit && hit.collider.CompareTag("Ball")) {
					if(!isServerBullet) {
						pScripts.playerKickBallScript.CmdKickBall(hit.collider.attachedRigidbody.name, transform.forward * 10 * forceMultiplier);
					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
				}
				 // if bullet hits a breaking building
				if(!bulletHasHit && hit.collider.tag == "BBreakPiece") {
					if(!isServerBullet) {
						hit.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damage);
						ShootersPlayerScript.CmdBreakableObjectGeneric(hit.collider.name, damage, 0);
						GameObject impactObj = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));

						float scaRand = Random.Range(0.8f, 1.2f);
						float rotRand = Random.Range(-200f, 200f);

						// The sounding prefab is used while canPlaySoundOnImpactYet is set, which
						// covers the first surface and surfaces far enough from it; the same
						// choice is sent in CmdBulletHoles.
						if(canPlaySoundOnImpactYet) {
							GameObject bHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
							bHole.transform.parent = hit.collider.transform;
							bHole.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
							bHole.transform.localEulerAngles += new Vector3(0, 0, rotRand);

							ShootersPlayerScript.CmdBulletHoles(bHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);
						} else {
							GameObject bHole = Instantiate(BulletHoleNoSoundPrefab, hit.point, Quaternion.LookRotation(hit.normal));
							bHole.transform.parent = hit.collider.transform;
							bHole.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
							bHole.transform.localEulerAngles += new Vector3(0, 0, rotRand);

							ShootersPlayerScript.CmdBulletHoles(bHole.transform.localPosition, hit.normal, hit.collider.transform.name, false);
						}
						impactObj.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
						impactObj.transform.localEulerAngles += new Vector3(0, 0, rotRand);

						hit.rigidbody.AddForceAtPosition(50 * transform.forward * forceMultiplier, hit.point, ForceMode.Impulse);
						ShootersPlayerScript.CmdAddForceByName(hit.collider.gameObject.name, 50 * transform.forward * forceMultiplier);
					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();
					
				}
				 // if bullet hits a b_tree
				if(!bulletHasHit && hit.collider.tag == "Tree") {
					if(!isServerBullet) {
						GameObject bHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
						GameObject impactObj = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
						bHole.transform.parent = hit.collider.transform;
						ShootersPlayerScript.CmdBulletHoles(bHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);
						float scaRand = Random.Range(0.8f, 1.2f);
						float rotRand = Random.Range(-200f, 200f);
						bHole.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
						bHole.transform.localEulerAngles += new Vector3(0, 0, rotRand);
						impactObj.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
						impactObj.transform.localEulerAngles += new Vector3(0, 0, rotRand);

						ShootersPlayerScript.CmdDamageTree(hit.collider.GetComponentInParent<Environment_Tree>().gameObject.name, damage);
					}
					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();

				}
				 // if bullet hits anything else
				if(!bulletHasHit && hit.collider.tag != "Weapon" && hit.collider.tag != "Animal") {
					if(hit.collider.tag == "Vehicle") {
						if(!isServerBullet) {
							string biplanePartName = hit.collider.transform.name;
							// Vehicle damage grows with the struck body's speed: damage 80 at 20
							// units per second adds 30, for a total of 110.
							int velMag = Mathf.RoundToInt(hit.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.5f);
							ShootersPlayerScript.CmdTellServerBiplaneWasShot(biplanePartName, Mathf.RoundToInt(damage + velMag));
						}
					}
					if(!isServerBullet) {
						if(hit.rigidbody != null) {
							hit.rigidbody.AddForceAtPosition(50 * transform.forward * forceMultiplier, hit.point, ForceMode.Impulse);
							ShootersPlayerScript.CmdAddForceByName(hit.collider.gameObject.name, 50 * transform.forward * forceMultiplier);
						}
						
						float scaRand = Random.Range(0.8f, 1.2f);
						float rotRand = Random.Range(-200f, 200f);
						if(canPlaySoundOnImpactYet) {
							GameObject bHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
							bHole.transform.parent = hit.collider.transform;
							bHole.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
							bHole.transform.localEulerAngles += new Vector3(0, 0, rotRand);

							ShootersPlayerScript.CmdBulletHoles(bHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);
						} else {
							GameObject bHole = Instantiate(BulletHoleNoSoundPrefab, hit.point, Quaternion.LookRotation(hit.normal));
							bHole.transform.parent = hit.collider.transform;
							bHole.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
							bHole.transform.localEulerAngles += new Vector3(0, 0, rotRand);

							ShootersPlayerScript.CmdBulletHoles(bHole.transform.localPosition, hit.normal, hit.collider.transform.name, false);
						}
						
						GameObject impactObj = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
						impactObj.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
						impactObj.transform.localEulerAngles += new Vector3(0, 0, rotRand);
						
					}

					
					transform.position = hit.point;
					bulletHasHit = true;
					bulletHitCount++;
					RayCastExitHole();

					// Terrain ends the bullet by filling the hit count, which stops further steps
					// and lets Update remove it.
					if(hit.collider.tag == "Terrain") {
						bulletHitCount = bulletHitCountMax;
					}
					
				}

				 //For Camera Follow
				if(isCamStillFollowingBullet && !isServerBullet) {
					if(playerCamScript.BulletCamTargetTrans != null) {
						playerCamScript.playersPermBulletCamHitTrans.position = transform.position + (-transform.forward * 2f);         //Exp: conn to bullet perm cam
						playerCamScript.playersPermBulletCamHitTrans.rotation = bulletCamTrans.rotation;
						playerCamScript.BulletCamTargetTrans = playerCamScript.playersPermBulletCamHitTrans;
						playerCamScript.SetBulletCamHit();
					}
					isCamStillFollowingBullet = false;
				}
			} else {
				 //if trace dummy hits something.....
				transform.position = hit.point;
				bulletHasHit = true;
				bulletHitCount++;
				if(hit.collider.tag == "Terrain") {
					bulletHitCount = bulletHitCountMax;
				}
			}
		}

		// While exactly one hit has been counted, each step records the current position and
		// silences later impact sounds.
		if(!isClientTracerDummy && bulletHitCount == 1) {
			lastPosOfSoundPlayed = transform.position;
			canPlaySoundOnImpactYet = false;
		}

		// In free flight, the bullet moves one full step and pitches down by bulletDrop times the
		// fraction of range covered, for example 0.85 degrees at 300 of 600.
		if(!bulletHasHit) {
			bulletTracerTrargetPos = transform.position;
			transform.Translate(0, 0, bulletIterDist * bulletSpeed);
			transform.localEulerAngles += new Vector3((1 * (bulletDist / maxBulletDist)) * bulletDrop, 0, 0);
			// Invoke keeps the steps on a timer that is independent of frame rate.
			Invoke("IterateBullet", (bulletIterWait / bulletSpeed));
		} else {
			// After a hit, the delay depends on how far the bullet travelled to reach the hit
			// point in this step.
			float ammt = Vector3.Distance(posAtStartOfIteration, transform.position);
			Invoke("IterateBullet", (bulletIterWait / bulletSpeed) / (ammt - bulletSpeed));
		}
		
		// Past maximum range, both the bullet and the tracer are destroyed, whatever the hit
		// count.
		if(bulletDist > maxBulletDist) {
			Destroy(gameObject);
			Destroy(bulletTracer);
		}

	}

	/// <summary>
	/// Entry point for each scheduled step; once the hit count equals the limit, no further step
	/// runs and the chain stops.
	/// </summary>
	void IterateBullet () {
		if(bulletHitCount != bulletHitCountMax) {
			FireBullet();
		}
	}

	 //New for walls
	void RayCastExitHole() {
		if(bulletHitCount == bulletHitCountMax || isServerBullet) {
			return;
		}
		RaycastHit hit;
		if(Physics.Raycast(ExitHoleRayCastTrans.position, ExitHoleRayCastTrans.forward, out hit, 2f, mask)) {
			// Flesh tags get a blood effect as in FireBullet; anything else gets a bullet hole and
			// fragments, always sending false as the sound flag.
			if(hit.collider.tag == "PlayerHitboxes" || hit.collider.tag == "BleedsWhenShot") {
				GameObject bloodPart = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));
				if(pScripts.levelSettingsToPlayerScript.bloodEffects) {
					bloodPart.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range(minBloodParticlesToSpawn, maxBloodParticlesToSpawn), bloodPartcleForceMultiplier);
				}
				bloodPart.transform.parent = hit.collider.transform;
				ShootersPlayerScript.CmdCharacterBloodEffect(bloodPart.transform.localPosition, hit.normal, hit.collider.transform.name, bloodPrefsIndex);
				float scaRand = Random.Range(0.03f, 0.032f);
				float scaRandRot = Random.Range(-200f, 200f);
				bloodPart.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
				bloodPart.transform.localEulerAngles += new Vector3(0, 0, scaRandRot);
				if(!pScripts.levelSettingsToPlayerScript.bloodEffects) {
					Destroy(bloodPart);
				}
			} else {
				GameObject bHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
				GameObject impactObj = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
				bHole.transform.parent = hit.collider.transform;
				ShootersPlayerScript.CmdBulletHoles(bHole.transform.localPosition, hit.normal, hit.collider.transform.name, false);
				float scaRand = Random.Range(0.8f, 1.2f);
				float rotRand = Random.Range(-200f, 200f);
				bHole.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
				bHole.transform.localEulerAngles += new Vector3(0, 0, rotRand);
				impactObj.transform.localScale += new Vector3(scaRand, scaRand, scaRand);
				impactObj.transform.localEulerAngles += new Vector3(0, 0, rotRand);
			}
		}
	}

}
