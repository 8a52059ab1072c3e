using System.Collections;
using UnityEngine;

public class FlyingResourcesText
{
	protected Gameplay  m_gameplay;                        //Exposed via property.
	protected World     m_world;                           //Exposed via property.

	protected ArrayList m_oldFlyingResourcesTextList;      //Exposed via property.

	protected Vector3   m_vPositionFrom;
	protected Vector3   m_vPositionTo;

	protected Text      m_text;
	protected Sprite2D  m_resourceIcon;
	protected Phase     m_phase     = new Phase();

	//
	//Properties.
	//

	public Gameplay Gameplay
	{
		get { return m_gameplay; }
		set { m_gameplay = value; }
	}

	public World World
	{
		get { return m_world; }
		set { m_world = value; }
	}

	public ArrayList OldFlyingResourcesTextList
	{
		get { return m_oldFlyingResourcesTextList; }
		set { m_oldFlyingResourcesTextList = value; }
	}

	//
	//Public methods.
	//

	public void SetupDamage(Vector3 vPosition, int nQuantity, int nDepth)
	{
		m_phase.Value = 0.0f;

		m_vPositionFrom = vPosition;
		m_vPositionTo   = vPosition + new Vector3(0.0f, 0.0f, Global.Consts.UI.FlyingResourcesText.FlyHeight);

		string sAmount = nQuantity.ToString();
		if (nQuantity != 0)
		{
			if (m_gameplay.Game.SharedState.Side == ESide.Order)
			{
				//The '-' sign is only shown on the order player's screen.
				sAmount = '-' + sAmount;
			}
			else
			{
				sAmount = '+' + sAmount;
			}
		}

		m_text       = m_world.Texts.Create();
		m_text.Font  = m_gameplay.FontResources;
		m_text.Texture = m_gameplay.m_texFontResources;
		m_text.Value = sAmount;
		m_text.ResizeToFitTextFixNoStretch();
		m_text.Scale = 1.0f;
		m_text.Depth = nDepth;
		m_text.Colour = Global.Consts.UI.FontColour.BloodRes;

		m_resourceIcon = null;

		UpdatePosition();
	}

	public void Setup(Vector3 vPosition, EBattleResource eResource, int nQuantity, int nDepth)
	{
		// Depth 4 is passed here, so the text keeps depth 4 while only the icon uses nDepth.
		SetupDamage(vPosition, nQuantity, 4);
		m_text.Colour = m_gameplay.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.DefaultOrder : Global.Consts.UI.FontColour.DefaultChaos;
		m_text.Scale  = 1.25f;
		// The value is rewritten without the side-based sign. Zero shows as "0", and negative
		// amounts keep the "-" from ToString.
		m_text.Value  = (nQuantity > 0 ? "+" : string.Empty) + nQuantity.ToString();

		m_resourceIcon                 = m_world.Sprites.Create();
		m_resourceIcon.Texture         = m_gameplay.m_texAllResources[(int)eResource];
		m_resourceIcon.ResizeToTextureFixNoStretch();
		m_resourceIcon.Depth           = nDepth;
		m_resourceIcon.Scale           = 0.82644624f;

		if (eResource == EBattleResource.Blood)
		{
			m_text.Colour = Global.Consts.UI.FontColour.BloodRes;
		}

		UpdatePosition();
	}

	public void Deactivate()
	{
		//Sometimes it is possible for the UI to be simulated but not rendered.  At the end of Update()
		//we check to see if the animation is done, and if so, this UI element is added to the list of old
		//entries to be destroyed.  We also gracefully destroy when we are deactivated.
		if (m_text != null)
		{
			m_world.Texts.Destroy(m_text);
			m_text = null;
			if (m_resourceIcon != null)
			{
				m_world.Sprites.Destroy(m_resourceIcon);
				m_resourceIcon = null;
			}
			// Setting the phase to max makes later Update calls return at once, so this entry is
			// never queued for removal after being deactivated.
			m_phase.Value = 1.0f;
		}
	}

	//
	//Protected methods.
	//

	protected void UpdatePosition()
	{
		// Averages the linear and squared phase so the rise starts slowly and speeds up. For
		// example, phase 0.5 gives (0.5 + 0.25) / 2 = 0.375 of the way up.
		float fLerpPercent = Mathf.Lerp(m_phase.Value, m_phase.Value * m_phase.Value, 0.5f);
		Vector3 vPosition = Vector3.Lerp(m_vPositionFrom, m_vPositionTo, fLerpPercent);
		// When the point has no screen position, the text is hidden through alpha rather than
		// moved. This overrides the alpha that Update set earlier in the same frame.
		Vector3? vPosScreen = m_world.ActiveCamera.GetWorldToScreen(vPosition);
		if (vPosScreen.HasValue)
		{
			Vector3 vPs = vPosScreen.Value;
			if (m_resourceIcon != null)
			{
				//Keep the center of both the icon and the text as a pair so it stays centered.
				m_text.CenterPos         = new Vector2(vPs.x + m_resourceIcon.Width * m_resourceIcon.Scale / 2f, vPs.y);
				m_resourceIcon.CenterPos = new Vector2(vPs.x - m_text.Width * m_text.Scale / 2f - m_resourceIcon.Width * m_resourceIcon.Scale / 24f, vPs.y);
			}
			else
			{
				m_text.CenterPos = vPs;
			}
		}
		else
		{
			m_text.Alpha = 0.0f;
			if (m_resourceIcon != null)
			{
				m_resourceIcon.Alpha = 0.0f;
			}
		}
	}

	public void Update(float fDeltaTime, float fAlphaMult)
	{
		// This early return also ensures the entry is added to the old list only once, on the
		// frame it reaches max.
		if (m_phase.IsAtMax()) return;

		m_phase.Increment(fDeltaTime, Global.Consts.UI.FlyingResourcesText.AnimationDuration);

		// Alpha stays at full until the last FadeOutPercentage of the animation, then drops
		// linearly to 0.
		float fAlpha = (m_phase.InvValue < Global.Consts.UI.FlyingResourcesText.FadeOutPercentage ?
			m_phase.InvValue / Global.Consts.UI.FlyingResourcesText.FadeOutPercentage : 1.0f) * fAlphaMult;
		float fScale = 1.0f;

		if (m_phase.Value < Global.Consts.UI.FlyingResourcesText.ScaleBouncePercentage)
		{
			Phase phase = new Phase(m_phase.Value / Global.Consts.UI.FlyingResourcesText.ScaleBouncePercentage);
			// The scale starts at 0 (InvValue 1, sin 0) and reaches 1 when the bounce section
			// ends. The sine term overshoots in between.
			fScale = phase.Value + phase.InvValue * Mathf.Sin((1.0f - phase.InvValue * phase.InvValue) * Mathf.PI * 0.725f);
		}

		m_text.Alpha = fAlpha;
		m_text.Scale = fScale;
		if (m_resourceIcon != null)
		{
			m_resourceIcon.Alpha = fAlpha;
			// The icon scale grows with the square of the text scale, so its bounce is stronger.
			m_resourceIcon.Scale = fScale * fScale * 0.9f;
		}

		UpdatePosition();

		if (m_phase.IsAtMax())
		{
			m_oldFlyingResourcesTextList.Add(this);
		}
	}
}
