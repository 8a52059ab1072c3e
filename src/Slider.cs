/*
 * A stylus-driven slider with eleven positions, 0 to TOTAL_STEPS, whose knob sprite and number
 * label sit on the line from m_vPos0 to m_vPos10. Init must run first to create the sprite and
 * text. Update has an event-handler shape, maps the stylus X to a value on each call and raises
 * OnValueChangedEvent when the value changes. SlowBackgroundMover swings a wide background sprite
 * slowly from side to side.
 */
using UnityEngine;
using System;

public class Slider
{
	public const int		TOTAL_STEPS		= 10;
	
	protected bool			m_bStylusWasDown;
	/// <summary>
	/// Set when a press starts outside the slider, so dragging onto it can't change the value until
	/// the stylus is lifted.
	/// </summary>
	protected bool			m_bIgnoreStylus;
	
	protected Stylus		m_stylus;

	protected Sprite2D		m_sprite;
	protected Text			m_text;

	protected Vector2		m_vPos0;
	protected Vector2		m_vPos10;
	
	protected int			m_nCurrentValue;

	//----------------------------------------------------

	public event EventHandler OnValueChangedEvent
	{
		add
		{
			m_btnOnValueChangedEvent += value;
		}
		remove
		{
			m_btnOnValueChangedEvent -= value;
		}
	}

	public int CurrentValue
	{
		get { return m_nCurrentValue; }
		set
		{
			// The setter neither clamps nor raises OnValueChangedEvent, so only stylus changes
			// notify listeners; it calls UpdateSlider and so needs Init to have run.
			m_nCurrentValue = value;
			UpdateSlider();
		}
	}
	
	//----------------------------------------------------

	private EventHandler	m_btnOnValueChangedEvent;

	//----------------------------------------------------

	public Slider()
	{
	}
	
	
	//----------------------------------------------------

	protected void RaiseOnValueChangedEvent()
	{
		if ( m_btnOnValueChangedEvent != null )
		{
			m_btnOnValueChangedEvent.Invoke( this, null );
		}
	}
	
	//----------------------------------------------------

	public void Init(Stylus stylus, World world, Texture2D texSlider, AngelFont font, Texture2D texFont, Vector2 vPos0, Vector2 vPos10)
	{
		m_stylus = stylus;
		
		m_sprite = world.Sprites.Create();
		m_sprite.Texture = texSlider;
		m_sprite.ResizeToTextureFix();
		m_sprite.Depth = 5;

		m_text = world.Texts.Create();
		m_text.Font = font;
		m_text.Texture = texFont;
		m_text.Depth = 7;

		m_vPos0 = vPos0;
		m_vPos10 = vPos10;
		
		UpdateSlider();
	}
	
	//----------------------------------------------------

	protected void UpdateSlider()
	{
		Vector2 vFix = new Vector2(0, -2 * Stage.FixY);
		// Each step moves the knob a tenth of the way, so at value 5 it sits midway between the
		// two end positions.
		Vector2 k = (m_vPos10 - m_vPos0) / TOTAL_STEPS;
		m_sprite.CenterPos = m_vPos0 + k * m_nCurrentValue;
		// The label is offset by -2 * Stage.FixY in Y from the knob centre.
		m_text.CenterPos = m_sprite.CenterPos + vFix;
		m_text.Value = m_nCurrentValue.ToString();
		m_text.ResizeToFitTextFix();
	}

	//----------------------------------------------------

	protected int GetNewValueFromStylus()
	{
		// The hit box runs from half a knob beyond m_vPos0 to half a knob beyond m_vPos10, so the
		// knob's edge can be grabbed at either end.
		Vector2 left_down = m_vPos0 - new Vector2(m_sprite.Width / 2, m_sprite.Height / 2);
		Vector2 right_up = m_vPos10 + new Vector2(m_sprite.Width / 2, m_sprite.Height / 2);
		if (m_stylus.PosX < left_down.x || m_stylus.PosX > right_up.x || m_stylus.PosY < left_down.y || m_stylus.PosY > right_up.y)
		{
			return -1;
		}
		else
		{
			// The box width plus one is cut into 11 equal bins, giving 0..10: with a width of 219
			// each bin is 20 wide, X 45 into the box gives 2, and the right edge gives 10.
			int i = Mathf.FloorToInt((m_stylus.PosX - left_down.x) / ((right_up.x - left_down.x + 1) / 11));
			return i;
		}
	}

	//----------------------------------------------------

	public void Update(object sender, EventArgs e)
	{
		if (m_stylus.IsDown == true)
		{
			int newValue = GetNewValueFromStylus();
			// Only a press that begins outside sets the ignore flag; leaving the box mid-drag just
			// returns -1 and keeps the last value.
			if (newValue == -1 && m_bStylusWasDown == false)
			{
				m_bIgnoreStylus = true;
			}
			else if (newValue != -1 && newValue != m_nCurrentValue && m_bIgnoreStylus == false)
			{
				m_nCurrentValue = newValue;
				UpdateSlider();
				RaiseOnValueChangedEvent();
			}
		}
		else
		{
			// Lifting the stylus clears the ignore flag for the next press.
			m_bIgnoreStylus = false;
		}
		// Stored after the checks so the next call can tell a new press from a held one.
		m_bStylusWasDown = m_stylus.IsDown;
	}
}


//--------------------------------------------------------------------------------------------------

public class SlowBackgroundMover
{
	protected Phase	m_backgroundMove = new Phase();

	public SlowBackgroundMover()
	{
	}

	public void SlowlyMoveBackground(Sprite2D spriteBackground, float fDeltaTime)
	{		
		// The phase loops once every 200 units of fDeltaTime.
		m_backgroundMove.IncrementCycled(fDeltaTime, 200f);
		
		// The cosine moves the centre by up to half the amount the sprite is wider than the
		// screen. At phase 0 the sprite's left edge meets the screen's left edge, and at phase 0.5
		// its right edge meets the right.
		float fBackgroundOffset = Mathf.Cos(m_backgroundMove.Value * (float)System.Math.PI * 2) * (spriteBackground.Width - Screen.width) * 0.5f;
		spriteBackground.CenterPos = new Vector2(Screen.width/2 + fBackgroundOffset, Screen.height/2);
	}
}
