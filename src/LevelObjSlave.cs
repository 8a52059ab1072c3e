/*
 * Draws a cage icon with a health bar under it for a level object's screen position. Show creates
 * the icon sprite and shows the bar only while hidden, and Hide destroys them, so the pair always
 * appears and disappears together. Update must run each frame while visible: it anchors the icon
 * to the model's screen position and places the bar relative to the icon. Health reads and writes
 * the bar's progress directly, so it works whether or not the icon is shown.
 */
using UnityEngine;
using System;

public class LevelObjSlave
{
    //Data
	protected ModelGUI m_modelGUI;
	protected bool m_bVisible;

	//View
	protected HealthBar m_healthBar;
	protected Sprite2D m_slaveIcon;

    public LevelObjSlave(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;

		//View
		m_healthBar = new HealthBar(m_modelGUI);
        m_healthBar.MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;
		m_healthBar.FrontAlpha = Global.Consts.UI.SlaveInCage.Bar.FrontAlpha;
		m_healthBar.BackAlpha = Global.Consts.UI.SlaveInCage.Bar.BackAlpha;
	}

	public float Health
	{
		set
		{
			m_healthBar.Progress = value;
		}
		get
		{
			return m_healthBar.Progress;
		}
	}

	public bool IsVisible()
	{
		return m_bVisible;
	}

	protected LevelObjSoul GetLevelObjSoul()
	{
		LevelObjModel levelObjModel = m_modelGUI.Model as LevelObjModel;

		return levelObjModel.Soul;
	}

	/// <summary>
	/// A second call while visible creates nothing new, but the texture and size are still set
	/// again from the gameplay object.
	/// </summary>
	public void Show()
	{
		if (!IsVisible())
		{
			m_slaveIcon = m_modelGUI.World.Sprites.Create();
			m_slaveIcon.Depth = 3;

			m_healthBar.Show();

			m_bVisible = true;
		}

		LevelObjSoul levelObjSoul = GetLevelObjSoul();

		m_slaveIcon.Texture = m_modelGUI.Gameplay.m_texSlaveInCage;
		m_slaveIcon.ResizeToTextureFixNoStretch();
	}

	public void Hide()	{
		if (IsVisible())
		{
			m_modelGUI.World.Sprites.Destroy(m_slaveIcon);
			m_slaveIcon = null;

			m_healthBar.Hide();

			m_bVisible = false;

			
		}
	}

	/// <summary>
	/// The factor scales the configured base alphas, so 1 restores them and 0 makes the icon and
	/// bar fully transparent; calls while hidden are ignored and are not kept for later.
	/// </summary>
	public void SetTransparency(float fAlpha)
	{
		if (IsVisible())
		{
			m_slaveIcon.Alpha = Global.Consts.UI.SlaveInCage.Icon.Alpha * fAlpha;
			m_healthBar.FrontAlpha = Global.Consts.UI.SlaveInCage.Bar.FrontAlpha * fAlpha;
			m_healthBar.BackAlpha = Global.Consts.UI.SlaveInCage.Bar.BackAlpha * fAlpha;
		}
	}

	public void Update(float fDeltaTime)
	{
		if ( IsVisible() )
		{
			// The icon's left edge lines up with the left end of the model's bar width: with
			// ScreenPos.x 500, TotalBarWidth 100 and icon width 20, the center x is 500 - (50 -
			// 10) = 460, so the left edge is 450.
			Vector2 barAbsolutePos = new Vector2(m_modelGUI.ScreenPos.x, m_modelGUI.ScreenPos.y) - new Vector2(m_modelGUI.TotalBarWidth*0.5f - m_slaveIcon.Width / 2f,  Global.Consts.UI.SlaveInCage.Icon.ScreenOffsetY*Stage.FixNoStretch  - m_slaveIcon.Height / 2f);
			m_slaveIcon.CenterPos = barAbsolutePos;
			// The bar keeps the icon's center x, sits the scaled bar offset away from the icon's
			// center in y, and is given the icon's width.
			Vector3 BarAbsolutePos = new Vector3(m_slaveIcon.CenterPos.x, m_slaveIcon.CenterPos.y - Global.Consts.UI.SlaveInCage.Bar.ScreenOffsetY*Stage.FixNoStretch , 0);

			m_healthBar.UpdateOverride(fDeltaTime, BarAbsolutePos, m_slaveIcon.Width);
		}
	}
}
