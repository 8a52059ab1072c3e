/*
 * Each Update projects a point a fixed height above a model through the active camera and stores
 * it, rounded to whole pixels, as the model's on-screen GUI anchor. ScreenPos is writable so
 * elements drawn from it can shift it to stack themselves, and the next Update overwrites those
 * shifts. When the point cannot be projected, the GUI is flagged invisible and ScreenPos keeps its
 * last value.
 */
using UnityEngine;

public class ModelGUI
{
    protected Gameplay m_gameplay = null;
    protected World m_world = null;
    protected Model m_model = null;
    
    protected bool m_bVisible = false;
    protected Vector3 m_vScreenPos;
    
    protected float m_fTotalBarWidth;
        
    public ModelGUI(Gameplay gameplay, World world, Model model, float fTotalBarWidth)
    {
        m_gameplay = gameplay;
        m_world = world;
        m_model = model;
        // Floored so bar widths are whole pixels; for example, 48.7 becomes 48.
        m_fTotalBarWidth = Mathf.Floor(fTotalBarWidth);
    }

    public Gameplay Gameplay
    {
        get { return m_gameplay; }
    }

    public World World
    {
        get { return m_world; }
    }
    
    public Model Model
    {
        get { return m_model; }
    }

    public Vector3 ScreenPos
    {
        get { return m_vScreenPos; }
        set { m_vScreenPos = value; }
    }
    
    public float TotalBarWidth
    {
        get { return m_fTotalBarWidth; }
    }
    
    public bool IsVisible()
    {
        return m_bVisible;
    }

    public float GetScaledPixelsBetweenElements()
    {
        return Mathf.Round(Global.Consts.UI.ModelGUI.PixelsBetweenElements * Stage.FixNoStretch);
    }
    
    public virtual void Update(float fDeltaTime)
    {
        float fModelWorldHeight = m_model.Height * m_model.ScaleUp;
        float fWorldHeight = fModelWorldHeight + Global.Consts.UI.ModelGUI.MetersAboveModel;
        // z is the up axis here. The anchor height is the model height times ScaleUp, plus a fixed
        // margin in meters.
        Vector3 vWorldPos = m_model.Position + new Vector3(0.0f, 0.0f, fWorldHeight);
        Vector3? vScreenPos = m_world.ActiveCamera.GetWorldToScreen(vWorldPos);
        m_bVisible = vScreenPos.HasValue;
        if (m_bVisible)
        {
            m_vScreenPos = vScreenPos.Value;
            m_vScreenPos.x = Mathf.Round(m_vScreenPos.x);
            m_vScreenPos.y = Mathf.Round(m_vScreenPos.y);
        }   
    }
}
