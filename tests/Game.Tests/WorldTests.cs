/*
 * Drives a simulated scene through Engine and LevelBuilder to check world damage: breakable
 * building pieces, trees, biplane parts and health, crashes and the parachute. Each test builds a
 * fresh scene, either with LevelBuilder.Level or with Engine.Reset plus explicit parts passed to
 * Activate. It then advances time with Engine.Step for single frames or Engine.Run for longer
 * spans, and asserts on component state and on whether objects still exist. Several tests set
 * NetworkServer.active to compare server and client outcomes, and most end by requiring
 * Engine.ErrorCount to be zero.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Resets the engine and spawns a biplane 0.1 above the origin plus _height, activated together
    /// with a ground it rests or drops onto; for example, _height 0.5 spawns it at y 0.6.
    /// </summary>
    static GameObject BiplaneOnGround(float _height)
    {
        Engine.Reset();
        GameObject plane = LevelBuilder.Biplane(new Vector3(0, 0.1f + _height, 0));
        LevelBuilder.Activate(LevelBuilder.Ground(), plane);
        return plane;
    }

    [Fact]
    public void BrokenDoorShrinksFallsCountsSoundsAndIsRemovedAfter5s()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        Environment_BuildingBreakable building = p.building.GetComponent<Environment_BuildingBreakable>();
        GameObject door = GameObject.Find("Building1_Door");
        door.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(75);
        // One step lets the break take effect before the checks on scale, physics, sound and tag.
        Engine.Step(0.02f);

        // A damage of 75 is exactly the break point checked in the next test, and a broken piece
        // is expected to keep 0.91 of its height, lose its hinge and be untagged.
        Assert.Equal(0.91f, door.transform.localScale.y, 3);
        Assert.False(door.GetComponent<Rigidbody>().isKinematic);
        Assert.True(door.GetComponent<HingeJoint>() == null);
        Assert.Equal(1, building.brokenPiecesCount);
        Assert.True(building.audioSource.isPlaying);
        Assert.Contains(building.audioSource.clip, building.breakAndImpactSounds);
        Assert.Equal("Untagged", door.tag);
        GameObject fx = GameObject.Find("BreakFX(Clone)");
        Assert.True(fx != null);
        // After five seconds both the door and its break effect must be destroyed; Unity's
        // overloaded == reports destroyed objects as null.
        Engine.Run(5f);
        Assert.True(door == null && fx == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void PieceBreaksOnceWhen75DamageIsReached()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        GameObject piece = GameObject.Find("Building1_Piece1");
        Envi_BreakBuildingPiece script = piece.GetComponent<Envi_BreakBuildingPiece>();
        // 74 stays below the threshold and the extra 1 reaches 75; the later 100 must not break it
        // again, so the scale stays 0.91 rather than shrinking twice and the count stays 1.
        script.DamagePiece(74);
        Assert.False(script.isBroken);
        script.DamagePiece(1);
        Assert.True(script.isBroken);
        script.DamagePiece(100);

        Assert.Equal(0.91f, piece.transform.localScale.x, 3);
        Assert.Equal(1, p.building.GetComponent<Environment_BuildingBreakable>().brokenPiecesCount);
    }

    /// <summary>
    /// A 100 kg rock is expected to break the piece at 6.5 units per second but not at 6, and only
    /// while the server is active; these cases bracket the 4000 impact threshold named by the test.
    /// </summary>
    [Theory]
    [InlineData(6.5f, true, true)]
    [InlineData(6f, true, false)]
    [InlineData(6.5f, false, false)]
    public void ImpactOver4000OnTheServerBreaksPiece(float _speed, bool _server, bool _breaks)
    {
        Engine.Reset();
        GameObject building = LevelBuilder.Building("B", new Vector3(0, 0, 10));
        LevelBuilder.Activate(LevelBuilder.Ground(), building);
        // One step before the rock exists lets the building settle on the ground.
        Engine.Step(0.02f);
        NetworkServer.active = _server;
        GameObject rock = new GameObject("Rock");
        // The rock starts one unit short of the building at z 10 and moves along +z, so it strikes
        // the wall within the 0.3 s run.
        rock.transform.position = new Vector3(0, 1.5f, 9);
        rock.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        Rigidbody rb = rock.AddComponent<Rigidbody>();
        rb.mass = 100;
        rb.velocity = new Vector3(0, 0, _speed);
        Engine.Run(0.3f);

        Assert.Equal(_breaks, GameObject.Find("B_Piece5").GetComponent<Envi_BreakBuildingPiece>().isBroken);
        Assert.Equal(_breaks ? 1 : 0, building.GetComponent<Environment_BuildingBreakable>().brokenPiecesCount);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ShotTreeFallsOnceWhenHealth100IsGone()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        Player_Shoot_secondAttempt shoot = p.localPlayer.GetComponent<Player_Shoot_secondAttempt>();
        Rigidbody rb = p.tree.GetComponent<Rigidbody>();
        // 99 leaves the tree kinematic, the next 1 uses up its 100 health and fells it, and a
        // further 50 must not restart the fall, shown by the angular velocity staying unchanged.
        shoot.CmdDamageTree("Tree1", 99);
        Assert.True(rb.isKinematic);
        shoot.CmdDamageTree("Tree1", 1);
        Vector3 spin = rb.angularVelocity;
        shoot.CmdDamageTree("Tree1", 50);

        Assert.False(rb.isKinematic);
        Assert.True(spin.magnitude > 0);
        Assert.True(spin == rb.angularVelocity);
        Engine.Run(0.5f);
        // After half a second the tree's up axis must have tipped so its vertical component is
        // below 0.8.
        Assert.True(p.tree.transform.up.y < 0.8f);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ShotBiplaneLosesHealthAndBreaksOffPartAtZero()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        GameObject plane = LevelBuilder.Biplane(new Vector3(0, 0.1f, 30));
        LevelBuilder.Activate(plane);
        Biplane b = plane.GetComponent<Biplane>();
        Player_Shoot_secondAttempt shoot = p.localPlayer.GetComponent<Player_Shoot_secondAttempt>();
        // A 60 hit takes 60 from both the 1000 plane total and the 100 rudder health, giving 940
        // and 40; the next 40 brings the rudder to zero and removes it, leaves the total at 900
        // and keeps the neighbouring tail flap.
        shoot.CmdTellServerBiplaneWasShot("Biplane_TailRudder", 60);
        Assert.Equal(940, b.BiplaneHealth);
        Assert.Equal(40, b.health_TailRudder);
        Assert.True(GameObject.Find("Biplane_TailRudder") != null);
        shoot.CmdTellServerBiplaneWasShot("Biplane_TailRudder", 40);

        Assert.Equal(900, b.BiplaneHealth);
        Assert.True(GameObject.Find("Biplane_TailRudder") == null);
        Assert.True(GameObject.Find("Biplane_TailFlapL") != null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void MidSupportBarsShareTopMidHealthAndBreakOffWithIt()
    {
        GameObject plane = BiplaneOnGround(0);
        Engine.Step(0.02f);
        // Damage to the support bars is counted against the top-mid wing health, so 60 here plus
        // 40 on the wing reach zero and remove both objects while the fuselage remains.
        GameObject.Find("Biplane_WingMidSupportBars").GetComponent<Biplane_DamagePart>().BiplanePartTakeDamage(60);
        GameObject.Find("Biplane_WingTopMid").GetComponent<Biplane_DamagePart>().BiplanePartTakeDamage(40);

        Assert.Equal(0, plane.GetComponent<Biplane>().health_WingTopMid);
        Assert.True(GameObject.Find("Biplane_WingMidSupportBars") == null);
        Assert.True(GameObject.Find("Biplane_WingTopMid") == null);
        Assert.True(GameObject.Find("Biplane_Fuselage") != null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PlaneWreckedAtZeroHealthIsRemovedByTheServer(bool _server)
    {
        GameObject plane = BiplaneOnGround(0);
        Engine.Step(0.02f);
        NetworkServer.active = _server;
        // 900 alone leaves the plane above zero out of 1000 and logs nothing; the further 100 on
        // the rudder reaches zero and must log exactly one wrecked message on both sides, while
        // only the server destroys the plane.
        GameObject.Find("Biplane_Fuselage").GetComponent<Biplane_DamagePart>().BiplanePartTakeDamage(900);
        Assert.DoesNotContain(Engine.Log, l => l.Contains("wrecked"));
        GameObject.Find("Biplane_TailRudder").GetComponent<Biplane_DamagePart>().BiplanePartTakeDamage(100);
        Engine.Step(0.02f);

        Assert.Single(Engine.Log, l => l.Contains("wrecked"));
        Assert.Equal(_server, plane == null);
    }

    [Fact]
    public void PlaneFlownIntoTheBuildingIsWreckedAndLeavesItsPilotAndCamera()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        p.localPlayer.transform.position = new Vector3(15, 0, -15.5f);
        Engine.Step(1 / 60f);
        // Holding F4 for one frame is expected to produce a Biplane, and one frame later the
        // player must sit at its pilot position as a child of the plane.
        Input.SetKey(KeyCode.F4, true);
        Engine.Step(1 / 60f);
        Input.SetKey(KeyCode.F4, false);
        Biplane plane = Object.FindObjectOfType<Biplane>();
        Engine.Step(1 / 60f);
        Assert.True((p.localPlayer.transform.position - plane.pilotPos.position).magnitude < 0.01f);
        Assert.Same(plane.transform, p.localPlayer.transform.parent);

        // Within 2.5 s the plane must hit the building and be destroyed, unparenting the player
        // and keeping a main camera; the further 4 s check that nothing errors afterwards.
        Engine.Run(2.5f);
        Assert.True(plane == null);
        Assert.True(p.building.GetComponent<Environment_BuildingBreakable>().brokenPiecesCount > 0);
        Assert.True(p.localPlayer != null && p.localPlayer.transform.parent == null);
        Assert.True(Camera.main != null);
        Engine.Run(4f);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BulletThroughTheRudderDamagesOnlyTheRudder()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject plane = LevelBuilder.Biplane(new Vector3(0, 0.1f, 30));
        LevelBuilder.Activate(plane);
        Engine.Step(1 / 60f);
        Vector3 rudder = GameObject.Find("Biplane_TailRudder").transform.position;
        GameObject bullet = p.localPlayer.GetComponent<Player_Weapon_M4>().bulletPrefab;
        // The bullet is spawned 3 units to the -x side of the rudder and aimed along +x, so its
        // path crosses the rudder.
        Object.Instantiate(bullet, rudder - new Vector3(3, 0, 0), Quaternion.LookRotation(new Vector3(1, 0, 0))).SetActive(true);
        Engine.Run(0.2f);

        Biplane b = plane.GetComponent<Biplane>();
        // Whatever the bullet dealt, the drop in total health must equal the drop in rudder
        // health, so no other part was hit.
        Assert.Equal(1000 - b.BiplaneHealth, 100 - b.health_TailRudder);
        Assert.True(b.health_TailRudder < 100);
        Assert.Equal(0, Engine.ErrorCount);
    }

    /// <summary>
    /// A drop from 0.5 above the normal spawn is expected to damage the plane on the server; a 0.3
    /// drop or a client run must leave health at 1000.
    /// </summary>
    [Theory]
    [InlineData(0.5f, true, true)]
    [InlineData(0.3f, true, false)]
    [InlineData(0.5f, false, false)]
    public void HardCrashOnTheServerDamagesPlane(float _height, bool _server, bool _damaged)
    {
        GameObject plane = BiplaneOnGround(_height);
        NetworkServer.active = _server;
        Engine.Run(1f);

        Assert.Equal(_damaged, plane.GetComponent<Biplane>().BiplaneHealth < 1000);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void WallSmasherBreaksPiecesAndFellsTrees()
    {
        GameObject plane = BiplaneOnGround(0);
        GameObject building = LevelBuilder.Building("B", new Vector3(0, 0, 6));
        GameObject tree = LevelBuilder.Tree("T", new Vector3(-2.5f, 0, 6));
        LevelBuilder.Activate(building, tree);
        // The plane is pushed at 10 per second toward the building 6 units ahead and the tree 2.5
        // to its left, and within half a second it must break 10 pieces and fell the tree.
        plane.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        Engine.Run(0.5f);

        Assert.Equal(10, building.GetComponent<Environment_BuildingBreakable>().brokenPiecesCount);
        Assert.True(tree.GetComponent<Environment_Tree>().isFallen);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ParachuteOpensUnfoldsAndIsRemoved10sAfterDestroyChute()
    {
        Engine.Reset();
        GameObject chute = LevelBuilder.Parachute(new Vector3(0, 50, 0));
        LevelBuilder.Activate(chute);
        Engine.Step(0.02f);
        Item_Parachute c = chute.GetComponent<Item_Parachute>();
        // Drag is expected to fall from the canopy centre outward: 8, then 7 and 6 on the rings,
        // then 2 on the straps.
        Assert.Equal(new[] { 8f, 7f, 6f, 2f }, new[] { c.rbCenter.drag, c.rbRing1[1].drag, c.rbRing2[1].drag, c.rbStraps[1].drag });
        c.OpenChute();
        Assert.False(c.packBeforeOpened.GetComponent<MeshRenderer>().enabled);
        Assert.True(c.packOpened.activeInHierarchy && c.packOpened.transform.parent == null);
        Engine.Run(1f);
        // After a second of unfolding, the first blend shape weight must have reached zero or
        // below.
        Assert.True(c.ChuteMorph.GetBlendShapeWeight(0) <= 0);
        c.DestroyChute();
        // The chute must still exist 9.9 s after DestroyChute and be gone by 10.1 s, bracketing a
        // 10 s removal delay.
        Engine.Run(9.9f);
        Assert.True(chute != null);
        Engine.Run(0.2f);

        Assert.True(chute == null);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
