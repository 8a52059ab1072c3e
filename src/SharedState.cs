/*
 * Holds player settings, progress and session statistics on a Unity component. Each value is
 * exposed through a get/set property that reads and writes the same field, so a change through
 * either is seen by both. Unity serializes the public fields, so the Inspector can set them. The
 * protected fields are not serialized and take their initializers or values set at runtime. There
 * is no logic beyond storage: nothing here clamps, validates or accumulates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SharedState : MonoBehaviour
{
	// public structure
	public float m_musicVolume = 0.5f;
	public float m_soundVolume = 1.0f;

	// protected structure
	protected string m_strVersionNumber = Global.Consts.Version;

	public ESide m_side;
	public ELastGame m_lastGame;
	public EGameType m_gameType;
	public int m_mapNumber;
	public float m_difficulty;
	/// <summary>
	/// Plain second counts; callers must add elapsed time themselves, since nothing here updates
	/// them.
	/// </summary>
	public float m_totalSecondsPlayed;
	public float m_totalSecondsMainMenu;
	public float m_totalSecondsStory;
	public int m_buildingsLost;
	public float m_fDamageDoneByPlayerWarriors;
	public int m_resourcesSpent;
	/// <summary>
	/// Stage names stay null until assigned.
	/// </summary>
	public string m_nextStageName;
	public string m_returnStageName;
	public EGameVersionType m_gameVersionType;
    /// <summary>
    /// Per-side map indices for both modes start at 1, and the per-side random-map flags start
    /// unset.
    /// </summary>
    public int m_chaosQuickMap = 1;
    public int m_orderQuickMap = 1;
    public int m_chaosCampaignMap = 1;
    public int m_orderCampaignMap = 1;
    public bool m_chaosRandomMap = false;
    public bool m_orderRandomMap = false;
    /// <summary>
    /// Campaign and tutorial flags all start false and are only changed by callers.
    /// </summary>
    public bool m_FinishedOrderCampaign = false;
    public bool m_FinishedChaosCampaign = false;
	public float m_brightness;
	public bool m_FinishedBasicTutorial = false;
	public bool m_ClickedOnTile = false;
	public bool m_FinishedCombatTutorial = false;
	/// <summary>
	/// These lists are exposed directly, so callers change them in place. They start empty, and
	/// since nothing checks for repeats, the same map number can be added twice.
	/// </summary>
	public List<int> OrderCompletedMaps = new List<int>();
	public List<int> ChaosCompletedMaps = new List<int>();
	/// <summary>
	/// Protected counters are invisible to the Inspector; they start from the initializers shown
	/// here or from zero.
	/// </summary>
	protected int m_nCohortEventNumber;
	/// <summary>
	/// The Order currency starts at 1000 crowns and 2 stars; diamonds and all reward amounts start
	/// at 0.
	/// </summary>
	protected int m_nPlayerOrderCrowns = 1000;
	protected int m_nPlayerOrderStars = 2;
	protected int m_nPlayerOrderDiamonds;
	protected int m_rewardXp;
	protected int m_rewardCrowns;
	protected int m_rewardSkulls;
	protected int m_rewardDiamonds;

	/// <summary>
	/// Null until assigned through ItemManager; nothing here creates it.
	/// </summary>
	protected ItemDataManager m_ItemManager;
#region methods
#endregion

#region properties
	/// <summary>
	/// NetworkManager reads this to name the local player in New, Sell and frame commands, and to
	/// derive the enemy side for targeting.
	/// </summary>
	public ESide Side
	{
		get { return m_side; }
		set { m_side = value; }
	}

	public ELastGame LastGame
	{
		get { return m_lastGame; }
		set { m_lastGame = value; }
	}

	public EGameType GameType
	{
		get { return m_gameType; }
		set { m_gameType = value; }
	}

	public int MapNumber
	{
		get { return m_mapNumber; }
		set { m_mapNumber = value; }
	}

	/// <summary>
	/// Any float is accepted here; no range is enforced.
	/// </summary>
	public float Difficulty
	{
		get { return m_difficulty; }
		set { m_difficulty = value; }
	}

	public float TotalSecondsPlayed
	{
		get { return m_totalSecondsPlayed; }
		set { m_totalSecondsPlayed = value; }
	}

	public float TotalSecondsMainMenu
	{
		get { return m_totalSecondsMainMenu; }
		set { m_totalSecondsMainMenu = value; }
	}

	public float TotalSecondsStory
	{
		get { return m_totalSecondsStory; }
		set { m_totalSecondsStory = value; }
	}

	public int BuildingsLost
	{
		get { return m_buildingsLost; }
		set { m_buildingsLost = value; }
	}

	public float DamageDoneByPlayerWarriors
	{
		get { return m_fDamageDoneByPlayerWarriors; }
		set { m_fDamageDoneByPlayerWarriors = value; }
	}

	public int ResourcesSpent
	{
		get { return m_resourcesSpent; }
		set { m_resourcesSpent = value; }
	}

	public string NextStageName
	{
		get { return m_nextStageName; }
		set { m_nextStageName = value; }
	}

	public string ReturnStageName
	{
		get { return m_returnStageName; }
		set { m_returnStageName = value; }
	}

	public EGameVersionType GameVersionType
	{
		get { return m_gameVersionType; }
		set { m_gameVersionType = value; }
	}

	/// <summary>
	/// Volumes are stored unclamped; whatever applies them decides the valid range.
	/// </summary>
	public float MusicVolume 
	{
		get { return m_musicVolume; }
		set { m_musicVolume = value; }
	}

	public float SoundVolume
	{
		get { return m_soundVolume; }
		set { m_soundVolume = value; }
	}

	public float Brightness
	{
		get { return m_brightness; }
		set { m_brightness = value; }
	}

	public int ChaosQuickMap
	{
		get { return m_chaosQuickMap; }
		set { m_chaosQuickMap = value; }
	}

	public int OrderQuickMap
	{
		get { return m_orderQuickMap; }
		set { m_orderQuickMap = value; }
	}

	public int ChaosCampaignMap
	{
		get { return m_chaosCampaignMap; }
		set { m_chaosCampaignMap = value; }
	}

	public int OrderCampaignMap
	{
		get { return m_orderCampaignMap; }
		set { m_orderCampaignMap = value; }
	}

	public bool ChaosRandomMap
	{
		get { return m_chaosRandomMap; }
		set { m_chaosRandomMap = value; }
	}

	public bool OrderRandomMap
	{
		get { return m_orderRandomMap; }
		set { m_orderRandomMap = value; }
	}

	public bool FinishedOrderCampaign
	{
		get { return m_FinishedOrderCampaign; }
		set { m_FinishedOrderCampaign = value; }
	}

	public bool FinishedChaosCampaign
	{
		get { return m_FinishedChaosCampaign; }
		set { m_FinishedChaosCampaign = value; }
	}

	public bool FinishedBasicTutorial
	{
		get { return m_FinishedBasicTutorial; }
		set { m_FinishedBasicTutorial = value; }
	}

	public bool ClickedOnTile
	{
		get { return m_ClickedOnTile; }
		set { m_ClickedOnTile = value; }
	}
	
	public bool FinishedCombatTutorial
	{
		get { return m_FinishedCombatTutorial; }
		set { m_FinishedCombatTutorial = value; }
	}
	
	public int CohortEventNumber
	{
		get { return m_nCohortEventNumber; }
		set { m_nCohortEventNumber = value; }
	}

	public string VersionNumber
	{
		get { return m_strVersionNumber; }
		set { m_strVersionNumber = value; }
	}
	
	/// <summary>
	/// RewardStars reads and writes m_rewardXp, so this property and that field hold one value.
	/// </summary>
	public int RewardStars
	{
		get { return m_rewardXp; }
		set { m_rewardXp = value; }
	}
	
	public int RewardCrowns
	{
		get { return m_rewardCrowns; }
		set { m_rewardCrowns = value; }
	}

	public int RewardSkulls
	{
		get { return m_rewardSkulls; }
		set { m_rewardSkulls = value; }
	}
	
	public int RewardDiamonds
	{
		get { return m_rewardDiamonds; }
		set { m_rewardDiamonds = value; }
	}
	
	public ItemDataManager ItemManager
	{
		get { return m_ItemManager; }
		set { m_ItemManager = value; }
	}
	
	/// <summary>
	/// Only Order-side crowns, stars and diamonds are kept here.
	/// </summary>
	public int PlayerOrderCrowns
	{
		get { return m_nPlayerOrderCrowns; }
		set { m_nPlayerOrderCrowns = value; }
	}
	
	public int PlayerOrderStars
	{
		get { return m_nPlayerOrderStars; }
		set { m_nPlayerOrderStars = value; }	
	}

	public int PlayerOrderDiamonds
	{
		get { return m_nPlayerOrderDiamonds; }
		set { m_nPlayerOrderDiamonds = value; }	
	}
#endregion
}
