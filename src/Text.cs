/*
 * A Rectangle2D that holds a string together with the font and font texture used to draw it, and
 * can size its rectangle to the measured string, either unscaled or through the stage's fix
 * factors.
 */
using UnityEngine;

public class Text : Rectangle2D
{
	public const string DEFAULT_TEXT					= "";	
	
	string			m_strValue					= string.Empty;
	AngelFont		m_font;
	Texture2D		m_texture;
	
	public Text ()
	{
	}
	
	public string Value
	{
		get { return m_strValue; }
		set
		{
			if (m_strValue != value)
			{
				m_strValue = value;
			}	
		}
	}

    public AngelFont Font
    {
        get { return m_font; }
        set { m_font = value; }
    }
    
    public Texture2D Texture 
    {
        get { return m_texture; }
        set { m_texture = value; }
    }

	/// <summary>
	/// Measures Value with m_font, so Font must be set first.
	/// </summary>
	public void ResizeToFitText ()
	{
		float fWidth;
		float fHeight;
		
		m_font.GetTextSize(out fWidth, out fHeight, Value);
		
		Width = fWidth;
		Height = fHeight;
	}	

	public void ResizeToFitTextFix ()
	{
		ResizeToFitText();

		Width	*= Stage.FixX;
		Height	*= Stage.FixY;
	}		

	/// <summary>
	/// Unlike ResizeToFitTextFix, which scales X and Y separately, this uses one factor for both so
	/// the text keeps its proportions.
	/// </summary>
	public void ResizeToFitTextFixNoStretch ()
	{
		ResizeToFitText();

		Width	*= Stage.FixNoStretch;
		Height	*= Stage.FixNoStretch;
	}		
}
