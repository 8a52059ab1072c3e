/*
 * Tests for the Order campaign map and its shop that drive a Player through taps, drags and waits,
 * then check the screen dump and SharedState. OpenMap loads the first scene and sets the side and
 * next stage before loading the map scene; OpenShop adds a tap on the shop button. State is looked
 * up by name on each access, so every test uses it only after OpenMap's first scene load.
 */
using UnityEngine;
using Xunit;

/// <summary>The campaign map and its shop, played through the scene the host builds for them.</summary>
public class CampaignMapTests
{
    /// <summary>
    /// Looks the object up on every access instead of keeping it in a field.
    /// </summary>
    private static SharedState State { get { return GameObject.Find("SharedState").GetComponent<SharedState>(); } }

    /// <summary>Starts the game, then loads the Order campaign map as a later scene.</summary>
    private static Player OpenMap()
    {
        var player = new Player();
        player.LoadScene(Player.FirstScene);
        player.Frame();
        // Side and next stage are set before the map scene loads, so the scene starts as the Order
        // campaign map.
        State.Side = ESide.Order;
        State.NextStageName = "CampaignMapOrder";
        player.LoadScene("CampaignMapOrder");
        player.Wait(2f);
        return player;
    }

    /// <summary>
    /// Opens the map, taps the shop button at 725,430 and waits for the shop stage.
    /// </summary>
    private static Player OpenShop()
    {
        Player player = OpenMap();
        player.Do("tap 725 430");
        player.Wait(2f);
        return player;
    }

    [Fact]
    public void DraggingScrollsTheMap()
    {
        Player player = OpenMap();
        // A fresh save shows the tutorial battle alone, not completed, and records no completion.
        string screen = player.Do("screen");
        Assert.Contains("sprite m_texBattleMarkerPics0  252,268", screen);
        Assert.DoesNotContain("m_texBattleMarkerPics1", screen);
        Assert.Empty(State.OrderCompletedMaps);
        player.Do("drag 400 200 300 300");
        // The drag moves by (-100, +100), so the marker moves from 252,268 to 152,368.
        Assert.Contains("sprite m_texBattleMarkerPics0  152,368", player.Do("screen"));
    }

    [Fact]
    public void AMarkerShowsItsBattleBackClosesItAndPlayLoadsTheBattle()
    {
        Player player = OpenMap();
        // The tap falls inside the tutorial marker drawn at 252,268.
        player.Do("tap 284 300");
        player.Wait(1f);
        Assert.Contains("m_texBattleDescriptionPanelPics6", player.Do("screen"));

        // 50,40 is the back button here and in the honours and shop tests.
        player.Do("tap 50 40");
        player.Wait(1f);
        Assert.DoesNotContain("m_texBattleDescriptionPanelPics", player.Do("screen"));
        Assert.Equal("CampaignMapOrder", player.StageName);

        player.Do("tap 284 300");
        player.Wait(1f);
        // Play on the opened panel loads the tutorial battle.
        player.Do("tap 640 400");
        player.Wait(2f);
        Assert.Equal("TutorialOrderMap0", player.SceneName);
        Assert.Equal("GameplayOrder", player.StageName);
    }

    [Fact]
    public void HonoursShowAndBackClosesThemThenReturnsToTheMainMenu()
    {
        Player player = OpenMap();
        player.Do("tap 585 430");
        player.Wait(1f);
        Assert.Contains("m_texHonoursPanelPics0", player.Do("screen"));

        player.Do("tap 50 40");
        player.Wait(1f);
        Assert.DoesNotContain("m_texHonoursPanelPics", player.Do("screen"));
        Assert.Equal("CampaignMapOrder", player.SceneName);

        // A second back, with no panel open, leaves the map for the main menu.
        player.Do("tap 50 40");
        player.Wait(2f);
        Assert.Equal("MainMenuOrder", player.SceneName);
    }

    [Fact]
    public void TheShopButtonOpensTheShopAndDoneReturnsToTheMap()
    {
        Player player = OpenShop();
        Assert.Equal("Shop", player.StageName);
        // The shop keeps the map's stage name so that Done can return to it.
        Assert.Equal("CampaignMapOrder", State.ReturnStageName);

        player.Do("tap 50 40");
        player.Wait(2f);
        Assert.Equal("CampaignMapOrder", player.StageName);
        Assert.Contains("m_texBtnShop", player.Do("screen"));
    }

    [Fact]
    public void DraggingTheStripChoosesAnItem()
    {
        Player player = OpenShop();
        Assert.Contains("text \"Warrior\"", player.Do("screen"));
        // Dragging the strip 130 pixels left moves from Warrior to the next item, which is still
        // locked.
        player.Do("drag 530 430 400 430");
        player.Wait(3f);
        string screen = player.Do("screen");
        Assert.Contains("text \"Enchantment\"", screen);
        Assert.Contains("text \"Unlock\"", screen);
    }

    [Fact]
    public void ARowIsSelectedAndCrownsBuyItsNextLevelWhileTheyLast()
    {
        Player player = OpenShop();
        Assert.Contains("text \"Health 1\"", player.Do("screen"));
        // The tap on the second row moves the selection from Health to Strength.
        player.Do("tap 80 227");
        Assert.Contains("text \"Strength 1\"", player.Do("screen"));

        // A fresh save's crowns pay for exactly one level: after the buy they are 0.
        player.Do("tap 695 325");
        Assert.Equal(0, State.PlayerOrderCrowns);
        Assert.Contains("text \"Strength 2\"", player.Do("screen"));

        // With 0 crowns the buy is refused, crowns stay 0 and a message box opens.
        player.Do("tap 695 325");
        Assert.Equal(0, State.PlayerOrderCrowns);
        Assert.Contains("Not enough Crowns!", player.Do("screen"));

        // Once the box is closed, the crown button buys again.
        player.Wait(0.5f);
        // 300,370 closes the box, as it does for No in the diamond test.
        player.Do("tap 300 370");
        State.PlayerOrderCrowns = 2000;
        player.Do("tap 695 325");
        Assert.Contains("text \"Strength 3\"", player.Do("screen"));
    }

    [Fact]
    public void CrownsUnlockALockedItem()
    {
        Player player = OpenMap();
        // Stars and crowns are set before the shop opens.
        State.PlayerOrderStars = 7;
        State.PlayerOrderCrowns = 2000;
        player.Do("tap 725 430");
        player.Wait(2f);
        player.Do("drag 530 430 400 430");
        player.Wait(3f);
        player.Do("tap 695 325");
        // The unlock takes 1500 crowns: 2000 becomes 500.
        Assert.Equal(500, State.PlayerOrderCrowns);
        Assert.True(State.ItemManager.GetItemData(EMarketplaceItem.Enchantment_DoubleEffort).Available);
    }

    [Fact]
    public void DiamondsBuyOnlyAfterYes()
    {
        Player player = OpenMap();
        State.PlayerOrderDiamonds = 100;
        player.Do("tap 725 430");
        player.Wait(2f);
        player.Do("tap 585 325");
        player.Wait(0.5f);
        Assert.Contains("Buy this item?", player.Do("screen"));
        // No closes the question without spending diamonds.
        player.Do("tap 300 370");
        Assert.DoesNotContain("Buy this item?", player.Do("screen"));
        Assert.Equal(100, State.PlayerOrderDiamonds);

        player.Do("tap 585 325");
        player.Wait(0.5f);
        // Yes spends 10 diamonds (100 becomes 90) and raises Health from 1 to 2.
        player.Do("tap 480 370");
        Assert.Equal(90, State.PlayerOrderDiamonds);
        Assert.Contains("text \"Health 2\"", player.Do("screen"));
    }
}
