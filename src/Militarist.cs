/*
 * Spends only on warriors. Each think cycle it draws one of the items registered by AddWarrior,
 * with probability proportional to its weight. It then targets the first main building of that
 * warrior's side: Castle for Order, MainCamp otherwise. Strategist.Update prices the item, and
 * TryToBuyNextItem orders it there.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Умеет тратить деньги только на комнанды воинов
/// 
/// метод AddWarrior необходимо вызывать для имеющихся у ИИ комманд на воинов
/// </summary>
public class Militarist : Strategist
{
    protected class WarriorData
    {
        public EMarketplaceItem m_eWarrior;
        public float m_fImportance;
    }

    protected Marketplace m_marketplace;
    protected float m_fTotalImportance;

    protected List<WarriorData> m_allWarriorsData = new List<WarriorData>();

    public void Init(Battle match, float fStrengthOfAI)
    {
        m_battle = match;
        m_marketplace = match.BattleGUI.Marketplace;
        // The interval falls from 20 at strength 0 to 10 at strength 1, then gets a random ±10%
        // factor.
        float fDelay = Mathf.Lerp(20.0f, 10.0f, fStrengthOfAI);
        fDelay *= Global.Random.Range(0.9f, 1.1f); // избегать одновременности ударов
        Init(match, fStrengthOfAI, fDelay);
    }

    public void AddWarrior(EMarketplaceItem eWarrior, float fImportance)
    {
        WarriorData data = new WarriorData();
        data.m_eWarrior = eWarrior;
        data.m_fImportance = fImportance;
        m_allWarriorsData.Add(data);

        // The total grows with every call, so registering the same warrior again raises its share.
        m_fTotalImportance += fImportance;
    }

    /// <summary>
    /// Weights 1 and 3 with a draw of 2: 2-1 = 1, then 1-3 = -2, so the second warrior is chosen.
    /// </summary>
    protected override void ChooseWhatToBuyAndWhere()
    {
        // выбрать воина для покупки
        float fImportance = Global.Random.Range(0, m_fTotalImportance);
        foreach(WarriorData warriorData in m_allWarriorsData)
        {
            m_eNextItemToBuy = warriorData.m_eWarrior;
            fImportance -= warriorData.m_fImportance;
            if (fImportance <= 0.0f)
                break;
        }

        // выбрать здание, в котором его заказать
        EWarrior eWarriorKind = Marketplace.GetWarriorType(m_eNextItemToBuy);
        ESide eSide = ItemDataManager.GetWarriorSide(eWarriorKind);
        ELevelObj eMainBuilding = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
        m_keyLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eMainBuilding);
    }
}
