using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A campaign battle played with typed commands, on the host's battle map.</summary>
public class BattleTests
{
    /// <summary>StoryOrderMap2 as the campaign starts it once map 1 is won (tutorials done), after
    /// the loading panel's Play.</summary>
    private static Player StartMap2()
    {
        var p = new Player();
        p.LoadScene("StoryOrderMap2");
        // The shared state is filled in right after LoadScene and before the first Wait, so it is
        // in place when the scene's frames run.
        SharedState s = GameObject.Find("NewSharedState").GetComponent<SharedState>();
        s.Side = ESide.Order;
        s.GameType = EGameType.Campaign;
        s.MapNumber = 2;
        // Map 1 marked won and both tutorials marked finished, so map 2 starts as a plain campaign
        // battle.
        s.OrderCompletedMaps.Add(1);
        s.FinishedBasicTutorial = s.FinishedCombatTutorial = true;
        p.Wait(1f);
        // Tapping the centre of the loading panel's Play button starts the battle.
        p.Do("tap " + At(p, "sprite m_texBtnPlay"));
        p.Wait(1f);
        return p;
    }

    /// <summary>
    /// Throws InvalidCastException when the current stage is not a Battle.
    /// </summary>
    private static Battle Battle(Player p) { return (Battle)p.Game.StageManager.StageCurrent; }
    private static SharedState Shared(Player p) { return p.Game.SharedState; }
    private static float Gold(Player p) { return Battle(p).GameResourcesCurrent.GetResource(EBattleResource.Gold); }

    /// <summary>Where the screen listing shows the first line that starts with the given words: a
    /// sprite's centre or a model's ground point, as "X Y"; null if nothing shows.</summary>
    private static string At(Player p, string what)
    {
        // Matching on the words plus a space keeps "sprite AttackBtn" from matching a longer name
        // that starts the same way.
        string line = p.ScreenText().Split('\n').FirstOrDefault(l => l.StartsWith(what + " "));
        if (line == null)
            return null;
        // RemoveEmptyEntries absorbs double spaces such as the one before "at" in a building line.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (!line.StartsWith("sprite"))
            return w[^1].Replace(',', ' ');
        // Sprite lines end with "x,y WxH". The centre uses integer division: "10,20 64x33" gives
        // 10+32 and 20+16, that is "42 36".
        int[] xy = w[^2].Split(',').Select(int.Parse).ToArray();
        int[] size = w[^1].Split('x').Select(int.Parse).ToArray();
        return (xy[0] + size[0] / 2) + " " + (xy[1] + size[1] / 2);
    }

    /// <summary>Drags the item from the marketplace onto the place and lets the market settle;
    /// an item out of view is first brought in by dragging the market sideways.</summary>
    private static void Buy(Player p, string item, string onto)
    {
        // Up to six tries: the first three drag the market strip at y 470 from 700 to 400, the
        // last three from 100 to 400, so an item hidden on either side comes into view. Each try
        // waits a second for the market to settle.
        for (int i = 0; i < 6 && At(p, "sprite " + item) == null; i++)
        {
            p.Do(i < 3 ? "drag 700 470 400 470" : "drag 100 470 400 470");
            p.Wait(1f);
        }
        // Drags from the item's centre to the given point.
        p.Do("drag " + At(p, "sprite " + item) + " " + onto);
        p.Wait(1f);
    }

    [Fact]
    public void TheCampaignButtonStartsTheCombatTutorialWithItsStory()
    {
        var p = new Player();
        p.LoadScene(Player.FirstScene);
        p.Wait(8f);
        // Fixed taps on menu points; 400 240, used below, is the centre of the screen and moves
        // the story text on.
        p.Do("tap 200 240");
        p.Wait(3f);
        p.Do("tap 570 90");
        p.Wait(3f);
        Assert.Equal("StoryOrderMap1", p.SceneName);
        Assert.Contains("m_texBtnPlay", p.ScreenText());

        p.Do("tap " + At(p, "sprite m_texBtnPlay"));
        p.Wait(3f);
        Assert.Contains("\"Hello again! Let's learn\"", p.ScreenText());
        p.Do("tap 400 240");
        p.Wait(2f);
        Assert.Contains("This indicator shows the", p.ScreenText());
        p.Do("tap 400 240");
        p.Wait(2f);
        Assert.Contains("Let's attack when it", p.ScreenText());
        Assert.True(Battle(p).CombatTutorial);
    }

    [Fact]
    public void DraggingItemsUpBuysBuildingsLevelsAndWarriorsAndRefusesWhatCannotBePaid()
    {
        Player p = StartMap2();
        Battle battle = Battle(p);
        string place = At(p, "building BuildingPlace Order");
        Buy(p, "Building_Cottage", place);
        // ResourcesSpent adds up over the battle: the cottage costs 100, the mercenaries 50 more
        // (150), and castle level 2 another 500 (650).
        Assert.Equal(100, Shared(p).ResourcesSpent);
        Assert.Contains("building Cottage Order level 1", p.ScreenText());

        Buy(p, "Warrior_Mercenary", At(p, "building Castle"));
        Assert.Equal(150, Shared(p).ResourcesSpent);
        // One mercenary purchase puts five warriors in the castle's waiting list.
        Assert.Equal(5, p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle).Soul.AllWarriorsWaiting.List.Count);

        // The same building dropped onto itself raises its level.
        p.Wait(20f);
        // Twenty seconds of income should reach the 500 that castle level 2 costs.
        Assert.True(Gold(p) >= 500, "gold " + Gold(p));
        Buy(p, "Building_Castle", At(p, "building Castle"));
        Assert.Contains("building Castle Order level 2", p.ScreenText());
        Assert.Equal(650, Shared(p).ResourcesSpent);

        // The cannon tower costs more than the gold left: it stays in the market.
        Assert.True(Gold(p) < 250);
        Buy(p, "Building_CannonTower", At(p, "building BuildingPlace Order"));
        // A refused purchase leaves ResourcesSpent unchanged and builds nothing.
        Assert.Equal(650, Shared(p).ResourcesSpent);
        Assert.DoesNotContain("building CannonTower", p.ScreenText());
    }

    [Fact]
    public void EnchantmentsGoOntoBuildingsAndSpellsOntoOwnWarriors()
    {
        Player p = StartMap2();
        LevelObjModel castle = p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
        // A hit counts in full on a building without Armour and at half with it.
        float health = castle.HealthNow;
        // A hit of 100 without Armour takes the full 100; with Armour the same hit takes 50, so
        // the total loss is 150.
        castle.Soul.TakeDamage(castle.Position, 100f);
        Assert.Equal(health - 100f, castle.HealthNow);
        castle.Soul.ApplyEnchantment(EEnchantment.Armour);
        castle.Soul.TakeDamage(castle.Position, 100f);
        Assert.Equal(health - 150f, castle.HealthNow);
        // Removing Armour leaves the castle without an enchantment before Explosives is bought.
        castle.Soul.RemoveEnchantment();

        Buy(p, "Enchantment_Explosives", At(p, "building Castle"));
        Assert.Equal(EEnchantment.Explosives, castle.Soul.Enchantment);
        // Explosives is the first purchase here, so it costs 150; Heal adds 100 more, giving 250.
        Assert.Equal(150, Shared(p).ResourcesSpent);

        // At noon the attack button sends the castle's warriors out.
        p.Wait(60f);
        p.Do("tap " + At(p, "sprite AttackBtn"));
        p.Wait(2f);
        // Shifts the market strip sideways, the same drag Buy uses.
        p.Do("drag 700 470 300 470");
        p.Wait(1f);
        // The first Order warrior on the field; its listing line is "warrior <type> Order".
        WarriorModel warrior = p.Game.World.Warriors.List(ESide.Order).First();
        Buy(p, "Spell_Heal", At(p, "warrior " + warrior.Warrior + " Order"));
        Assert.Equal(250, Shared(p).ResourcesSpent);
    }

    [Fact]
    public void ASlowedWarriorStillHitsAndGainsExperienceForWhatTheBuildingLoses()
    {
        Player p = StartMap2();
        Buy(p, "Building_Cottage", At(p, "building BuildingPlace Order"));
        p.Wait(10f);
        LevelObjModel cottage = p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Cottage);
        // A sturdy orc, slowed as spells and wounds slow it, below the share of the swing where it hits.
        WarriorModel orc = p.Game.World.God.SpawnWarriorInFieldNow(EWarrior.Orc, cottage.Position + new Vector3(4f, 0f, 0f));
        // The huge health keeps the orc alive through the frames below.
        orc.HealthMax = orc.HealthNow = 1e6f;
        orc.Soul.RunToAttackBuildingNow(cottage);
        // 0.4 slows its swing, which is the case this test covers.
        orc.Soul.AttackSpeedMult = 0.4f;
        // Each hit gives as much experience as the cottage loses: in full, and at half with Armour.
        foreach (bool armour in new[] { false, true })
        {
            if (armour)
                cottage.Soul.ApplyEnchantment(EEnchantment.Armour);
            float health = cottage.HealthNow;
            int experience = orc.Soul.ExperienceNow;
            // Steps single frames, up to 300, until the first hit changes the experience.
            for (int i = 0; i < 300 && orc.Soul.ExperienceNow == experience; i++)
                p.Frame();
            Assert.True(orc.Soul.ExperienceNow > experience, "no hit");
            // A tolerance of 1 on each side allows for rounding between float health and integer
            // experience.
            Assert.InRange(orc.Soul.ExperienceNow - experience, health - cottage.HealthNow - 1f, health - cottage.HealthNow + 1f);
        }
    }

    [Fact]
    public void AWarriorAttackingABuildingTurnsOnlyOnEnemiesInSight()
    {
        Player p = StartMap2();
        God god = p.Game.World.God;
        LevelObjModel mainCamp = p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
        // The knight starts at the origin with the main camp as its target.
        WarriorModel knight = god.SpawnWarriorInFieldNow(EWarrior.Knight, Vector3.zero);
        knight.Soul.RunToAttackBuildingNow(mainCamp);
        // An orc on its way to the castle, out of the knight's sight and still far from its target.
        WarriorModel orc = god.SpawnWarriorInFieldNow(EWarrior.Orc, new Vector3(-5f, 12f, 0f));
        orc.Soul.RunToAttackBuildingNow(p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle));
        // The orc at (-5, 12) is out of the knight's sight, so the search must leave the main camp
        // as target.
        knight.Soul.LookForEnemyWarriorsToAttack();
        Assert.Same(mainCamp, knight.Soul.Target);
    }

    [Fact]
    public void TapsSelectAndSellOwnBuildingsTargetEnemyOnesAndTheAttackButtonTogglesSpawning()
    {
        Player p = StartMap2();
        Battle battle = Battle(p);
        string place = At(p, "building BuildingPlace Order");
        Buy(p, "Building_Cottage", place);
        // Ten seconds pass before the cottage is tapped.
        p.Wait(10f);
        p.Do("tap " + At(p, "building Cottage"));
        p.Wait(1f);
        Assert.Contains("sprite m_texBtnSell", p.ScreenText());
        p.Do("tap " + At(p, "sprite m_texBtnSell"));
        // Checked at once, before any Wait. The refund follows the sell rule: cost 100 × level 1 ×
        // half × full health gives 50.
        Assert.Contains("text \"+50\"", p.ScreenText());
        p.Wait(3f);
        Assert.DoesNotContain("building Cottage", p.ScreenText());
        // The sold cottage leaves its building place where it stood.
        Assert.Contains("building BuildingPlace Order level 1 health 0  at " + place.Replace(' ', ','), p.ScreenText());

        // Noon: the attack button sends the warriors out; a tap on the enemy's main camp, brought
        // into view by dragging the ground, makes them run at it.
        p.Wait(45f);
        // Before the button is tapped, no Order warriors are sent out.
        Assert.False(battle.SpawnOrderWarriors);
        p.Do("tap " + At(p, "sprite AttackBtn"));
        // The tap changes spawning at once, with no Wait.
        Assert.True(battle.SpawnOrderWarriors);
        p.Wait(3f);
        // Dragging the ground at y 150 brings the enemy's main camp into view.
        p.Do("drag 600 150 300 150");
        p.Wait(1f);
        p.Do("tap " + At(p, "building MainCamp"));
        LevelObjModel mainCamp = p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
        Assert.Contains(mainCamp, battle.TargetingManager.m_targetedChaosModelsList);
        // At least one Order warrior must now have an attack waypoint on the main camp's soul.
        Assert.Contains(p.Game.World.Warriors.List(ESide.Order), w => (w.Soul.Waypoint as AttackWaypoint)?.Target == mainCamp.Soul);

        // Once attacking, the Attack button is replaced by the Defense button, whose tap stops
        // spawning.
        Assert.Null(At(p, "sprite AttackBtn"));
        p.Do("tap " + At(p, "sprite DefenseBtn"));
        Assert.False(battle.SpawnOrderWarriors);
    }

    [Fact]
    public void EscapePausesAndResumesRestartReloadsTheMapAndGivingUpIsADefeat()
    {
        Player p = StartMap2();
        Battle battle = Battle(p);
        p.Do("key Escape");
        p.Wait(1f);
        // One Escape pauses and the pause menu's Resume sprite shows; the next Escape resumes at
        // once.
        Assert.Equal(EGameState.Paused, battle.GameState);
        Assert.Contains("sprite m_texBtnPauseResume", p.ScreenText());
        p.Do("key Escape");
        Assert.Equal(EGameState.Playing, battle.GameState);

        p.Do("key Escape");
        p.Wait(1f);
        p.Do("tap " + At(p, "sprite m_texBtnPauseRestart"));
        p.Wait(2f);
        Assert.Equal("StoryOrderMap2", p.SceneName);
        // Restart builds a new Battle and shows the loading panel with Play again.
        Assert.NotSame(battle, Battle(p));
        Assert.Contains("sprite m_texBtnPlay", p.ScreenText());

        p.Do("tap " + At(p, "sprite m_texBtnPlay"));
        p.Wait(1f);
        p.Do("key Escape");
        p.Wait(1f);
        p.Do("tap " + At(p, "sprite m_texBtnPauseGiveUp"));
        p.Wait(2f);
        // Giving up goes to EndGameOrder and records a defeat.
        Assert.Equal("EndGameOrder", p.SceneName);
        Assert.Equal(ELastGame.Defeat, Shared(p).LastGame);
        Assert.Contains("text \"Defeat\"", p.ScreenText());
    }

    [Fact]
    public void TheLoadingPanelCanBeShownAgainWhenItHasFadedOut()
    {
        Player p = StartMap2();
        Battle battle = Battle(p);
        LoadingToPlay loading = battle.BattleGUI.LoadingToPlay;
        // Shows the loading panel again after the first Play.
        battle.ForceShowLoadingNow();
        p.Wait(1f);
        bool showAgain = true;
        // The handler reopens the panel one time only; the flag stops it on the second close.
        loading.DoneShowingLoadingEvent += (sender, e) => { if (showAgain) { showAgain = false; battle.ForceShowLoadingNow(); } };
        // The first Play closes the panel, the handler reopens it, and it is still shown two
        // seconds later.
        p.Do("tap " + At(p, "sprite m_texBtnPlay"));
        p.Wait(2f);
        Assert.Contains("sprite m_texLoading", p.ScreenText());
        // The second Play closes it for good and returns it to Idle.
        p.Do("tap " + At(p, "sprite m_texBtnPlay"));
        p.Wait(2f);
        Assert.DoesNotContain("sprite m_texLoading", p.ScreenText());
        Assert.Equal(LoadingToPlay.EState.Idle, loading.State);
    }

    [Fact]
    public void TheAIBuildsBuysAndAttacksOnItsOwnAndALostCastleIsADefeat()
    {
        Player p = StartMap2();
        WorldLevelObjManager levelObjs = p.Game.World.LevelObjs;
        p.Wait(60f);
        // After a minute the AI owns a building other than its main camp and its building places.
        Assert.Contains(levelObjs.List(ESide.Chaos), b => b.LevelObj != ELevelObj.MainCamp && b.LevelObj != ELevelObj.BuildingPlace);
        // More than four warriors wait at its main camp.
        Assert.True(levelObjs.FindFirstLevelObj(ELevelObj.MainCamp).Soul.AllWarriorsWaiting.List.Count > 4);

        // Night falls: the AI's warriors march on the castle until it falls.
        p.Wait(170f);
        Assert.NotEmpty(p.Game.World.Warriors.List(ESide.Chaos));
        for (int i = 0; i < 12 && p.SceneName != "EndGameOrder"; i++)
            p.Wait(10f);
        Assert.Equal("EndGameOrder", p.SceneName);
        Assert.Equal(ELastGame.Defeat, Shared(p).LastGame);
        Assert.Contains("text \"Defeat\"", p.ScreenText());
    }

    [Fact]
    public void DestroyingTheMainCampWinsAndContinueLeadsThroughTheStoryToTheNextMap()
    {
        Player p = StartMap2();
        for (int i = 0; i < 3; i++)
            Buy(p, "Building_Cottage", At(p, "building BuildingPlace Order"));
        Buy(p, "Warrior_Mercenary", At(p, "building Castle"));
        p.Wait(50f);
        p.Do("tap " + At(p, "sprite AttackBtn"));
        // Up to 20 rounds of four warriors and a 12-second wait, stopping once the battle scene is
        // left.
        for (int i = 0; i < 20 && p.SceneName == "StoryOrderMap2"; i++)
        {
            foreach (string warrior in new[] { "Warrior_Paladin", "Warrior_Knight", "Warrior_Paladin", "Warrior_Knight" })
                if (p.SceneName == "StoryOrderMap2")
                    Buy(p, warrior, "400 211");
            p.Wait(12f);
        }
        Assert.Equal("EndGameOrder", p.SceneName);
        Assert.Equal(ELastGame.Victory, Shared(p).LastGame);
        Assert.Contains("text \"Victory\"", p.ScreenText());
        // Map 2 is recorded after map 1.
        Assert.Equal(new[] { 1, 2 }, Shared(p).OrderCompletedMaps);

        p.Wait(3f);
        p.Do("tap " + At(p, "sprite m_texBtnContinue"));
        p.Wait(2f);
        Assert.Equal("Story", p.StageName);
        p.Wait(2f);
        // The act's line is typed out letter by letter: "Map 2 is won ...".
        Assert.Contains("text \"M\"", p.ScreenText());
        p.Do("tap " + At(p, "sprite m_texBtnSkip"));
        var stages = new System.Collections.Generic.List<string>();
        // Samples the stage every 0.2 seconds, up to 6 seconds, so the short LoadingHelp stage is
        // caught.
        for (int i = 0; i < 30 && p.SceneName == "EndGameOrder"; i++)
        {
            p.Wait(0.2f);
            stages.Add(p.StageName);
        }
        Assert.Contains("LoadingHelp", stages);
        Assert.Equal("StoryOrderMap3", p.SceneName);
    }

    [Fact]
    public void WinningTheCombatTutorialIsRecordedSoTheCampaignButtonGoesOnToMap2()
    {
        var p = new Player();
        p.LoadScene("MainMenuOrder");
        // The side is set right after LoadScene, before any frame runs.
        GameObject.Find("NewSharedState").GetComponent<SharedState>().Side = ESide.Order;
        p.Wait(3f);
        // The same menu tap as in the first test leads to the map 1 story.
        p.Do("tap 570 90");
        p.Wait(3f);
        Assert.Equal("StoryOrderMap1", p.SceneName);
        p.Do("tap " + At(p, "sprite m_texBtnPlay"));
        p.Wait(1f);

        LevelObjModel mainCamp = p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
        // Damage of 1e6 destroys the main camp outright and wins the tutorial battle.
        mainCamp.Soul.TakeDamage(mainCamp.Position, 1e6f);
        p.Wait(10f);
        Assert.Equal("EndGameOrder", p.SceneName);
        Assert.Equal(new[] { 1 }, Shared(p).OrderCompletedMaps);
        Assert.True(Shared(p).FinishedCombatTutorial);
        // Winning map 1 marks the combat tutorial finished but not the basic one.
        Assert.False(Shared(p).FinishedBasicTutorial);

        p.Wait(3f);
        p.Do("tap " + At(p, "sprite m_texBtnMainMenu"));
        p.Wait(2f);
        Assert.Equal("MainMenuOrder", p.SceneName);
        p.Wait(3f);
        p.Do("tap " + At(p, "sprite m_texBtnCampaign"));
        p.Wait(2f);
        // With map 1 won, Campaign and then Continue open the map 2 story.
        p.Do("tap " + At(p, "sprite m_texBtnContinue"));
        p.Wait(3f);
        Assert.Equal("StoryOrderMap2", p.SceneName);
        Assert.Equal(2, Shared(p).MapNumber);
    }

    [Fact]
    public void SellingRefundsCostTimesLevelTimesHalfTimesHealthAtLeastOne()
    {
        Player p = StartMap2();
        Battle battle = Battle(p);
        Buy(p, "Building_Cottage", At(p, "building BuildingPlace Order"));
        Buy(p, "Building_Cottage", At(p, "building BuildingPlace Order"));
        LevelObjModel[] cottages = p.Game.World.LevelObjs.List(ELevelObj.Cottage).ToArray();
        p.Wait(10f);

        // Level 2 at half health: 100 × 2 × half × half gives a refund of 50.
        cottages[0].Soul.Level = 2;
        cottages[0].HealthNow = cottages[0].HealthMax / 2;
        float gold = Gold(p);
        battle.SellBuilding(cottages[0]);
        Assert.Equal(gold + 50, Gold(p));

        // Health 1 makes the formula fall below 1, so the refund is the minimum of 1, for a total
        // gain of 51.
        cottages[1].HealthNow = 1;
        battle.SellBuilding(cottages[1]);
        Assert.Equal(gold + 51, Gold(p));
    }

    [Fact]
    public void ASecondTapUntargetsAndOwnBuildingsAreNeverTargeted()
    {
        Player p = StartMap2();
        Battle battle = Battle(p);
        LevelObjModel mainCamp = p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
        // A first toggle targets the enemy main camp; a second toggle removes it.
        battle.ToggleTargeting(mainCamp);
        Assert.Contains(mainCamp, battle.TargetingManager.m_targetedChaosModelsList);
        battle.ToggleTargeting(mainCamp);
        Assert.Empty(battle.TargetingManager.m_targetedChaosModelsList);

        // The castle is Order's own, so toggling it adds nothing to the Order list.
        battle.ToggleTargeting(p.Game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle));
        Assert.Empty(battle.TargetingManager.m_targetedOrderModelsList);
    }
}
