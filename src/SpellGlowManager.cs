/*
 * Keeps one SpellGlow per warrior with a count of active spells, and draws every glow as two
 * particles in the scene's "SpellGlowParticles" system. AddGlow and RemoveGlow must be called in
 * pairs. Update advances all glows, then replaces the system's particles. If the found object has
 * no ParticleSystem, every method does nothing.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpellGlowManager
{
  protected class SpellGlowData
  {
    protected SpellGlow m_spellGlow;
    /// <summary>
    /// Starts at 1 because an entry is created by the first AddGlow.
    /// </summary>
    protected int m_nSpellsCount = 1;
    
    public SpellGlowData(SpellGlow spellGlow)
    {
      m_spellGlow = spellGlow;
    }

    public int SpellsCount
    {
      get { return m_nSpellsCount; }
      set { m_nSpellsCount = value; }
    }

    public SpellGlow SpellGlow
    {
      get { return m_spellGlow; }
      set { m_spellGlow = value; }
    }
  }


  protected Gameplay m_gameplay;
  
  protected ParticleSystem m_glowParticleSystem;

  protected Dictionary<WarriorModel, SpellGlowData> m_allSpellGlowsDictionary = new Dictionary<WarriorModel, SpellGlowData>();


  public SpellGlowManager(Gameplay gameplay)
  {
    m_gameplay = gameplay;

    GameObject glowParticleGameObject = GameObject.Find("SpellGlowParticles");
    m_glowParticleSystem = glowParticleGameObject.GetComponent<ParticleSystem>();
    glowParticleGameObject.transform.position = Vector3.zero;
  }

  public bool NotReady()
  {
    return m_glowParticleSystem == null;
  }

  public void AddGlow(WarriorModel warrior, float fDuration)
  {
    if (NotReady())
    {
      return;
    }

    if (m_allSpellGlowsDictionary.ContainsKey(warrior))
    {
      // A repeat spell raises the count and restarts the existing glow with the new duration, so
      // each warrior shows one glow.
      m_allSpellGlowsDictionary[warrior].SpellsCount++;
      m_allSpellGlowsDictionary[warrior].SpellGlow.ReInit(fDuration);
    }
    else
    {
      SpellGlow glow = new SpellGlow();
      glow.Init(warrior, fDuration);
      SpellGlowData spellGlowData = new SpellGlowData(glow);
      m_allSpellGlowsDictionary.Add(warrior, spellGlowData);
    }
  }

  public void RemoveGlow(WarriorModel warrior)
  {
    if (NotReady())
    {
      return;
    }

    // Throws KeyNotFoundException for a warrior with no glow. The entry is dropped only when its
    // count reaches 0.
    SpellGlowData spellGlowData = m_allSpellGlowsDictionary[warrior];

    if (--spellGlowData.SpellsCount == 0)
    {
      m_allSpellGlowsDictionary.Remove(warrior);
    }
  }

  protected void SetupParticle(ref ParticleSystem.Particle particle, bool bOrder, Vector3 vPosition, float fAlpha, float fScale, float fRotate)
  {
    // Gameplay x,y map to Unity x,z, with a fixed height taken from PosZ.
    particle.position = new Vector3(vPosition.x, Global.Consts.Battle.Spells.Glow.PosZ, vPosition.y);
    particle.lifetime = 1;

    Color32 c = bOrder ? Global.Consts.Battle.Spells.Glow.OrderColour : Global.Consts.Battle.Spells.Glow.ChaosColour;
    // Alpha 0..1 becomes a byte, truncated. For example, 0.5 gives 127.
    byte a = (byte)((float)255 * fAlpha);
    particle.color = new Color32(c.r, c.g, c.b, a);
    particle.size = fScale;
    particle.rotation = fRotate;
  }

  public void Update(float fDeltaTime)
  {
    if (NotReady())
    {
      return;
    }

    foreach (SpellGlowData spellGlowData in m_allSpellGlowsDictionary.Values)
    {
      spellGlowData.SpellGlow.Update(fDeltaTime);
    }

    // The array is rebuilt at exactly two particles per warrior every frame, so glows whose entry
    // was removed vanish on the next Update.
    int nParticlesCount = m_allSpellGlowsDictionary.Count * 2;
    var glowParticles = new ParticleSystem.Particle[nParticlesCount];

    int nIndex = 0;
    foreach (var item in m_allSpellGlowsDictionary)
    {
      SpellGlow glow = item.Value.SpellGlow;
      WarriorModel warrior = item.Key;

      bool bOrder = warrior.Side == ESide.Order;

      SetupParticle (ref glowParticles[nIndex++], bOrder, warrior.Position, glow.Alpha1, glow.Scale1, glow.Rotate1);
      SetupParticle(ref glowParticles[nIndex++], bOrder, warrior.Position, glow.Alpha2, glow.Scale2, glow.Rotate2);
    }

    m_glowParticleSystem.SetParticles(glowParticles, nParticlesCount);
  }
}
