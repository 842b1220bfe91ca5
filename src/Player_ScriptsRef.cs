/*
 * Awake fills every field once. Most fields come from components on the same GameObject, the
 * animation script from this object or a child, and the level settings from the first active one
 * in the scene, so all players share that instance. A field stays null when its component is
 * absent.
 */
using UnityEngine;

//One place holding the player's own scripts, so the others reach them through it.
public class Player_ScriptsRef : MonoBehaviour {
    public _LevelSettingsToPlayer levelSettingsToPlayerScript;
    public Player_PickupItems playerPickupItemsScript;
    public Rigidbody rb;
    public PlayerMovement playerMovementScript;
    public Player_Weapon_M4 playerWeaponM4Script;
    public Player_Weapon_AK playerWeaponAKScript;
    public Player_Weapon_Sniper playerWeaponSniperScript;
    public Player_Weapon_Bazooka playerBazookaScript;
    /// <summary>
    /// Holds 1 only until Awake, which replaces it with localScale.x, so a non-uniform scale such
    /// as (2, 1, 1) gives 2 and the y and z scales are ignored.
    /// </summary>
    public float pScale = 1f;
    public Player_PushedByRocket playerPushedByRocketScript;
    public Player_PreBreakWallsForCol playerPreBreakWallsScript;
    public Player_RideOstrich playerRideOstrichScript;
    public Player_Vehicles playerVehiclesScript;
    public Player_Health playerHealthScript;
    public Player_Team playerTeamScript;
    public Player_Animation playerAnimScript;
    public Player_FaceAnimation playerFaceAnimScript;
    public Player_Shoot_secondAttempt playerShootScript;
    public Player_Melee playerMeleeScript;
    public Player_ThrowGrenade playerThrowGrenadeScript;
    public Player_Camera playerCamScript;
    public Player_HelmetWobble playerHelmetWobbleScript;
    public Player_SpeechBubble playerSpeechBubble;
    public Player_WeaponRecoil playerWeapRecoilScript;
    public Player_HitBoxLimit playerHitBoxLimitScript;
    public Player_KickBall playerKickBallScript;

    /// <summary>
    /// Values assigned in the Inspector are overwritten here, with null where a component is
    /// missing. Unity does not fix the Awake order among components, so other scripts should read
    /// these fields from Start onward.
    /// </summary>
    void Awake() {
        // FindObjectOfType scans the loaded scene and returns the first active
        // _LevelSettingsToPlayer, or null if there is none.
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
        playerPickupItemsScript = GetComponent<Player_PickupItems>();
        rb = GetComponent<Rigidbody>();
        playerMovementScript = GetComponent<PlayerMovement>();
        playerWeaponM4Script = GetComponent<Player_Weapon_M4>();
        playerWeaponAKScript = GetComponent<Player_Weapon_AK>();
        playerWeaponSniperScript = GetComponent<Player_Weapon_Sniper>();
        playerBazookaScript = GetComponent<Player_Weapon_Bazooka>();
        pScale = transform.localScale.x;
        playerPushedByRocketScript = GetComponent<Player_PushedByRocket>();
        playerPreBreakWallsScript = GetComponent<Player_PreBreakWallsForCol>();
        playerRideOstrichScript = GetComponent<Player_RideOstrich>();
        playerVehiclesScript = GetComponent<Player_Vehicles>();
        playerHealthScript = GetComponent<Player_Health>();
        playerTeamScript = GetComponent<Player_Team>();
        // GetComponentInChildren checks this object first, then searches its active children.
        playerAnimScript = GetComponentInChildren<Player_Animation>();
        playerFaceAnimScript = GetComponent<Player_FaceAnimation>();
        playerShootScript = GetComponent<Player_Shoot_secondAttempt>();
        playerMeleeScript = GetComponent<Player_Melee>();
        playerThrowGrenadeScript = GetComponent<Player_ThrowGrenade>();
        playerCamScript = GetComponent<Player_Camera>();
        playerHelmetWobbleScript = GetComponent<Player_HelmetWobble>();
        playerSpeechBubble = GetComponent<Player_SpeechBubble>();
        playerWeapRecoilScript = GetComponent<Player_WeaponRecoil>();
        playerHitBoxLimitScript = GetComponent<Player_HitBoxLimit>();
        playerKickBallScript = GetComponent<Player_KickBall>();
    }
}
