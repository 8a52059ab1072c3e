/*
 * Checks Global.Math helpers and ItemDataManager directly, without loading a scene. It covers
 * position packing, snapping, splines, angles, clamps, which marketplace items each side may use,
 * and how upgrade levels change a stat.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MathTests
{
    [Fact]
    public void PositionsSurviveTheSixteenBitRoundTripAndStayPositive()
    {
        foreach (float f in new[] { -200.37f, 0f, 17.5f, 255.9f })
        {
            // Negative, zero and fractional positions all pack into 16 bits and unpack to within
            // two decimals.
            int n = Global.Math.Get16bitIntFromPosFloat(f);
            Assert.InRange(n, 0, 65535);
            Assert.Equal(f, Global.Math.GetPosFloatFrom16bitInt(n), 2);
        }
        Vector3 snapped = Global.Math.SnapGroundPos(new Vector3(12.3456f, -7.891f, 3f));
        // Snapping an already snapped position changes nothing.
        Assert.Equal(snapped, Global.Math.SnapGroundPos(snapped));
    }

    [Fact]
    public void SplinesStartAndEndAtTheirEnds()
    {
        // The spline returns its first argument at t 0 and its fourth at t 1.
        Assert.Equal(3f, Global.Math.GetSpline(3f, 10f, -4f, 8f, 0f), 4);
        Assert.Equal(8f, Global.Math.GetSpline(3f, 10f, -4f, 8f, 1f), 4);
    }

    [Fact]
    public void RotationsAreMeasuredOnTheGroundAndUpwards()
    {
        // Only x and y count: the line from (1,1) to (1,5) points straight along +y, 90 degrees,
        // whatever the z values.
        Assert.Equal(90f, Global.Math.FindRotationAroundZ(new Vector3(1, 1, 0), new Vector3(1, 5, 9)), 3);
        Assert.Equal(-135f, Global.Math.FindRotationAroundZ(Vector3.zero, new Vector3(-1, -1, 0)), 3);
        // The horizontal distance to (3,4) is 5 and the rise is 5, so the slope is 45 degrees.
        Assert.Equal(45f, Global.Math.FindRotationVertical(Vector3.zero, new Vector3(3, 4, 5)), 3);
        // Ground distance decides: (1,0,50) is 1 from the origin on the ground, so it counts as
        // closer than (2,0,0) though it is farther in 3D.
        Assert.True(Global.Math.IsPos1CloserToTargetPos(new Vector3(1, 0, 50), new Vector3(2, 0, 0), Vector3.zero));
    }

    [Fact]
    public void ClampsAndMaxKeepTheirBounds()
    {
        Assert.Equal(5, Global.Math.ClampI(9, 0, 5));
        Assert.Equal(-1f, Global.Math.ClampF(-3f, -1f, 1f));
        Assert.Equal(0.5f, Global.Math.ClampF(0.5f, -1f, 1f));
        Assert.Equal(6, Global.Math.Max(new List<int> { 2, 6, 4 }));
        // A null list gives 0 rather than throwing.
        Assert.Equal(0, Global.Math.Max(null));
    }
}

public class ItemDataManagerTests
{
    [Fact]
    public void EachSideStartsWithItsBuildingsAndWarriorsAndGainsWhatIsUnlocked()
    {
        var manager = new ItemDataManager();
        Assert.Contains(EMarketplaceItem.Building_Castle, manager.GetValidOrderItemArray());
        Assert.DoesNotContain(EMarketplaceItem.Building_MainCamp, manager.GetValidOrderItemArray());
        Assert.Contains(EMarketplaceItem.Warrior_Goblin, manager.GetValidChaosItemArray());
        Assert.DoesNotContain(EMarketplaceItem.Spell_Heal, manager.GetValidOrderItemArray());

        // Making Heal available adds it to Order's list only.
        manager.GetItemData(EMarketplaceItem.Spell_Heal).Available = true;
        Assert.Contains(EMarketplaceItem.Spell_Heal, manager.GetValidOrderItemArray());
        Assert.DoesNotContain(EMarketplaceItem.Spell_Heal, manager.GetValidChaosItemArray());
        // Unknown has no item data and returns null.
        Assert.Null(manager.GetItemData(EMarketplaceItem.Unknown));
    }

    [Fact]
    public void UpgradeLevelsCompoundTheMultiplierAndAddTheAdd()
    {
        var manager = new ItemDataManager();
        // Upgrades are indexed by the item's enum value, and GetStatNum finds the stat's slot
        // within that item.
        ItemUpgrade upgrade = manager.ItemUpgrades[(int)EMarketplaceItem.Building_GuardTower];
        int n = upgrade.GetStatNum(EStatType.FiringRange);
        upgrade.StatMultiplier[n] = 0.9f;
        upgrade.StatAdd[n] = 5f;
        // At level 0 neither the multiplier nor the add is applied yet.
        Assert.Equal(100f, manager.GetModifiedItemStat(100f, EMarketplaceItem.Building_GuardTower, EStatType.FiringRange), 3);

        manager.GetItemData(EMarketplaceItem.Building_GuardTower).GetStat(EStatType.FiringRange).Level = 3;
        // Level 3 applies the multiplier three times and the add three times: 100 × 0.729 + 15 =
        // 87.9.
        Assert.Equal(100f * 0.9f * 0.9f * 0.9f + 15f, manager.GetModifiedItemStat(100f, EMarketplaceItem.Building_GuardTower, EStatType.FiringRange), 3);
        // a stat the item does not have keeps its base value, whatever the first slot holds
        upgrade.StatMultiplier[0] = 0.5f;
        Assert.Equal(100f, manager.GetModifiedItemStat(100f, EMarketplaceItem.Building_GuardTower, EStatType.WarriorHealth), 3);
    }
}
