/*
 * Represents one purchasable entry on a scrolling marketplace strip. It owns the item sprite and a
 * lock overlay, and in battle mode also a price tag sprite and price text. The battle constructor
 * wires in resources, prices and tier checks, while the shop constructor sets up only the picture
 * and lock overlay and leaves m_battle null, which every battle-only branch tests. SetupItem runs
 * on construction and whenever scrolling wraps the item to another slot: it picks textures,
 * resource and base price for the item kind, then derives availability and visibility. Each frame,
 * Update drives a state machine: Normal follows the strip, Consumed shrinks and fades the item
 * toward a target, and Respawn fades it back in, with the Marketplace supplying the item list,
 * holes and offsets that scrolling and removal depend on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MarketplaceItem
{
	/// <summary>
	/// Animation state read by Update: Normal follows the strip, Consumed plays the
	/// shrink-and-fade, and Respawn fades the item back in before returning to Normal.
	/// </summary>
	public enum EState
	{
		Normal = 0,
		Consumed,
		Respawn
	} 

	/// <summary>
	/// Battle-mode constructor. The sprites, the texture arrays and availableItems must all be in
	/// place before SetupItem runs, because it assigns textures from those arrays, sets alphas on
	/// every sprite and tests list membership. Price tag and text start invisible so nothing shows
	/// before availability is known. nDepth orders drawing: picture at nDepth, tag and lock one
	/// above, price text two above.
	/// </summary>
	public MarketplaceItem( Battle match, World world, Marketplace marketplace, BattleResources currentResource, float fHorisontalPos, EMarketplaceItem eItem, int nItemTypeID, List< EMarketplaceItem > availableItems, int nDepth )
	{
		m_battle = match;
		m_game = m_battle.Game;
		m_world = world;
		m_marketplace = marketplace;
		m_currentResource = currentResource;

		m_itemManager = m_game.SharedState.ItemManager;

		// Init picture
		m_itemPic = m_world.Sprites.Create();
		m_itemPic.Depth = nDepth;
		
		// Init price tag
		m_priceTagPic = m_world.Sprites.Create();
		m_priceTagPic.Depth = nDepth + 1;
		m_priceTagPic.Alpha = 0.0f;
		
		// Init locked texture
		m_lockedPic = m_world.Sprites.Create();
		m_lockedPic.Texture = m_battle.m_texMarketplaceItemLocked;
		m_lockedPic.Depth = nDepth + 1;
		m_lockedPic.Alpha = 0.0f;
		
		// Init price
		m_priceText = world.Texts.Create();
		m_priceText.Font = m_battle.FontResources;
		m_priceText.Texture = m_battle.m_texFontResources;
		m_priceText.Depth = nDepth + 2;
		m_priceText.Alpha = 0.0f;

		m_fHorizontalPosition = fHorisontalPos;
		m_AvailableItems = availableItems;

		m_texAllMarketplaceItems = m_battle.m_texAllMarketplaceItems;
		m_texAllMarketplacePriceTags = m_battle.m_texAllMarketplacePriceTags;

		// SetupItem does not read the type ID, so it is stored afterwards; scrolling later uses it
		// to ask the Marketplace which item kind to show.
		SetupItem( eItem );
		m_nItemTypeID = nItemTypeID;
	}
	/// <summary>
	/// Shop-mode constructor. No price tag, price text or resources are created, so m_priceTagPic,
	/// m_priceText and m_currentResource stay null and only code guarded by m_battle != null may
	/// touch them; CanBeGrabbed always returns false for such an item.
	/// </summary>
	public MarketplaceItem( Shop shop, World world, Marketplace marketplace, float fHorisontalPos, EMarketplaceItem eItem, int nItemTypeID, List< EMarketplaceItem > availableItems, int nDepth )
	{
		m_shop = shop;
		m_world = world;
		m_marketplace = marketplace;

		m_game = m_shop.Game;
		m_itemManager = m_game.SharedState.ItemManager;

		// Init picture
		m_itemPic = m_world.Sprites.Create();
		m_itemPic.Depth = nDepth;
		
		// Init locked texture
		m_lockedPic = m_world.Sprites.Create();
		m_lockedPic.Texture = m_shop.m_texMarketplaceItemLocked;
		m_lockedPic.Depth = nDepth + 1;
		m_lockedPic.Alpha = 0.0f;

		m_fHorizontalPosition = fHorisontalPos;
		m_AvailableItems = availableItems;

		m_texAllMarketplaceItems = m_shop.m_texAllMarketplaceItems;

		SetupItem( eItem );
		m_nItemTypeID = nItemTypeID;
	}

	public EMarketplaceItemType ItemType
	{
		get{ return m_eItemType; }
		set{ m_eItemType = value; }
	}
	public EMarketplaceItem Item
	{
		get{ return m_eItem; }
		set{ m_eItem = value; }
	}
	public EBattleResource Resource
	{
		get{ return m_eResource; }
	}
	/// <summary>
	/// Refreshed only by RecalculateFinalPrice, which UpdatePriceValueText calls.
	/// </summary>
	public int FinalPrice
	{
		get{ return m_nFinalPrice; }
	}
	public MarketplaceItem.EState State
	{
		get{ return m_eState; }
		set{ m_eState = value; }
	}
	public Sprite2D ItemPic
	{
		get{ return m_itemPic; }
		set{ m_itemPic = value; }
	}
	public Sprite2D PriceTagPic
	{
		get{ return m_priceTagPic; }
		set{ m_priceTagPic = value; }
	}
	public Sprite2D LockedPic
	{
		get{ return m_lockedPic; }
		set{ m_lockedPic = value; }
	}
	public Text PriceText
	{
		get{ return m_priceText; }
		set{ m_priceText = value; }
	}
	public float HorizontalPosition
	{
		get{ return m_fHorizontalPosition; }
		set{ m_fHorizontalPosition = value; }
	}
	public float LevelObjRadius
	{
		get{ return m_fLevelObjRadius; }
		set{ m_fLevelObjRadius = value; }
	}

	public bool AvailableForTutorial
	{
		get{ return m_bAvailableForTutorial; }
		set{ m_bAvailableForTutorial = value; }
	}
	
	public bool DestroyItem
	{
		get{ return m_bDestroyItem; }
		set{ m_bDestroyItem = value; }	
	}
	
	
	/// <summary>
	/// Maps straight onto the item picture's centre, so setting it moves only the picture; the tag,
	/// text and lock overlay are placed by Update.
	/// </summary>
	public Vector2 Position
	{
		get{ return m_itemPic.CenterPos; }
		set{ m_itemPic.CenterPos = value; }
	}
	
	/// <summary>
	/// Horizontal distance from the price tag centre to the item picture centre, divided by
	/// Stage.FixX to express it in the unscaled layout coordinates of the Global UI constants.
	/// Reads the price tag, so battle mode only.
	/// </summary>
	public float GetItemPicAndTagOffetXIn800()
	{
		return (m_itemPic.CenterPos.x - m_priceTagPic.CenterPos.x) / Stage.FixX;
	}
	
	/// <summary>
	/// Starts the consume animation with start and end at the current centre, so the item shrinks
	/// and fades in place. Nothing is paid here, and the phase is replaced with a fresh zero Phase.
	/// </summary>
	public void ConsumeWithin()
	{
		m_animationPhase = new Phase( 0.0f );
		m_eState = MarketplaceItem.EState.Consumed;
		m_vConsumedStartPos = m_itemPic.CenterPos;
		m_vConsumedEndPos = m_itemPic.CenterPos;
	}
	
	/// <summary>
	/// Starts the consume animation flying toward vScreenPos, charges the final price in the item's
	/// resource and adds it to the shared ResourcesSpent tally. The phase is not reset here; it
	/// relies on Reset and the ends of Consumed and Respawn all leaving it at zero. Pay is called
	/// whatever the balance, so callers check CanBeGrabbed first; battle mode only, since m_battle
	/// and m_currentResource are dereferenced.
	/// </summary>
	public void PayAndConsumeAtScreenPos( Vector2 vScreenPos )
	{
		m_eState = MarketplaceItem.EState.Consumed;
		m_vConsumedStartPos = m_itemPic.CenterPos;
		m_vConsumedEndPos = vScreenPos;

		m_battle.Game.SharedState.ResourcesSpent += m_nFinalPrice;
		m_currentResource.Pay( m_eResource, m_nFinalPrice );
	}

	/// <summary>
	/// Grabbable only in battle mode, when the item is not tutorial-locked, the player can afford
	/// it, it is not mid-consume and it passed the last availability check. With
	/// LockMarketplaceItems set, only items flagged AvailableForTutorial get past the lock.
	/// </summary>
	public bool CanBeGrabbed()
	{
		if( m_battle != null )
		{
			bool bIsLocked = m_battle.LockMarketplaceItems == true && AvailableForTutorial == false;
			bool bHasEnoughResource = DoesPlayerHaveEnoughResourceToBuy() == true && State != EState.Consumed;

			return !bIsLocked && bHasEnoughResource && m_bIsAvailable;
		}

		return false;
	}

	/// <summary>
	/// Compares the current amount of this item's resource with m_nFinalPrice; equality counts as
	/// affordable, so holding 50 buys a 50-priced item. Needs m_currentResource, so battle mode
	/// only.
	/// </summary>
	public bool DoesPlayerHaveEnoughResourceToBuy()
	{
		bool bHasEnoughResource = true;

		float currentResourceValue = m_currentResource.GetResource( m_eResource );
		bHasEnoughResource = currentResourceValue >= m_nFinalPrice;

		return bHasEnoughResource;
	}
	
	/// <summary>
	/// Returns the item to its resting look: Normal state, phase at zero, full-size opaque picture.
	/// In battle mode it also clears the tutorial flag, so a flag set earlier must be reapplied
	/// after any re-setup, and it shows or hides tag and text from m_bIsAvailable as left by the
	/// previous setup, which is false on first construction.
	/// </summary>
	protected void Reset()
	{
		m_eState = EState.Normal;

		m_animationPhase.Value = 0.0f;

		// Reset item pic
		m_itemPic.Scale = 1.0f;
		m_itemPic.Alpha = 1.0f;

		if( m_battle != null )
		{
			// Reset price tag and text
			m_priceTagPic.Scale = 1.0f;
			m_priceText.Scale = 1.0f;
			m_bAvailableForTutorial = false;

			if( m_bIsAvailable )
			{
				m_priceTagPic.Alpha = 1.0f;
				m_priceText.Alpha = GetTextAlpha();
			}
			else
			{
				m_priceTagPic.Alpha = 0f;
				m_priceText.Alpha = 0f;
			}
		}
	}

	/// <summary>
	/// Rounds the base price into m_nFinalPrice, writes it to the price text and resizes the text
	/// to fit. Battle mode only, since the text exists only there.
	/// </summary>
	public void UpdatePriceValueText()
	{
		RecalculateFinalPrice();
		
		m_priceText.Value = m_nFinalPrice.ToString();
		m_priceText.ResizeToFitTextFixNoStretch();
	}

	/// <summary>
	/// Rebuilds everything that depends on the item kind. The order matters: Reset clears old
	/// animation state, SetupItemType picks the texture pair before availability chooses between
	/// enabled and disabled, and SetupItemPrice sets the resource that the affordability checks
	/// read.
	/// </summary>
	protected void SetupItem( EMarketplaceItem eItem )
	{
		Reset();

		SetupItemType( eItem );
		
		if( m_battle != null )
		{
			SetupItemPrice( eItem );
		}
		
		// SetupItemAvailability
		UpdateItemAvailability();

		if( m_bIsAvailable == false )
		{
			// The lock overlay is centred on the picture's current position; Update keeps it
			// following while the item stays unavailable.
			m_lockedPic.Alpha = 1.0f;
			m_lockedPic.CenterPos = Position;
		}

		if( m_battle != null )
		{
			if( m_bIsAvailable )
			{
				m_priceTagPic.Alpha = 1.0f;
				m_priceText.Alpha = GetTextAlpha();
			}
			else
			{
				m_priceTagPic.Alpha = 0.0f;
				m_priceText.Alpha = 0.0f;
			}
			
			m_fIndividualFluctuation = 1.0f;
			
			m_priceTagPic.ResizeToTextureFixNoStretch();
			// The affordability checks above compared against m_nFinalPrice as it stood before
			// this refresh, zero on first setup; the next Update re-runs UpdateItemAvailability
			// with the new price.
			UpdatePriceValueText();		
			
			// Looks up the footprint radius for this item among the side's level-object prefabs.
			// The last prefab whose ELevelObj matches wins, and if none matches the radius keeps
			// its previous value; prefabs lacking LevelObjData are logged and skipped rather than
			// stopping the scan.
			if( m_battle.Game.SharedState.Side == ESide.Order )
			{
				foreach( GameObject currentOrderLevelObj in m_battle.m_prfbOrderLevelObjs )
				{
					LevelObjData curData = currentOrderLevelObj.GetComponent< LevelObjData >();
					if( curData == null )
					{
						Debug.LogError( "Could not init pool for prefab: '" + currentOrderLevelObj.name + "'" );
						continue;
					}
					
					ELevelObj curType = curData.m_levelObj;
					if( curType == Marketplace.GetLevelObjType( eItem ) )
					{
						m_fLevelObjRadius = curData.m_radius;
					}
				}
			}
			else
			{
				foreach( GameObject currentChaosLevelObj in m_battle.m_prfbChaosLevelObjs )
				{
					LevelObjData curData = currentChaosLevelObj.GetComponent< LevelObjData >();
					if( curData == null )
					{
						Debug.LogError( "Could not init pool for prefab: '" + currentChaosLevelObj.name + "'" );
						continue;
					}
					
					ELevelObj curType = curData.m_levelObj;
					if( curType == Marketplace.GetLevelObjType( eItem ) )
					{
						m_fLevelObjRadius = curData.m_radius;
					}
				}
			}
		}
		
		// Sizing comes last, after the item and lock textures are set, so the sprites match what
		// they now show.
		m_lockedPic.ResizeToTextureFixNoStretch();
		m_itemPic.ResizeToTextureFixNoStretch();
	}

	/// <summary>
	/// Maps an item kind to its category and to an enabled/disabled texture pair from consecutive
	/// slots of m_texAllMarketplaceItems, so that array needs at least 32 entries. Order and Chaos
	/// reuse the same slot numbers, each reading the array handed in by its Battle or Shop. Slots
	/// do not follow enum order everywhere: Repair uses 20/21 and Explosives 18/19, SlavesCage 4/5
	/// and Slaughterhouse 2/3. An unlisted kind leaves all four fields as they were.
	/// </summary>
	protected void SetupItemType( EMarketplaceItem eItem )
	{
		switch( eItem )
		{
		//Orders sprites and atributes
		case EMarketplaceItem.Building_Castle:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Castle;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 0 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 1 ];
		}
		break;
		case EMarketplaceItem.Building_Cottage:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Cottage;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 2 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 3 ];
		}
		break;
		case EMarketplaceItem.Building_Temple:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Temple;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 4 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 5 ];
		}
		break;
		case EMarketplaceItem.Building_GuardTower:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_GuardTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 6 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 7 ];
		}
		break;
		case EMarketplaceItem.Building_CannonTower:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_CannonTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 8 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 9 ];
		}
		break;
		case EMarketplaceItem.Warrior_Mercenary:
		{
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Mercenary;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 10 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 11 ];
		}
		break;
		case EMarketplaceItem.Warrior_Knight:
		{
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Knight;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 12 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 13 ];
		}
		break;
		case EMarketplaceItem.Warrior_Paladin:
		{
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Paladin;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 14 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 15 ];
		}
		break;
		case EMarketplaceItem.Enchantment_Armour:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Armour;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 16 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 17 ];
		}
		break;
		case EMarketplaceItem.Enchantment_Repair:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Repair;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 20 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 21 ];
		}
		break;
		case EMarketplaceItem.Enchantment_Explosives:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Explosives;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 18 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 19 ];
		}
		break;
		case EMarketplaceItem.Enchantment_DoubleEffort:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_DoubleEffort;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 22 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 23 ];
		}
		break;
		case EMarketplaceItem.Spell_Heal:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Heal;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 24 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 25 ];
		}
		break;
		case EMarketplaceItem.Spell_Sprint:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Sprint;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 26 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 27 ];
		}
		break;
		case EMarketplaceItem.Spell_Might:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Might;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 28 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 29 ];
		}
		break;
		case EMarketplaceItem.Spell_Duplicate:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Duplicate;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 30 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 31 ];
		}
		break;
		// Chaos sprites and atributes
		case EMarketplaceItem.Building_MainCamp:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_MainCamp;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 0 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 1 ];
		}
		break;
		case EMarketplaceItem.Building_SlavesCage:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_SlavesCage;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 4 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 5 ];			
		}
		break;
		case EMarketplaceItem.Building_Slaughterhouse:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_Slaughterhouse;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 2 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 3 ];
		}
		break;
		case EMarketplaceItem.Building_ScoutTower:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_ScoutTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 6 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 7 ];
		}
		break;
		case EMarketplaceItem.Building_PoisonTower:
		{
			m_eItemType = EMarketplaceItemType.Building;
			m_eItem = EMarketplaceItem.Building_PoisonTower;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 8 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 9 ];
		}
		break;
		case EMarketplaceItem.Warrior_Goblin:
		{
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Goblin;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 10 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 11 ];
		}
		break;
		case EMarketplaceItem.Warrior_Orc:
		{
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Orc;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 12 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 13 ];
		}
		break;
		case EMarketplaceItem.Warrior_Mutant:
		{
			m_eItemType = EMarketplaceItemType.Warrior;
			m_eItem = EMarketplaceItem.Warrior_Mutant;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 14 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 15 ];
		}
		break;
		case EMarketplaceItem.Enchantment_PatchUp:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_PatchUp;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 16 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 17 ];
		}
		break;
		case EMarketplaceItem.Enchantment_Fear:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Fear;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 18 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 19 ];			
		}
		break;
		case EMarketplaceItem.Enchantment_Overwork:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Overwork;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 20 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 21 ];
		}
		break;
		case EMarketplaceItem.Enchantment_Spikes:
		{
			m_eItemType = EMarketplaceItemType.Enchantment;
			m_eItem = EMarketplaceItem.Enchantment_Spikes;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 22 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 23 ];
		}
		break;
		case EMarketplaceItem.Spell_Berserker:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Berserker;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 24 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 25 ];
		}
		break;
		case EMarketplaceItem.Spell_StoneSkin:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_StoneSkin;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 26 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 27 ];
		}
		break;
		case EMarketplaceItem.Spell_Reanimate:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Reanimate;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 28 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 29 ];
		}
		break;
		case EMarketplaceItem.Spell_Invisibility:
		{
			m_eItemType = EMarketplaceItemType.Spell;
			m_eItem = EMarketplaceItem.Spell_Invisibility;
			m_itemTexEnabled = m_texAllMarketplaceItems[ 30 ];
			m_itemTexDisabled = m_texAllMarketplaceItems[ 31 ];
		}
		break;
		}
	}

	/// <summary>
	/// Chooses the paying resource, price tag textures and base price. Order pays buildings and
	/// warriors in Gold and enchantments and spells in Faith; Chaos uses Food and Blood for the
	/// same groups. Gold and Food items use tag slots 0/1, Faith and Blood items 2/3. Buildings are
	/// priced through their level-object type, warriors and enchantments by the item manager,
	/// spells by fixed constants; an unlisted kind keeps the previous resource and price.
	/// </summary>
	protected void SetupItemPrice( EMarketplaceItem eItem )
	{
		switch( eItem )
		{
		case EMarketplaceItem.Building_Castle:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Building_Cottage:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Building_Temple:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Building_GuardTower:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Building_CannonTower:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Warrior_Mercenary:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetWarriorCost( eItem );
		}
		break;
		case EMarketplaceItem.Warrior_Knight:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetWarriorCost( eItem );
		}
		break;
		case EMarketplaceItem.Warrior_Paladin:
		{
			m_eResource = EBattleResource.Gold;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetWarriorCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_Armour:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_Repair:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];			
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_Explosives:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_DoubleEffort:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Spell_Heal:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Heal;
		}
		break;
		case EMarketplaceItem.Spell_Sprint:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Sprint;
		}
		break;
		case EMarketplaceItem.Spell_Might:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Might;
		}
		break;
		case EMarketplaceItem.Spell_Duplicate:
		{
			m_eResource = EBattleResource.Faith;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];			
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Duplicate;
		}
		break;
		//Chaos sprites and atributes
		case EMarketplaceItem.Building_MainCamp:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );			
		}
		break;
		case EMarketplaceItem.Building_SlavesCage:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];			
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Building_Slaughterhouse:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];			
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Building_ScoutTower:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];			
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Building_PoisonTower:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];
			m_fBasePrice = m_itemManager.GetBuildingCost( Marketplace.GetLevelObjType( eItem ) );
		}
		break;
		case EMarketplaceItem.Warrior_Goblin:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];			
			m_fBasePrice = m_itemManager.GetWarriorCost( eItem );
		}
		break;
		case EMarketplaceItem.Warrior_Orc:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];			
			m_fBasePrice = m_itemManager.GetWarriorCost( eItem );
		}
		break;
		case EMarketplaceItem.Warrior_Mutant:
		{
			m_eResource = EBattleResource.Food;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 0 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 1 ];			
			m_fBasePrice = m_itemManager.GetWarriorCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_PatchUp:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];			
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_Fear:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];			
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_Overwork:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];			
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Enchantment_Spikes:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = m_itemManager.GetEnchantmentCost( eItem );
		}
		break;
		case EMarketplaceItem.Spell_Berserker:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];						
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Berserker;
		}
		break;
		case EMarketplaceItem.Spell_StoneSkin:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];						
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.StoneSkin;
		}
		break;
		case EMarketplaceItem.Spell_Reanimate:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Reanimate;
		}
		break;
		case EMarketplaceItem.Spell_Invisibility:
		{
			m_eResource = EBattleResource.Blood;
			m_priceTagTexEnabled = m_texAllMarketplacePriceTags[ 2 ];
			m_priceTagTexDisabled = m_texAllMarketplacePriceTags[ 3 ];
			m_fBasePrice = Global.Consts.Battle.Spells.Cost.Invisibility;
		}
		break;
		}
	}

	/// <summary>
	/// Mathf.RoundToInt sends halves to the even integer, so a base price of 12.5 shows 12 while
	/// 13.5 shows 14.
	/// </summary>
	public void RecalculateFinalPrice()
	{
		m_nFinalPrice = Mathf.RoundToInt( m_fBasePrice );
	}

	/// <summary>
	/// Scrolls the item by fMovePx layout pixels. The pixel span from ItemPosFromX to ItemPosToX
	/// counts as one horizontal unit, so with a 600-pixel span a 60-pixel move adds 0.1. When the
	/// position leaves the range from 0 to OffsetSum plus the total holes size, both position and
	/// type ID wrap and the item is rebuilt for its new ID.
	/// </summary>
	public void HorizontalMove( float fMovePx )
	{
		float fixedPixelsToHorizontalFactor = ( Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX );
		float moveInHorizontalFactors = fMovePx / fixedPixelsToHorizontalFactor;

		m_fHorizontalPosition += moveInHorizontalFactors;	

		float totalMovingHolesSize = m_marketplace.OffsetSum + m_marketplace.GetTotalHolesSize();

		if( m_fHorizontalPosition < 0.0f || m_fHorizontalPosition > totalMovingHolesSize )
		{
			// Shifting by the item count before Mathf.Repeat keeps the ID within 0 to count minus
			// one: with 8 items an ID of -1 becomes 7, while an in-range ID such as 3 comes back
			// as 3.
			m_nItemTypeID += ( m_fHorizontalPosition < 0.0f ? m_marketplace.AllItems.Count : -m_marketplace.AllItems.Count );
			m_nItemTypeID = Mathf.RoundToInt( Mathf.Repeat( m_nItemTypeID, m_marketplace.AllItems.Count ) );

			// The position wraps the same way, e.g. -0.1 in a range of 2.0 becomes 1.9 and 2.1
			// becomes 0.1.
			m_fHorizontalPosition = Mathf.Repeat( m_fHorizontalPosition, totalMovingHolesSize );

			ResetupItem();
		}
	}

	/// <summary>
	/// Asks the marketplace which item kind now belongs to m_nItemTypeID and rebuilds the item for
	/// it, which also resets its animation state.
	/// </summary>
	public void ResetupItem()
	{
		EMarketplaceItem resetedupItem = m_marketplace.GetItemByItemTypeID( m_nItemTypeID );
		SetupItem( resetedupItem );
	}

	/// <summary>
	/// Linear interpolation across the strip: position 0 lands on ItemPosFromX, 1 on ItemPosToX and
	/// 0.5 midway, then Stage.FixX scales the result to screen pixels. Positions above 1, which the
	/// holes range allows, extend past ItemPosToX.
	/// </summary>
	public float GetItemPosX()
	{
		float pos800Diff = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float pos800X = Global.Consts.UI.Marketplace.ItemPosFromX + ( pos800Diff * m_fHorizontalPosition );

		return pos800X * Stage.FixX;
	}
	
	/// <summary>
	/// Same interpolation without the Stage.FixX scale, giving the X in layout coordinates.
	/// </summary>
	public float GetItemPosXUnscaled()
	{
		float pos800Diff = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float pos800X = Global.Consts.UI.Marketplace.ItemPosFromX + ( pos800Diff * m_fHorizontalPosition );
		
		return pos800X;
	}
	
	/// <summary>
	/// Places items on an arch. X is mapped back to a factor, 0 at ItemPosFromX and 1 at
	/// ItemPosToX, shifted for Chaos, then folded into a tent that is 1 at the centre and 0 at both
	/// ends. The tent is squeezed into 0.15 to 1.0 and fed to a quarter sine times 68, so the
	/// height is 68 px at the centre, about 53 px at factor 0.25 and about 16 px at the ends. More
	/// than about 0.09 past either end the height turns negative.
	/// </summary>
	public static float GetItemPicPosY( float fPosX, float fMarketplaceOffsetY, bool bChaos )
	{
		// Get relative offset
		float pos800Diff = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float offsetFactor = ( ( fPosX / Stage.FixX ) - Global.Consts.UI.Marketplace.ItemPosFromX ) / pos800Diff;
		if( bChaos == true )
		{
			offsetFactor -= Global.Consts.UI.Marketplace.ChaosMarketplaceHorizontalPhaseOffset;
		}
	
		float symetricFactor = ( 0.5f - Mathf.Abs( offsetFactor - 0.5f ) ) * 2.0f;
		
		float scaledSymetricFactor = 0.14999998f + 0.85f * symetricFactor;
        
		float currentAboveFloorOffset = Mathf.Sin( scaledSymetricFactor * Mathf.PI / 2.0f ) * 68.0f;
		// The height is scaled by Stage.FixY and subtracted from Screen.height plus the
		// marketplace's vertical offset.
		float posY = Screen.height + fMarketplaceOffsetY - currentAboveFloorOffset * Stage.FixY;
		return posY;
	}
	
	protected Vector2 GetItemPicPos( float fMarketplaceOffsetY )
	{
		float posX = GetItemPosX();
		float posY = GetItemPicPosY( posX, fMarketplaceOffsetY, m_game.SharedState.Side == ESide.Chaos );

		return new Vector2( posX, posY );
	}

	/// <summary>
	/// Hit test against a circle of radius 48 times ItemSensitiveAreaMult around the computed item
	/// position, not the sprite's current centre, comparing squared distances so no square root is
	/// needed. A point exactly on the edge misses; with a multiplier of 1, a point offset by 30 and
	/// 40 px gives 2500 against 2304 and also misses.
	/// </summary>
	public bool IsPointWithinItem( float fMarketplaceOffsetY, int nX, int nY )
	{
		Vector2 vItemPos = GetItemPicPos( fMarketplaceOffsetY );		
		float distToMouseSqr = ( nX - vItemPos.x ) * ( nX - vItemPos.x ) + ( nY - vItemPos.y ) * ( nY 
																				- vItemPos.y );
		float radiusSqr = 48.0f * Global.Consts.UI.Marketplace.ItemSensitiveAreaMult;
		radiusSqr *= radiusSqr;

		return distToMouseSqr < radiusSqr;
	} 
	
	/// <summary>
	/// The tag sits at the item's X and a fixed 21 px from Screen.height plus the offset, without
	/// the Stage.FixY scale used for the picture.
	/// </summary>
	protected Vector2 GetPriceTagPos( float fMarketplaceOffsetY ) 
	{
		return new Vector2( GetItemPosX(), Screen.height + fMarketplaceOffsetY - 21.0f );
	}
	
	/// <summary>
	/// The text is shifted from the tag centre by a per-side offset, (12, 0) for Order and (-11, 3)
	/// for Chaos. Reads m_battle, so battle mode only.
	/// </summary>
	protected Vector2 GetPriceTextPos( float fMarketplaceOffsetY ) 
	{
		Vector2 offsetFromTag = Vector2.zero;
		offsetFromTag = m_battle.Game.SharedState.Side == ESide.Order ? new Vector2( 12.0f, 0.0f ) : new Vector2( -11.0f, 3.0f );

		return GetPriceTagPos( fMarketplaceOffsetY ) + offsetFromTag;
	}

	/// <summary>
	/// Full opacity when the item is affordable and the marketplace is unlocked, or when it is
	/// locked but flagged for the tutorial, which does not also require affordability. Otherwise it
	/// returns the alpha channel of the side's can't-afford colour. Battle mode only.
	/// </summary>
	public float GetTextAlpha()
	{
		if( DoesPlayerHaveEnoughResourceToBuy() == true && m_battle.LockMarketplaceItems == false ||
			m_battle.LockMarketplaceItems == true && m_bAvailableForTutorial == true )
		{
			return 1.0f;
		}

		return ( m_battle.Game.SharedState.Side == ESide.Order ? 
			Global.Consts.UI.FontColour.CantAffordOrder : 
			Global.Consts.UI.FontColour.CantAffordChaos )
			.a;
	}
	
	/// <summary>
	/// Every item kind reports tier 1, so the tier test in UpdateItemAvailability passes whenever
	/// the battle's tier for that side is at least 1.
	/// </summary>
	public static int GetTier( EMarketplaceItem eItem )
	{
		return 1;
	}

	/// <summary>
	/// Recomputes m_bIsAvailable from the available list and, in battle mode, the tier.
	/// Availability and affordability are separate: an available item the player cannot afford
	/// keeps its tag and text visible with disabled textures and the can't-afford colour, while an
	/// unavailable item hides tag and text and shows the lock overlay. In shop mode only the
	/// picture texture and lock overlay are switched.
	/// </summary>
	public void UpdateItemAvailability()
	{		
		m_bIsAvailable = m_AvailableItems.Contains( m_eItem );
		
		if( m_battle != null )
		{		
			ESide itemSide = Marketplace.GetMarketplaceItemSide( m_eItem );
			
			bool hasEnoughtTier = GetTier( m_eItem ) <= m_battle.GetTier( itemSide );
			m_bIsAvailable &= hasEnoughtTier;
			
			// Affordable here also requires the marketplace lock to be off unless the item is
			// tutorial-flagged, the same lock rule CanBeGrabbed applies.
			bool isItemAffordable = m_bIsAvailable && DoesPlayerHaveEnoughResourceToBuy() && ( m_battle.LockMarketplaceItems == false || m_bAvailableForTutorial == true ); 
			if( isItemAffordable == true )
			{
				m_itemPic.Texture = m_itemTexEnabled;
				m_priceTagPic.Texture = m_priceTagTexEnabled;
				
				m_priceText.Colour = m_battle.Game.SharedState.Side == ESide.Order ? 
					Global.Consts.UI.FontColour.DefaultOrder : 
					Global.Consts.UI.FontColour.DefaultChaos;
				
				m_lockedPic.Alpha = 0.0f;
			}
			else
			{
				m_itemPic.Texture = m_itemTexDisabled;
				m_priceTagPic.Texture = m_priceTagTexDisabled;
				
				m_priceText.Colour = m_battle.Game.SharedState.Side == ESide.Order ? 
					Global.Consts.UI.FontColour.CantAffordOrder : 
					Global.Consts.UI.FontColour.CantAffordChaos;
			}
			
			if( m_bIsAvailable == true )
			{
				m_priceText.Alpha = GetTextAlpha();
				m_priceTagPic.Alpha = 1.0f;

				if( m_lockedPic != null )
				{
					m_lockedPic.Alpha = 0.0f;
				}
			}
			else
			{
				m_itemPic.Texture = m_itemTexDisabled;
				m_priceTagPic.Texture = m_priceTagTexDisabled;
				m_priceText.Alpha = 0.0f;
				m_priceTagPic.Alpha = 0.0f;
				m_lockedPic.Alpha = 1.0f;
			}
		}
		else
		{
			if ( m_bIsAvailable == true )
			{
				m_itemPic.Texture = m_itemTexEnabled;
				m_lockedPic.Alpha = 0.0f;
			}
			else
			{
				m_itemPic.Texture = m_itemTexDisabled;
				m_lockedPic.Alpha = 1.0f;
			}
		}
	}
	
	/// <summary>
	/// Per-frame driver. bIsAvailable is stored first, but Normal, Respawn and shop mode recompute
	/// it through UpdateItemAvailability, so the passed value lasts only through the Consumed
	/// branch, where it decides whether tag and text fade. bUpdateItemPicPos false keeps the
	/// picture's current centre in Normal state and in shop mode.
	/// </summary>
	public void Update( float fDeltaTime, float fMarketplaceOffsetY, bool bUpdateItemPicPos, bool bIsAvailable )
	{		
		m_bIsAvailable = bIsAvailable;
		
		if( m_battle != null )
		{
			switch( m_eState )
			{
			case EState.Normal:
			{
				if( bUpdateItemPicPos == true )
				{
					m_itemPic.CenterPos = GetItemPicPos( fMarketplaceOffsetY );
				}
				m_priceTagPic.CenterPos = GetPriceTagPos( fMarketplaceOffsetY );
				m_priceText.CenterPos = GetPriceTextPos( fMarketplaceOffsetY );
			
				UpdateItemAvailability();
			}
			break;
			case EState.Consumed:
			{
				// Phase consume time
				m_animationPhase.Increment(
					fDeltaTime,
					Global.Consts.UI.Marketplace.ItemConsumptionTime );
					
				// Item pic
				m_itemPic.CenterPos = m_animationPhase.BlendFromTo( m_vConsumedStartPos, m_vConsumedEndPos );
				// Squaring the blended scale makes the shrink steeper than the blend itself, e.g.
				// a blended 0.8 is drawn at 0.64; the tag and text scales below are squared the
				// same way.
				m_itemPic.Scale = m_animationPhase.BlendFromTo(
					1.0f,
					Global.Consts.UI.Marketplace.ItemPicConsumedScale);
				m_itemPic.Scale *= m_itemPic.Scale;
				m_itemPic.Alpha = m_animationPhase.BlendFromTo(
					1.0f,
					0.0f);
				
				// Price tag pic and text
				m_priceTagPic.Scale = m_animationPhase.BlendFromTo(
					1.0f,
					Global.Consts.UI.Marketplace.ItemPriceTagConsumedScale);
				m_priceTagPic.Scale *= m_priceTagPic.Scale;
				m_priceText.Scale = m_animationPhase.BlendFromTo(
					1.0f,
					Global.Consts.UI.Marketplace.ItemPriceTagConsumedScale);
				m_priceText.Scale *= m_priceText.Scale;

				if( m_bIsAvailable == true )
				{
					// The text fades from its GetTextAlpha level to zero rather than from full
					// opacity.
					m_priceText.Alpha = m_animationPhase.BlendFromTo( GetTextAlpha(), 0.0f );
					m_priceTagPic.Alpha = m_animationPhase.BlendFromTo( 1.0f, 0.0f );
				}
				
				// End?
				if( m_animationPhase.IsAtMax() || m_bDestroyItem )
				{
					// The animation ends when the phase reaches its maximum or when another item's
					// removal flagged this one, which cuts the animation short.
					m_animationPhase.Value = 0.0f;
					
					// An Order castle while the Order tier is 3, or a Chaos main camp while the
					// Chaos tier is 3, is removed from the strip instead of respawning.
					bool bDontRespawn = m_eItem == EMarketplaceItem.Building_Castle && m_battle.GetTier( ESide.Order ) == 3 ||
															m_eItem == EMarketplaceItem.Building_MainCamp && m_battle.GetTier( ESide.Chaos ) == 3;
					
					if( bDontRespawn )
					{
						// Removal records a hole at this position and shrinks OffsetSum by one
						// item spacing, narrowing the scroll range.
						m_marketplace.AddHole( m_marketplace, HorizontalPosition );
						
						m_marketplace.OffsetSum -= m_marketplace.GetHorizontalDistanceBetweenItems();
						
						float fixedPixelsToHorizontalFactor = ( Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX );

						MarketplaceItem rightmostItem = m_marketplace.GetRightmostItem();

						float rightmostHorizontalPos = rightmostItem.HorizontalPosition + m_marketplace.GetHorizontalDistanceBetweenItems();

						// The hole spans from this item to one spacing past the rightmost item, in
						// layout pixels; with spacing 0.2, the rightmost item at 1.0 and this one
						// at 0.4 it is 0.8 units times the span, which is then fed to
						// HorizontalMove for this item.
						float holeSizePix = ( rightmostHorizontalPos - HorizontalPosition ) * fixedPixelsToHorizontalFactor;

						// Only an item that finished its own animation takes the kind off the
						// valid type list; items cut short by the flag skip this.
						if( !m_bDestroyItem )
							m_marketplace.AllValidItemTypes.Remove( m_eItem );
						
						// remove any items with the same id available (in case of more than one castle there was a bug)
						foreach( MarketplaceItem curItem in m_marketplace.AllItems )
						{
							// Every strip item of the same kind is flagged and put into Consumed
							// so it is removed on its next Update, and type IDs above this one
							// drop by one to close the numbering gap. If this item is in AllItems
							// it flags itself too, so the check after this block clears the flag
							// instead of re-running Update.
							if( curItem.Item == m_eItem )
							{
								curItem.DestroyItem = true;
								curItem.State = EState.Consumed;
							}
							if( curItem.m_nItemTypeID > m_nItemTypeID )
							{
								curItem.m_nItemTypeID--;
							}
						}
						
						HorizontalMove( holeSizePix );
						--m_nItemTypeID;

						// The sprites and text are destroyed and the item leaves AllItems, so this
						// instance must not be used afterwards.
						m_world.Sprites.Destroy( m_itemPic );
						m_world.Sprites.Destroy( m_priceTagPic );
						m_world.Sprites.Destroy( m_lockedPic );
						m_world.Texts.Destroy( m_priceText );

						m_marketplace.AllItems.Remove( this );
					}
					else
					{
						// Otherwise the item stays on the strip and fades back in at its slot.
						m_eState = EState.Respawn;
					}
					// A zero-time Update runs the new state within the same call, so a respawning
					// item is repositioned at once; for a flagged item the flag is just cleared.
					if( !m_bDestroyItem )
						Update( 0.0f, fMarketplaceOffsetY, true, m_bIsAvailable );
					else
						m_bDestroyItem = false;
				}
			}
			break;
			case EState.Respawn:
			{
				// Animate
				m_animationPhase.Increment( fDeltaTime, Global.Consts.UI.Marketplace.ItemRespawnTime );
				// Squaring the phase makes the fade-in start slowly, e.g. a phase value of 0.5
				// gives alpha 0.25.
				float alpha = m_animationPhase.Value * m_animationPhase.Value;

				// Update values
				m_itemPic.CenterPos = GetItemPicPos( fMarketplaceOffsetY );
				m_priceTagPic.CenterPos = GetPriceTagPos( fMarketplaceOffsetY );
				m_priceText.CenterPos = GetPriceTextPos( fMarketplaceOffsetY );
				// Availability runs before the alphas below, so they override the text and tag
				// alpha it set.
				UpdateItemAvailability();

				// Reset price tag and text
				m_itemPic.Scale = 1.0f;
				m_itemPic.Alpha = alpha;
				m_priceTagPic.Scale = 1.0f;
				m_priceText.Scale = 1.0f;
				if( m_bIsAvailable )
				{
					m_priceTagPic.Alpha = alpha;
					m_priceText.Alpha = alpha;
				}
				else
				{
					m_priceTagPic.Alpha = 0f;
					m_priceText.Alpha = 0f;
				}

				// End?
				if( m_animationPhase.IsAtMax() )
				{
					// The phase returns to zero here, so any later consume animation starts from
					// zero.
					m_eState = EState.Normal;
					m_animationPhase.Value = 0.0f;
				}
			}
			break;
			}
		}
		else
		{
			// Shop mode: only the picture moves and its enabled or locked look is refreshed.
			if( bUpdateItemPicPos == true )
			{
				m_itemPic.CenterPos = GetItemPicPos( fMarketplaceOffsetY );
			}
			
			UpdateItemAvailability();
		}

		if( m_bIsAvailable == false )
		{
			// The lock overlay follows the picture every frame while the item is unavailable,
			// including during the animations.
			m_lockedPic.CenterPos = m_itemPic.CenterPos;
		}
	}

	/// <summary>
	/// A non-null m_battle means battle mode and a non-null m_shop means shop mode; each
	/// constructor sets exactly one of them.
	/// </summary>
	protected Battle m_battle = null;
	protected Shop m_shop = null;
	protected World m_world = null;
	protected Marketplace m_marketplace = null;

	protected Game m_game = null;

	protected BattleResources m_currentResource;

	protected EMarketplaceItemType m_eItemType;
	protected EMarketplaceItem m_eItem;
	protected EBattleResource m_eResource;

	protected ItemDataManager m_itemManager;

	/// <summary>
	/// Set by SetupItemPrice; RecalculateFinalPrice rounds it into m_nFinalPrice.
	/// </summary>
	protected float m_fBasePrice = 0.0f;
	protected float m_fPriceMult = 0.0f;

	protected int m_nFinalPrice = 0;
	
	protected MarketplaceItem.EState m_eState = EState.Normal;
	
	/// <summary>
	/// Progress of the current Consumed or Respawn animation; it is zero whenever the item enters
	/// Normal.
	/// </summary>
	protected Phase m_animationPhase = new Phase( 0.0f );

	protected Sprite2D m_itemPic = null;
	protected Sprite2D m_priceTagPic = null;
	protected Sprite2D m_lockedPic = null;
	protected Texture2D m_itemTexEnabled = null;
	protected Texture2D m_itemTexDisabled = null;
	protected Texture2D m_priceTagTexEnabled = null;
	protected Texture2D m_priceTagTexDisabled = null;
	
	protected Text m_priceText = null;

	/// <summary>
	/// Position along the strip in units of the ItemPosFromX to ItemPosToX span; 0 and 1 are the
	/// strip ends, and values up to the total holes size are reachable.
	/// </summary>
	protected float m_fHorizontalPosition = 0.0f;

	/// <summary>
	/// Start and end of the consume flight; equal when the item is consumed in place.
	/// </summary>
	protected Vector2 m_vConsumedStartPos = Vector2.zero;
	protected Vector2 m_vConsumedEndPos = Vector2.zero;
	
	protected float m_fLevelObjRadius;

	protected List< EMarketplaceItem > m_AvailableItems = null;
	
	protected Texture2D[] m_texAllMarketplaceItems;
	protected Texture2D[] m_texAllMarketplacePriceTags;
	
	/// <summary>
	/// Result of the last availability computation or the value handed to Update; see Update for
	/// how long each lasts.
	/// </summary>
	protected bool m_bIsAvailable;
	
	/// <summary>
	/// Lets an item pass the marketplace lock during tutorials; Reset clears it in battle mode.
	/// </summary>
	protected bool m_bAvailableForTutorial = false;
	
	protected float m_fIndividualFluctuation;
	
	/// <summary>
	/// Index the Marketplace uses to choose this item's kind; it wraps during scrolling and shifts
	/// down when another item is removed.
	/// </summary>
	protected int m_nItemTypeID = 0;
	
	/// <summary>
	/// Set when another item of the same kind is removed, ending this item's consume animation on
	/// its next Update.
	/// </summary>
	protected bool m_bDestroyItem = false;	
}
