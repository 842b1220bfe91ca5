/*
 * Tests the per-player weapon scripts (M4, AK, sniper and bazooka) and what their bullets, rockets
 * and explosions do on a hit. Input is driven through Hold, which keeps a button down for a span
 * of simulated time. Results are read from the HUD texts on the level's _LevelSettingsToPlayer,
 * from Player_Health and from objects looked up by name. Shot spawns an M4 bullet directly,
 * without firing, and Command calls another client's non-public server command by reflection.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class WeaponTests
{
    /// <summary>
    /// The button stays down for the whole Engine.Run span and is released only after the run
    /// returns, so automatic fire repeats throughout.
    /// </summary>
    static void Hold(string _button, float _seconds)
    {
        Input.SetButton(_button, true);
        Engine.Run(_seconds);
        Input.SetButton(_button, false);
    }

    static _LevelSettingsToPlayer Settings(LevelBuilder.Parts _p)
    {
        return _p.settings.GetComponent<_LevelSettingsToPlayer>();
    }

    static int Health(GameObject _player)
    {
        return _player.GetComponent<Player_Health>().health;
    }

    // The local player's M4 bullet, as Player_Weapon_M4.Shoot spawns it, from _from along +z.
    static void Shot(LevelBuilder.Parts _p, Vector3 _from, int _damage = 80)
    {
        // Writing damage on the prefab before Instantiate gives the copy that damage. The prefab
        // keeps the new value for later shots in the same test.
        GameObject prefab = _p.localPlayer.GetComponent<Player_Weapon_M4>().bulletPrefab;
        prefab.GetComponent<Weapon_Bullet>().damage = _damage;
        Object.Instantiate(prefab, _from, Quaternion.Euler(Vector3.zero)).SetActive(true);
    }

    /// <summary>
    /// dynamic lets one test body reach ammo, ammoInClip and weaponGM on any of the four weapon
    /// classes. Any name other than M4, AK or Bazooka yields the sniper.
    /// </summary>
    static dynamic Gun(GameObject _player, string _weapon)
    {
        if (_weapon == "M4")
            return _player.GetComponent<Player_Weapon_M4>();
        if (_weapon == "AK")
            return _player.GetComponent<Player_Weapon_AK>();
        if (_weapon == "Bazooka")
            return _player.GetComponent<Player_Weapon_Bazooka>();
        return _player.GetComponent<Player_Weapon_Sniper>();
    }

    // A command that another client's copy of _script sends to the server.
    static void Command(object _script, string _name)
    {
        // Targets a non-public instance method with no parameters. If the name is wrong, GetMethod
        // returns null and Invoke throws NullReferenceException.
        _script.GetType().GetMethod(_name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_script, null);
    }

    [Fact]
    public void M4FiresEmptiesDryFiresReloadsZoomsAndUnequips()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("M4");
        _LevelSettingsToPlayer s = Settings(p);
        Player_Weapon_M4 m4 = p.localPlayer.GetComponent<Player_Weapon_M4>();
        Player_Camera cam = p.localPlayer.GetComponent<Player_Camera>();
        Assert.True(s.AmmoHudSet.activeSelf);
        Assert.Equal("30", s.ammoInClipText.text);
        Assert.Equal("90", s.ammoText.text);

        // Fire2 toggles. The first hold shows the laser and sets the zoom FOV target, and the
        // second hides the laser and restores the default.
        Hold("Fire2", 0.1f);
        Assert.True(m4.laserTrans.gameObject.activeSelf);
        Assert.Equal(cam.CamZoomFOV, cam.cam_fov_target);
        Hold("Fire2", 0.1f);
        Assert.False(m4.laserTrans.gameObject.activeSelf);
        Assert.Equal(cam.CamDefaultFOV, cam.cam_fov_target);

        // Holding for half a second fires five rounds (30 to 25), which is enough to kill the
        // other player. Three more seconds empty the clip, and a reload starts on its own.
        Hold("Fire1", 0.5f);
        Assert.Equal("25", s.ammoInClipText.text);
        Assert.Equal(0, Health(p.otherPlayer));
        Hold("Fire1", 3f);
        Assert.Equal("0", s.ammoInClipText.text);
        Assert.True(m4.isReloading);
        Engine.Run(3.5f);
        // The clip was empty, so the reserve gives a full 30: 90 - 30 = 60.
        Assert.Equal("30", s.ammoInClipText.text);
        Assert.Equal("60", s.ammoText.text);

        // Two rounds are fired, a reload is started and the weapon is unequipped mid-reload. The
        // reload must end without refilling, leaving 28 in the clip.
        Hold("Fire1", 0.2f);
        Hold("Reload", 0.1f);
        m4.Equip(false);
        Engine.Run(3.5f);
        Assert.False(s.AmmoHudSet.activeSelf);
        Assert.False(m4.isReloading);
        Assert.False(m4.weaponGM.activeSelf);
        Assert.Equal(28, m4.ammoInClip);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void AKFiresZoomsWithLaserAndReloadsOnKey()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("AK");
        _LevelSettingsToPlayer s = Settings(p);
        Player_Weapon_AK ak = p.localPlayer.GetComponent<Player_Weapon_AK>();
        Assert.Equal("30", s.ammoInClipText.text);
        Hold("Fire1", 0.5f);
        Assert.Equal("25", s.ammoInClipText.text);
        Hold("Fire2", 0.1f);
        Assert.True(ak.laserTrans.gameObject.activeSelf);
        Assert.Equal(30f, p.localPlayer.GetComponent<Player_Camera>().cam_fov_target);
        // A manual reload with 25 in the clip still shows 25 at 3.3 s and 30 by 3.5 s. It takes
        // only 5 rounds, so the reserve drops from 90 to 85.
        Hold("Reload", 0.1f);
        Engine.Run(3.3f);
        Assert.Equal("25", s.ammoInClipText.text);
        Engine.Run(0.2f);
        Assert.Equal("30", s.ammoInClipText.text);
        Assert.Equal("85", s.ammoText.text);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void SniperZoomsShowsTipFiresOncePerLockoutAndHoldsBulletCamHitView()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("Sniper");
        p.otherPlayer.transform.position = new Vector3(0, 0, 25);
        _LevelSettingsToPlayer s = Settings(p);
        Player_Camera cam = p.localPlayer.GetComponent<Player_Camera>();
        Hold("Fire2", 0.1f);
        Assert.Equal(p.localPlayer.GetComponent<Player_Weapon_Sniper>().ZoomedCamTargetTrans, cam.CamTargetTrans);
        Assert.Equal("Hold Left Shift while firing for bullet cam.", s.toolTipText.text);

        // Run is held while firing, as the tooltip asks for bullet cam. A one-second hold still
        // fires one round (clip 6), and the camera sits at the hit view.
        Input.SetButton("Run", true);
        Hold("Fire1", 1f);
        Assert.Equal("6", s.ammoInClipText.text);
        Assert.Equal(0, Health(p.otherPlayer));
        Assert.Equal(cam.playersPermBulletCamHitTrans, cam.BulletCamTargetTrans);
        Assert.Equal(cam.playersPermBulletCamHitTrans.position, cam.PlayerCam.transform.position);
        // A second shot inside the lockout is ignored. After 1.2 s more the bullet cam is cleared,
        // and the next shot takes the clip to 5.
        Hold("Fire1", 0.1f);
        Assert.Equal("6", s.ammoInClipText.text);
        Engine.Run(1.2f);
        Assert.Null(cam.BulletCamTargetTrans);
        Hold("Fire1", 0.1f);
        Assert.Equal("5", s.ammoInClipText.text);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BazookaRocketStepsFasterExplodesOnImpactAndReloads()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("Bazooka");
        p.otherPlayer.transform.position = new Vector3(0, 0, 12);
        _LevelSettingsToPlayer s = Settings(p);
        Assert.Equal(0.7f, p.localPlayer.GetComponent<PlayerMovement>().moveSpeedMultiplyer);
        Hold("Fire2", 0.1f);
        Input.SetButton("Run", true);
        Hold("Fire1", 0.02f);
        // The rocket is found by the name it gets on firing: Player10 here, and Player11 for the
        // next one.
        GameObject rocket = GameObject.Find("Player10");
        Player_Camera cam = p.localPlayer.GetComponent<Player_Camera>();
        float[] z = { rocket.transform.position.z, 0, 0 };
        // i advances only when the rocket's z changes, so z collects three distinct positions. A
        // larger second displacement shows that the rocket speeds up. The loop keeps stepping for
        // as long as the rocket stands still.
        for (int i = 1; i < 3; Engine.Step(1 / 60f))
            if (rocket.transform.position.z != z[i - 1])
                z[i++] = rocket.transform.position.z;
        Assert.True(z[2] - z[1] > z[1] - z[0]);
        Assert.True(p.localPlayer.GetComponent<Player_Weapon_Bazooka>().isReloading);
        Assert.Same(rocket.GetComponent<Weapon_Rocket>().bulletCamTrans, cam.BulletCamTargetTrans);
        // Within 0.5 s the rocket reaches the other player at z 12. It is destroyed, the bullet
        // cam is released, explosion FX appears, and the target dies knocked over.
        Engine.Run(0.5f);
        Assert.True(rocket == null);
        Assert.True(cam.BulletCamTargetTrans == null);
        Assert.NotNull(GameObject.Find("GrenadeFX(Clone)"));
        Assert.Equal(0, Health(p.otherPlayer));
        Assert.True(p.otherPlayer.GetComponent<PlayerMovement>().isKnockedOver);
        Assert.Equal("0", s.ammoInClipText.text);
        // The one-round clip reloads from the reserve (1 in the clip, 4 left), and firing again
        // spawns a new rocket.
        Engine.Run(3.5f);
        Assert.Equal("1", s.ammoInClipText.text);
        Assert.Equal("4", s.ammoText.text);
        Hold("Fire1", 0.02f);
        Assert.NotNull(GameObject.Find("Player11"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void RocketExplodesWhereItHitsAVehicle()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject plane = LevelBuilder.Biplane(new Vector3(0, 0, 25));
        LevelBuilder.Activate(plane);
        Engine.Run(1f);
        Object.Instantiate(p.localPlayer.GetComponent<Player_Weapon_Bazooka>().bulletPrefab, new Vector3(0, 1.5f, 8), Quaternion.Euler(Vector3.zero)).SetActive(true);
        Engine.Run(4f);
        // The explosion must happen at the plane near z 25, beyond z 22, and not somewhere along
        // the path from z 8.
        Assert.True(GameObject.Find("GrenadeFX(Clone)").transform.position.z > 22);
        Assert.True(plane.GetComponent<Biplane>().BiplaneHealth < 500);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void RocketHittingNearbyPlayerCarriesThemAndExplodesAfterSevenSecondsEveryRide()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject rocketPrefab = p.otherPlayer.GetComponent<Player_Weapon_Bazooka>().bulletPrefab;
        Player_PushedByRocket pushed = p.localPlayer.GetComponent<Player_PushedByRocket>();
        Player_RideOstrich ostrich = p.localPlayer.GetComponent<Player_RideOstrich>();
        // Riding is set only once, before the loop. Each rocket starts at z 4 turned 180 degrees,
        // so it flies back toward the player at the origin.
        ostrich.isRidingOstrich = true;
        // Two rides check that the push state resets. Each time, after 6.5 s the player must be
        // off the ostrich and carried past z -20. By 7.5 s the rocket must have exploded, the push
        // object must be hidden and damage must have been dealt.
        for (int ride = 0; ride < 2; ride++)
        {
            p.localPlayer.transform.position = Vector3.zero;
            p.localPlayer.GetComponent<Rigidbody>().velocity = Vector3.zero;
            Object.Instantiate(rocketPrefab, new Vector3(0, 1.2f, 4), Quaternion.Euler(new Vector3(0, 180, 0))).SetActive(true);
            Engine.Run(6.5f);
            Assert.False(ostrich.isRidingOstrich);
            Assert.True(pushed.pushRocketGM.activeSelf);
            Assert.True(p.localPlayer.transform.position.z < -20);
            Engine.Run(1f);
            Assert.False(pushed.isPlayerBeingPushedByRocket);
            Assert.False(pushed.pushRocketGM.activeSelf);
            Assert.True(Health(p.localPlayer) < 100);
        }
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BulletHitOnPlayerDamagesPushesAndBleeds()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("M4");
        Hold("Fire1", 0.05f);
        Engine.Run(0.2f);
        // A default M4 hit deals 80, leaving 20, and must push the target past z 5.001.
        Assert.Equal(20, Health(p.otherPlayer));
        Assert.True(p.otherPlayer.transform.position.z > 5.001f);
        Assert.NotNull(GameObject.Find("BloodBubble(Clone)"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    /// <summary>
    /// Rows: team 2 without friendly fire loses 80 in total from the 30-damage shot plus the
    /// explosion. Team 1 without friendly fire loses nothing. Team 1 with friendly fire loses the
    /// full 80.
    /// </summary>
    [Theory]
    [InlineData(false, 2, 20)]
    [InlineData(false, 1, 100)]
    [InlineData(true, 1, 20)]
    public void BulletsAndRocketsSpareOwnTeamUnlessFriendlyFire(bool _friendlyFire, int _team, int _health)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Settings(p).friendlyFire = _friendlyFire;
        p.otherPlayer.GetComponent<Player_Team>().team1or2 = _team;
        Shot(p, new Vector3(0, 1.15f, 1), 30);
        p.localPlayer.GetComponent<Player_Weapon_Bazooka>().CmdExplode(new Vector3(0, 1, 2), string.Empty, "Player1");
        Engine.Run(0.1f);
        Assert.Equal(_health, Health(p.otherPlayer));
        Assert.Equal(0, Engine.ErrorCount);
    }

    /// <summary>
    /// At head height 1.7 both 50 and 51 kill, but only 51 takes the head off. This fits a
    /// doubling, where 100 is not above 100 and 102 is. At body height 1.15, 120 kills without a
    /// head coming off.
    /// </summary>
    [Theory]
    [InlineData(50, 1.7f, 0, false)]
    [InlineData(51, 1.7f, 0, true)]
    [InlineData(120, 1.15f, 0, false)]
    public void HitboxMultipliesDamageAndHeadComesOffAbove100OnDoubleHitbox(int _damage, float _height, int _health, bool _headOff)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Shot(p, new Vector3(0, _height, 1), _damage);
        Engine.Run(0.1f);
        Assert.Equal(_health, Health(p.otherPlayer));
        Assert.Equal(_headOff, p.otherPlayer.GetComponent<Player_Death>().isHeadOff);
        Assert.Equal(_headOff, GameObject.Find("LooseHead(Clone)") != null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    /// <summary>
    /// The clip takes only what the reserve holds and keeps its own rounds: 10 + 15 gives 25 with 0
    /// left, 2 + 3 gives 5, and 0 + 0 stays 0.
    /// </summary>
    [Theory]
    [InlineData("M4", 10, 15, 25, 0)]
    [InlineData("AK", 10, 15, 25, 0)]
    [InlineData("Sniper", 2, 3, 5, 0)]
    [InlineData("Sniper", 0, 0, 0, 0)]
    public void ReloadMovesReserveIntoClipKeepingItsRounds(string _weapon, int _clip, int _reserve, int _clipAfter, int _reserveAfter)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        dynamic gun = Gun(p.localPlayer, _weapon);
        gun.ammoInClip = _clip;
        gun.ammo = _reserve;
        // Ammo is set before Equip, and after the reload both the HUD text and the field itself
        // are checked.
        LevelBuilder.Equip(p.localPlayer, _weapon);
        Hold("Reload", 0.1f);
        Engine.Run(3.5f);
        Assert.Equal(_clipAfter.ToString(), Settings(p).ammoInClipText.text);
        Assert.Equal(_reserveAfter.ToString(), Settings(p).ammoText.text);
        Assert.Equal(_clipAfter, (int)gun.ammoInClip);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void M4ReloadWithNoReserveLetsTheZoomHold()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Player_Weapon_M4 m4 = p.localPlayer.GetComponent<Player_Weapon_M4>();
        Player_Camera cam = p.localPlayer.GetComponent<Player_Camera>();
        m4.ammoInClip = 0;
        m4.ammo = 0;
        LevelBuilder.Equip(p.localPlayer, "M4");
        // With clip and reserve both empty, firing starts a reload that can add nothing. A zoom
        // requested during that reload must still take hold.
        Hold("Fire1", 0.1f);
        Hold("Fire2", 0.1f);
        Engine.Run(0.5f);
        Assert.True(m4.isReloading);
        Assert.Equal(cam.CamZoomFOV, cam.cam_fov_target);
        Assert.Equal("0", Settings(p).ammoInClipText.text);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData("M4")]
    [InlineData("AK")]
    [InlineData("Sniper")]
    [InlineData("Bazooka")]
    public void AnotherPlayersSecondReloadShowsOnThisCopy(string _weapon)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        dynamic gun = Gun(p.otherPlayer, _weapon);
        Transform hand = p.otherPlayer.GetComponent<Player_ThrowGrenade>().grenadeInHandTrans;
        // Start moves the weapon under the hand transform and finish moves it away. A second start
        // must move it back, so the start handler has to work more than once.
        Command(gun, "CmdReloadStart");
        Assert.Same(hand, gun.weaponGM.transform.parent);
        Command(gun, "CmdReloadFinished");
        Assert.NotSame(hand, gun.weaponGM.transform.parent);
        Command(gun, "CmdReloadStart");
        Assert.Same(hand, gun.weaponGM.transform.parent);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BulletLosesDamageForEachThingItPassesThrough()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        p.otherPlayer.transform.position = new Vector3(-8, 0, 15);
        // One step lets the other player's new position take effect before the bullet starts at z
        // 12.
        Engine.Step(1 / 60f);
        Shot(p, new Vector3(-8, 1.15f, 12));
        Engine.Run(0.2f);
        Assert.Equal(20, Health(p.otherPlayer));
        // The default 80-damage bullet must deal 80 to the player, while the tree loses 58.
        Assert.Equal(100 - 58, p.tree.GetComponent<Environment_Tree>().health);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ExplosionDamageFallsOffWithDistanceAndKillsAIPlayers()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject ai = LevelBuilder.AIPlayer("Bot1", new Vector3(3, 0, 3));
        LevelBuilder.Activate(ai);
        Player_Weapon_Bazooka bazooka = p.localPlayer.GetComponent<Player_Weapon_Bazooka>();
        // One blast is set near the other player and the AI at (3, 0, 3), and one high up at (-8,
        // 9.85, 20). The other player loses 75 and the tree 86. The AI, on the +x side of the
        // first blast, dies and is flung toward +x.
        bazooka.CmdExplode(new Vector3(0, 1, 3), string.Empty, "Player1");
        bazooka.CmdExplode(new Vector3(-8, 9.85f, 20), string.Empty, "Player1");
        Engine.Run(0.1f);
        Assert.Equal(100 - 75, Health(p.otherPlayer));
        Assert.Equal(100 - 86, p.tree.GetComponent<Environment_Tree>().health);
        Assert.True(ai.GetComponent<AI_Player_Death>().isDead);
        Assert.True(ai.GetComponent<Rigidbody>().velocity.x > 0);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BulletHitsReachItemBleedingTargetBallAIAndCoopEnemyAndShootARocketDown()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        LevelBuilder.Equip(p.otherPlayer, "AK");
        // The other player holds an AK with 12 in the clip, and the drop left after he is shot
        // must carry those 12.
        p.otherPlayer.GetComponent<Player_Weapon_AK>().ammoInClip = 12;
        GameObject bleeding = LevelBuilder.BleedingTarget("Carcass1", new Vector3(-3, 0, 4));
        GameObject ai = LevelBuilder.AIPlayer("Bot1", new Vector3(3, 0, 4));
        GameObject ball = LevelBuilder.Ball("Ball1", new Vector3(6, 0, 4));
        GameObject coop = LevelBuilder.CoopEnemy("Coop1", new Vector3(9, 0, 4));
        LevelBuilder.Activate(bleeding, ai, ball, coop);
        Engine.Step(1 / 60f);
        GameObject rocket = Object.Instantiate(p.otherPlayer.GetComponent<Player_Weapon_Bazooka>().bulletPrefab, new Vector3(12, 1.45f, 4), Quaternion.Euler(Vector3.zero));
        rocket.name = "Player21";
        rocket.SetActive(true);
        // Each shot flies +z at one x: -3 for the bleeding target, -0.15 for the held AK, 3 for
        // the AI, 9 for the co-op enemy and 12 for the rocket. The low shot at x 6 and height 0.11
        // reaches the ball.
        foreach (float x in new[] { -3, -0.15f, 3, 9, 12 })
            Shot(p, new Vector3(x, 1.45f, 1));
        Shot(p, new Vector3(6, 0.11f, 1));
        Engine.Run(0.1f);

        Assert.True(bleeding.GetComponent<Rigidbody>().velocity.z > 0);
        Assert.NotNull(bleeding.GetComponentInChildren<Player_bloodHitEffect>());

        Assert.Equal("None", p.otherPlayer.GetComponent<Player_PickupItems>().EquipedItem);
        Assert.False(p.otherPlayer.GetComponent<Player_Weapon_AK>().weaponGM.activeSelf);
        DropItem drop = GameObject.Find("DropAK(Clone)").GetComponent<DropItem>();
        Assert.Equal(12, drop.ammoInClip);
        Assert.True(drop.GetComponent<Rigidbody>().velocity.z > 0);
        Assert.True(ai.GetComponent<AI_Player_Death>().isDead);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 0);
        Assert.True(coop.GetComponent<AI_CoopEnemy>().isDead);
        Assert.Equal("1", Settings(p).COOP_EnemiesKilledText.text);
        Assert.True(rocket == null);
        Assert.NotNull(GameObject.Find("GrenadeFX(Clone)"));
        Assert.Equal(0, Engine.ErrorCount);
    }
}
