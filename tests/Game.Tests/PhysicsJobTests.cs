/*
 * Tests physics-driven effects over simulated time: visual bullets and their tracers, a player
 * riding a plane's wing, a level boundary, spent shells and impact fragments. Each test builds a
 * scene with LevelBuilder, advances it with Engine.Run or Engine.Step, then checks positions,
 * parents, Rigidbody state and whether objects still exist. Floor and Spawn are the shared setup
 * for the shell and fragment tests.
 */
using UnityEngine;
using Xunit;

public class PhysicsJobTests
{
    static GameObject Spawn(GameObject _prefab, Vector3 _position, Vector3 _forward)
    {
        return Object.Instantiate(_prefab, _position, Quaternion.LookRotation(_forward));
    }

    /// <summary>
    /// Engine.Reset runs before the ground is built, and the tag is set before Activate. The tag
    /// decides whether a shell or fragment lands on something it may stick to.
    /// </summary>
    static GameObject Floor(string _tag)
    {
        Engine.Reset();
        GameObject ground = LevelBuilder.Ground();
        ground.tag = _tag;
        LevelBuilder.Activate(ground);
        return ground;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void VisualBulletStopsAtTheWallAndGoesWithItsTracerOrPastItsRange(bool _biplane)
    {
        Engine.Reset();
        LevelBuilder.Activate(LevelBuilder.BreakableTower(new Vector3(0, 0, 40)));
        GameObject prefab = _biplane ? LevelBuilder.BiplaneBulletFXPrefab() : LevelBuilder.VisualBulletPrefab();
        GameObject hitting = Spawn(prefab, new Vector3(0, 2, 0), new Vector3(0, 0, 1));
        // Both bullets start at the same point. The first flies +z into the tower at z 40, and the
        // second flies -z where nothing stands, so only its range can end it.
        GameObject missing = Spawn(prefab, new Vector3(0, 2, 0), new Vector3(0, 0, -1));
        Engine.Run(0.18f);
        Assert.Equal(38.35f, hitting.transform.position.z, 2);
        Engine.Run(0.1f);
        // Unity's == treats a destroyed object as null, so the bullet must be gone 0.28 s after
        // spawning.
        Assert.True(hitting == null);
        Engine.Run(1.2f);
        // The missing bullet must still exist at 1.48 s (0.18 + 0.1 + 1.2) and be gone, tracer
        // included, by 2.98 s.
        Assert.True(missing != null);
        Engine.Run(1.5f);
        Assert.True(missing == null && GameObject.Find("BulletTracer") == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void PlayerOnTheWingMovesWithThePlaneUntilItLeaves()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        GameObject plane = LevelBuilder.Biplane(new Vector3(0, 0, -20));
        LevelBuilder.Activate(plane);
        Transform rider = p.otherPlayer.transform;
        rider.position = new Vector3(2.5f, 2.3f, -20);
        Engine.Run(0.5f);
        Assert.Same(plane.transform, rider.parent);
        // No step runs here: a child transform follows its parent at once, so moving the plane 4 m
        // takes the rider from x 2.5 to 6.5.
        plane.transform.position += new Vector3(4, 0, 0);
        Assert.Equal(6.5f, rider.position.x, 2);
        rider.position = new Vector3(10, 0, 0);
        Engine.Run(0.1f);
        Assert.Null(rider.parent);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void LevelBoundaryPushesAnEnteringPlayerBackBy10Once()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        LevelBuilder.Equip(p.otherPlayer, "AK");
        LevelBuilder.Activate(LevelBuilder.LevelBoundary(new Vector3(0, 0, 8), new Vector3(0, 0, -1)));
        // One step runs with the boundary active before the player is moved, so the next step sees
        // the player enter at z 8.
        Engine.Step(1 / 60f);
        p.otherPlayer.transform.position = new Vector3(0, 0, 8);
        Engine.Step(1 / 60f);
        Assert.Equal(-10, p.otherPlayer.GetComponent<Rigidbody>().velocity.z, 0);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ShellBouncesOnceSticksAtRestAndGoesAt25s()
    {
        GameObject ground = Floor("Terrain");
        GameObject shell = Spawn(LevelBuilder.ShellPrefab(), new Vector3(0, 1, 0), new Vector3(1, 0, 0));
        Rigidbody rb = shell.GetComponent<Rigidbody>();
        int bounces = 0;
        // vy holds the previous step's vertical speed, so a bounce counts only on the step where
        // the speed rises past 0.5. The loop stops once Time.time reaches 3.
        for (float vy = 0; Time.time < 3; vy = rb.velocity.y)
        {
            Engine.Step(1 / 60f);
            bounces += rb.velocity.y > 0.5f && vy <= 0.5f ? 1 : 0;
        }
        Assert.Equal(1, bounces);
        Assert.True(shell.transform.parent == ground.transform && rb.isKinematic && shell.GetComponent<AudioSource>().isPlaying);
        // From about 3 s, running 9 reaches about 12 s with the shell still active, and 13 more
        // reaches about 25 s, where it must be destroyed.
        Engine.Run(9);
        Assert.True(shell.activeSelf);
        Engine.Run(13);
        Assert.True(shell == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData("Player")]
    [InlineData("PlayerHitboxes")]
    [InlineData("Weapon")]
    public void ShellOnAPlayerOrWeaponStaysLooseAndIsHiddenAt10s(string _tag)
    {
        Floor(_tag);
        GameObject shell = Spawn(LevelBuilder.ShellPrefab(), new Vector3(0, 1, 0), new Vector3(1, 0, 0));
        Engine.Run(9.9f);
        Assert.True(shell.transform.parent == null && shell.activeSelf);
        Engine.Run(0.3f);
        Assert.False(shell.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FragmentIsFlungSoundsSticksAtRestAndGoesAt25s(bool _biplane)
    {
        GameObject ground = Floor("Terrain");
        GameObject prefab = _biplane ? LevelBuilder.BiplaneImpactFragmentPrefab() : LevelBuilder.ImpactFragmentPrefab();
        GameObject fragment = Spawn(prefab, new Vector3(0, 1, 0), new Vector3(1, 1, 0));
        Rigidbody rb = fragment.GetComponent<Rigidbody>();
        // This is checked before any step, so the fragment must get this speed at instantiation.
        Assert.True(rb.velocity.magnitude > 3);
        Engine.Run(4);
        Assert.True(fragment.transform.parent == ground.transform && rb.isKinematic && fragment.GetComponent<AudioSource>().isPlaying);
        // At 24.9 s in total the fragment must be present, and at 25.1 s it must be destroyed.
        Engine.Run(20.9f);
        Assert.True(fragment != null);
        Engine.Run(0.2f);
        Assert.True(fragment == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData("Player")]
    [InlineData("PlayerHitboxes")]
    [InlineData("Weapon")]
    [InlineData("Vehicle")]
    public void FragmentDoesNotStickToPlayersWeaponsOrVehicles(string _tag)
    {
        Floor(_tag);
        GameObject fragment = Spawn(LevelBuilder.ImpactFragmentPrefab(), new Vector3(0, 1, 0), new Vector3(1, 1, 0));
        Engine.Run(4);
        Assert.True(fragment.transform.parent == null && !fragment.GetComponent<Rigidbody>().isKinematic);
    }
}
