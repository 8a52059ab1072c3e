/*
 * Draws a horizontal bar for a ModelGUI as two screen rectangles: a coloured front part sized by
 * Progress from the left edge, and a black back part filling the rest. Show creates both
 * rectangles transparent and Hide destroys them. The update methods place them and set their alpha
 * every frame, so nothing appears until the first update after Show. Update reads position and
 * width from the ModelGUI and then shifts its ScreenPos past the bar. UpdateOverride takes
 * position and width as arguments and leaves the ModelGUI untouched.
 */
using System;

using UnityEngine;

public class ProgressBar
{
    protected ModelGUI m_modelGUI;
    protected bool m_bVisible = false;

    protected Rectangle2D m_rectBarBack = null;
    protected Rectangle2D m_rectBar = null;
    
    protected float m_fProgress = 0.0f;
    protected float m_fMinimumPixels = 0.0f;
    protected float m_fBackAlpha = 1.0f;
    protected float m_fFrontAlpha = 1.0f;
    protected float m_fAlphaMult = 1.0f;
    protected float m_fHeight = Global.Consts.UI.GUIBar.Height;
    private Color m_color = Color.white;

    public ProgressBar(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;
    }

    /// <summary>
    /// The setter writes both front and back alpha, but the getter returns only the front value.
    /// </summary>
    public float Alpha
    {
        get { return m_fFrontAlpha; }
        set { m_fBackAlpha = value; m_fFrontAlpha = value; }
    }
    
    /// <summary>
    /// Multiplies both front and back alpha at update time, so the whole bar can fade without
    /// losing the individual alphas.
    /// </summary>
    public float AlphaMult
    {
        get { return m_fAlphaMult; }
        set { m_fAlphaMult = value; }
    }
    
    public float BackAlpha
    {
        get { return m_fBackAlpha; }
        set { m_fBackAlpha = value; }
    }
    
    public float FrontAlpha
    {
        get { return m_fFrontAlpha; }
        set { m_fFrontAlpha = value; }
    }

    public float Progress
    {
        get { return m_fProgress; }
        set { m_fProgress = value; }
    }
    
    public float MinimumPixels
    {
        get { return m_fMinimumPixels; }
        set { m_fMinimumPixels = value; }
    }
    
    public float Height
    {
        get { return m_fHeight; }
        set { m_fHeight = value; }
    }
    

    public bool IsVisible()
    {
        return m_bVisible;
    }
    
    /// <summary>
    /// The colour is always stored but reaches the rectangle only while visible, because the
    /// rectangles exist only then; Show applies the stored colour when it creates them.
    /// </summary>
    public Color Colour
    {
        get { return m_color; }
        set 
        { 
            m_color = value;
            if (IsVisible()) {
                m_rectBar.Colour = m_color;
            }
        }
    }

    
    /// <summary>
    /// Returns early when already shown, so repeated calls never create a second pair of
    /// rectangles.
    /// </summary>
    public void Show()
    {
        if (IsVisible()) { return; }

        float fUnitHeight = Mathf.Round(Global.Consts.UI.GUIBar.Height * Stage.FixNoStretch);
        m_rectBarBack = m_modelGUI.World.Rectangles.Create();
        m_rectBarBack.Depth = 2;
        m_rectBarBack.Colour = Color.black;
        m_rectBarBack.Height = fUnitHeight;
        m_rectBarBack.Alpha = 0.0f;
        m_rectBar = m_modelGUI.World.Rectangles.Create();
        m_rectBar.Depth = 3;
        m_rectBar.Colour = m_color;
        m_rectBar.Height = fUnitHeight;
        m_rectBar.Alpha = 0.0f;
        
        m_bVisible = true;
    }
    
        
    public void Hide()
    {
        if (!IsVisible()) { return; }

        m_modelGUI.World.Rectangles.Destroy(m_rectBar);
        m_modelGUI.World.Rectangles.Destroy(m_rectBarBack);
        m_rectBar = null;
        m_rectBarBack = null;
        
        m_bVisible = false;
    }

    /// <summary>
    /// Scaled and floored to whole pixels; for example, height 6 with FixNoStretch 1.5 gives 9.
    /// </summary>
    public float GetHeight()
    {
        return Mathf.Floor(m_fHeight * Stage.FixNoStretch);
    }

    public virtual void UpdateOverride(float fDeltaTime, Vector3 vScreenPos, float fTotalBarWidth)
    {
        if (!IsVisible()) { return; }

        if (m_modelGUI.IsVisible())
        {
            // Floor(x + 0.5) rounds halves up, so 12.5 gives 13, whereas Mathf.Round in Update
            // gives 12.
            float fBarWidth = Mathf.Floor((fTotalBarWidth * m_fProgress) + 0.5f);
            // The minimum applies only to positive progress. Progress 0 hides the front part,
            // while any tiny positive progress still shows at least MinimumPixels.
            if (m_fProgress > 0.0f)
            {
                fBarWidth = Mathf.Max(m_fMinimumPixels, fBarWidth);
            }
            // This is zero or negative when progress reaches 1 or the minimum exceeds the total
            // width; the back part is then hidden.
            float fBarWidthRest = fTotalBarWidth - fBarWidth;

            float fBarHeight = GetHeight();

            // The bar is centered horizontally on the anchor and occupies the fBarHeight pixels
            // just below the anchor's y value.
            float fX = Mathf.Floor(vScreenPos.x - (fTotalBarWidth/ 2.0f));
            float fY = Mathf.Floor(vScreenPos.y - fBarHeight);
            float fX2 = fX + fTotalBarWidth;
            float fY2 = fY + fBarHeight;
            if (fBarWidth > 0.0f)
            {
                m_rectBar.ResizeToScreenPixelArea(fX, fY, fX + fBarWidth, fY2);
                m_rectBar.Alpha = m_fFrontAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBar.Alpha = 0.0f;
            }

            if (fBarWidthRest > 0.0f)
            {
                // The back part starts one pixel to the right of where the front part ends.
                m_rectBarBack.ResizeToScreenPixelArea(fX + fBarWidth + 1f, fY, fX2, fY2);
                m_rectBarBack.Alpha = m_fBackAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBarBack.Alpha = 0.0f;
            }
        }
        else
        {
            // The rectangles are only made transparent here, not destroyed, so they reappear once
            // the anchor projects again.
            m_rectBar.Alpha = 0.0f;
            m_rectBarBack.Alpha = 0.0f;
        }
    }

    public virtual void Update(float fDeltaTime)
    {
        if (!IsVisible()) { return; }
        
        if (m_modelGUI.IsVisible())
        {
            // Example: width 50 and progress 0.3 give 15, which MinimumPixels 20 raises to 20,
            // leaving 30. With anchor x 200, fX is 175, the front spans 175–195 and the back spans
            // 196–225.
            float fBarWidth = Mathf.Round(m_modelGUI.TotalBarWidth * m_fProgress);
            if (m_fProgress > 0.0f)
            {
                fBarWidth = Mathf.Max(m_fMinimumPixels, fBarWidth);
            }
            float fBarWidthRest = m_modelGUI.TotalBarWidth - fBarWidth;

            float fBarHeight = GetHeight();
            
            float fX = Mathf.Floor(m_modelGUI.ScreenPos.x - (m_modelGUI.TotalBarWidth / 2.0f));
            float fY = Mathf.Floor(m_modelGUI.ScreenPos.y - fBarHeight);
            float fX2 = fX + (float)m_modelGUI.TotalBarWidth;
            float fY2 = fY + fBarHeight;
            if (fBarWidth > 0.0f)
            {
                m_rectBar.ResizeToScreenPixelArea(fX, fY, fX + fBarWidth, fY2);
                m_rectBar.Alpha = m_fFrontAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBar.Alpha = 0.0f;
            }

            if (fBarWidthRest > 0.0f)
            {
                m_rectBarBack.ResizeToScreenPixelArea(fX + fBarWidth + 1f, fY, fX2, fY2);
                m_rectBarBack.Alpha = m_fBackAlpha * m_fAlphaMult;
            }
            else
            {
                m_rectBarBack.Alpha = 0.0f;
            }
            
            // Lowers the anchor y by this bar's height plus the spacing, so the next element
            // updated from the same ModelGUI this frame lands beyond this bar. This requires
            // ModelGUI.Update to recompute ScreenPos before the bars each frame; otherwise the
            // shifts pile up.
            m_modelGUI.ScreenPos -= new Vector3(0, 
                GetHeight() + m_modelGUI.GetScaledPixelsBetweenElements(), 
                0);
        }
        else
        {
            m_rectBar.Alpha = 0.0f;
            m_rectBarBack.Alpha = 0.0f;
        }
    }
}
