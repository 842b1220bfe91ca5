/*
 * Tests the world-rifle path, where Player_Shoot_secondAttempt drives a Weapon_M4 carried by the
 * player, and the Player_Bullet and Biplane_PlayerBullet prefabs. Press holds a button for one
 * 1/60 s step, and Fire spawns a prefab facing +z. Server commands are called directly, so damage,
 * push, dropped rifles and effects on this copy can be checked without firing.
 */
using UnityEngine;
using Xunit;

public class WorldRifleTests
{
    static void Press(string _button)
    {
        Input.SetButton(_button, true);
        Engine.Step(1 / 60f);
        Input.SetButton(_button, false);
    }

    static GameObject Fire(GameObject _prefab, Vector3 _from)
    {
        return Object.Instantiate(_prefab, _from, Quaternion.LookRotation(new Vector3(0, 0, 1)));
    }

    [Fact]
    public void Fire1ShootsTheWorldRifleReloadRefillsAndAimingTurnsTheLaserOn()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("RifleM4");
        Player_Shoot_secondAttempt shoot = p.localPlayer.GetComponent<Player_Shoot_secondAttempt>();
        Weapon_M4 rifle = shoot.weaponM4Script;
        _LevelSettingsToPlayer hud = p.settings.GetComponent<_LevelSettingsToPlayer>();
        Assert.True(hud.AmmoHudSet.activeSelf);
        Assert.Equal("30", hud.ammoInClipText.text);
        Assert.Equal("90", hud.ammoText.text);
        float restZ = rifle.transform.position.z;

        // Fire1 stays held. The first step fires one round and starts recoil, and after 0.25 s the
        // rifle must sit more than 0.01 back in z.
        Input.SetButton("Fire1", true);
        Engine.Step(1 / 60f);
        Assert.Equal("29", hud.ammoInClipText.text);
        Assert.NotNull(Object.FindObjectOfType<Biplane_MuzzleFlash>());
        Assert.NotNull(Object.FindObjectOfType<BulletShells>());
        Assert.True(shoot.isLerpingRecoil);
        Engine.Run(0.25f);
        Assert.True(rifle.transform.position.z < restZ - 0.01f);
        Input.SetButton("Fire1", false);
        Engine.Run(0.2f);
        // The number of rounds fired is counted from the clip, and each one costs 17 health. For
        // example, 3 rounds leave 100 - 51 = 49.
        int fired = 30 - rifle.ammoInClip;
        Assert.True(fired > 1);
        Assert.Equal(rifle.ammoInClip.ToString(), hud.ammoInClipText.text);
        Assert.Equal(100 - 17 * fired, p.otherPlayer.GetComponent<Player_Health>().health);

        Press("Reload");
        // The reload is still running at 2.9 s and done by 3.2 s. The clip was refilled from the
        // reserve, so 90 - fired rounds remain.
        Engine.Run(2.9f);
        Assert.True(shoot.isReloading);
        Engine.Run(0.3f);
        Assert.Equal("30", hud.ammoInClipText.text);
        Assert.Equal((90 - fired).ToString(), hud.ammoText.text);

        // The laser LineRenderer must be enabled only while Fire2 is held.
        Input.SetButton("Fire2", true);
        Engine.Step(1 / 60f);
        Assert.True(p.localPlayer.GetComponentInChildren<LineRenderer>().enabled);
        Input.SetButton("Fire2", false);
        Engine.Step(1 / 60f);
        Assert.False(p.localPlayer.GetComponentInChildren<LineRenderer>().enabled);
        Assert.Equal(0, Engine.ErrorCount);
    }

    /// <summary>
    /// The clip fills toward 30 from the reserve. For the rifle, 10 + 25 gives 30 with 5 left, and
    /// 10 + 15 gives 25 with 0 left. The AK rows start from 20.
    /// </summary>
    [Theory]
    [InlineData(false, 10, 25, 30, 5)]
    [InlineData(false, 10, 15, 25, 0)]
    [InlineData(true, 20, 15, 30, 5)]
    [InlineData(true, 20, 5, 25, 0)]
    public void ReloadFillsTheClipFromTheReserveWithoutLosingRounds(bool _ak, int _clip, int _reserve, int _clipAfter, int _reserveAfter)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Weapon_M4 rifle = LevelBuilder.WorldRifle(p.localPlayer, _ak).GetComponent<Weapon_M4>();
        rifle.ammoInClip = _clip;
        rifle.ammo = _reserve;

        Press("Reload");
        Engine.Run(3.3f);

        Assert.Equal(_clipAfter, rifle.ammoInClip);
        Assert.Equal(_reserveAfter, rifle.ammo);
        Assert.Equal(_reserveAfter.ToString(), p.settings.GetComponent<_LevelSettingsToPlayer>().ammoText.text);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(false, 2, 60)]
    [InlineData(false, 1, 100)]
    [InlineData(true, 1, 60)]
    public void ShotPlayerIsDamagedUnlessATeammateWithFriendlyFireOff(bool _friendlyFire, int _shooteeTeam, int _health)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        p.settings.GetComponent<_LevelSettingsToPlayer>().friendlyFire = _friendlyFire;
        p.otherPlayer.GetComponent<Player_Team>().team1or2 = _shooteeTeam;

        // Rows: a victim on team 2 takes the 40 damage (health 60). Team 1 without friendly fire
        // takes none. Team 1 with friendly fire takes it.
        p.localPlayer.GetComponent<Player_Shoot_secondAttempt>().CmdTellServerWhoWasShot("Player1", "Player2", 40, Vector3.zero);

        Assert.Equal(_health, p.otherPlayer.GetComponent<Player_Health>().health);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(60, 80)]
    [InlineData(61, 300)]
    public void HitForceOnTheLocalPlayerJumpsAbove60Damage(int _damage, float _force)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Rigidbody rb = p.localPlayer.GetComponent<Rigidbody>();
        rb.velocity = Vector3.zero;

        p.otherPlayer.GetComponent<Player_Shoot_secondAttempt>().CmdTellServerWhoWasShot("Player2", "Player1", _damage, Vector3.zero);

        // The hit force is read back as a z velocity of -force / 80. Damage of 60 gives -1, and 61
        // gives -300 / 80 = -3.75.
        Assert.Equal(-_force / 80, rb.velocity.z, 3);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void M4BulletShootsTheOtherPlayersHeldRifleOutOfHisHands()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        LevelBuilder.WorldRifle(p.localPlayer, false);
        // The other player stands 0.3 to the side, so the shot strikes his held rifle and not him.
        // The rifle must come loose, ownerless and non-kinematic, while his health stays 100.
        p.otherPlayer.transform.position = new Vector3(0.3f, 0, 5);
        GameObject held = LevelBuilder.WorldRifle(p.otherPlayer, false);
        Weapon_M4 heldRifle = held.GetComponent<Weapon_M4>();
        Player_Shoot_secondAttempt owner = p.otherPlayer.GetComponent<Player_Shoot_secondAttempt>();

        Press("Fire1");
        Engine.Run(0.2f);

        Assert.False(heldRifle.isOwned);
        Assert.Null(heldRifle.Owner);
        Assert.Null(held.transform.parent);
        Assert.False(held.GetComponent<Rigidbody>().isKinematic);
        Assert.False(p.otherPlayer.GetComponent<Player_PickupItems>().hasWeaponM4);
        Assert.Null(owner.weaponM4Script);
        Assert.Equal(100, p.otherPlayer.GetComponent<Player_Health>().health);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void M4BulletKillsACoopEnemyAndCountsItOnce()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject coop = LevelBuilder.CoopEnemy("Coop1", new Vector3(0, 0, 3));
        LevelBuilder.Activate(coop);
        GameObject bullet = LevelBuilder.WorldRifle(p.localPlayer, false).GetComponent<Weapon_M4>().m4BulletPrefab;

        // Two bullets are fired at the same enemy. The first kills it, and the kill counter must
        // stay at 1 after the second.
        for (int i = 0; i < 2; i++)
        {
            Fire(bullet, new Vector3(0, 1.2f, 1));
            Engine.Run(0.2f);
        }

        Assert.True(coop.GetComponent<AI_CoopEnemy>().isDead);
        Assert.Equal("1", p.settings.GetComponent<_LevelSettingsToPlayer>().COOP_EnemiesKilledText.text);
        Assert.Equal(100, p.otherPlayer.GetComponent<Player_Health>().health);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData("Player", 30f, 83)]
    [InlineData("Biplane", 15f, 10)]
    public void PlayerAndBiplaneBulletsDamageTheHitPlayerOnce(string _bullet, float _z, int _health)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        p.otherPlayer.transform.position = new Vector3(0, 0, _z);
        // One step lets the new position take effect before the bullet is fired.
        Engine.Step(1 / 60f);

        Fire(_bullet == "Player" ? LevelBuilder.PlayerBulletPrefab(p.localPlayer) : LevelBuilder.BiplanePlayerBulletPrefab(p.localPlayer), new Vector3(0, 1.2f, 1));
        // Half a second leaves time for a repeat hit. The expected 83 and 10 must come from a
        // single hit, and no bullet of either kind may remain afterwards.
        Engine.Run(0.5f);

        Assert.Equal(_health, p.otherPlayer.GetComponent<Player_Health>().health);
        Assert.Null(Object.FindObjectOfType<Player_Bullet>());
        Assert.Null(Object.FindObjectOfType<Biplane_PlayerBullet>());
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BiplaneBulletShootsAHeldAK47OutOfHands()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject held = LevelBuilder.WorldRifle(p.otherPlayer, true);

        Fire(LevelBuilder.BiplanePlayerBulletPrefab(p.localPlayer), new Vector3(-0.15f, 1.45f, 1));
        Engine.Run(0.2f);

        Assert.False(held.GetComponent<Weapon_M4>().isOwned);
        Assert.Null(held.transform.parent);
        Assert.False(p.otherPlayer.GetComponent<Player_PickupItems>().hasWeaponAK47);
        Assert.Null(p.otherPlayer.GetComponent<Player_Shoot_secondAttempt>().weaponAK47Script);
        Assert.Equal(100, p.otherPlayer.GetComponent<Player_Health>().health);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BiplaneBulletOfAnotherPlayerKillsTheAIOnThisCopyToo()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject ai = LevelBuilder.AIPlayer("AI1", new Vector3(0, 0, 10));
        LevelBuilder.Activate(ai);

        // The bullet belongs to the other player, yet the AI on this copy must die.
        Fire(LevelBuilder.BiplanePlayerBulletPrefab(p.otherPlayer), new Vector3(0, 1.2f, 6));
        Engine.Run(0.2f);

        Assert.True(ai.GetComponent<AI_Player_Death>().isDead);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData("M4", 949)]
    [InlineData("Player", 949)]
    [InlineData("Biplane", 930)]
    public void BulletsHitAMovingBiplaneHarderBy1point7PerMetrePerSecond(string _bullet, int _planeHealth)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject plane = LevelBuilder.Biplane(new Vector3(0, 0, 20));
        LevelBuilder.Activate(plane);
        // The plane moves sideways at 20 m/s. The check comes right after Instantiate with no
        // step, so the damage must be applied as the bullet is created.
        plane.GetComponent<Rigidbody>().velocity = new Vector3(20, 0, 0);
        GameObject prefab = _bullet == "M4" ? LevelBuilder.WorldRifle(p.localPlayer, false).GetComponent<Weapon_M4>().m4BulletPrefab
            : _bullet == "Player" ? LevelBuilder.PlayerBulletPrefab(p.localPlayer) : LevelBuilder.BiplanePlayerBulletPrefab(p.localPlayer);

        Fire(prefab, new Vector3(0, 1.2f, 15));

        Assert.Equal(_planeHealth, plane.GetComponent<Biplane>().BiplaneHealth);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void OtherPlayersShotsShowHolesBloodHeadOffAndReloadOnThisCopy()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject rifle = LevelBuilder.WorldRifle(p.otherPlayer, true);
        Player_Shoot_secondAttempt other = p.otherPlayer.GetComponent<Player_Shoot_secondAttempt>();
        GameObject piece = GameObject.Find("Building1_Piece1");
        GameObject hitbox = GameObject.Find("Player1_HitboxBody");

        // Each command is one that another client would send. After 3.2 s this copy must show a
        // bullet hole on the building piece and blood on the hitbox. The local player's head must
        // be off, and the reload-finish sound must be playing on the AK.
        other.CmdBulletHoles(Vector3.zero, new Vector3(0, 0, -1), piece.name, true);
        other.CmdCharacterBloodEffect(Vector3.zero, new Vector3(0, 0, -1), hitbox.name, 1);
        other.CmdHeadOff("Player1", new Vector3(0, 0, -1));
        other.CmdReloadAK47("Player2");
        Engine.Run(3.2f);

        Assert.NotNull(piece.GetComponentInChildren<BulletHoles>());
        Assert.NotNull(hitbox.GetComponentInChildren<Player_bloodHitEffect>());
        Assert.True(p.localPlayer.GetComponent<Player_Death>().isHeadOff);
        Assert.Contains(rifle.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip.name == "RifleReloadFinish");
        Assert.Equal(0, Engine.ErrorCount);
    }
}
