/*
 * Exercises timed visual effects, drops, the tower break and player animation helpers. Each test
 * builds a scene through LevelBuilder, advances simulated time with Engine.Run or Engine.Step, and
 * checks state just before and just after each deadline. Spawn copies a prefab to a fixed point
 * and returns one component of it. Near compares vectors within a tolerance, and SceneWithCamera
 * resets the engine and adds an active main camera. Most tests end by requiring Engine.ErrorCount
 * to be zero, so an error logged during the run fails the test even when the state checks pass.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class EffectsTests
{
    /// <summary>
    /// Places the copy at (0, 2, 5) with no rotation. GetComponent returns null when the prefab has
    /// no T, so a wrong type parameter shows up later as a null reference in the test.
    /// </summary>
    static T Spawn<T>(GameObject _prefab) where T : Component
    {
        return Object.Instantiate(_prefab, new Vector3(0, 2, 5), Quaternion.Euler(Vector3.zero)).GetComponent<T>();
    }

    /// <summary>
    /// The 0.01 tolerance absorbs float error from the simulated steps, and the failure message
    /// prints both vectors.
    /// </summary>
    static void Near(Vector3 _expected, Vector3 _actual)
    {
        Assert.True(Vector3.Distance(_expected, _actual) < 0.01f, _expected + " != " + _actual);
    }

    /// <summary>
    /// Reset comes first so nothing from an earlier test is left behind. The camera is activated
    /// before the caller spawns anything.
    /// </summary>
    static GameObject SceneWithCamera()
    {
        Engine.Reset();
        GameObject cam = LevelBuilder.MainCamera();
        LevelBuilder.Activate(cam);
        return cam;
    }

    [Fact]
    public void GrenadeFXMorphsFadesDimsHidesAndIsRemovedAt10s()
    {
        SceneWithCamera();
        Weapon_GrenadeFX fx = Spawn<Weapon_GrenadeFX>(LevelBuilder.GrenadeFXPrefab());
        Transform sphere = fx.explotionSphere.transform;
        // At 0.04 s the sphere's scale must lie in 2..3. At 0.08 s it must be past 3.1, and by
        // then the material alpha and the light intensity have started to drop.
        Engine.Run(0.04f);
        Assert.InRange(sphere.localScale.x, 2f, 3f);
        Engine.Run(0.04f);
        Assert.InRange(sphere.localScale.x, 3.1f, 5f);
        Assert.True(fx.matExplotionSphere.color.a < 0.8f && fx.lightFlash.intensity < 4);
        Assert.True(fx.spriteFlash == null);
        // By 0.25 s both the sphere and the light are off.
        Engine.Run(0.17f);
        Assert.False(fx.explotionSphere.activeSelf || fx.lightFlash.enabled);
        // 0.25 + 9.7 = 9.95 s keeps the object, and the next 0.1 s crosses 10 s. The == null
        // checks rely on Unity's overloaded equality, under which a destroyed component compares
        // equal to null.
        Engine.Run(9.7f);
        Assert.True(fx != null);
        Engine.Run(0.1f);
        Assert.True(fx == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void MeshSlideCorrectionResetsTheMeshEverySecond()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Transform mesh = p.localPlayer.GetComponentInChildren<Player_AnimMeshSlideCorrection>().transform;
        // The offset and yaw are set by hand. They must be untouched at 0.4 s and both reset to
        // zero by 0.6 s.
        mesh.localPosition = new Vector3(0.3f, 0, 0.2f);
        mesh.localEulerAngles = new Vector3(0, 40, 0);
        Engine.Run(0.4f);
        Near(new Vector3(0.3f, 0, 0.2f), mesh.localPosition);
        Engine.Run(0.2f);
        Near(Vector3.zero, mesh.localPosition);
        Near(Vector3.zero, mesh.localEulerAngles);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void OverheadNameTurnsToTheMainCameraEvery2s()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        Transform label = p.otherPlayer.GetComponentInChildren<DebugOverHeadNameDisplay>().transform;
        // Yaw 90 makes forward +X, so the first check shows no turn has happened by 1.3 s. By 1.6
        // s forward must equal the unit vector toward the main camera.
        label.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        Engine.Run(1.3f);
        Near(new Vector3(1, 0, 0), label.forward);
        Engine.Run(0.3f);
        Vector3 toCamera = Camera.main.transform.position - label.position;
        Near(toCamera / toCamera.magnitude, label.forward);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void TowerBreaksAt200DamageAndItsWallsFallAndGoAfter20s()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("None");
        // A second tower is built so that breaking it can be compared with the level's own tower,
        // which must stay intact.
        GameObject second = LevelBuilder.BreakableTower(new Vector3(-25, 0, 10));
        LevelBuilder.Activate(second);
        Engine.Step(0.02f);
        Breakable_Tower tower = second.GetComponent<Breakable_Tower>();
        Rigidbody[] walls = second.GetComponentsInChildren<Rigidbody>();
        // 150 + 49 = 199 stays below the threshold, so the walls remain kinematic and jointed. The
        // single extra point reaches exactly 200 and frees them.
        tower.TowerTakeDamage(150);
        tower.TowerTakeDamage(49);
        Engine.Step(0.02f);
        Assert.All(walls, w => Assert.True(w.isKinematic && w.GetComponent<FixedJoint>() != null));
        tower.TowerTakeDamage(1);
        Engine.Step(0.02f);
        Assert.All(walls, w => Assert.True(!w.isKinematic && w.GetComponent<FixedJoint>() == null));
        Assert.All(p.tower.GetComponentsInChildren<Rigidbody>(), w => Assert.True(w.isKinematic));
        // The walls still exist 19.9 s after the break and are gone by 20.1 s.
        Engine.Run(19.9f);
        Assert.All(walls, w => Assert.True(w != null));
        Engine.Run(0.2f);
        Assert.All(walls, w => Assert.True(w == null));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BiplaneMuzzleFlashShowsOneFlashFacingTheCameraFor004s()
    {
        SceneWithCamera();
        Biplane_MuzzleFlash m = Spawn<Biplane_MuzzleFlash>(LevelBuilder.BiplaneMuzzleFlashPrefab());
        // Assert.Single fails unless exactly one flash is active, and it returns that flash for
        // the scale check.
        GameObject shown = Assert.Single(m.muzzleFlashes, f => f.activeSelf);
        Assert.InRange(shown.transform.localScale.x, 1.8f, 2.3f);
        Near(new Vector3(0, 0, -1), m.spriteFlash.transform.forward);
        // The flash is still present after 0.03 s and gone after 0.05 s, which brackets 0.04 s.
        Engine.Step(0.03f);
        Assert.True(m != null);
        Engine.Step(0.02f);
        Assert.True(m == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void DropsArePickableAfter1_7sAndRemovedAfter20s()
    {
        Engine.Reset();
        GameObject sniperPrefab = LevelBuilder.DropPrefab("Sniper");
        // Timed destruction is cleared on the sniper prefab before spawning, yet the test still
        // expects that copy to be removed at 20 s along with the M4.
        sniperPrefab.GetComponent<DropItem>().isDetroyedAfterSeconds = false;
        DropItem m4 = Spawn<DropItem>(LevelBuilder.DropPrefab("M4"));
        Weapon_Drop_Sniper sniper = Spawn<Weapon_Drop_Sniper>(sniperPrefab);
        // The M4 is not ready at 1.65 s and is ready at 1.75 s, so pickup opens near 1.7 s.
        Engine.Run(1.65f);
        Assert.False(m4.isReadyToPickup);
        Engine.Run(0.1f);
        Assert.True(m4.isReadyToPickup);
        // 1.75 + 18.2 = 19.95 s keeps both drops, and 20.05 s removes both.
        Engine.Run(18.2f);
        Assert.True(m4 != null && sniper != null);
        Engine.Run(0.1f);
        Assert.True(m4 == null && sniper == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void AClientDoesNotRemoveADrop()
    {
        Engine.Reset();
        // With the server flag off, running past the 20 s mark leaves the drop in place.
        NetworkServer.active = false;
        DropItem m4 = Spawn<DropItem>(LevelBuilder.DropPrefab("M4"));
        Engine.Run(21);
        Assert.True(m4 != null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BulletHoleShowsOneHoleWithOrWithoutSoundAndGoesAt25s(bool _playSound)
    {
        Engine.Reset();
        BulletHoles h = Spawn<BulletHoles>(LevelBuilder.BulletHolePrefab(_playSound));
        AudioSource a = h.GetComponent<AudioSource>();
        Assert.Single(h.bulletHolesArray, g => g.activeSelf);
        // Sound counts only when it is playing and its clip name starts with BulletImpact. It must
        // match whether the prefab was built with sound.
        Assert.Equal(_playSound, a.isPlaying && a.clip.name.StartsWith("BulletImpact"));
        // The hole exists at 24.9 s and is gone at 25.1 s.
        Engine.Run(24.9f);
        Assert.True(h != null);
        Engine.Run(0.2f);
        Assert.True(h == null);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void PlayerAnimationSoundsAnimBoolsAndHandIK()
    {
        LevelBuilder.Parts p = LevelBuilder.Level("M4");
        Player_Animation a = p.localPlayer.GetComponentInChildren<Player_Animation>();
        AudioSource jump = a.GetComponentsInChildren<AudioSource>()[1];
        Player_Weapon_M4 m4 = p.localPlayer.GetComponent<Player_Weapon_M4>();
        // Both IK targets are cleared first, so the M4 hand positions checked below can only come
        // from ResetHandIK.
        a.ikTargetLeftHand = a.ikTargetRightHand = null;
        a.ResetHandIK();
        a.playAnim("Walk", true);
        a.PlaySound(0, true);
        Engine.Step(1 / 60f);
        Assert.True(a.anim.GetBool("Walk") && a.audioSource.isPlaying);
        Near(m4.handTargetL.position, a.anim.GetIKPosition(AvatarIKGoal.LeftHand));
        Near(m4.handTargetR.position, a.anim.GetIKPosition(AvatarIKGoal.RightHand));
        Near(a.LookAtTarget.position, a.anim.lookAtPosition);
        // After the player is lifted to y 3, the walking sound must stop within one step.
        p.localPlayer.transform.position = new Vector3(0, 3, 0);
        Engine.Step(1 / 60f);
        Assert.False(a.audioSource.isPlaying);
        // While lifted, sound 0 does not play, but sound 1 does play on the second audio source.
        a.PlaySound(0, true);
        a.PlaySound(1, true);
        Assert.True(jump.isPlaying && !a.audioSource.isPlaying);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData("None")]
    [InlineData("AK")]
    [InlineData("Sniper")]
    public void ResetHandIKTakesTheEquippedItemsHandTargets(string _item)
    {
        // The level equips an M4, but EquipedItem is then overwritten. The expected left target
        // comes from the AK or Sniper component, and it is null for None.
        LevelBuilder.Parts p = LevelBuilder.Level("M4");
        Player_Animation a = p.localPlayer.GetComponentInChildren<Player_Animation>();
        p.localPlayer.GetComponent<Player_PickupItems>().EquipedItem = _item;
        a.ResetHandIK();
        Transform left = _item == "AK" ? p.localPlayer.GetComponent<Player_Weapon_AK>().handTargetL
            : _item == "Sniper" ? p.localPlayer.GetComponent<Player_Weapon_Sniper>().handTargetL : null;
        Assert.Same(left, a.ikTargetLeftHand);
    }
}
