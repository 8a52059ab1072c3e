/*
 * Plays the first scene for eight seconds and checks that ChooseSide is both scene and stage, with
 * the Order button shown.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void TheFirstSceneLeadsThroughTheSplashesToChooseSide()
    {
        var player = new Player();
        player.LoadScene(Player.FirstScene);
        player.Wait(8f);
        Assert.Equal("ChooseSide", player.SceneName);
        Assert.Equal("ChooseSide", player.StageName);
        Assert.Contains("m_texBtnOrder", player.Do("screen"));
    }
}
