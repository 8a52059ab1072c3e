using UnityEngine;
using System.Collections.Generic;

public class BattleInput
{	
	public enum EStylusDownReason
	{
		None,
		InteractWithUI,
		DragOrSelect,
		Drag,
		Marketplace,
		MarketplaceItem,
		MarketplaceScroll,
		Zoom,
		MAX
	}
	
	protected class TouchMetrics
	{
		protected float m_fDistance;
		protected float m_fAngle;
		protected float m_fTouchesDistacne;
		protected List<Vector2> m_vScreenPosList = new List<Vector2>(2);
		protected Vector3 m_vGroundPos = Vector3.zero;

		public List<Vector2> ScreenPosList {
			get { return m_vScreenPosList; }
			set { m_vScreenPosList = value; }
		}

		public Vector3 GroundPos {
			get { return m_vGroundPos; }
			set { m_vGroundPos = value; }
		}
		public float Distance {
			get { return m_fDistance; }
			set { m_fDistance = value; }
		}
		public float Angle {
			get { return m_fAngle; }
			set { m_fAngle = value; }
		}
		public float TouchesDistacne {
			get { return m_fTouchesDistacne; }
			set { m_fTouchesDistacne = value; }
		}

		public TouchMetrics()
		{
			m_vScreenPosList.Add(Vector2.zero);
			m_vScreenPosList.Add(Vector2.zero);
		}
	}

	protected Battle m_battle;
	protected Stylus m_stylus;
	protected World m_world;
	protected ESide m_eSide;
	protected RelatedButtons m_relatedButtons;
	protected BattleMarket m_marketplace;
	protected Tutorial m_tutorial;

	protected Model m_selectedModel;
	protected Model m_lastSelectedModel;

	protected bool m_bDragEnabled = true;

	protected EStylusDownReason m_eStylusDownReason = EStylusDownReason.None;
	protected Vector2 m_vStylusDownScreenPos = Vector2.zero;
	protected Vector2 m_vLastStylusScreenPos = Vector2.zero;

	// Used for zoom and dragging the camera to depict how the stylus has moved 
	// through two frames
	protected Vector2 m_vStylusSlowScreenPosOld = Vector2.zero;
	protected Vector2 m_vStylusSlowScreenPosNew = Vector2.zero;

	// Used for double tap to reset the camera
	protected float m_fPreLastTapGameTime = 0f;
	protected float m_fLastTapGameTime = 0f;

	// Camera inertial movement
	protected float m_fGroundRotateInertialSpeed = 0f;
	protected float m_fGroundInertialMovementUpdateTime = 0f;
	protected float m_fGroundDistanceChanceSpeed = 0f;
	protected Vector3 m_vGroundMoveInertialSpeed = Vector3.zero;
	protected Vector3 m_vGroundPosForInertialMovement = Vector3.zero;

	// Auto scrolling the marketplace panel
	protected float m_fMarketplaceAutoScrollSpeed = 0f;
	protected float m_fMarketplaceAutoScrollTime = 0f;

	protected bool m_bPrevStylusState;

	protected EGameState m_PrevGameState = EGameState.Playing;

	protected Phase m_ItemHoldPhase = new Phase();
	protected MarketplaceItem m_prevMarketItem = null;
	protected LevelObjModel m_prevLvlObjModel = null;


	protected bool m_bReleasedStylus = true;

	// Drop targets
	protected DropTargetsHighlight m_dropTargetsHighlight = null;

	// Multitouch
	protected bool m_bReinitMultitouch = true;
	protected List<Vector2> m_oldFrameTouchesList = new List<Vector2>(2);
	protected List<Vector2> m_currentFrameTouchesList = new List<Vector2>(2);

	protected Vector2 m_vMarketHelperPos = Vector2.zero;

	public BattleInput(Battle match, World world, RelatedButtons relatedButtons, Stylus stylus, BattleMarket marketplace)
	{
		m_battle = match;
		m_eSide = m_battle.Game.SharedState.Side;
		m_world = world;
		m_relatedButtons = relatedButtons;
		m_stylus = stylus;
		m_marketplace = marketplace;
		m_tutorial = new Tutorial (this);
		m_dropTargetsHighlight = new DropTargetsHighlight(match, marketplace);

	}

	public bool DragEnabled
	{
		get {
			return m_bDragEnabled;
		}
		set {
			m_bDragEnabled = value;
		}
	}

	public Battle Battle {
			get { return m_battle; }
			set { m_battle = value; }
		}

	public Stylus Stylus {
		get { return m_stylus; }
		set { m_stylus = value; }
	}

	public World World {
		get { return m_world; }
		set { m_world = value; }
	}

	public BattleMarket BattleMarket {
		get { return m_marketplace; }
		set { m_marketplace = value; }
	}

	public Model SelectedModel {
		get { return m_selectedModel; }
		set { m_selectedModel = value; }
	}
	public Model LastSelectedModel {
		get { return m_lastSelectedModel; }
		set { m_lastSelectedModel = value; }
	}

	public EStylusDownReason StylusDownReason {
		get { return m_eStylusDownReason; }
	}

	public float MarketplaceAutoScrollSpeed {
		get { return m_fMarketplaceAutoScrollSpeed; }
		set { m_fMarketplaceAutoScrollSpeed = value; }
	}

	public Phase ItemHoldPhase {
		get { return m_ItemHoldPhase; }
		set { m_ItemHoldPhase = value; }
	}

	public void SelectAtScreenPos(Vector2 vScreenPos)
	{
		m_lastSelectedModel = m_selectedModel;
		m_selectedModel = null;
		float fClosestSelectableSqrDist = float.MaxValue;
		SmartCamera camera = m_world.ActiveCamera;
		if (camera == null)
			return;

		Vector3? point = camera.FindPointOnGround(vScreenPos);
		if (point.HasValue == false)
			return;

		Vector3 vWorldPos = point.Value;
		Vector3 calcVector = vWorldPos - camera.Position;
		float fCalcDist = calcVector.magnitude;
		foreach (Model selectable in m_world.AllSelectablesList)
		{
			// Checking if the point in front of the camera is within the selectedable
			Model select = null;
			if (selectable.BoundingShape.IsInContact(camera.Position, 
				vWorldPos, fCalcDist))
				select = selectable;
			else
				continue;

			if (select != null)
			{
				// Finding the distance from the point excatly on the ground
				// See which one of the entities is closer in length to that point
				float fSelectableDist = (select.Position - vWorldPos).magnitude;
				if (fSelectableDist < fClosestSelectableSqrDist)
				{
					m_selectedModel = select;
					fClosestSelectableSqrDist = fSelectableDist;
				}
			}
		}
	}

	public bool IsBusy()
	{
		return m_eStylusDownReason == EStylusDownReason.MarketplaceItem
			|| m_eStylusDownReason == EStylusDownReason.DragOrSelect
			|| m_eStylusDownReason == EStylusDownReason.Drag;
	}

	public void PauseInput()
	{
		m_bPrevStylusState = m_stylus.Enabled;
		// Records Paused whatever the battle state is, so the saved stylus state is restored on
		// the next Playing frame in Update.
		m_PrevGameState = EGameState.Paused;
		m_stylus.Enabled = true;
	}

	public int GetFingersCount()
	{
		// Counting valid fingers
		int iFingers = 0;
		foreach (Touch touch in UnityEngine.Input.touches)
		{
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				++iFingers;
		}
		return iFingers;
	}

	protected void UpdateLastFrameTouches()
	{
		// Getting valid touches
		m_currentFrameTouchesList.Clear();
		foreach (Touch touch in UnityEngine.Input.touches)
		{
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				m_currentFrameTouchesList.Add(new Vector2(touch.position.x, Screen.height - 1 - touch.position.y));
		}

		// Compare with the old frame touches
		// Smoothing touches between frames
		if (m_oldFrameTouchesList.Count > 0 && m_oldFrameTouchesList.Count == m_currentFrameTouchesList.Count && m_bReinitMultitouch == false)
		{
			for (int i = 0; i < m_oldFrameTouchesList.Count; ++i)
			{
				m_currentFrameTouchesList[i] = Vector2.Lerp(m_oldFrameTouchesList[i], m_currentFrameTouchesList[i], 0.5f);
				m_oldFrameTouchesList[i] = m_currentFrameTouchesList[i];
			}
		}
		else
		{
			m_oldFrameTouchesList.Clear();
			foreach (Vector2 vec in m_currentFrameTouchesList)
				m_oldFrameTouchesList.Add(vec);
		}
	}
	protected bool EitherFingerFirstTouch()
	{
		foreach (Touch touch in UnityEngine.Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
				return true;
		}
		return false;
	}

	protected TouchMetrics GetTouchMetricsFromFrameTouches(SmartCamera camera, TouchMetrics lastFrameMetrics)
	{
		TouchMetrics currentMetrics = new TouchMetrics();

		if (m_currentFrameTouchesList.Count == 2)
		{
			currentMetrics.ScreenPosList[0] = m_currentFrameTouchesList[0];
			currentMetrics.ScreenPosList[1] = m_currentFrameTouchesList[1];

			Vector3? ground1 = camera.FindPointOnGround(m_currentFrameTouchesList[0]);
			Vector3? ground2 = camera.FindPointOnGround(m_currentFrameTouchesList[1]);
			if (ground1.HasValue && ground2.HasValue)
			{
				currentMetrics.GroundPos = (ground1.Value + ground2.Value) / 2f;
				if (lastFrameMetrics == null)
				{
					Vector3 distVec = ground1.Value - ground2.Value;
					currentMetrics.Distance = distVec.magnitude;
					currentMetrics.Angle = -Global.Math.CalcHeading(distVec) * Mathf.Rad2Deg;
					currentMetrics.TouchesDistacne = (m_currentFrameTouchesList[0] - m_currentFrameTouchesList[1]).magnitude;
				}
			}
			// Move based on last frame to smooth the movement between frames
			if (lastFrameMetrics != null)
			{
				// Getting the average distance because the two vectors are just shifted in their magnitude the same
				Vector2 vShift = ((m_currentFrameTouchesList[0] + m_currentFrameTouchesList[1]) / 2f) - ((lastFrameMetrics.ScreenPosList[0] + lastFrameMetrics.ScreenPosList[1]) / 2f);
				ground1 = camera.FindPointOnGround(m_currentFrameTouchesList[0] - vShift);
				ground2 = camera.FindPointOnGround(m_currentFrameTouchesList[1] - vShift);
				if (ground1.HasValue && ground2.HasValue)
				{								
					Vector3 distVec = ground1.Value - ground2.Value;
					currentMetrics.Distance = distVec.magnitude;
					currentMetrics.Angle = -Global.Math.CalcHeading(distVec) * Mathf.Rad2Deg;
					currentMetrics.TouchesDistacne = (m_currentFrameTouchesList[0] - m_currentFrameTouchesList[1]).magnitude;
				}

			}
		}
		return currentMetrics;
	}

	protected void GroundInertialMovement(float fDeltaTime)
	{
		SmartCamera camera = m_world.ActiveCamera;
		if (camera == null || m_eStylusDownReason == EStylusDownReason.Zoom || m_eStylusDownReason == EStylusDownReason.Drag || m_eStylusDownReason == EStylusDownReason.DragOrSelect)
			return;

		// Update inertia smoothly taking into the speed
		float fInertialUpdateTime = 1f / Global.Consts.Battle.Camera.InertialMovementUpdateFrequency;
		m_fGroundInertialMovementUpdateTime += fDeltaTime;
		// Decay runs at a fixed rate independent of frame rate: each tick of
		// 1/InertialMovementUpdateFrequency seconds applies one damping step, and leftover time
		// carries to the next frame, so a long frame applies several steps.
		while (m_fGroundInertialMovementUpdateTime >= fInertialUpdateTime)
		{				
			// Damping is stronger at high speed: a move speed of 2000 is multiplied by 0.97/2 =
			// 0.485 per tick, while a speed near 0 is multiplied by almost exactly 0.97.
			m_vGroundMoveInertialSpeed *= 0.97f / (1f + (m_vGroundMoveInertialSpeed.magnitude / 2000f));
			m_fGroundRotateInertialSpeed *= 0.97f / (1f + (Mathf.Abs(m_fGroundRotateInertialSpeed) / 2000f));
			// The zoom speed uses a divisor of 100 instead of 2000, so it falls off much faster
			// than pan or rotation; a zoom speed of 100 is halved to about 0.485 of itself per
			// tick.
			m_fGroundDistanceChanceSpeed *= 0.97f / (1f + (Mathf.Abs(m_fGroundDistanceChanceSpeed) / 100f));
			
			// Minus, in case time is bigger than one and we have some time for more cycles
			m_fGroundInertialMovementUpdateTime -= fInertialUpdateTime;
		}

		camera.Move(m_vGroundMoveInertialSpeed * fDeltaTime);

		m_vGroundPosForInertialMovement += m_vGroundMoveInertialSpeed * fDeltaTime;
		// The minus is because it handles clok wise rotaton on the ground with positive angles
		camera.RotateAroundPos(-m_fGroundRotateInertialSpeed * fDeltaTime, m_vGroundPosForInertialMovement);
		float fFocusDist = (camera.Position - m_vGroundPosForInertialMovement).magnitude;
		float fNewFocusDist = fFocusDist + (m_fGroundDistanceChanceSpeed * fDeltaTime);
		// Zoom is applied as a ratio of new to old focus distance. A focus distance of 0 gives a
		// division by zero, so the camera must never sit exactly on the pivot point.
		float fZoomFactorChance = fNewFocusDist / fFocusDist;
		camera.Zoom(fZoomFactorChance, m_vGroundPosForInertialMovement);
	}

	private void AutoScrollMarketplace(float fDeltaTime)
	{
		// Attempt to scroll the market a little bit to ease its physical shift
		float fAutoScrollingInverval = 1f / Global.Consts.Battle.Marketplace.AutoScrollUpdateFrequency;
		m_fMarketplaceAutoScrollTime += fDeltaTime;
		// Same fixed-rate stepping as the camera inertia: the speed decays by 0.99/(1 +
		// |speed|/10000) per tick, so 10000 becomes about 4950 while small speeds lose only 1% per
		// tick.
		while (m_fMarketplaceAutoScrollTime >= fAutoScrollingInverval)
		{
				float fNewMarketplaceAutoScrollSpeed = m_fMarketplaceAutoScrollSpeed * 0.99f / (1f + Mathf.Abs(m_fMarketplaceAutoScrollSpeed) / 10000f);
				m_fMarketplaceAutoScrollSpeed = fNewMarketplaceAutoScrollSpeed;
			m_fMarketplaceAutoScrollTime -= fAutoScrollingInverval;
		}
		// Applied after the decay with the full frame time, so the speed set while the finger
		// dragged the market keeps scrolling it after release.
		m_marketplace.HorizontalMove(m_fMarketplaceAutoScrollSpeed * fDeltaTime);
	}

	public void Update(float fDeltaTime)
	{
		// Restores the stylus state saved by PauseInput only once, on the first Playing frame
		// after a pause, and clears the paused marker so later frames do not overwrite it again.
		if (m_battle.GameState == EGameState.Playing && m_PrevGameState == EGameState.Paused)
		{
			m_stylus.Enabled = m_bPrevStylusState;
			m_PrevGameState = EGameState.Playing;
		}

		// Tutorial
		if (m_battle.m_bTutorial)
		{
			if (m_battle.BasicTutorial)
            {
                m_tutorial.UpdateBasicTutorial(fDeltaTime);
            }
			else if (m_battle.CombatTutorial)
            {
                m_tutorial.UpdateCombatTutorial(fDeltaTime);
            }
          	m_battle.StoryManager.Update(fDeltaTime, m_stylus);
          	m_tutorial.UpdateTimerText();
	   	}


		if (m_stylus.IsDown)
		{
			Vector2 vStylusLastFrameScreenPos = new Vector2(m_stylus.PosX, m_stylus.PosY);
			// We need to calculate the distance so we can keep track in the stylus stationary long enough
			// That's when help we should help pop up!
			Vector2 vActivationDistance = vStylusLastFrameScreenPos - m_vStylusDownScreenPos;
			// Measured from the down position, not the previous frame, so slow creep adds up and
			// eventually cancels the hold-for-help timer.
			float fStylushLastFrameSqMoveDistance = vActivationDistance.sqrMagnitude;
			// The priority here is to hide the helper when the player moved the stylus enough
			// And vice versa!
			bool bStylusWithinActivationDist =  fStylushLastFrameSqMoveDistance < (Global.Consts.UI.Drag.activationDistance * Global.Consts.UI.Drag.activationDistance);
			bool bClickedOnAButton = m_relatedButtons.FindButtonAtPoint(m_stylus.PosX, m_stylus.PosY) != null;

			Helper.HelperArea helperArea = m_battle.Helper.ClickedOnHelperArea(vStylusLastFrameScreenPos);
			
			// Figure out if the player in clicking a helper area
			if (helperArea != null)
			{
				// m_bReleasedStylus is true only after a frame with nothing pressed in the final
				// else branch, so help never appears for a touch that began while another gesture
				// was still resolving.
				if (bStylusWithinActivationDist && !m_bReleasedStylus && !bClickedOnAButton)
				{	
					m_eStylusDownReason = EStylusDownReason.InteractWithUI;

					// The hold phase fills over ItemHoldDuration; the help stays hidden until the
					// hold has lasted that long without leaving the activation distance.
					if (m_ItemHoldPhase.IsAtMax())
					{	
					    Vector2 newCenterValForHelper = new Vector2(helperArea.RectArea.center.x, helperArea.RectArea.center.y + 50f * Stage.FixNoStretch);
					    m_battle.Helper.Show((new Helper.HelperStrings(m_eSide, helperArea.EHelper)), newCenterValForHelper, true);
					}
				    else
					{
						m_ItemHoldPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration);
					}
				}
				else
				{	
					// Any movement or button hit clears the release flag, so help cannot return
					// during this press even if the finger moves back.
					m_bReleasedStylus = false;
					m_battle.Helper.Hide();
				}
				
			}

			// We're still in the reset stage of the stylus selection
			if (m_eStylusDownReason == EStylusDownReason.None)
			{
				// The down position anchors the drag threshold, the help hold distance and the
				// vertical pull needed to lift a market item off the panel.
				m_vStylusDownScreenPos.x = m_stylus.PosX;
				m_vStylusDownScreenPos.y = m_stylus.PosY;

				// Initializing the two special vectors
				m_vStylusSlowScreenPosNew.x = m_stylus.PosX;
				m_vStylusSlowScreenPosNew.y = m_stylus.PosY;
				m_vStylusSlowScreenPosOld.x = m_stylus.PosX;
				m_vStylusSlowScreenPosOld.y = m_stylus.PosY;

				EMarketplaceSelect eSelection = m_marketplace.IsWithinArea(m_stylus.PosX, m_stylus.PosY);
				if (bClickedOnAButton)
				{
					m_eStylusDownReason = EStylusDownReason.InteractWithUI;
					AutoScrollMarketplace(fDeltaTime);
				}
				else if (eSelection == EMarketplaceSelect.Item)
				{
					bool bMarketItemGrabbed = m_marketplace.GrabAnItem((int)vStylusLastFrameScreenPos.x, (int)vStylusLastFrameScreenPos.y);
					// Touching an item that cannot be grabbed scrolls the panel instead, so a
					// press on the market is never left without a state.
					m_eStylusDownReason = bMarketItemGrabbed ? EStylusDownReason.Marketplace : EStylusDownReason.MarketplaceScroll;
				}
				else if (eSelection == EMarketplaceSelect.Panel)
				{
					m_eStylusDownReason = EStylusDownReason.MarketplaceScroll;		
				}
				else if (GetFingersCount() == 2)
				{
					m_eStylusDownReason = EStylusDownReason.Zoom;
				}
				else
				{
					m_eStylusDownReason = EStylusDownReason.DragOrSelect;

					// Attempt to scroll the market a little bit to ease its physical shift
					AutoScrollMarketplace(fDeltaTime);		
				}
				
				// Double Tap Logic
				if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
				{
					float fCurrentTime = Time.realtimeSinceStartup;
					m_fPreLastTapGameTime = m_fLastTapGameTime;
					m_fLastTapGameTime = fCurrentTime;
				}
				else
				{
					m_fPreLastTapGameTime = 0f;
					m_fLastTapGameTime = 0f;
				}
			}
			else
			{				
				// Update the slow stylus screen positions
				m_vStylusSlowScreenPosOld.x = m_vStylusSlowScreenPosNew.x;
				m_vStylusSlowScreenPosOld.y = m_vStylusSlowScreenPosNew.y;
				// Each frame moves the smoothed position halfway to the finger, so camera drag
				// follows the finger with a short lag and spread-out steps, e.g. a jump of 40 px
				// shows up as 20, 10, 5 px.
				m_vStylusSlowScreenPosNew.x = Mathf.Lerp(m_vStylusSlowScreenPosNew.x, m_stylus.PosX, 0.5f);
				m_vStylusSlowScreenPosNew.y = Mathf.Lerp(m_vStylusSlowScreenPosNew.y, m_stylus.PosY, 0.5f); 

				if (m_eStylusDownReason == EStylusDownReason.Marketplace ||
					m_eStylusDownReason == EStylusDownReason.MarketplaceScroll)
				{
					// Scrolling the marketplace
					float fHorizontalMoveDelta = vStylusLastFrameScreenPos.x - m_vLastStylusScreenPos.x;
					float fItemOffset = 0f;
					// In case it's an item that the player is trying to get off the market, then we gotta
					// add the pic offset as otherwise we get a jump when we remove the pic
					MarketplaceItem selectedItem = m_marketplace.GetSelectedItem();
					if (selectedItem != null)
					{
						// The pic and tag offset is added while an item is held, so the panel does
						// not jump when the picture is taken out of it.
						fItemOffset = selectedItem.GetItemPicAndTagOffetXIn800() * Global.Consts.Input.SnapMoveMult;
					}
					m_marketplace.HorizontalMove((fHorizontalMoveDelta + fItemOffset) / (float)Stage.FixX);
					// Blends the finger speed at 40% into the running speed; the result keeps
					// scrolling the panel after release through AutoScrollMarketplace.
					if (fDeltaTime > 0f)
						m_fMarketplaceAutoScrollSpeed = (m_fMarketplaceAutoScrollSpeed * .6f + ((fHorizontalMoveDelta / fDeltaTime)) * .4f);
					
					// Update last frame holder
					m_vLastStylusScreenPos.x = m_stylus.PosX;
					m_vLastStylusScreenPos.y = m_stylus.PosY;


					// When no item is held, one is grabbed for a moment only to find what is under
					// the finger for the help popup, and the selection is cleared again below.
					bool bHadToForceItemGrab = false;
					if (m_marketplace.GetSelectedItem() == null)
					{
						m_marketplace.ForceGrabAnItem(m_stylus.PosX, m_stylus.PosY);
						bHadToForceItemGrab = true;
					}
					MarketplaceItem selecteditemTest = m_marketplace.GetSelectedItem();

					// Parts form the helpers system
					if (bStylusWithinActivationDist &&
						selecteditemTest != null && !m_bReleasedStylus &&
						m_prevMarketItem == selecteditemTest)
					{				
						if (m_ItemHoldPhase.IsAtMax())
						{
							float fYMove = (m_battle.Game.SharedState.Side == ESide.Order ? 150 : 110) * Stage.FixNoStretch;
							// The help position is fixed on the first frame it shows so the popup
							// does not follow the item; zero means "not set yet".
							if (m_vMarketHelperPos == Vector2.zero)
								m_vMarketHelperPos = new Vector2(selecteditemTest.ItemPic.CenterPos.x, selecteditemTest.ItemPic.CenterPos.y - fYMove);
							m_battle.Helper.Show((new Helper.HelperStrings(m_eSide, selecteditemTest.Item)), m_vMarketHelperPos, true);
						}
						else
						{
							m_ItemHoldPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration);

							m_vMarketHelperPos = Vector2.zero;
						}
					}
					else
					{	
						m_bReleasedStylus = false;
						m_battle.Helper.Hide();
						m_vMarketHelperPos = Vector2.zero;
					}

					m_prevMarketItem = selecteditemTest;


					if (bHadToForceItemGrab)
						m_marketplace.SelectedItem = null;


					if (m_eStylusDownReason == EStylusDownReason.Marketplace)
					{
						m_marketplace.MoveAnItem((int)vStylusLastFrameScreenPos.x, (int)vStylusLastFrameScreenPos.y);									
						Vector2 vDragMovementD = m_vStylusDownScreenPos - vStylusLastFrameScreenPos;
						// Screen y here grows downward (touch y is flipped elsewhere with
						// Screen.height - 1 - y), so a positive down minus current value means the
						// finger moved up, off the panel towards the field.
						if (vDragMovementD.y >= Global.Consts.Input.CriticalVerticalDist)
						{
							m_eStylusDownReason = EStylusDownReason.MarketplaceItem;
							m_dropTargetsHighlight.Show();

							m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndItemAttach);

							m_marketplace.SelectedItem.ItemPic.Alpha = Global.Consts.Battle.Marketplace.PurchaseItemAlpha;
						}
					}
				}
				// Here we need to check the vertical distance, and we if we get below a certain critical value
				// we just go back to the previous action of the marketplace
				// This gives a seamless transition from even out of pickup region then back in
				else if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem)
				{
					m_marketplace.MoveAnItem((int)vStylusLastFrameScreenPos.x, (int)vStylusLastFrameScreenPos.y);

					Vector2 vVerticalDragDistVect = vStylusLastFrameScreenPos - m_vStylusDownScreenPos;
					float fVertDist = Mathf.Abs(vVerticalDragDistVect.y);
					if (fVertDist < Global.Consts.Input.CriticalVerticalDist)
					{
						m_eStylusDownReason = EStylusDownReason.Marketplace;
						m_marketplace.SelectedItem.ItemPic.Alpha = 1f;
						m_dropTargetsHighlight.Hide();

						m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndItemAttach);
					}
					else
					{
						m_dropTargetsHighlight.Update(fDeltaTime);
					}
				}
				else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect
					|| m_eStylusDownReason == EStylusDownReason.Drag)
				{
					// Detect mutli touch
					if (GetFingersCount() == 2)
					{
						m_eStylusDownReason = EStylusDownReason.Zoom;
					}
					else
					{				
						// Check if the stylus change its position greatly, compared to the selectionActivationDist
						// By determining detecting any sqrdist difference grater than the activation dist, we turn to Stylus Drag!
						if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
						{
							Vector2 vDisDown = vStylusLastFrameScreenPos - m_vStylusDownScreenPos;
							fStylushLastFrameSqMoveDistance = vDisDown.sqrMagnitude;
							// Once past the activation distance the press is only a drag and can
							// never select on release, because the state stays Drag.
							if (fStylushLastFrameSqMoveDistance > (Global.Consts.UI.Drag.activationDistance * Global.Consts.UI.Drag.activationDistance))
							{
								SelectedModel = null;
								m_eStylusDownReason = EStylusDownReason.Drag;
								m_battle.Helper.Hide();
							}
							else
					        {
								// Parts from the helper System
							    SelectAtScreenPos(m_vLastStylusScreenPos);
							    LevelObjModel lvlObjModel = m_selectedModel as LevelObjModel;

							    if (bStylusWithinActivationDist && lvlObjModel != null &&
							    	!m_bReleasedStylus && m_prevLvlObjModel == m_selectedModel &&
									lvlObjModel.LevelObj != ELevelObj.Prop)
								{
								    if (m_ItemHoldPhase.IsAtMax())
								    {
										if (lvlObjModel != null)
										{
											Vector2 pos = (Vector2)m_world.ActiveCamera.GetWorldToScreen(m_selectedModel.Position).Value;
											Vector2 newCenterPosForTheHelper = new Vector2(pos.x, pos.y - 100f * Stage.FixNoStretch);
											m_battle.Helper.Show((new Helper.HelperStrings(m_eSide, lvlObjModel)), newCenterPosForTheHelper, false);
										}
								    }
								    else
								    {
								    	m_ItemHoldPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration);
								    }
							    }
								else
								{
									m_bReleasedStylus = false;
									m_battle.Helper.Hide();
								}
							    m_prevLvlObjModel = lvlObjModel;

								// Enemy models may show help but are never kept as selected during
								// the press.
								if (m_selectedModel != null && m_selectedModel.Side != m_battle.Game.SharedState.Side)
									m_selectedModel = null;
							}
						}

						// Move the camera around
						if(m_bDragEnabled)
						{
							SmartCamera camera = m_world.ActiveCamera;
							if (camera != null)
							{
								// Using the camera and the Z position, calculate the (x, y) center stage movement kinda way
								// Get where the camera is looking at from Z point, then calculate the intersection point between where the player touched and the view
								Vector3? lastFramePointOnGround = camera.FindPointOnGround(m_vStylusSlowScreenPosOld);
								Vector3? currentFramePointOnGround = camera.FindPointOnGround(m_vStylusSlowScreenPosNew);
								if (lastFramePointOnGround.HasValue && currentFramePointOnGround.HasValue)
								{
									// Old minus new ground point: the camera moves opposite the
									// finger so the touched ground stays under it.
									Vector3 moveVec = (lastFramePointOnGround.Value - currentFramePointOnGround.Value);
									// Update inertial movement
									if (fDeltaTime > 0f)
									{
										float fSpeedMag = (moveVec).magnitude / fDeltaTime;

										float fMovingSpeedMult = fSpeedMag / Global.Consts.Battle.Camera.MoveSpeedAvg;
										// Pow 1.15 of speed relative to MoveSpeedAvg, clamped to
										// 1..3: slow drags move 1:1, and a drag at 2x the average
										// moves about 2.2x.
										float fMovingSpeedMultClamped = Mathf.Clamp(Mathf.Pow(fMovingSpeedMult, 1.15f), 1f, 3f);
										moveVec *= fMovingSpeedMultClamped;

										m_vGroundMoveInertialSpeed = (m_vGroundMoveInertialSpeed * .6f + ((moveVec) / fDeltaTime) * .4f);
										// Immediatelly stop any rotation/zooming
										m_fGroundRotateInertialSpeed = 0;
										m_fGroundDistanceChanceSpeed = 0;
									}
									camera.Move(moveVec);
								}
							}
						}
						 
					}

					// Attempt to scroll the market a little bit to ease its physical shift
					AutoScrollMarketplace(fDeltaTime);		
				}
				// Pinch to zoom in and out
				else if (m_eStylusDownReason == EStylusDownReason.Zoom && m_battle.m_bTutorial == false)
				{
					// make sure it's all fine with mutli touch now
					int iFingers = GetFingersCount();
					// Lifting one finger goes to Drag, not DragOrSelect, so the end of a pinch can
					// never count as a tap or selection; re-init forces fresh baselines if a
					// second finger returns.
					if (iFingers == 1)
					{
						m_eStylusDownReason = EStylusDownReason.Drag;
						m_bReinitMultitouch = true;
					}
					if (iFingers == 2)
					{
						SmartCamera camera = m_world.ActiveCamera;

						if (camera != null)
						{
							// On a new finger or after re-init only the baselines are taken; a
							// delta is never computed from stale positions, which would make the
							// camera jump.
							if (EitherFingerFirstTouch() || m_bReinitMultitouch)
							{
								UpdateLastFrameTouches();	
								m_bReinitMultitouch = false;
							}
							else	
							{
								// Metrics are built from the smoothed touches before and after the
								// update, so each delta covers one frame of the halfway-smoothed
								// positions.
								TouchMetrics lastTouch = GetTouchMetricsFromFrameTouches(camera, null);
								UpdateLastFrameTouches();
								TouchMetrics curTouch = GetTouchMetricsFromFrameTouches(camera, lastTouch);
									

								float fPreDist = (lastTouch.ScreenPosList[0] - lastTouch.ScreenPosList[1]).magnitude;
								float fNewDist = (curTouch.ScreenPosList[0] - curTouch.ScreenPosList[1]).magnitude;
								float fScreenRadius = (fPreDist + fNewDist) * 0.5f;

								float fDistDif = Mathf.Abs(fPreDist - fNewDist);
								float fRotateScreenFactor = Mathf.Pow(fScreenRadius / Screen.width, 0.7f);

								float fScreenDist = (curTouch.ScreenPosList[0] - lastTouch.ScreenPosList[0]).magnitude 
									+ (curTouch.ScreenPosList[1] - lastTouch.ScreenPosList[1]).magnitude;
								// Parallel touching on the screen ignores translation and rotation
								float fFrontBackMoveFactor = fDistDif / fScreenDist;


								// Move front back
								if ((lastTouch.GroundPos.x != curTouch.GroundPos.x
								    || lastTouch.GroundPos.y != curTouch.GroundPos.y
								    || lastTouch.GroundPos.z != curTouch.GroundPos.z))
								{
									// Update inertial movement
									Vector3 moveVec = lastTouch.GroundPos - curTouch.GroundPos;

									if (fDeltaTime > 0f)
									{
										float fDisMag = (lastTouch.GroundPos - curTouch.GroundPos).magnitude;
										float fMovingSpeedMag = (fDisMag / fDeltaTime);

										float fMovingSpeedMult = fMovingSpeedMag / Global.Consts.Battle.Camera.MoveSpeedAvg;
										float fMovingSpeedMultClamped = Mathf.Clamp(Mathf.Pow(fMovingSpeedMult, 1.15f), 1f, 3f);

										moveVec *= fMovingSpeedMultClamped;
									}
									camera.Move(moveVec);

									if (fDeltaTime > 0f)
										m_vGroundMoveInertialSpeed = (m_vGroundMoveInertialSpeed * .6f) + ((moveVec) / fDeltaTime) * .4f; 
								}
								else
								{
									m_vGroundMoveInertialSpeed *= .6f;
								}

								// Moving the camera closser or farther away from the ground pos
								// factor calculated on the screen, taking into concedration a possible rotation
								// Since the rotation can change the difference between finger touches as the finger distance from ground contracts
								// Also, the more the rotation, the more the ground distance takes into consideration
								float fRotationContributionCurve = Mathf.Pow(curTouch.TouchesDistacne / (Screen.width * 0.1f), 5);
								// Based on those two factors, we can come up with a weight from zero to one telling us how much from one to the other
								float fRotationContributionFactor = fRotationContributionCurve / (fRotationContributionCurve + 1);

								// Ground distances of 1 or less are skipped to avoid division
								// blow-ups in the ratio below.
								if (lastTouch.Distance != curTouch.Distance && lastTouch.Distance > 1f && curTouch.Distance > 1f)
								{
									float fDistWeighted = Mathf.Lerp(lastTouch.Distance, curTouch.Distance, fRotationContributionFactor);									
									// The back and forward movement
									float fChangeFactor = Mathf.Lerp(1f, fDistWeighted / lastTouch.Distance, Mathf.Pow(fFrontBackMoveFactor, 3));

									if (fDeltaTime > 0f)
									{									
										float fWightedDist = fDistWeighted - lastTouch.Distance;
										float fZoomingSpeedMag = Mathf.Abs(fWightedDist) / fDeltaTime;

										float fZoomingSpeedMult = fZoomingSpeedMag / Global.Consts.Battle.Camera.ZoomSpeedAvg;
										float fZoomingSpeedMultClamped = Mathf.Clamp(Mathf.Pow(fZoomingSpeedMult, 1.15f), 1f, 3f);

										// Raising the ratio to a power above 1 exaggerates fast
										// pinches, e.g. 0.9 at power 2 gives 0.81.
										fChangeFactor = Mathf.Pow(fChangeFactor, fZoomingSpeedMultClamped);
									}
						
									// camera.position is low enought, applying a basic zoom
									float fFocusDist = (camera.Position - curTouch.GroundPos).magnitude;								
									camera.Zoom(fChangeFactor, curTouch.GroundPos);

									// Update inertial movement
									if (fDeltaTime > 0f)
									{
										float fZoomInterchange = (fFocusDist * (fChangeFactor - 1f) / fDeltaTime);
										m_fGroundDistanceChanceSpeed = (m_fGroundDistanceChanceSpeed * .6f + fZoomInterchange * .4f);
									}
								}
								else
								{
									m_fGroundDistanceChanceSpeed = m_fGroundDistanceChanceSpeed * .6f;
								}

								// Rotate around center point
								if (lastTouch.Angle != curTouch.Angle)
								{
									float fInverseScreenDist = 1f - Mathf.Pow(fFrontBackMoveFactor, 3);
									float fWeight = fRotationContributionFactor * fInverseScreenDist * fRotateScreenFactor;
									// Unwraps across the ±180 boundary so 170 to -170 counts as a
									// 20 degree turn, not -340.
									if (curTouch.Angle - lastTouch.Angle > 180f)
										lastTouch.Angle += 360f;
									else if (lastTouch.Angle - curTouch.Angle > 180f)
										curTouch.Angle += 360f;
									float fAngleWeighted = Mathf.Lerp(lastTouch.Angle, curTouch.Angle, fWeight);
									float fDeltAngle = fAngleWeighted - lastTouch.Angle;

									if (fDeltaTime > 0f)
									{
										float delAngleMag = Mathf.Abs(fDeltAngle) / fDeltaTime;
										
										float fRotationSpeedMult = delAngleMag / Global.Consts.Battle.Camera.RotationSpeedAvg;
										// Rotation uses a steeper curve than panning (power 1.5,
										// clamp 1..5), so quick twists turn much farther.
										float fMovRotationSpeedMultClamped = Mathf.Clamp(Mathf.Pow(fRotationSpeedMult, 1.5f), 1f, 5f);

										fDeltAngle *= fMovRotationSpeedMultClamped;

										m_fGroundRotateInertialSpeed = (m_fGroundRotateInertialSpeed * .6f + ((fDeltAngle) / fDeltaTime) * .4f);
										// The glide pivot is only set while rotating; pure pans
										// and zooms keep the previous pivot.
										m_vGroundPosForInertialMovement = curTouch.GroundPos;
									}
									camera.RotateAroundPos(-fDeltAngle, curTouch.GroundPos);
								}
								else
								{
									m_fGroundRotateInertialSpeed *= .6f;
								}
							}
						}
					}
					else
					{
						m_bReinitMultitouch = true;
					}

					// Attempt to scroll the market a little bit to ease its physical shift
					AutoScrollMarketplace(fDeltaTime);		
				}
				else if (m_eStylusDownReason == EStylusDownReason.InteractWithUI)
				{					
					// Attempt to scroll the market a little bit to ease its physical shift
					AutoScrollMarketplace(fDeltaTime);	
				}
				
			}
			// Update last frame holder
			m_vLastStylusScreenPos.x = m_stylus.PosX;
			m_vLastStylusScreenPos.y = m_stylus.PosY;
		}
		else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
		{
			// Attempt to scroll the market a little bit to ease its physical shift
			AutoScrollMarketplace(fDeltaTime);		

			if (m_battle.SelectingEnabled)
			{
				// Selection happens on release, not press, and only for presses that never passed
				// the drag threshold.
				SelectAtScreenPos(m_vLastStylusScreenPos);	
				// We need to make sure that if we tapped an entity that's not allied with the player then
				// Start the targetting process thing and don't select it!
				if (m_selectedModel != null)
				{
					// Tapping any model cancels the double-tap reset, so quick taps on units do
					// not move the camera.
					m_fLastTapGameTime = 0f;
					m_fPreLastTapGameTime = 0f;
				}
				if (m_selectedModel != null && m_selectedModel.Side != m_battle.Game.SharedState.Side)
				{		
					// A long press that showed help must not also toggle targeting or change
					// selection.
					if (!m_ItemHoldPhase.IsAtMax())
						m_battle.ToggleTargeting(m_selectedModel);

					m_selectedModel = null;		
				}
                else if (!m_ItemHoldPhase.IsAtMax())
				    m_battle.UpdateEntitySelection();
			}

			// Double tap to reset the camera
			// Look if the two taps are in a predefined intervals
			float fCurrentTime = Time.realtimeSinceStartup;
			// The time before the last tap is zero after a reset, so a large difference never
			// matches the reset interval.
			float fTimeInter = fCurrentTime - m_fPreLastTapGameTime;
			if (fTimeInter < Global.Consts.Battle.Camera.TimeBetweenTapsForReset && m_battle.m_bTutorial == false)
			{
				SmartCamera camera = m_world.ActiveCamera;
				if (camera != null)
				{
					// The camera will take care of both clearing any old trasformation
					// And applying new ones by taking into consideration zooming
					camera.Soul.ToggleZoom(m_vLastStylusScreenPos);
				}

				// Reset the time
				m_fLastTapGameTime = 0f;
			}

			// Returning to None lets the next press pick its gesture again.
			m_eStylusDownReason = EStylusDownReason.None;
		}
		else if (m_eStylusDownReason == EStylusDownReason.Drag)
		{

			// When dragging the screen, we should always set last selected to null
			m_lastSelectedModel = m_selectedModel;
			m_selectedModel = null;

			if (m_battle.SelectingEnabled)
				m_battle.UpdateEntitySelection();

			m_eStylusDownReason = EStylusDownReason.None;
		}
		else if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem)
		{
			// A dropped item stops the panel drift so the market does not keep scrolling.
			m_fMarketplaceAutoScrollSpeed = 0;

			bool bSpentResource = false;

			MarketplaceItem selectedItem = m_marketplace.GetSelectedItem();
			if (selectedItem != null && selectedItem.CanBeGrabbed())
			{
				// We do this to make sure that we have selected a model in case we demeeded and end up dropping a spell onto a level obj like the mount
				if (selectedItem.ItemType == EMarketplaceItemType.Warrior)
					SelectAtScreenPos(selectedItem.Position);

				if (m_selectedModel != null
					|| selectedItem.ItemType == EMarketplaceItemType.Warrior
					|| selectedItem.ItemType == EMarketplaceItemType.Spell
					|| selectedItem.ItemType == EMarketplaceItemType.Enchantment
					|| selectedItem.ItemType == EMarketplaceItemType.Building)
				{
					switch (selectedItem.ItemType)
					{
						case EMarketplaceItemType.Building:
						{
							ELevelObj eLvlObjGrabbed = Marketplace.GetLevelObjType(selectedItem.Item);
							ESide eSide = ItemDataManager.GetLevelObjSide(eLvlObjGrabbed);
							float fRadius = selectedItem.LevelObjRadius;
							SmartCamera cameraBuilding = m_world.ActiveCamera;
							if (cameraBuilding == null)
								break;
							Vector3? pointBuilding = cameraBuilding.FindPointOnGround(selectedItem.Position);
							if (pointBuilding.HasValue == false)
						    	break;
							Vector3 vWorldPos = Global.Math.SnapGroundPos(pointBuilding.Value);

							LevelObjModel highestBuildingModel = null;

							bool bCanUseErectionSpot = false;
							// The castle and main camp may level to the cap; other buildings are
							// limited to the side's tier.
							int tierIdx = (eLvlObjGrabbed == ELevelObj.Castle || eLvlObjGrabbed == ELevelObj.MainCamp) ? Global.Consts.Battle.LevelObjs.LevelUp.LevelCap : m_battle.GetTier(eSide);
							LinkedList<LevelObjModel> lvlObjsList = m_battle.Game.World.LevelObjs.List(eSide);
							foreach (LevelObjModel levelObjModel in lvlObjsList)
							{
								// From the helpers
								bool bAsASpawn = levelObjModel.LevelObj == eLvlObjGrabbed
									&& levelObjModel.Soul.Level < tierIdx && levelObjModel.HealthNow > 0f;
								bool bAsErectionSpot = levelObjModel.LevelObj == ELevelObj.BuildingPlace && levelObjModel.Side == eSide
									&&  levelObjModel.Side == eSide && eLvlObjGrabbed != ELevelObj.Castle
									&& eLvlObjGrabbed != ELevelObj.MainCamp;
								if (bAsASpawn || bAsErectionSpot)
								{
									levelObjModel.Soul.ValidAsDropTarget = true;

									if (highestBuildingModel == null)
									{
										highestBuildingModel = levelObjModel;
									}
									else if (Global.Math.IsPos1CloserToTargetPos(levelObjModel.Position, highestBuildingModel.Position, vWorldPos))
									{
										highestBuildingModel = levelObjModel;
									}
								}
								else
								{
									levelObjModel.Soul.HighlightAsObstacle = false;
								}
							}
							// we should've snap to the clostest target
							if (highestBuildingModel != null)
							{
								float fDistTile = (highestBuildingModel.Position - vWorldPos).magnitude;
								// The drop must land within the target radius plus
								// IconDropDistance, otherwise nothing is built and the item snaps
								// back.
								if (fDistTile < highestBuildingModel.Radius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance)
								{
									bCanUseErectionSpot = true;
									vWorldPos = highestBuildingModel.Position;
								}
							}


							GameObject newBuilding = m_battle.GetLevelObjPrefab(eLvlObjGrabbed);

							if (bCanUseErectionSpot)
							{
								bSpentResource = m_battle.TryBuild(newBuilding, highestBuildingModel);
								if (bSpentResource)
									m_selectedModel = highestBuildingModel;
							}			

							if (bSpentResource)
								m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndBoughtBuilding);
							
							break;
						}
						case EMarketplaceItemType.Warrior:
						{
							EWarrior eWarriorGrabbed = Marketplace.GetWarriorType(selectedItem.Item);
							float fRadius = ItemDataManager.GetWarriorDefaultRadius(eWarriorGrabbed);

							SmartCamera cameraSoldier = m_world.ActiveCamera;
							if (cameraSoldier == null)
								break;
							Vector3? pointSoldier = cameraSoldier.FindPointOnGround(selectedItem.Position);
							if (pointSoldier.HasValue == false)
								break;
							Vector3 vWorldPos = pointSoldier.Value;

							// We spawn warriors inside the castle (and other) when purchsed!
							// Let's make the castle as the one that spawns new warriors!
							ELevelObj eLevelObjId = (m_battle.Game.SharedState.Side == ESide.Order) ?
							                                    ELevelObj.Castle : ELevelObj.MainCamp;
							LevelObjModel lvlObjModel = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eLevelObjId);
							if (lvlObjModel != null)
							{
								m_selectedModel = lvlObjModel;

								bool bHaveWarriorSpawn = m_battle.ShouldSpawnWarriors(m_battle.Game.SharedState.Side);
								var warriorInBuilding = m_battle.God.AddWarriorToBuilding(lvlObjModel, eWarriorGrabbed, bHaveWarriorSpawn);

								if (warriorInBuilding != null)
								{
									m_battle.God.RegisterNewWarriorCreated(eWarriorGrabbed);
									bSpentResource = true;
								}
							}

							if (bSpentResource)
							{
								// Tutorial
								if (selectedItem.Item == m_tutorial.Warrior && m_battle.m_bTutorial)
									m_tutorial.PurchasedItemCount++;

							    m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndBoughtWarrior);
							}
							break;
						}
					
						case EMarketplaceItemType.Enchantment:
						{
							EEnchantment eEnchantment = Marketplace.GetEnchantmentType(selectedItem.Item);
							SmartCamera camera = m_world.ActiveCamera;
							if (camera == null)
								break;
							Vector3? point = camera.FindPointOnGround(selectedItem.Position);
							if (point.HasValue == false)
								break;
							Vector3 vWorldPos = point.Value;
							
							bSpentResource = m_battle.ApplyEnchantAtGivenPosition(vWorldPos, eEnchantment);

							if (bSpentResource)
							    m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndBoughtEnchantment);
						    break;
						}
						case EMarketplaceItemType.Spell:
						{
							SmartCamera camera = m_world.ActiveCamera;
							if (camera == null)
								break;
							Vector3? point = camera.FindPointOnGround(selectedItem.Position);
							if (point.HasValue == false)
								break;
							Vector3 vWorldPos = point.Value;

							ESpell eSpellGrabbed = Marketplace.GetSpellType(selectedItem.Item);
							ESide eSpellSide = ItemDataManager.GetSpellSide(eSpellGrabbed);
							float fRadius = m_battle.ItemManager.GetSpellArea(eSpellGrabbed);
							float fRadiusSq = (fRadius * fRadius);
							switch (eSpellGrabbed)
							{
								case ESpell.Heal:
								case ESpell.Sprint:
				      			case ESpell.Might:
				      			case ESpell.Berserker:
				      			case ESpell.StoneSkin:
								case ESpell.Invisibility:
				      			{
									LinkedList<WarriorModel> warriors = m_battle.Game.World.Warriors.List(eSpellSide);
				      				foreach (WarriorModel warrior in warriors)
				      				{
										float fRadiusAndWarriorRadius = fRadius + warrior.Radius;
										float fRadiusAndWarriorRadiusSq = (fRadiusAndWarriorRadius * fRadiusAndWarriorRadius);

				      					// Summoned warriors are skipped, unless they are Chaos.
				      					if (warrior.HealthNow > 0f && (warrior.Summoned == false
											|| warrior.Side == ESide.Chaos)
				      						&& (warrior.Position - vWorldPos).sqrMagnitude <= fRadiusAndWarriorRadiusSq)
				      					{
											
											warrior.Soul.AddSpell(eSpellGrabbed);
											bSpentResource = true;
				      					}
				      				}
				      				break;
				      			}
								case ESpell.Duplicate:
								{
									LinkedList<WarriorModel> warriorList = new LinkedList<WarriorModel>();

									LinkedList<WarriorModel> warriors = m_battle.Game.World.Warriors.List(eSpellSide);
				      				foreach (WarriorModel warrior in warriors)
				      				{
										float fRadiusAndWarriorRadius = fRadius + warrior.Radius;
										float fRadiusAndWarriorRadiusSq = (fRadiusAndWarriorRadius * fRadiusAndWarriorRadius);

				      					if (warrior.HealthNow > 0f && warrior.Summoned == false
				      						&& (warrior.Position - vWorldPos).sqrMagnitude <= fRadiusAndWarriorRadiusSq)
				      					{
											warriorList.AddLast(warrior);
				      					}
				      				}
									// A Duplicate or Reanimate with no warriors in range spends
									// nothing.
									bSpentResource = warriorList.Count > 0;
									foreach (WarriorModel warrior in warriorList)
									{
										// Offsets the copy by up to ±1 on x and y so it does not
										// stack exactly on the original.
										Vector3 spawnOffset = new Vector3(Global.Random.value * 2f - 1f, Global.Random.value * 2f - 1f, 0f);
							            
										WarriorModel newWarrior = m_battle.God.SpawnWarriorInFieldNow(warrior.Warrior, warrior.Position + spawnOffset);
										newWarrior.Soul.Level = warrior.Soul.Level;
										newWarrior.HealthNow = warrior.HealthNow;
										newWarrior.HealthMax = warrior.HealthMax;
										newWarrior.Soul.Home = null;
										newWarrior.Soul.ForceAttack = true;
										newWarrior.Soul.UpdateLevelStats();
										// So that we won't try to pick it up
										newWarrior.Summoned = true;

										Texture tex = newWarrior.GetTexture();
										newWarrior.SetMaterial(m_battle.m_matDuplicatedWarrior);
										newWarrior.SetTexture(tex as Texture2D);
									}

									break;
								}
								case ESpell.Reanimate:
								{
									LinkedList<WarriorModel> warriorList = new LinkedList<WarriorModel>();
									LinkedList<WarriorModel> warriors = m_battle.Game.World.Warriors.ListAll;
				      				foreach (WarriorModel warrior in warriors)
				      				{
										float fRadiusAndWarriorRadius = fRadius + warrior.Radius;
										float fRadiusAndWarriorRadiusSq = (fRadiusAndWarriorRadius * fRadiusAndWarriorRadius);

				      					if (warrior.HealthNow <= 0f && warrior.Summoned == false
											&& warrior.Soul.IsDescendingToGrave() == false
				      						&& (warrior.Position - vWorldPos).sqrMagnitude <= fRadiusAndWarriorRadiusSq)
				      					{
											warriorList.AddLast(warrior);
				      					}
				      				}
									bSpentResource = warriorList.Count > 0;
									foreach (WarriorModel warrior in warriorList)
									{

										// Make sure that we remove the dead man's ghost
										warrior.Soul.DescendToGraveNow();
										m_world.DeadWarriorSoulsManager.MakeSureToNotUse(warrior.Soul);

										// Except that we want to respawn (x2) the same warrior with its upgraded skills
										WarriorModel newWarrior = m_battle.God.SpawnWarriorInFieldNow(warrior.Warrior, warrior.Position);
										newWarrior.Soul.Level = warrior.Soul.Level;
										newWarrior.HealthNow = warrior.HealthMax;
										newWarrior.HealthMax = warrior.HealthMax;
										newWarrior.Soul.Home = null;
										newWarrior.Soul.ForceAttack = true;
										newWarrior.Soul.UpdateLevelStats();
										// So that we won't try to pick it up
										newWarrior.Summoned = true;

										// Reanimate enemy
										if (newWarrior.Side == ESide.Order)
										{
											m_battle.Game.World.Warriors.List(ESide.Order).Remove(newWarrior.WarriorNodes.m_bySideListNode);
											newWarrior.WarriorNodes.m_bySideListNode = m_battle.Game.World.Warriors.List(ESide.Chaos).AddLast(newWarrior);
											newWarrior.Side = ESide.Chaos;
											newWarrior.Soul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();

											if (newWarrior.SelectableNode != null)
											{
												m_world.AllSelectablesList.Remove(newWarrior.SelectableNode);
												newWarrior.SelectableNode = null;
											}
										}
										newWarrior.Soul.UpdateLevelStats();
										newWarrior.Soul.UpdateHighlighting();

										newWarrior.Soul.AddSpell(eSpellGrabbed);
										newWarrior.Soul.AttackSpeedMult *= Global.Consts.Battle.Spells.Effect.ReanimateAttackSpeedMult;
										newWarrior.DamageMult *= Global.Consts.Battle.Spells.Effect.ReanimateDamageMult;
										newWarrior.Soul.Speed *= Global.Consts.Battle.Spells.Effect.ReanimateRunSpeedMult;
									}

									break;
								}
							}
							if (bSpentResource)
								m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndBoughtEnchantment);
							break;
						}
					}
				}
			}			

			// Check if we have successfully bought an item, and handle this properly
			if (bSpentResource)
			{
				// A regular point when we spent resource on an item, not necessarly an enchantment
				Vector2 vCenterOfItemPic = selectedItem.Position;

				// We use m_selectedModel, except if we've bought an enchantment
				if (selectedItem.ItemType != EMarketplaceItemType.Spell && selectedItem.ItemType != EMarketplaceItemType.Enchantment
					&& m_selectedModel != null)
				{
					if (selectedItem.Item == m_tutorial.Building && m_battle.m_bTutorial)
						m_tutorial.PurchasedItemCount++;

					// Spells and enchantments are paid at the item picture; other items are paid
					// at the screen position of the model they were applied to.
					Vector3? vScreenPos = m_world.ActiveCamera.GetWorldToScreen(m_selectedModel.Position);
					if (vScreenPos.HasValue)
					{	
						Vector3 vInvertedTarget = vScreenPos.Value;
						vCenterOfItemPic = new Vector2(vInvertedTarget.x, vInvertedTarget.y);
					}
				}

				m_battle.NotifyPlayerSpentResources(selectedItem.Resource, selectedItem.FinalPrice);
				selectedItem.PayAndConsumeAtScreenPos(vCenterOfItemPic);
			}
			else
			{
				m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndItemSnap);

				// Check if these were player actions, and let the tutorial know about them
				if (m_tutorial.PlayerAction)
				{
					if (selectedItem.ItemType == EMarketplaceItemType.Building)
						m_tutorial.FailedToBuyBuilding = true;
					if (selectedItem.ItemType == EMarketplaceItemType.Warrior)
						m_tutorial.FailedToBuyWarrior = true;
				}
			}

			// The release cleanup runs whether or not anything was bought, so the next press
			// always starts with no item, selection or hold phase.
			m_marketplace.ReleaseGrabbedItem();
			m_eStylusDownReason = EStylusDownReason.None;
			m_selectedModel = null;
			m_ItemHoldPhase.Value = 0f;
			m_dropTargetsHighlight.Hide();
		}
		else if (m_eStylusDownReason == EStylusDownReason.Marketplace ||
			m_eStylusDownReason == EStylusDownReason.MarketplaceScroll)
		{
			if (m_marketplace.GetSelectedItem() != null)
			{
				m_marketplace.ReleaseGrabbedItem();

				// Calculate the volume based on distance of the release from the original touch
				// To make the snap not aggressively loud if the item gets dragged fairly down
				float fReleaseDist = Mathf.Max(0f, m_vStylusDownScreenPos.y - m_stylus.PosY);
				float fMarketReleaseFactor = Mathf.Min(1f, fReleaseDist / Global.Consts.Input.CriticalVerticalDist);
				float fGameVolume = m_battle.Game.SharedState.m_soundVolume;
				float fFinalVolume = fGameVolume * fMarketReleaseFactor;
				m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndItemSnap, fFinalVolume);
			}
			m_eStylusDownReason = EStylusDownReason.None;
		}
		else
		{
			// No press and no pending release: the press has truly ended, so hold help is allowed
			// again and the next pinch rebuilds its baselines.
			m_bReleasedStylus = true;
			m_vMarketHelperPos = Vector2.zero;
			m_bReinitMultitouch = true;

			// Reset cursor to none, to stop any logic on the multitouch
			m_eStylusDownReason = EStylusDownReason.None;
			AutoScrollMarketplace(fDeltaTime);
			
		}

		// Runs every frame after all stylus handling, including while the finger is down; it
		// returns early during Zoom, Drag and DragOrSelect so inertia only carries the camera once
		// the finger has left or moved to another mode.
		GroundInertialMovement(fDeltaTime);
	}

}
