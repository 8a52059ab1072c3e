/*
 * Runs the shop's scrolling strip of item panels for the player's side. The constructor fills the
 * valid and available item-type lists, Setup builds the panel sprite and one MarketplaceItem per
 * valid type, and Update animates hiding, scroll decay and each item. Input code asks IsWithinArea
 * what lies under a point, picks the dragged item with GrabAnItem or ForceGrabAnItem, and scrolls
 * with HorizontalMoveSnap, which pulls the nearest item toward the centre. The panel position and
 * every hit test share GetMarketplaceOffsetY, which follows the hiding phase. Until Setup runs
 * there are no items for Update, the hit tests or the snap to loop over.
 */
using UnityEngine;

public class ShopMarket : Marketplace
{
	protected Shop					m_shop;

	protected bool					m_bGravitateBack;
	protected bool					m_bGravitateDirChange;
	protected Phase					m_GravitatePhase = new Phase();

	/// <summary>
	/// Only GetMinDistanceToCenter writes this, apart from the setter, and only when an item sits
	/// exactly on the centre, so it keeps its last value while the strip is between slots.
	/// </summary>
	protected EMarketplaceItem		m_centerItem = EMarketplaceItem.Unknown;

	public EMarketplaceItem CenterItem
	{
		get { return m_centerItem; }
		set { m_centerItem = value; }
	}

	//----------------------------------------------------

	public ShopMarket(Game game, Shop shop)
	{
		m_game = game;
		m_shop = shop;
		m_texMarketplacePanel = shop.m_texMarketplacePanel;

		// Setup creates the items one layer above this, at nDepth + 1.
		nDepth = 4;

		// Needs m_game already set, since the side and the item data both come from its shared
		// state.
		AddAllAvailableItemTypes();
	}

	//----------------------------------------------------

	public void AddMarketplaceItem(EMarketplaceItem eMarketplaceItem)
	{
		// Every type joins the valid list, which decides the slots Setup creates; only types whose
		// item data says Available also join the available list, which Update checks for each
		// slot.
		m_allValidItemTypes.Add(eMarketplaceItem);
		if (m_game.SharedState.ItemManager.GetItemData(eMarketplaceItem).Available)
		{
			m_allAvailableItemTypes.Add(eMarketplaceItem);
		}
	}

	//----------------------------------------------------

	protected void AddAllAvailableItemTypes()
	{
		// Each side gets twelve types: five buildings, three warriors and four enchantments. This
		// order becomes the order of the slot positions Setup assigns.
		if (m_game.SharedState.Side == ESide.Order)
		{
			AddMarketplaceItem(EMarketplaceItem.Building_Cottage);
			AddMarketplaceItem(EMarketplaceItem.Building_Temple);
			AddMarketplaceItem(EMarketplaceItem.Building_GuardTower);
			AddMarketplaceItem(EMarketplaceItem.Building_CannonTower);
			AddMarketplaceItem(EMarketplaceItem.Building_Castle);

			AddMarketplaceItem(EMarketplaceItem.Warrior_Mercenary);
			AddMarketplaceItem(EMarketplaceItem.Warrior_Knight);
			AddMarketplaceItem(EMarketplaceItem.Warrior_Paladin);

			AddMarketplaceItem(EMarketplaceItem.Enchantment_Armour);
			AddMarketplaceItem(EMarketplaceItem.Enchantment_Repair);
			AddMarketplaceItem(EMarketplaceItem.Enchantment_DoubleEffort);
			AddMarketplaceItem(EMarketplaceItem.Enchantment_Explosives);
		}
		else
		{
			AddMarketplaceItem(EMarketplaceItem.Building_MainCamp);
			AddMarketplaceItem(EMarketplaceItem.Building_Slaughterhouse);
			AddMarketplaceItem(EMarketplaceItem.Building_ScoutTower);
			AddMarketplaceItem(EMarketplaceItem.Building_SlavesCage);
			AddMarketplaceItem(EMarketplaceItem.Building_PoisonTower);

			AddMarketplaceItem(EMarketplaceItem.Warrior_Goblin);
			AddMarketplaceItem(EMarketplaceItem.Warrior_Orc);
			AddMarketplaceItem(EMarketplaceItem.Warrior_Mutant);

			AddMarketplaceItem(EMarketplaceItem.Enchantment_PatchUp);
			AddMarketplaceItem(EMarketplaceItem.Enchantment_Fear);
			AddMarketplaceItem(EMarketplaceItem.Enchantment_Spikes);
			AddMarketplaceItem(EMarketplaceItem.Enchantment_Overwork);
		}
	}

	//----------------------------------------------------

	public EMarketplaceSelect IsWithinArea(int nX, int nY)
	{
		float fOffsetY = GetMarketplaceOffsetY();

		foreach (MarketplaceItem marketplaceItem in m_allItems)
		{
			bool bIsPointWithinItem = marketplaceItem.IsPointWithinItem(fOffsetY, nX, nY);
			if (bIsPointWithinItem == true)
			{
				// The first item under the point decides: a Normal item is a hit, and any other
				// state stops the search and falls through to the panel test, so items behind it
				// are never checked.
				if (marketplaceItem.State == MarketplaceItem.EState.Normal)
					return EMarketplaceSelect.Item;
				else
					break;
			}
		}

		// A point at or past the item picture line in Y counts as on the panel, and the Chaos flag
		// lets that line depend on the side.
		float ItemPicPosY = MarketplaceItem.GetItemPicPosY(nX, fOffsetY, (m_game.SharedState.Side == ESide.Chaos));
		if (ItemPicPosY <= nY)
		{
			return EMarketplaceSelect.Panel;
		}

		return EMarketplaceSelect.Outside;
	}
	
	//----------------------------------------------------

	public bool GrabAnItem(int nX, int nY)
	{
		// Clearing first means a miss or a refused grab leaves nothing selected, which Update
		// reads as no item being dragged.
		m_selectedItem = null;
		foreach (MarketplaceItem item in m_allItems)
		{
			bool bIsPointWithinItem = item.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);
			if (bIsPointWithinItem == true)
			{
				// Only the first item under the point is tried; if it refuses, the method fails
				// without checking the others.
				if (item.CanBeGrabbed() == true)
				{
					m_selectedItem = item;
					m_vSelectedItemGrabPos = new Vector2(nX, nY);
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}

	//----------------------------------------------------------------------------------------------
	
	public bool ForceGrabAnItem(int nX, int nY)
	{
		// Same as GrabAnItem but ignores CanBeGrabbed, so any item under the point is selected
		// whatever its state.
		m_selectedItem = null;
		foreach (MarketplaceItem item in m_allItems)
		{
			bool bIsPointWithinItem = item.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);
			if (bIsPointWithinItem == true)
			{
				m_selectedItem = item;
				m_vSelectedItemGrabPos = new Vector2(nX, nY);
				return true;
			}
		}
		return false;
	}

	//----------------------------------------------------

	public Vector2 GetMarketplacePanelPos()
	{
		// X is always the screen's middle; Y is the screen height minus half the panel height,
		// plus the hiding offset.
		return new Vector2(Screen.width / 2, Screen.height - m_MarketplacePanel.Height / 2f + GetMarketplaceOffsetY());
	}

	//----------------------------------------------------

	protected float GetMarketplaceOffsetY()
	{
		float fHideMarketplaceOffset = 115 * Stage.FixY;
		// The hiding phase is squared to ease the motion: at Value 0.5 the offset is 0.25 * 115 +
		// 17 = 45.75 times Stage.FixY, and at Value 0 only the 17 * FixY base remains.
		float fHideT = m_hidingPhase.Value * m_hidingPhase.Value;
		return fHideT * fHideMarketplaceOffset + 17 * Stage.FixY;
	}

	//----------------------------------------------------

	protected float GetMinDistanceToCenter()
	{
		// Starts far above any on-screen distance so the first item replaces it; with no items
		// 100000 is returned. The result keeps its sign and is negative when the nearest item lies
		// at a smaller X than the panel centre.
		float fMinDistanceToCenter = 100000f;
		foreach (MarketplaceItem item in m_allItems)
		{
			float fItemDistanceToCenter = item.GetItemPosX() - GetMarketplacePanelPos().x;
			if (Mathf.Abs(fItemDistanceToCenter) < Mathf.Abs(fMinDistanceToCenter))
			{
				fMinDistanceToCenter = fItemDistanceToCenter;
				// Only an exact zero updates the centre item, which HorizontalMoveSnap produces
				// when it snaps.
				if (fMinDistanceToCenter == 0)
				{
					m_centerItem = item.Item;
				}
			}
		}
		return fMinDistanceToCenter;
	}

	//----------------------------------------------------

	public float HorizontalMoveSnap(float fMovePixels)
	{
		// Applies the drag fMovePixels while a magnet pulls the nearest item toward the centre,
		// and returns the drag it passed on, or 0 when it snapped instead.
		float fMinDistanceToCenter = GetMinDistanceToCenter();

		float fMagnetMinValue = 0f;
		float fMagnetMaxValue = 20;
		float fMagnetOutRange = 7;
		
		float fOutsideRangeF = 0f;
		float fOutsideValue = 0f;
		// The pull is 0 at 61.25 away and grows linearly to 20 near the centre, pointing toward
		// it: a distance of -30.625 gives InverseLerp 0.5 and a pull of +10, and +30.625 gives
		// -10. At exactly 0 neither branch runs and the pull stays 0.
		if (fMinDistanceToCenter < 0)
		{
			fOutsideRangeF = Mathf.InverseLerp(-61.25f, 0, fMinDistanceToCenter);
			fOutsideValue = Mathf.Lerp(fMagnetMinValue, fMagnetMaxValue, fOutsideRangeF);
		}
		else if (fMinDistanceToCenter > 0)
		{
			fOutsideRangeF = Mathf.InverseLerp(61.25f, 0, fMinDistanceToCenter);
			fOutsideValue = Mathf.Lerp(fMagnetMinValue, -fMagnetMaxValue, fOutsideRangeF);
		}
		
		// Weight of the drag against the magnet, from 0 with no movement up to 1 at 7 pixels or
		// more either way: a 3.5 pixel drag gives 0.5.
		float fMagnetMoveTo = Mathf.InverseLerp(0, fMagnetOutRange, Mathf.Abs(fMovePixels));
		
		// Compares the side of the centre the nearest item would land on with the blended step
		// against the side it would land on with the weighted drag alone; Mathf.Sign returns 1 for
		// zero.
		float fCurrSign = Mathf.Sign(fMinDistanceToCenter + (fOutsideValue * (1 - fMagnetMoveTo) + fMovePixels * fMagnetMoveTo));
		float fNewSign = Mathf.Sign(fMinDistanceToCenter + fMovePixels * fMagnetMoveTo);
		
		float fMagnetSign = Mathf.Sign((fOutsideValue * (1 - fMagnetMoveTo) + fMovePixels * fMagnetMoveTo));
		float fInSign = Mathf.Sign(fMovePixels * fMagnetMoveTo);
		// Snaps exactly onto the centre when the two landings fall on opposite sides and the
		// blended push opposes the drag. Example: distance -10 and move -2 give a pull of about
		// 16.7, a weight of about 0.29 and a blend of about 11.35. So -10 + 11.35 is positive
		// while -10 - 0.57 is negative, the blend opposes the negative drag, and the strip moves
		// 10 to centre the item.
		if (fCurrSign != fNewSign && fMagnetSign != fInSign)
		{
			fOutsideValue = 0f;
			// Every shift handed to HorizontalMove is divided by Stage.FixX, while the distances
			// here are measured in screen pixels.
			HorizontalMove(-fMinDistanceToCenter / Stage.FixX);
			return 0f;
		}
		else
		{
			// Otherwise the full drag is applied plus the share of the pull the drag weight
			// leaves, so a still strip drifts by the whole pull.
			float fNewPos = (fOutsideValue * (1 - fMagnetMoveTo) + fMovePixels);
			HorizontalMove(fNewPos / Stage.FixX);
			return fMovePixels;
		}
	}

	//----------------------------------------------------

	public void Setup()
	{
		// Must run after the constructor has filled the type lists, since one item is made per
		// valid type.
		m_MarketplacePanel = m_game.World.Sprites.Create();
		
		m_MarketplacePanel.Texture = m_texMarketplacePanel;
		m_MarketplacePanel.ResizeToTextureFix();
		m_MarketplacePanel.CenterPos = GetMarketplacePanelPos();
		m_MarketplacePanel.Depth = nDepth;

		int nValidPanelCount = AllValidItemTypes.Count;

		for (int nPanelIndex = 0; nPanelIndex < nValidPanelCount; nPanelIndex++)
		{
			// The loop bound equals the list count, so the modulo leaves the index unchanged.
			int nItemSide		= nPanelIndex % m_allValidItemTypes.Count; 
			EMarketplaceItem eItem	= m_allValidItemTypes[nItemSide];

			// Slot centres spread evenly over 0..1: with 12 types, slot 0 sits at 1/24 and slot 11
			// at 23/24, each 1/12 apart.
			float fPosX = (1 + nPanelIndex * 2) / (nValidPanelCount * 2f);

			MarketplaceItem marketplaceItem = new MarketplaceItem(m_shop,
				m_game.World, this, 
				fPosX, 
				eItem,
				nItemSide,
				m_allAvailableItemTypes,
				nDepth + 1);

			m_allItems.Add(marketplaceItem);
		}
		
		// The slots fill the strip from 0 to 1, so an item leaving one end wraps by that length.
		m_fOffsetSum = 1f;

		// Shifts the strip once by 61.25 after the items exist; the same 61.25 bounds the magnet
		// range in HorizontalMoveSnap.
		HorizontalMove(61.25f);
	}

	//----------------------------------------------------

	public void Update(float fDeltaTime)
	{
		// Showing runs the hiding phase down over ShowTime and hiding runs it up over HideTime;
		// GetMarketplaceOffsetY turns the phase into the vertical offset.
		if( m_bShow )
		{
			m_hidingPhase.Decrement( fDeltaTime, Global.Consts.UI.Marketplace.ShowTime );
		}
		else
		{
			m_hidingPhase.Increment( fDeltaTime, Global.Consts.UI.Marketplace.HideTime );
		}

		float fMarketplaceScrollCoef = 0.25f;
		// The scroll multiplier decays by 0.25 per unit of fDeltaTime and never drops below 1, so
		// from 2 it takes 4 units to settle.
		m_fMarketplaceScrollMult = Mathf.Max( 1, m_fMarketplaceScrollMult -	fDeltaTime * fMarketplaceScrollCoef );

		foreach( MarketplaceItem marketItem in m_allItems )
		{
			// The selected item is flagged as dragged, and availability is checked each frame
			// against the available list.
			bool bNotDragging = (marketItem != m_selectedItem);
			bool bAvailable = m_allAvailableItemTypes.Contains( marketItem.Item );
			marketItem.Update( fDeltaTime, GetMarketplaceOffsetY(), bNotDragging, bAvailable );
		}

		// UpdateMarketplace runs only after every item has been updated this frame.
		UpdateMarketplace( fDeltaTime );
	}

}
