/*
 * A progress bar that shows a model's health as a 0 to 1 fraction, tinted along a low, average and
 * full colour ramp. It is hidden whenever health is full.
 */
using UnityEngine;

public class HealthBar : ProgressBar
{
	public HealthBar(ModelGUI modelGUI)
		: base(modelGUI)
	{
        FrontAlpha = Global.Consts.UI.HealthBar.FrontAlpha;
		BackAlpha = Global.Consts.UI.HealthBar.BackAlpha;
	}

    protected Color GetHealthBarColour(float fHealth)
	{
		Color lowHealthColour = Global.Consts.UI.HealthBar.LowHealthColour;
		Color avgHealthColour = Global.Consts.UI.HealthBar.AvgHealthColour;
		Color maxHealthColour = Global.Consts.UI.HealthBar.MaxHealthColour;

		if (fHealth <= 0.5f)
		{
			// Two linear segments meeting at 0.5. A fraction of 0.25 is halfway from the low
			// colour to the average one, and 0.75 is halfway from average to full.
			return Global.Math.Blend(lowHealthColour, avgHealthColour, fHealth / 0.5f);
		}
		else
		{
			return Global.Math.Blend(avgHealthColour, maxHealthColour, (fHealth - 0.5f) / 0.5f);
		}
	}

	public override void UpdateOverride(float fDeltaTime, Vector3 vScreenPos, float fTotalBarWidth)
	{
		if (!IsVisible()) return;
		Colour = GetHealthBarColour(Progress);
		base.UpdateOverride(fDeltaTime, vScreenPos, fTotalBarWidth);
	}

	public override void Update(float fDeltaTime)
	{
		// Get progress bar values
		if (!IsVisible()) return;
		// Both values are rounded first, so 99.6 of 100 counts as full and the bar hides. A
		// maximum of 0 gives a progress of 0.
		float fHealth = Mathf.Round(m_modelGUI.Model.HealthNow);
		float fHealthMax = Mathf.Round(m_modelGUI.Model.HealthMax);
		Progress = fHealthMax > 0 ? Mathf.Clamp01(fHealth / fHealthMax) : 0f;
        
		// Update bar colour
		Colour = GetHealthBarColour(Progress);

		// Update GUI
		base.Update(fDeltaTime);

		// Fade bar out if 'Progress >= 1'
        if (Progress >= 1.0f)
		{
            // Set after base.Update so that this frame's alpha from the base class does not show a
            // full bar.
            m_rectBar.Alpha = 0.0f;
            m_rectBarBack.Alpha = 0.0f;
		}
	}
}
