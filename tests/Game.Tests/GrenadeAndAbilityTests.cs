/*
 * Drives grenade throws, explosions and several player abilities through held input and server
 * commands. It then checks health, knock-over, HUD text, broken pieces and object lifetimes after
 * set amounts of simulated time. Explode copies the thrower's server-side live grenade, flags it
 * as an exploding belt grenade, spawns it through NetworkServer and runs 0.2 s so the blast has
 * happened before the caller checks anything. Buttons set with Input.SetButton or Input.SetKey
 * stay held until cleared. Every test ends by requiring Engine.ErrorCount to be zero.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class GrenadeAndAbilityTests
{
    // A live grenade of _thrower's at _pos, going off at once as a shot belt grenade does.
    static void Explode(Vector3 _pos, string _thrower)
    {
        // GameObject.Find locates the thrower by object name, so _thrower must name a player in
        // the scene such as "Player1".
        GameObject g = Object.Instantiate(GameObject.Find(_thrower).GetComponent<Player_ThrowGrenade>().liveGrenadeOnServerPrefab, _pos, Quaternion.Euler(Vector3.zero));
        Weapon_LiveGrenade n = g.GetComponent<Weapon_LiveGrenade>();
        // The owner name and belt flag are set before NetworkServer.Spawn.
        n.nameOfPlayerThatThrewMe = _thrower;
        n.isExplodingBeltGrenade = true;
        NetworkServer.Spawn(g);
        Engine.Run(0.2f);
    }

    [Fact]
    public void ThrownGrenadeFliesAfterTheThrowAndExplodesBesideTheEnemy()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        Player_ThrowGrenade thrower = p.localPlayer.GetComponent<Player_ThrowGrenade>();
        _LevelSettingsToPlayer hud = p.settings.GetComponent<_LevelSettingsToPlayer>();
        Assert.True(hud.GrenadeHudSet.activeSelf);
        Assert.Equal("3", hud.GrenadeText.text);
        // The throw button stays held. By 0.3 s the count has gone from 3 to 2, belt grenade 3 is
        // hidden and the HUD reads 2, but no live grenade exists yet.
        Input.SetButton("ThrowGrenade", true);
        Engine.Run(0.3f);
        Assert.Equal(2, p.localPlayer.GetComponent<Player_PickupItems>().numOfGrenades);
        Assert.False(thrower.BeltGrenade3.activeSelf);
        Assert.Equal("2", hud.GrenadeText.text);
        Assert.True(p.localPlayer.GetComponentInChildren<Player_Animation>().anim.GetBool("GrenadeThrow"));
        Assert.Null(GameObject.Find("LiveGrenade(Clone)"));
        // At 1.0 s the thrown grenade exists and is moving along +Z faster than 10.
        Engine.Run(0.7f);
        GameObject grenade = GameObject.Find("LiveGrenade(Clone)");
        Assert.True(grenade.GetComponent<Rigidbody>().velocity.z > 10);
        // After 3.8 s there is still no explosion effect. The enemy is then set 2 units to the
        // grenade's side at ground level, and within 0.2 s the effect exists.
        Engine.Run(2.8f);
        Assert.Null(GameObject.Find("GrenadeFX(Clone)"));
        p.otherPlayer.transform.position = grenade.transform.position + new Vector3(2, -grenade.transform.position.y, 0);
        Engine.Run(0.2f);
        Assert.NotNull(GameObject.Find("GrenadeFX(Clone)"));
        // The enemy loses 66 health and is knocked over. The grenade object is removed within the
        // next 2 s.
        Assert.Equal(100 - 66, p.otherPlayer.GetComponent<Player_Health>().health);
        Assert.True(p.otherPlayer.GetComponent<PlayerMovement>().isKnockedOver);
        Assert.True(grenade != null);
        Engine.Run(2f);
        Assert.True(grenade == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ServerSpawnsOneGrenadePerThrowItStarted()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        Player_ThrowGrenade thrower = p.localPlayer.GetComponent<Player_ThrowGrenade>();
        Player_PickupItems items = p.localPlayer.GetComponent<Player_PickupItems>();
        // With one grenade, the first throw spends it and hides both the last belt grenade and the
        // grenade HUD.
        items.numOfGrenades = 1;
        Input.SetButton("ThrowGrenade", true);
        Engine.Run(1.6f);
        Assert.Single(Object.FindObjectsOfType<Weapon_LiveGrenade>());
        Assert.Equal(0, items.numOfGrenades);
        Assert.False(thrower.BeltGrenade1.activeSelf);
        Assert.False(p.settings.GetComponent<_LevelSettingsToPlayer>().GrenadeHudSet.activeSelf);
        // The button is released for one step and pressed again. With no grenades left, no throw
        // starts.
        Input.SetButton("ThrowGrenade", false);
        Engine.Step(1 / 60f);
        Input.SetButton("ThrowGrenade", true);
        Engine.Run(0.3f);
        Assert.False(thrower.isThrowingGrenade);
        // Calling StartGrenadeThrow directly with none left must still not create a second live
        // grenade.
        thrower.StartGrenadeThrow();
        Engine.Run(1.6f);
        Assert.Single(Object.FindObjectsOfType<Weapon_LiveGrenade>());
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(3f, false, 2, 50, true)]
    [InlineData(5f, false, 2, 70, false)]
    [InlineData(6f, false, 2, 100, false)]
    [InlineData(3f, false, 1, 100, true)]
    [InlineData(3f, true, 1, 50, true)]
    public void ExplosionHurtsBy150OverDistanceAndSparesTeammates(float _distance, bool _friendlyFire, int _team, int _health, bool _knockedOver)
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        // The rows fit 150 divided by distance. Distance 3 takes 50, distance 5 takes 30, and at 6
        // nothing is taken. Knock-over happens only at 3.
        p.settings.GetComponent<_LevelSettingsToPlayer>().friendlyFire = _friendlyFire;
        // A team 1 target is spared unless friendly fire is on, in which case it takes the same 50
        // as an enemy at distance 3.
        p.otherPlayer.GetComponent<Player_Team>().team1or2 = _team;
        Explode(new Vector3(_distance, 1.15f, 5), "Player1");
        Assert.Equal(_health, p.otherPlayer.GetComponent<Player_Health>().health);
        Assert.Equal(_knockedOver, p.otherPlayer.GetComponent<PlayerMovement>().isKnockedOver);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void PlayerBehindAWallTakesNoDamageAndIsNotPushed()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        LevelBuilder.Equip(p.otherPlayer, "AK");
        // The other player stands at the tower's position with an AK, and the blast is placed 2.5
        // units from there.
        p.otherPlayer.transform.position = p.tower.transform.position;
        Engine.Run(0.2f);
        Explode(p.tower.transform.position + new Vector3(0, 1, -2.5f), "Player1");
        Assert.Equal(100, p.otherPlayer.GetComponent<Player_Health>().health);
        // A speed under 1 shows the blast did not push the player.
        Assert.True(p.otherPlayer.GetComponent<Rigidbody>().velocity.magnitude < 1);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ExplosionBreaksNearPiecesAndDamagesTreesAndVehicles()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        GameObject plane = LevelBuilder.Biplane(new Vector3(0, 0, -20));
        LevelBuilder.Activate(plane);
        Engine.Run(1f);
        // The three blasts are placed near a building piece, near the tree and 1 unit in front of
        // the biplane's propeller along +Z. Each call runs 0.2 s before the next.
        Explode(new Vector3(15, 1.5f, 8.5f), "Player1");
        Explode(new Vector3(-3, 3, 20), "Player1");
        Explode(GameObject.Find("Biplane_Propeller").transform.position + new Vector3(0, 0, 1), "Player1");
        Assert.True(GameObject.Find("Building1_Piece5").GetComponent<Envi_BreakBuildingPiece>().isBroken);
        // Building1_Piece5 breaks, but Building1_Door does not.
        Assert.False(GameObject.Find("Building1_Door").GetComponent<Envi_BreakBuildingPiece>().isBroken);
        // The tree takes 120 in total and ends at -20, so the expected health is not clamped at
        // zero.
        Assert.Equal(100 - 120, p.tree.GetComponent<Environment_Tree>().health);
        Assert.Equal(100 - 50, plane.GetComponent<Biplane>().health_Propeller);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ShotBeltGrenadeExplodesAtOnceOnItsOwner()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        // The command names Player2 and then Player1. It is the local Player1 whose grenades drop
        // from 3 to 2, who sees the tooltip and whose health reaches 0.
        p.otherPlayer.GetComponent<Player_ThrowGrenade>().CmdExplodeBletGrenade("Player2", "Player1");
        Engine.Run(0.2f);
        Assert.Equal(2, p.localPlayer.GetComponent<Player_PickupItems>().numOfGrenades);
        Assert.Equal("A grenade on your belt was shot!", p.settings.GetComponent<_LevelSettingsToPlayer>().toolTipText.text);
        Assert.NotNull(GameObject.Find("GrenadeFX(Clone)"));
        Assert.Equal(0, p.localPlayer.GetComponent<Player_Health>().health);

        Engine.Run(2f);
        // With Player1 holding no grenades, the same command takes nothing and spawns no live
        // grenade.
        p.localPlayer.GetComponent<Player_PickupItems>().numOfGrenades = 0;
        p.otherPlayer.GetComponent<Player_ThrowGrenade>().CmdExplodeBletGrenade("Player2", "Player1");
        Engine.Run(0.2f);
        Assert.Equal(0, p.localPlayer.GetComponent<Player_PickupItems>().numOfGrenades);
        Assert.Null(Object.FindObjectOfType<Weapon_LiveGrenade>());
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(3, 2, true)]
    [InlineData(0, 0, false)]
    public void ThrowTreeSeedTakesOneAndThrowsItForward(int _seeds, int _left, bool _thrown)
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        Player_PickupItems items = p.localPlayer.GetComponent<Player_PickupItems>();
        items.numOfTreeSeeds = _seeds;
        // A single held step throws. With 3 seeds, one is taken and the seed moves along +Z faster
        // than 50. With 0 seeds, no seed appears and the count stays at 0.
        Input.SetButton("ThrowTreeSeed", true);
        Engine.Step(1 / 60f);
        GameObject seed = GameObject.Find("TreeSeed(Clone)");
        Assert.Equal(_left, items.numOfTreeSeeds);
        Assert.Equal(_thrown, seed != null && seed.GetComponent<Rigidbody>().velocity.z > 50);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(0.9f, 12.5f)]
    [InlineData(2f, 0f)]
    public void HPushesTheBodyWithinReachInFront(float _z, float _speed)
    {
        LevelBuilder.Level("None");
        // A 1 x 3 x 1 box of mass 10 is centred 1.5 up. At z 0.9 one H press pushes it to 12.5
        // along +Z. At z 2 it stays still, checked to three decimal places.
        GameObject crate = new GameObject("Crate");
        crate.transform.position = new Vector3(0, 1.5f, _z);
        crate.AddComponent<BoxCollider>().size = new Vector3(1, 3, 1);
        Rigidbody rb = crate.AddComponent<Rigidbody>();
        rb.mass = 10;
        Engine.Run(0.2f);
        Input.SetKey(KeyCode.H, true);
        Engine.Step(1 / 60f);
        Assert.Equal(_speed, rb.velocity.z, 3);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(16f, false, true)]
    [InlineData(0.5f, true, true)]
    [InlineData(0.5f, false, false)]
    public void FastOrForcedPlayerBreaksThePieceInItsPath(float _speed, bool _forced, bool _broken)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        // The player starts at z 9.35 moving along +Z toward Building1_Piece2. Speed 16 breaks the
        // piece. Speed 0.5 breaks it only when isForcingCastForBreakingWalls is set.
        p.localPlayer.transform.position = new Vector3(15, 0, 9.35f);
        p.localPlayer.GetComponent<Player_PreBreakWallsForCol>().isForcingCastForBreakingWalls = _forced;
        p.localPlayer.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, _speed);
        Engine.Run(0.5f);
        Assert.Equal(_broken, GameObject.Find("Building1_Piece2").GetComponent<Envi_BreakBuildingPiece>().isBroken);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void PogoStickOnceEnabledHopsAndSteersUpTo7()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Player_PogoStick pogo = p.localPlayer.GetComponent<Player_PogoStick>();
        Rigidbody rb = p.localPlayer.GetComponent<Rigidbody>();
        // While the pogo component is disabled, holding Forward leaves the body still. Once it is
        // enabled, within 0.3 s the player rises above 0.2 and moves forward at 7 to 8.01 with the
        // pogo sound playing.
        Input.SetButton("Forward", true);
        Engine.Run(0.5f);
        Assert.Equal(0, rb.velocity.magnitude, 3);
        pogo.enabled = true;
        Engine.Run(0.3f);
        Assert.True(p.localPlayer.transform.position.y > 0.2f);
        Assert.InRange(rb.velocity.z, 7f, 8.01f);
        Assert.True(pogo.pogoAudioS.isPlaying);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(false, LevelBuilder.GroundMask, 3.2f, 4.2f, 0.40f)]
    [InlineData(true, LevelBuilder.GroundMask, 6.3f, 7.5f, 0.57f)]
    [InlineData(false, 0, 0f, 0.1f, 0f)]
    public void PogoBouncesHigherWithJumpHeldAndLouderWhenFaster(bool _jump, int _mask, float _min, float _max, float _volume)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Player_PogoStick pogo = p.localPlayer.GetComponent<Player_PogoStick>();
        // A layer mask of 0 matches no layer, so with it no ground is found, nothing bounces and
        // no sound plays.
        pogo.mask = _mask;
        pogo.enabled = true;
        p.localPlayer.transform.position = new Vector3(0, 5, 0);
        Input.SetButton("Jump", _jump);
        // The player drops from y 5 for 1.1 s. Then 72 steps of 1/60 s, 1.2 s in all, record the
        // highest y reached.
        Engine.Run(1.1f);
        float peak = 0;
        for (int i = 0; i < 72; i++)
        {
            Engine.Step(1 / 60f);
            peak = System.Math.Max(peak, p.localPlayer.transform.position.y);
        }
        Assert.InRange(peak, _min, _max);
        // Volume counts only while the sound plays. It is 0.40 without Jump and 0.57 with the
        // higher jump-held bounces.
        Assert.Equal(_volume, pogo.pogoAudioS.isPlaying ? pogo.pogoAudioS.volume : 0, 2);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(true, 1f, -90f, 100f)]
    [InlineData(false, -1f, 90f, -200f)]
    public void MouseAimsWhileRidingWithinClampsAndLeavingRestoresTheHolder(bool _ostrich, float _mouse, float _pitch, float _yaw)
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Player_AimWhileDrivingOrRiding aim = p.localPlayer.GetComponent<Player_AimWhileDrivingOrRiding>();
        Player_RideOstrich ride = p.localPlayer.GetComponent<Player_RideOstrich>();
        PlayerMovement m = p.localPlayer.GetComponent<PlayerMovement>();
        Transform holder = m.WeaponHolder.transform;
        // Riding an ostrich parents the player under a new object. Driving the go-cart only sets
        // the flag and the aim values.
        if (_ostrich)
        {
            p.localPlayer.transform.parent = new GameObject("Ostrich").transform;
            ride.isRidingOstrich = true;
            aim.SetValsForOstrichRide(true);
        }
        else
        {
            p.localPlayer.GetComponent<Player_Vehicle_GoCart>().isDrivingGoCart = true;
            aim.SetValsForDriveGoCart(true);
        }
        aim.enabled = true;
        // After 2 s with both axes at +1, pitch is -90 and yaw 100. With both axes at -1, pitch is
        // 90 and yaw -200.
        Input.SetAxisRaw("Mouse X", _mouse);
        Input.SetAxisRaw("Mouse Y", _mouse);
        Engine.Run(2f);
        Assert.Equal(_pitch, m.v3Rotate.x);
        Assert.Equal(_yaw, m.v3Rotate.y, 1);
        // Pitch -90 gives a forward y of 1, pointing straight up, and pitch 90 gives -1.
        Assert.Equal(-_pitch / 90, m.CameraRotatePivot.forward.y, 3);
        // holder.right.x must equal cos(yaw). For yaw 100 that is about -0.174, and for -200 about
        // -0.940.
        Assert.Equal(System.Math.Cos(_yaw * System.Math.PI / 180), holder.right.x, 3);
        // The ostrich is left through CmdExit and the go-cart by turning its values off. Either
        // way the holder returns to (0, 1.45, 0) with no rotation, yaw is zero and the player has
        // no parent.
        if (_ostrich)
            ride.CmdExit();
        else
            aim.SetValsForDriveGoCart(false);
        Assert.True(holder.localPosition == new Vector3(0, 1.45f, 0));
        Assert.True(holder.localEulerAngles == Vector3.zero);
        Assert.Equal(0, m.v3Rotate.y);
        Assert.False(ride.isRidingOstrich);
        Assert.Null(p.localPlayer.transform.parent);
        // The aim component stays enabled only after leaving the go-cart.
        Assert.Equal(!_ostrich, aim.enabled);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
