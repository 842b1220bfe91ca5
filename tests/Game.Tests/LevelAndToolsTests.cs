/*
 * Tests dev-mode shortcuts, net-id debug labels, LAN discovery, lobby level loading and the CTF
 * score command on a level built by LevelBuilder. Press holds a key for one 1/60 s step and then
 * releases it, so each shortcut fires on a single frame. Several tests search Engine.Log, a list
 * of logged entries, for exact text. Every test ends by requiring Engine.ErrorCount to be zero.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class LevelAndToolsTests
{
    static void Press(KeyCode _key)
    {
        Input.SetKey(_key, true);
        Engine.Step(1 / 60f);
        // Releasing the key after the step means a later Press starts from a released key.
        Input.SetKey(_key, false);
    }

    [Fact]
    public void DevTeleportSpawnsWeaponsBiplaneOstrichAndParaCrate()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        Transform player = p.localPlayer.transform;
        // The drops are expected exactly one unit ahead of the player, at its position plus
        // forward.
        Vector3 front = player.position + player.forward;

        Press(KeyCode.F3);
        DropItem[] drops = Object.FindObjectsOfType<DropItem>();
        // Names are sorted before comparing, so the order of spawning does not matter.
        Assert.Equal(new[] { "DropAK(Clone)", "DropBazooka(Clone)", "DropGrenade(Clone)", "DropM4(Clone)", "DropSniper(Clone)" },
            drops.Select(d => d.name).OrderBy(n => n));
        Assert.All(drops, d => Assert.True(d.transform.position == front));

        Press(KeyCode.F4);
        Biplane plane = Object.FindObjectOfType<Biplane>();
        // F4 moves the player to the biplane's pilot position. A nonzero netId shows the plane
        // went through network spawning.
        Assert.True(player.position == plane.pilotPos.position);
        Assert.NotEqual(0u, plane.GetComponent<NetworkIdentity>().netId);

        Press(KeyCode.F5);
        Assert.True(player.position == Object.FindObjectOfType<Animal_Ostrich>().playterAttachTrans.position);

        Press(KeyCode.F6);
        // F6 must create exactly one parachute item.
        Assert.Single(Object.FindObjectsOfType<Item_Parachute>());
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(4, null, 70)]
    [InlineData(4, "Crouch", 35)]
    [InlineData(4, "Run", 140)]
    [InlineData(3, null, -10)]
    [InlineData(3, "Crouch", -35)]
    [InlineData(3, "Run", -140)]
    public void DevTeleportFliesAtItsSpeeds(int _mouseButton, string _modifier, float _speed)
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        float z = p.localPlayer.transform.position.z;
        if (_modifier != null)
            Input.SetButton(_modifier, true);
        // Mouse button 4 flies forward at 70, which Crouch halves to 35 and Run doubles to 140.
        // Button 3 flies backward at 10 plain, 35 with Crouch and 140 with Run.
        Input.SetMouseButton(_mouseButton, true);
        Engine.Step(0.01f);

        // The expected move is speed times 0.01 s, so 140 gives 1.4 units along z.
        Assert.Equal(_speed * 0.01f, p.localPlayer.transform.position.z - z, 3);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void DevTeleportDoesNothingOffDevMode()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        p.settings.GetComponent<_LevelSettingsToPlayer>().isDevMode = false;
        Vector3 start = p.localPlayer.transform.position;

        // Mouse button 4 is held as well, so the check also covers flight with dev mode off.
        Input.SetMouseButton(4, true);
        foreach (KeyCode key in new[] { KeyCode.F3, KeyCode.F4, KeyCode.F5, KeyCode.F6 })
            Press(key);

        Assert.True(p.localPlayer.transform.position == start);
        Assert.Empty(Object.FindObjectsOfType<DropItem>());
        Assert.Null(Object.FindObjectOfType<Biplane>());
        Assert.Null(Object.FindObjectOfType<Animal_Ostrich>());
        Assert.Empty(Object.FindObjectsOfType<Item_Parachute>());
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void NetIdLabelsToggleWithF7()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        // Counted before F7, so there must be one label per network identity.
        int ids = Object.FindObjectsOfType<NetworkIdentity>().Length;

        Press(KeyCode.F7);
        GameObject[] labels = GameObject.FindGameObjectsWithTag("Debug");
        Assert.Equal(ids, labels.Length);
        Assert.Contains(labels, l => l.transform.parent == p.localPlayer.transform && l.GetComponentInChildren<Text>().text == "Player1");
        // Assert.Contains looks for a log entry equal to this text, with the count appended.
        Assert.Contains("Number of Net IDs in scene :" + ids, Engine.Log);

        Press(KeyCode.F7);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Debug"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void LanDiscoveryFindsTheServerThroughTheGroup()
    {
        LevelBuilder.Level();
        Press(KeyCode.P);
        Press(KeyCode.O);
        System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        // This loop waits in real time. It presses P every 10 ms for up to 5 s until an entry
        // equal to "5000" is logged.
        while (!Engine.Log.Contains("5000") && watch.ElapsedMilliseconds < 5000)
        {
            System.Threading.Thread.Sleep(10);
            Press(KeyCode.P);
        }

        // The address is expected in the entry just before the port. Checking port > 0 keeps the
        // port - 1 index valid.
        int port = Engine.Log.IndexOf("5000");
        Assert.True(port > 0);
        Assert.Equal("127.0.0.1", Engine.Log[port - 1]);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(3, 1, true, "Level1_Town_CTF")]
    [InlineData(4, 1, true, "")]
    [InlineData(6, 2, true, "Level1_Town_CTF")]
    [InlineData(2, 2, false, "")]
    public void PlayersNeededOnThePad(int _players, int _onPad, bool _server, string _scene)
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        NetworkServer.active = _server;
        GameObject lobby = LevelBuilder.Lobby(new Vector3(0, 0, 20));
        for (int i = 0; i < _players; i++)
        {
            // Players beyond the two from the level get teams that alternate through 1 + i % 2, so
            // Player3 is team 1 and Player4 team 2.
            GameObject player = i == 0 ? p.localPlayer : i == 1 ? p.otherPlayer : LevelBuilder.Player("Player" + (i + 1), 1 + i % 2, false, Vector3.zero);
            // The first _onPad players stand at x = i - 0.5 on the lobby at z 20. The others stand
            // 3 * i away along x.
            player.transform.position = i < _onPad ? new Vector3(i - 0.5f, 0, 20) : new Vector3(3 * i, 0, 0);
            LevelBuilder.Activate(player);
        }
        LevelBuilder.Activate(lobby);
        Engine.Run(0.5f);

        // On the server, 1 of 3 and 2 of 6 on the pad load Level1_Town_CTF, while 1 of 4 loads
        // nothing. Off the server nothing loads and Lobby_LevelLoader is disabled.
        Assert.Equal(_scene, NetworkManager.networkSceneName);
        // clientsNotReady is set exactly when a scene was chosen.
        Assert.Equal(_scene != "", NetworkServer.clientsNotReady);
        Assert.Equal(_server, lobby.GetComponent<Lobby_LevelLoader>().enabled);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(false, "")]
    [InlineData(true, "Level0_Lobby")]
    public void PlayerConnectionMismatchReloadsLobby(bool _connectionWithoutPlayer, string _scene)
    {
        LevelBuilder.Level();
        if (_connectionWithoutPlayer)
            ClientScene.AddPlayer(0);
        LevelBuilder.Activate(LevelBuilder.Lobby(new Vector3(50, 0, 50)));
        // At 29.9 s nothing has loaded. By 30.1 s the lobby reloads, but only in the mismatch
        // case.
        Engine.Run(29.9f, 0.1f);
        Assert.Equal("", NetworkManager.networkSceneName);

        Engine.Run(0.2f, 0.1f);
        Assert.Equal(_scene, NetworkManager.networkSceneName);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void CTFScoreCommandAddsPointsToATeam()
    {
        LevelBuilder.Parts p = LevelBuilder.Level();
        Player_CTF_ScoreChange score = p.localPlayer.GetComponent<Player_CTF_ScoreChange>();
        // Team 1 gets 3 + 2 = 5 and team 2 gets 1. The totals are read from the GAMEMODE object,
        // not from the player.
        score.CmdCTF_ScoreChange(1, 3);
        score.CmdCTF_ScoreChange(2, 1);
        score.CmdCTF_ScoreChange(1, 2);

        GAMEMODE mode = p.gameMode.GetComponent<GAMEMODE>();
        Assert.Equal(5, mode.team1Score);
        Assert.Equal(1, mode.team2Score);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
