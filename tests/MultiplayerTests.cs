using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
    private static readonly HttpClient ms_client = new HttpClient();
    private string m_strServer;
    private int m_nNextId;

    /// <summary>Posts as the other player (Chaos), as NetworkManager does, and keeps the next id.</summary>
    private string Post(string strMsg)
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "ff", m_nNextId.ToString() }, { "msg", strMsg } });
        string reply = ms_client.PostAsync(m_strServer, form).Result.Content.ReadAsStringAsync().Result;
        m_nNextId = int.Parse(reply.Split('|')[1]);
        return reply;
    }

    /// <summary>Plays frames, letting the posts come back, until the condition holds or 5 s pass.</summary>
    private static void PlayUntil(Player player, Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < 5000)
        {
            player.Frame();
            Thread.Sleep(2);
        }
    }

    [Fact]
    public void ABattleRunsInLockstepWithTheOtherPlayersCommandsAndStopsOnALateOne()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs/GameServer/bin/Debug/net10.0/GameServer.dll")))
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        Process server = null;
        try
        {
            m_strServer = "http://127.0.0.1:" + port + "/eq_player.php";
            Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1:" + port);

            var player = new Player();
            player.LoadScene(Player.FirstScene);
            player.Frame();
            SharedState state = player.Game.SharedState;
            state.Side = ESide.Order;
            state.MapNumber = 2;
            state.GameType = EGameType.Multiplayer;
            state.NextStageName = "GameplayOrder";
            player.LoadScene("StoryOrderMap2");
            player.Wait(1f);
            // The server comes up late: the posts that failed until then are sent again.
            server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(dir, "stubs/GameServer/bin/Debug/net10.0/GameServer.dll") + " " + port) { RedirectStandardOutput = true });
            server.StandardOutput.ReadLine();   // listening
            var battle = (Battle)player.Game.StageManager.StageCurrent;
            NetworkManager network = battle.NetworkManager;
            Assert.Equal(0, network.CurrentFrame);      // alone, it waits
            Assert.Contains("Loading...", player.ScreenText());

            // The other player joins and may run to frame 60: the game plays up to there and waits.
            Post("0-NewChaos.60-ChaosFrame");
            PlayUntil(player, () => network.CurrentFrame >= 60);
            player.Wait(1f);
            Assert.InRange(network.CurrentFrame, 60, 61);
            Assert.DoesNotContain("Loading...", player.ScreenText());
            Assert.False(battle.ShouldSpawnWarriors(ESide.Chaos));

            // Chaos attacks at frame 80.
            Post("80-ChaosAttack.400-ChaosFrame");
            PlayUntil(player, () => network.CurrentFrame >= 75);
            Assert.InRange(network.CurrentFrame, 75, 79);
            Assert.False(battle.ShouldSpawnWarriors(ESide.Chaos));
            PlayUntil(player, () => network.CurrentFrame >= 80);
            Assert.True(battle.ShouldSpawnWarriors(ESide.Chaos));

            // The player's own attack (the combat button) goes through the server and runs some
            // hundred frames later.
            player.Do("tap 400 42");
            int nTapped = network.CurrentFrame;
            Assert.False(battle.ShouldSpawnWarriors(ESide.Order));
            PlayUntil(player, () => battle.ShouldSpawnWarriors(ESide.Order));
            Assert.InRange(network.CurrentFrame, nTapped + 90, nTapped + 110);

            // A command for a frame already played stops the game for good.
            Post("10-ChaosDefend.1000-ChaosFrame");
            PlayUntil(player, () => !network.CanPlay());
            int nStopped = network.CurrentFrame;
            player.Wait(1f);
            Assert.False(network.CanPlay());
            Assert.Equal(nStopped, network.CurrentFrame);
            Assert.True(battle.ShouldSpawnWarriors(ESide.Chaos));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_HOST", null);
            server?.Kill();
            server?.WaitForExit();
        }
    }
}
