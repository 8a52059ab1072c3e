/*
 * Draws an enchantment icon and a progress bar for the soul of a LevelObjModel. The bar fills from
 * the soul's EnchantmentPhase. Show creates the icon and Hide destroys it. Update places the icon
 * at the left end of the bar area and advances the shared ScreenPos past it.
 */
using System;
using UnityEngine;

public class LevelObjEnchantment
{
	protected ModelGUI m_modelGUI;
	protected bool m_bVisible;
	protected ProgressBar m_progressBar;
	protected Sprite2D m_upgradeIcon;
	
	public LevelObjEnchantment(ModelGUI modelGUI)
	{
		m_modelGUI = modelGUI;
		
		m_progressBar = new ProgressBar(m_modelGUI);
		m_progressBar.FrontAlpha = Global.Consts.UI.Enchantment.Bar.FrontAlpha;
		m_progressBar.BackAlpha = Global.Consts.UI.Enchantment.Bar.BackAlpha;
	}
	
	public bool IsVisible() { return m_bVisible; }
	protected LevelObjSoul GetLevelObjSoul() { return (m_modelGUI.Model as LevelObjModel).Soul; }
	
	public void Show()
	{
		if (!IsVisible())
		{
			m_upgradeIcon = m_modelGUI.World.Sprites.Create();
			m_upgradeIcon.Depth = 3;
			
			m_progressBar.Show();
			
			m_bVisible = true;
		}
		
		LevelObjSoul soul = GetLevelObjSoul();
		
		// Update icon and details
		m_upgradeIcon.Texture = m_modelGUI.Gameplay.m_texAllEnchantments[(int)soul.Enchantment];
		m_upgradeIcon.ResizeToTextureFixNoStretch();
		
		Update(0);
	}
	
	public void Hide()
	{
		if (IsVisible())
		{
			m_modelGUI.World.Sprites.Destroy(m_upgradeIcon);
			m_upgradeIcon = null;
			
			m_progressBar.Hide();
			
			m_bVisible = false;
		}
	}
	
	public void SetTransparency(float fAlpha)
	{
		if (IsVisible())
		{
			m_upgradeIcon.Alpha = Global.Consts.UI.Enchantment.Icon.Alpha * fAlpha;
			
			m_progressBar.FrontAlpha = Global.Consts.UI.Enchantment.Bar.FrontAlpha * fAlpha;
			m_progressBar.BackAlpha = Global.Consts.UI.Enchantment.Bar.BackAlpha * fAlpha;
		}
	}
	
	public void Update(float fDeltaTime)
	{
        m_progressBar.Update(fDeltaTime);
		
		if (IsVisible())
		{
			LevelObjSoul soul = GetLevelObjSoul();
			
			m_progressBar.Progress = soul.EnchantmentPhase.Value;
		
			// The icon's left edge lines up with ScreenPos.x minus half of TotalBarWidth. With a
			// width of 100 and an icon 20 wide, the center sits 40 left of ScreenPos.x.
			m_upgradeIcon.CenterPos = new Vector2(m_modelGUI.ScreenPos.x, m_modelGUI.ScreenPos.y) -
				new Vector2(m_modelGUI.TotalBarWidth * 0.5f - m_upgradeIcon.Width / 2, m_upgradeIcon.Height / 2 - Global.Consts.UI.Enchantment.Icon.ScreenOffsetY);

			// Moves the shared ScreenPos by the icon height plus spacing, so anything updated
			// after this in the same frame is placed past the icon.
			m_modelGUI.ScreenPos -= new Vector3(0, m_upgradeIcon.Height + m_modelGUI.GetScaledPixelsBetweenElements(), 0);
		}
	}
}
