/*
 * Animates two overlapping glow layers around a warrior while a spell lasts. A one-shot phase
 * spanning the spell duration drives scale, base alpha and rotation. A cycling pulse phase with a
 * random period modulates alpha, with the second layer half a cycle out of step. Init must run
 * before Update, which reads the warrior's radius. ReInit restarts only the one-shot phase.
 */
using System;
using UnityEngine;


public class SpellGlow
{
  protected float m_fPulsingDuration;

  protected float m_fSpellDuration;
  protected float m_fTotalRotationAngle;

  protected WarriorModel m_warriorModel;

	protected float m_fScale1;
	protected float m_fScale2;
	protected float m_fRotate1;
	protected float m_fRotate2;
	protected float m_fAlpha1;
	protected float m_fAlpha2;


  protected Phase m_glowPhase = new Phase();
  protected Phase m_pulsingPhase = new Phase();


  public SpellGlow()
  {
  }

  public WarriorModel WarriorModel
  {
    get { return m_warriorModel; }
  }

  public float Scale1
  {
    get { return m_fScale1; }
  }

  public float Scale2
  {
    get { return m_fScale2; }
  }

  public float Rotate1
  {
    get { return m_fRotate1; }
  }

  public float Rotate2
  {
    get { return m_fRotate2; }
  }

  public float Alpha1
  {
    get { return m_fAlpha1; }
  }

  public float Alpha2
  {
    get { return m_fAlpha2; }
  }

  public void Init(WarriorModel warriorModel, float fDuration)
  {
    m_warriorModel = warriorModel;
    ReInit(fDuration);

    // The pulse period is chosen once per glow and kept across ReInit calls.
    m_fPulsingDuration = UnityEngine.Random.Range(0.15f, 0.25f);
  }

  public void ReInit(float fDuration)
  {
    m_glowPhase.Value = 0;

    m_fSpellDuration = fDuration;
    // Rotation spans the whole spell, so a longer spell turns further at the same speed.
    m_fTotalRotationAngle = fDuration * Global.Consts.Battle.Spells.Glow.RotationSpeed;
  }

  public void Update(float fDeltaTime)
  {
    m_glowPhase.Increment(fDeltaTime, m_fSpellDuration);
    m_pulsingPhase.IncrementCycled(fDeltaTime, m_fPulsingDuration);

    float fGlowScaleK = Mathf.Lerp(Global.Consts.Battle.Spells.Glow.ScaleStart, Global.Consts.Battle.Spells.Glow.ScaleFinish, m_glowPhase.Value);
    float fGlowAlpha = Mathf.Lerp(Global.Consts.Battle.Spells.Glow.AlphaStart, Global.Consts.Battle.Spells.Glow.AlphaFinish, m_glowPhase.Value);
    // This sine is 0 when the bracket is 0 or 1 and peaks at 1 when it is 0.5, giving a swell in
    // scale and alpha during the spell.
    float fSinVal = Mathf.Sin((1 - Mathf.Pow(m_glowPhase.InvValue, Global.Consts.Battle.Spells.Glow.SineShiftIntensity)) * Mathf.PI);

    float fT = m_pulsingPhase.Value;
    float fPulseSinVal = Mathf.Sin(fT * Mathf.PI);

    // Shifts the pulse by half a cycle, so 0.2 becomes 0.7 and 0.7 becomes 0.2, and the two layers
    // pulse alternately.
    float fT2 = m_pulsingPhase.Value >= 0.5f ? m_pulsingPhase.Value - 0.5f : m_pulsingPhase.Value + 0.5f;
    float fPulseSinVal2 = Mathf.Sin(fT2 * Mathf.PI);

    float fSpellAlpha = Mathf.Clamp01(fGlowAlpha + fSinVal * Global.Consts.Battle.Spells.Glow.CoreAlphaSineIntensity) * Global.Consts.Battle.Spells.Glow.FinalAlphaMult;

    m_fScale1 = m_warriorModel.Radius * Global.Consts.Battle.Spells.Glow.FinalScaleMult * (fGlowScaleK + fSinVal * Global.Consts.Battle.Spells.Glow.SineIntensityScaleMult);
    // AlphaPulseImportance 0 disables pulsing, and 1 lets the sine fully control alpha.
    m_fAlpha1 = fSpellAlpha * Mathf.Lerp(1, fPulseSinVal, Global.Consts.Battle.Spells.Glow.AlphaPulseImportance);
    m_fRotate1 = m_glowPhase.Value * m_fTotalRotationAngle;

    m_fScale2 = m_fScale1;
    m_fAlpha2 = fSpellAlpha * Mathf.Lerp(1, fPulseSinVal2, Global.Consts.Battle.Spells.Glow.AlphaPulseImportance);
    // Rotate2 runs from the total angle down to 0 while Rotate1 runs up, so the layers
    // counter-rotate.
    m_fRotate2 = m_fTotalRotationAngle - m_fRotate1;
  }
}
