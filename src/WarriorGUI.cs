/*
 * Adds a health bar and an experience bar to a model's on-screen GUI. Each Update runs the base
 * update first, then gives both bars the active camera's GUI alpha. The health bar updates at the
 * current ScreenPos, then ScreenPos is shifted by the experience offset before the experience bar
 * updates. The experience bar is hidden while health progress is full.
 */
using UnityEngine;

public class WarriorGUI : ModelGUI
{
	protected HealthBar      m_healthBar;
	protected ProgressBar    m_experienceBar;

	public WarriorGUI( Gameplay gameplay, World world, Model warriorModel )
	: base( gameplay, world, warriorModel, Global.Consts.UI.HealthBar.WarriorHealthBarWidthMax * Stage.FixNoStretch )
	{
		m_healthBar = new HealthBar( this );
		// Keeps a minimum drawn width while alive, scaled by the same stage factor as the bar's
		// width.
		m_healthBar.MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;

		m_experienceBar = new ProgressBar( this );
		m_experienceBar.Colour    = Global.Consts.UI.ExperienceBar.Colour;
		m_experienceBar.FrontAlpha  = Global.Consts.UI.ExperienceBar.FrontAlpha;
		m_experienceBar.BackAlpha = Global.Consts.UI.ExperienceBar.BackAlpha;
		m_experienceBar.Height    = Global.Consts.UI.ExperienceBar.Height;
	}

	public HealthBar    HealthBar       { get { return m_healthBar; } }
	public ProgressBar  ExperienceBar   { get { return m_experienceBar; } }

	public override void    Update( float fDeltaTime )
	{
		base.Update( fDeltaTime );

		float fGUIAlphaMult = Gameplay.Game.World.ActiveCamera.GUIAlphaMult;

		m_healthBar.AlphaMult     = fGUIAlphaMult;
		m_experienceBar.AlphaMult = fGUIAlphaMult;

		m_healthBar.Update( fDeltaTime );

		// This shift must come after the health bar's update so that only the experience bar is
		// drawn at the offset position.
		ScreenPos += new Vector3( 0, Global.Consts.UI.ExperienceBar.ScreenOffsetY * Stage.FixNoStretch, 0 );
		m_experienceBar.Update( fDeltaTime );

		// At full health the experience bar's Alpha is set to 0; below full, only its front and
		// back alphas are set back to the configured values.
		if (m_healthBar.Progress >= 1.0f)
			m_experienceBar.Alpha  = 0.0f;
		else
		{
			m_experienceBar.FrontAlpha = Global.Consts.UI.ExperienceBar.FrontAlpha;
			m_experienceBar.BackAlpha  = Global.Consts.UI.ExperienceBar.BackAlpha;
		}
	}
}
