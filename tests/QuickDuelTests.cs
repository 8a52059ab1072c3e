/*
 * Plays from the first scene to a quick duel using raw screen coordinates and checks the AI's
 * starting orcs against the chosen difficulty. It then gives up to reach the defeat screen and
 * returns to the main menu. After the scene loads, the test overwrites the orc counts of the
 * scene's two InitialSettings components. The expected count therefore comes from known ends
 * rather than the map's own values.
 */
using UnityEngine;
using Xunit;

public class QuickDuelTests
{
    [Fact]
    public void AFinishedCampaignOpensQuickDuelsWhoseAIFollowsTheChosenDifficulty()
    {
        var player = new Player();
        player.LoadScene(Player.FirstScene);
        player.Wait(8f);
        // Set after the splash wait and before the Order tap at 200 240, so the main menu shows
        // quick duel unlocked.
        player.Game.SharedState.FinishedOrderCampaign = true;
        player.Do("tap 200 240");
        player.Wait(3f);
        Assert.Equal("MainMenuOrder", player.StageName);

        player.Do("tap 615 190");   // quick duel
        player.Wait(3f);
        Assert.Equal("MapSelectOrder", player.StageName);
        player.Do("tap 730 414");   // forward
        player.Wait(3f);
        Assert.Equal("DifficultySelectOrder", player.StageName);
        player.Do("tap 511 189");   // the fourth difficulty: 3/9
        player.Wait(1f);
        player.Do("tap 710 414");   // play
        // Play starts loading the map. Frames run until the scene changes, capped at 300, so a
        // stalled load fails the assert below instead of hanging.
        for (int i = 0; i < 300 && player.SceneName == "MainMenuOrder"; i++)
            player.Frame();
        Assert.Equal("QuickDuelOrderMap1", player.SceneName);

        // The map's easiest and hardest settings give the AI (Chaos) no orcs and nine orcs.
        InitialSettings[] settings = GameObject.Find("InitialSettings").GetComponents<InitialSettings>();
        settings[0].m_nOrcs = 0;
        settings[1].m_nOrcs = 9;
        player.Wait(3f);
        var battle = (Battle)player.Game.StageManager.StageCurrent;
        LevelObjSoul chaosCamp = player.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp).Soul;
        Assert.Equal(3f / 9f, player.Game.SharedState.Difficulty, 4);
        // Orcs are counted in both lists so the total does not depend on how many began spawning
        // during the wait. With ends of 0 and 9, the sum is 0 + 9 × 3/9 = 3.
        Assert.Equal(3, chaosCamp.AllWarriorsWaiting.GetCount(EWarrior.Orc) + chaosCamp.AllWarriorsSpawning.GetCount(EWarrior.Orc));
        Assert.True(battle.GetHitStrength(ESide.Chaos) < battle.GetHitStrength(ESide.Order));

        player.Do("tap 710 408");   // play behind the loading panel
        player.Wait(2f);
        player.Do("key Escape");    // pause
        player.Wait(2f);
        player.Do("tap 400 170");   // give up
        player.Wait(3f);
        Assert.Equal("EndGameOrder", player.StageName);
        Assert.Contains("Defeat", player.ScreenText());
        player.Do("tap 70 414");    // main menu
        player.Wait(3f);
        Assert.Equal("MainMenuOrder", player.StageName);
    }
}
