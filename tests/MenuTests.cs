/*
 * Drives the menus through a Player by reading its screen dump and sending tap, drag and key
 * commands, then checks the reported scene, stage and SharedState values. Find parses the screen
 * text for a sprite's rectangle, Tap aims at its centre and waits, and the To helpers chain taps
 * from a freshly loaded first scene to a given menu. Tests that need locked content set
 * SharedState flags between loading and tapping. State reads through the current m_player on every
 * call, so replacing the player switches the state too.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The menus played from the first scene with typed commands, as a new user would.</summary>
public class MenuTests
{
    /// <summary>
    /// xUnit builds a new MenuTests for each test, so each test starts from its own Player.
    /// </summary>
    private Player m_player = new Player();

    private SharedState State { get { return m_player.Game.SharedState; } }

    private void ToChooseSide()
    {
        m_player.LoadScene(Player.FirstScene);
        // Eight seconds of play carry the first scene on to ChooseSide, as StartTests checks.
        m_player.Wait(8f);
    }

    private void ToOrderMainMenu()
    {
        ToChooseSide();
        Tap("m_texBtnOrder");
    }

    /// <summary>The Order map choice, with quick duel unlocked by the side's finished campaign.</summary>
    private void ToMapSelect()
    {
        ToChooseSide();
        // Set before Order is tapped, as in the quick duel test, so the main menu opens with quick
        // duel available.
        State.FinishedOrderCampaign = true;
        Tap("m_texBtnOrder");
        Tap("m_texBtnQuickDuel");
    }

    /// <summary>The left, top, width and height of the first shown sprite with this texture, or null.</summary>
    private int[] Find(string texture)
    {
        // Matches a screen line such as "sprite name  x,y WxH". Multiline lets ^ match at each
        // line start, Escape keeps any regex characters in the name literal, and only the first
        // such line is used.
        Match m = Regex.Match(m_player.ScreenText(), "^sprite " + Regex.Escape(texture) + @"  (-?\d+),(-?\d+) (\d+)x(\d+)", RegexOptions.Multiline);
        // Group 0 is the whole match, so Skip(1) leaves left, top, width and height; negatives
        // parse because the pattern allows a minus.
        return m.Success ? m.Groups.Values.Skip(1).Select(g => int.Parse(g.Value)).ToArray() : null;
    }

    private bool Shows(string texture)
    {
        return Find(texture) != null;
    }

    /// <summary>Taps the middle of the sprite with this texture and lets the menu settle.</summary>
    private void Tap(string texture)
    {
        int[] r = Find(texture);
        Assert.True(r != null, texture + " is not on the screen");
        // The centre uses integer division: a sprite at 100,200 sized 61x40 is tapped at 130 220.
        m_player.Do("tap " + (r[0] + r[2] / 2) + " " + (r[1] + r[3] / 2));
        m_player.Wait(3f);
    }

    private void Key(string key)
    {
        m_player.Do("key " + key);
        m_player.Wait(3f);
    }

    [Fact]
    public void ChooseSideOrderLeadsToTheOrderMainMenu()
    {
        ToOrderMainMenu();
        // Status reports the loaded scene and the current stage separately, with two spaces
        // between them.
        Assert.Equal("scene: MainMenuOrder  stage: MainMenuOrder", m_player.Status);
        Assert.Equal(ESide.Order, State.Side);
    }

    // The back key with the page closed quits (Game.Quit ends the process), so it is not pressed here.
    [Fact]
    public void ChaosShowsTheBuyPremiumPageThatPayPalLeavesLockedAndXOrTheBackKeyCloses()
    {
        ToChooseSide();
        Tap("m_texBtnChaosLocked");
        Assert.True(Shows("m_texPremiumPage") && Shows("m_texBtnX"));
        // PayPal neither closes the page nor unlocks Chaos, and GameVersionType reads Full here.
        Tap("m_texBtnPayPal");
        Assert.True(Shows("m_texPremiumPage"));
        Assert.Equal(EGameVersionType.Full, State.GameVersionType);
        Tap("m_texBtnX");
        Assert.False(Shows("m_texPremiumPage") || Shows("m_texBtnX"));
        Tap("m_texBtnChaosLocked");
        Assert.True(Shows("m_texPremiumPage"));
        // With the page open, Escape closes it instead of quitting, leaving ChooseSide with the
        // locked Chaos button.
        Key("Escape");
        Assert.False(Shows("m_texPremiumPage") || Shows("m_texBtnX") || Shows("m_texBtnPayPal"));
        Assert.Equal("scene: ChooseSide  stage: ChooseSide", m_player.Status);
        Assert.True(Shows("m_texBtnChaosLocked"));
    }

    [Fact]
    public void CampaignStartsTheNextCampaignMapsBattle()
    {
        ToOrderMainMenu();
        Tap("m_texBtnCampaign");
        Assert.Equal("scene: StoryOrderMap1  stage: GameplayOrder", m_player.Status);
        Assert.Equal(EGameType.Campaign, State.GameType);
    }

    [Fact]
    public void WithProgressCampaignFirstOffersContinueOrStartNew()
    {
        ToChooseSide();
        // One completed map is enough progress for Campaign to ask Continue or Start New; Continue
        // then opens map 2, the one after it.
        State.OrderCompletedMaps.Add(1);
        Tap("m_texBtnOrder");
        Tap("m_texBtnCampaign");
        Assert.True(Shows("m_texBtnContinue") && Shows("m_texBtnStartNew"));
        // Back closes only the question and returns to the Order main menu.
        Tap("m_texBtnBack");
        Assert.True(Shows("m_texBtnCampaign") && !Shows("m_texBtnStartNew"));
        Tap("m_texBtnCampaign");
        Tap("m_texBtnContinue");
        Assert.Equal("scene: StoryOrderMap2  stage: GameplayOrder", m_player.Status);

        // A fresh Player restarts with no progress, and State follows m_player to the new game's
        // SharedState.
        m_player = new Player();
        ToChooseSide();
        State.FinishedBasicTutorial = true;
        Tap("m_texBtnOrder");
        Tap("m_texBtnCampaign");
        // Start New goes back to map 1 and clears FinishedBasicTutorial.
        Tap("m_texBtnStartNew");
        Assert.Equal("scene: StoryOrderMap1  stage: GameplayOrder", m_player.Status);
        Assert.False(State.FinishedBasicTutorial);
    }

    [Fact]
    public void QuickDuelIsLockedUntilTheCampaignIsFinishedAndBackLeadsToChooseSide()
    {
        ToOrderMainMenu();
        Assert.True(Shows("m_texUnlockInCampaign"));
        // The locked button does nothing, so the stage stays MainMenuOrder.
        Tap("m_texBtnQuickDuel");
        Assert.Equal("scene: MainMenuOrder  stage: MainMenuOrder", m_player.Status);
        Tap("m_texBtnBack");
        Assert.Equal("scene: ChooseSide  stage: ChooseSide", m_player.Status);
        State.FinishedOrderCampaign = true;
        Tap("m_texBtnOrder");
        Assert.False(Shows("m_texUnlockInCampaign"));
        Tap("m_texBtnQuickDuel");
        Assert.Equal("scene: MainMenuOrder  stage: MapSelectOrder", m_player.Status);
    }

    // Quit ends the process (Game.Quit), so it is not pressed here.
    [Fact]
    public void FacebookAndTwitterOpenTheirPages()
    {
        ToOrderMainMenu();
        // The OpenURL calls show up on standard output, so it is captured here. It is restored in
        // finally, even when a Tap assertion throws, so later tests do not write into this
        // StringWriter.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Tap("m_texBtnFacebook");
            Tap("m_texBtnTwitter");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("OpenURL https://www.facebook.com/", output.ToString());
        Assert.Contains("OpenURL https://twitter.com/", output.ToString());
        Assert.Equal("scene: MainMenuOrder  stage: MainMenuOrder", m_player.Status);
    }

    [Fact]
    public void OptionsSlidersSetTheVolumesAndBrightnessAndBackReturnsToTheMainMenu()
    {
        ToOrderMainMenu();
        Tap("m_texBtnOptions");
        Assert.Equal("scene: MainMenuOrder  stage: OptionsOrder", m_player.Status);
        // Each slider's steps 0..10 run from x 244 to 556, about 28 pixels a step, on its bar's row.
        m_player.Do("drag 400 144 250 144");
        // The drag ends near x 250 at the bar's start, so music drops to 0. The taps land on steps
        // 2 and 8 of their rows, giving 0.2 sound and 0.8 brightness.
        m_player.Do("tap 315 240");
        m_player.Do("tap 486 336");
        // The tuples compare the saved setting and the live audio source volume at once, so both
        // must change.
        Assert.Equal((0f, 0f), (State.MusicVolume, m_player.Game.MusicSource.volume));
        Assert.Equal((0.2f, 0.2f), (State.SoundVolume, m_player.Game.SoundSource.volume));
        Assert.Equal(0.8f, State.Brightness);
        Tap("m_texBtnBack");
        Assert.Equal("scene: MainMenuOrder  stage: MainMenuOrder", m_player.Status);
    }

    [Fact]
    public void MapSelectPreviousNextAndRandomChangeTheQuickMapAndWrap()
    {
        ToMapSelect();
        // The quick map starts at 1, since one Next leads to map 2 in the next test. Previous
        // wraps to 9, and Next from 9 goes back to 1.
        Tap("m_texBtnPrevLevel");
        Assert.Equal(9, State.OrderQuickMap);
        Assert.True(Shows("MapSelect/QuickLevel9Order"));
        Tap("m_texBtnNextLevel");
        Assert.Equal(1, State.OrderQuickMap);
        // Random sets OrderRandomMap and shows the random map picture.
        Tap("m_texBtnRandomLevel");
        Assert.True(State.OrderRandomMap && Shows("MapSelect/QuickLevelRandomOrder"));
        Tap("m_texBtnBack");
        Assert.Equal("scene: MainMenuOrder  stage: MainMenuOrder", m_player.Status);
        Tap("m_texBtnQuickDuel");
        // Forward copies the quick map into MapNumber, which stays within the nine maps even after
        // Random was chosen.
        Tap("m_texBtnForward");
        Assert.Equal("scene: MainMenuOrder  stage: DifficultySelectOrder", m_player.Status);
        Assert.InRange(State.MapNumber, 1, 9);
        Assert.Equal(State.MapNumber, State.OrderQuickMap);
    }

    [Fact]
    public void DifficultySelectPlaysTheQuickDuelOnlyOnceADifficultyIsPicked()
    {
        ToMapSelect();
        Tap("m_texBtnNextLevel");
        Tap("m_texBtnForward");
        // Without a picked difficulty, Play leaves the stage unchanged.
        Tap("m_texBtnPlay");
        Assert.Equal("scene: MainMenuOrder  stage: DifficultySelectOrder", m_player.Status);
        Tap("m_texBtnBack");
        Assert.Equal("scene: MainMenuOrder  stage: MapSelectOrder", m_player.Status);
        Tap("m_texBtnForward");
        // m_texAllDifficultyPics9 sets Difficulty to 1, against 3/9 for the fourth picture in
        // QuickDuelTests.
        Tap("m_texAllDifficultyPics9");
        Assert.Equal(1f, State.Difficulty);
        Tap("m_texBtnPlay");
        // The duel loads QuickDuelOrderMap2, named from the side and the map reached by one Next.
        Assert.Equal("scene: QuickDuelOrderMap2  stage: GameplayOrder", m_player.Status);
    }
}
