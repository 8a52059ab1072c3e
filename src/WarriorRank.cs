/*
 * Keeps a warrior's rank icon in step with its level and visibility, showing one only while
 * visible and above level 1. The Level setter, Show and Hide each call UpdateIcon, which creates
 * the sprite when first needed, swaps its texture, or destroys it. Update then moves any existing
 * icon each frame to follow the model's screen position.
 */
using UnityEngine;

public class WarriorRank
{
	protected ModelGUI		m_modelGUI;
	protected bool			m_bVisible;
	
	protected Sprite2D		m_rankIcon;					// if NULL, icon is not created
	
	protected int			m_nLevel=1;
	public int				Level						{	get{return m_nLevel;}
														set{
															m_nLevel = value;
															UpdateIcon();
														}
	}
	
	
	
	#region Init
	
	public WarriorRank(ModelGUI modelGUI)
	{
		m_modelGUI = modelGUI;
	}
	
	#endregion
	
	#region  Visibility
	
	public bool IsVisible()				{		return m_bVisible;			}
	/// <summary>
	/// UpdateIcon runs only when visibility actually changes, so repeated Show or Hide calls do
	/// nothing.
	/// </summary>
	public void Show()					{		if(!IsVisible())			{	m_bVisible = true;	UpdateIcon();	}	}
	public void Hide()					{		if(IsVisible())				{	m_bVisible = false;	UpdateIcon();	}	}
	
	protected void UpdateIcon()
	{		
		if( Level>1  && IsVisible() ) 
		{
			if(m_rankIcon==null)
			{
				m_rankIcon = m_modelGUI.World.Sprites.Create();
				m_rankIcon.Depth = Entity2D.EDepth.D03_ProgressBar;
				m_rankIcon.Alpha = Global.Consts.UI.WarriorRank.Icon.Alpha;
			}

	
			// Level 2 picks Rank1, 3 picks Rank2, and 4 or more picks RankMax.
			EWarriorRanksPic	rank;
			if(m_modelGUI.Model.Side==ESide.Order)
			switch(m_nLevel)
			{
			case 2:		rank = EWarriorRanksPic.Order_Rank1;		break;				
			case 3:		rank = EWarriorRanksPic.Order_Rank2;		break;
			default:	rank = EWarriorRanksPic.Order_RankMax;		break;
			}
			else
			switch(m_nLevel)
			{
			case 2:		rank = EWarriorRanksPic.Chaos_Rank1;		break;				
			case 3:		rank = EWarriorRanksPic.Chaos_Rank2;		break;
			default:	rank = EWarriorRanksPic.Chaos_RankMax;		break;
			}
			
			// The enum value is used as the array index, so the texture array must follow the
			// enum's order.
			m_rankIcon.Texture = m_modelGUI.Gameplay.m_texAllWarriorRanks[(int)rank];
			m_rankIcon.ResizeToTextureFixNoStretch();
			
		}
		else if(m_rankIcon!=null)
		{
			// Dropping to level 1 or hiding destroys the sprite, and a later UpdateIcon builds a
			// new one.
			m_modelGUI.World.Sprites.Destroy(m_rankIcon);
			m_rankIcon=null;
		}
	}

	#endregion

	#region Update
	
	public void Update(float fDeltaTime)
	{
		// Aligns the icon's left edge with the bar's left end, and its top edge with ScreenPos.y
		// minus the scaled offset.
		if(IsVisible() && m_rankIcon!=null)
		{
			// update position
			m_rankIcon.CenterPos = 
				new Vector2(m_modelGUI.ScreenPos.x,m_modelGUI.ScreenPos.y) 
					- new Vector2(m_modelGUI.TotalBarWidth*0.5f - m_rankIcon.Width/2, Global.Consts.UI.WarriorRank.Icon.ScreenOffsetY*Stage.FixNoStretch - m_rankIcon.Height/2);

		}
	}
	
	#endregion
	
}
