/*
 * Builds and updates the on-screen widgets of one level object: health bar, sell button, reload
 * and production bars, enchantment display and caged slave. Each frame, Update lets the base class
 * run first and then pushes the active camera's GUI alpha into every widget except the sell
 * button. It then updates each widget in a fixed order.
 */
using UnityEngine;

public class LevelObjGUI : ModelGUI
{
    protected HealthBar m_healthBar;
    protected LevelObjEnchantment m_levelObjEnchantment;
    protected SellButton m_sellButton;
    protected ProgressBar m_reloadBar;
    protected ProgressBar m_productionBar;
    protected LevelObjSlave m_slaveInCage;

    public LevelObjGUI(Gameplay gameplay, World world, Model levelObjModel)
        : base(gameplay, world, levelObjModel, Global.Consts.UI.HealthBar.LevelObjGUIBarWidthMax * Stage.FixNoStretch)
    {
        m_healthBar = new HealthBar(this);
        m_healthBar.MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;

        m_sellButton = new SellButton(this);

        m_reloadBar = new ProgressBar(this);
        m_reloadBar.Colour = Global.Consts.UI.ReloadWeaponsBar.Colour;
        m_reloadBar.FrontAlpha = Global.Consts.UI.ReloadWeaponsBar.FrontAlpha;
        m_reloadBar.BackAlpha = Global.Consts.UI.ReloadWeaponsBar.BackAlpha;

        m_productionBar = new ProgressBar(this);
        m_productionBar.Colour = Global.Consts.UI.ResourceProductionBar.DefaultColour;
        m_productionBar.FrontAlpha = Global.Consts.UI.ResourceProductionBar.FrontAlpha;
        m_productionBar.BackAlpha = Global.Consts.UI.ResourceProductionBar.BackAlpha;

        m_levelObjEnchantment = new LevelObjEnchantment(this);

        m_slaveInCage = new LevelObjSlave(this);
    }

    public HealthBar HealthBar
    {
        get { return m_healthBar; }
    }

    public LevelObjEnchantment LevelObjEnchantment
    {
        get { return m_levelObjEnchantment; }
    }

    public SellButton SellButton
    {
        get { return m_sellButton; }
    }

    public ProgressBar ReloadBar
    {
        get { return m_reloadBar; }
    }

    public ProgressBar ProductionBar
    {
        get { return m_productionBar; }
    }

    public LevelObjSlave SlaveInCage
    {
        get { return m_slaveInCage; }
    }

    public override void Update(float fDeltaTime)
    {
        base.Update(fDeltaTime);

        // Alpha is applied before the widget updates so this frame uses the camera's current
        // multiplier. The enchantment's SetTransparency recomputes from its base constants on each
        // call, so repeated frames do not compound.
        float fGUIAlphaMult = Gameplay.Game.World.ActiveCamera.GUIAlphaMult;
        m_healthBar.AlphaMult = fGUIAlphaMult;
        m_slaveInCage.SetTransparency(fGUIAlphaMult);
        m_reloadBar.AlphaMult = fGUIAlphaMult;
        m_productionBar.AlphaMult = fGUIAlphaMult;

        m_levelObjEnchantment.SetTransparency(fGUIAlphaMult);

        m_healthBar.Update(fDeltaTime);
        m_slaveInCage.Update(fDeltaTime);
        m_sellButton.Update(fDeltaTime);
        m_reloadBar.Update(fDeltaTime);
        m_productionBar.Update(fDeltaTime);
        // The enchantment runs last because its Update shifts the shared ScreenPos, which would
        // move any widget updated after it.
        m_levelObjEnchantment.Update(fDeltaTime);
    }
}
