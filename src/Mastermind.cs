using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Умеет работать только по заранее заданному алгоритму (подстратегии)
/// 
/// метод Add необходимо вызывать для подстратегий (например Apocalypse)
/// </summary>
public class Mastermind : Strategist
{
    protected List<SubStrategy> m_allSubStrategies = new List<SubStrategy>();

    /// <summary>
    /// Delay eases out with strength: 0 gives 20 s, 0.5 gives about 6.4 s (t = 0.75), 1 gives 1.5
    /// s.
    /// </summary>
    public void Init(Battle match, float fStrengthOfAI)
    {
        m_battle = match;
        float fDelay = Mathf.Lerp(20.0f, 1.5f, // более частые атаки для более сильных ИИ
            1.0f - (1.0f - fStrengthOfAI) * (1.0f - fStrengthOfAI));
        fDelay *= Global.Random.Range(0.9f, 1.1f); // избегать одновременности ударов

        Init(match, fStrengthOfAI, fDelay);
    }

    public void Add(SubStrategy subStrategy)
    {
        m_allSubStrategies.Add(subStrategy);
    }

    protected override void ChooseWhatToBuyAndWhere()
    {
        // List order is priority order: the first valid sub-strategy that picks an item wins.
        foreach (SubStrategy ss in m_allSubStrategies)
        {
            if (ss.IsValid())
            {
                ss.ChooseRandomOption(ref m_eNextItemToBuy, ref m_keyLevelObj);
                if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
                    break; // стратегия выбрала, что делать, дальше нет смысла ходить
            }
        }
    }
}
