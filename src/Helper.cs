/*
 * Shows a pop-up that explains a game element: a header and a description in a textured box near a
 * screen point. HelperStrings turns a marketplace item, a level object or an EHelper value into
 * that text, and picks the wording by the viewer's side. HelperArea holds scaled screen rectangles
 * that ClickedOnHelperArea tests against an input point. The flow is: build a HelperStrings, call
 * Show with a position, call Update every frame so the appearing animation runs, then call Hide.
 * Hide resets the animation phase so the next Show plays it again from the start.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

public class Helper
{
  /// <summary>
  /// A hit rectangle on the HUD tied to the EHelper entry it explains; the rectangle is converted
  /// to screen pixels once, in the constructor.
  /// </summary>
  public class HelperArea
  {
    /// <summary>
    /// The rectangle after the EFix conversion, so it can be compared directly with screen-space
    /// click positions.
    /// </summary>
    protected Rect    m_rectArea;
    protected EHelper m_eHelper;

    /// <summary>
    /// The incoming rectangle is in reference units, and eFix picks how each edge is scaled or
    /// mirrored; an EFix value with no case leaves the rectangle unscaled.
    /// </summary>
    public HelperArea( Rect rectArea, EHelper eHelperName, EFix eFix )
    {
      m_rectArea = rectArea;
      m_eHelper   = eHelperName; 

      switch ( eFix )
      {
      // Order areas stretch horizontally with FixX but keep the no-stretch factor vertically, so
      // they spread across wider screens without growing taller.
      case EFix.Order:      m_rectArea.xMin *= Stage.FixX; m_rectArea.yMin *= Stage.FixNoStretch; m_rectArea.xMax *= Stage.FixX; m_rectArea.yMax *= Stage.FixNoStretch; break;
      // Left-anchored Chaos areas scale uniformly, so they keep their shape and stay attached to
      // the left edge.
      case EFix.ChaosLeft:  m_rectArea.xMin *= Stage.FixNoStretch; m_rectArea.yMin *= Stage.FixNoStretch; m_rectArea.xMax *= Stage.FixNoStretch; m_rectArea.yMax *= Stage.FixNoStretch; break;
      // Mirrors the x edges from the right screen edge, so the input x values are distances from
      // that edge. With a fix of 1 and an 800-pixel screen, Goblins' 56 and 0 become xMin 744 and
      // xMax 800. Setting xMin before xMax turns the reversed input back into a positive width.
      case EFix.ChaosRight: m_rectArea.xMin = Screen.width - m_rectArea.xMin * Stage.FixNoStretch; m_rectArea.yMin *= Stage.FixNoStretch; m_rectArea.xMax = Screen.width - m_rectArea.xMax * Stage.FixNoStretch; m_rectArea.yMax *= Stage.FixNoStretch; break; 
      }
    }

    public Rect RectArea { get { return m_rectArea; } set { m_rectArea = value; } }
    public EHelper EHelper { get { return m_eHelper; } set { m_eHelper = value; } }
  }

  /// <summary>
  /// Holds one header and description pair; the three constructors reduce their input to an EHelper
  /// and then fill the pair through SetStrings.
  /// </summary>
  public class HelperStrings
  {
    protected string m_strHeader;
    protected string m_strDescription;

    /// <summary>
    /// Translates a marketplace item to its EHelper entry. An item with no case leaves both strings
    /// at their default null.
    /// </summary>
    public HelperStrings( ESide eSide, EMarketplaceItem eMarketItem )
    {
      switch ( eMarketItem )
      {
      case EMarketplaceItem.Warrior_Mercenary: 
        SetStrings( eSide, EHelper.Mercenary );
        break;

      case EMarketplaceItem.Warrior_Knight:
        SetStrings( eSide, EHelper.Knight );
        break;

      case EMarketplaceItem.Warrior_Paladin:
        SetStrings( eSide, EHelper.Paladin );
        break;

      case EMarketplaceItem.Building_Castle:
        SetStrings( eSide, EHelper.Castle );
        break;

      case EMarketplaceItem.Building_Cottage: 
        SetStrings( eSide, EHelper.Cottage );
        break;

      case EMarketplaceItem.Building_Temple:
        SetStrings( eSide, EHelper.Temple );
        break;

      case EMarketplaceItem.Building_GuardTower:
        SetStrings( eSide, EHelper.GuardTower );
        break;

      case EMarketplaceItem.Building_CannonTower:
        SetStrings( eSide, EHelper.CannonTower );
        break;

      case EMarketplaceItem.Enchantment_Armour:
        SetStrings( eSide, EHelper.Armour );
        break;

      case EMarketplaceItem.Enchantment_Repair:
        SetStrings( eSide, EHelper.Repair );
        break;

      case EMarketplaceItem.Enchantment_Explosives:
        SetStrings( eSide, EHelper.Explosives );
        break;

      case EMarketplaceItem.Enchantment_DoubleEffort:
        SetStrings( eSide, EHelper.DoubleEffort );
        break;

      case EMarketplaceItem.Warrior_Goblin:
        SetStrings( eSide, EHelper.Goblin );
        break;

      case EMarketplaceItem.Warrior_Orc:
        SetStrings( eSide, EHelper.Orc );
        break;

      case EMarketplaceItem.Warrior_Mutant:
        SetStrings( eSide, EHelper.Mutant );
        break;

      case EMarketplaceItem.Building_MainCamp:
        SetStrings( eSide, EHelper.MainCamp );
        break;

      case EMarketplaceItem.Building_Slaughterhouse:
        SetStrings( eSide, EHelper.Slaughterhouse );
        break;

      case EMarketplaceItem.Building_SlavesCage:
        SetStrings( eSide, EHelper.SlavesCage );
        break;

      case EMarketplaceItem.Building_ScoutTower:
        SetStrings( eSide, EHelper.ScoutTower );
        break;

      case EMarketplaceItem.Building_PoisonTower:
        SetStrings( eSide, EHelper.PoisonTower );
        break;

      case EMarketplaceItem.Enchantment_Fear:
        SetStrings( eSide, EHelper.Fear );
        break;

      case EMarketplaceItem.Enchantment_Overwork:
        SetStrings( eSide, EHelper.Overwork );
        break;

      case EMarketplaceItem.Enchantment_PatchUp:
        SetStrings( eSide, EHelper.PatchUp );
        break;

      case EMarketplaceItem.Enchantment_Spikes:
        SetStrings( eSide, EHelper.Spikes );
        break;


      case EMarketplaceItem.Spell_Heal: 
        SetStrings( eSide, EHelper.Heal );
        break;

      case EMarketplaceItem.Spell_Sprint: 
        SetStrings( eSide, EHelper.Sprint );
        break;

      case EMarketplaceItem.Spell_Might: 
        SetStrings( eSide, EHelper.Might );
        break;

      case EMarketplaceItem.Spell_Duplicate: 
        SetStrings( eSide, EHelper.Duplicate );
        break;

      case EMarketplaceItem.Spell_Berserker: 
        SetStrings( eSide, EHelper.Berserker );
        break;

      case EMarketplaceItem.Spell_StoneSkin: 
        SetStrings( eSide, EHelper.StoneSkin );
        break;

      case EMarketplaceItem.Spell_Reanimate: 
        SetStrings( eSide, EHelper.Reanimate );
        break;

      case EMarketplaceItem.Spell_Invisibility: 
        SetStrings( eSide, EHelper.Invisibility );
        break;
      }
    }

    /// <summary>
    /// The text table is chosen by the viewer's side (eSide), but for a building place the variant
    /// is chosen by the object's own side. So a Chaos viewer looking at an Order place gets "This
    /// one is cursed. Ignore that."
    /// </summary>
    public HelperStrings( ESide eSide, LevelObjModel levelObj )
    {
      switch ( levelObj.LevelObj )
      {
      case ELevelObj.Castle:          SetStrings( eSide, EHelper.Castle ); break;
      case ELevelObj.Cottage:         SetStrings( eSide, EHelper.Cottage ); break;
      case ELevelObj.Temple:          SetStrings( eSide, EHelper.Temple ); break;
      case ELevelObj.GuardTower:      SetStrings( eSide, EHelper.GuardTower ); break;
      case ELevelObj.CannonTower:     SetStrings( eSide, EHelper.CannonTower ); break;
      case ELevelObj.MainCamp:        SetStrings( eSide, EHelper.MainCamp ); break;
      case ELevelObj.Slaughterhouse:  SetStrings( eSide, EHelper.Slaughterhouse ); break;
      case ELevelObj.SlavesCage:      SetStrings( eSide, EHelper.SlavesCage ); break;
      case ELevelObj.ScoutTower:      SetStrings( eSide, EHelper.ScoutTower ); break;
      case ELevelObj.PoisonTower:     SetStrings( eSide, EHelper.PoisonTower ); break;
      case ELevelObj.BuildingPlace: 
        if ( levelObj.Side == ESide.Order )
          SetStrings( eSide, EHelper.BuildingPlaceOrder ); 
        else
          SetStrings( eSide, EHelper.BuildingPlaceChaos ); 
        break;
      }
      
         // The soul level is appended after the switch whichever case matched, so a Castle at
         // level 3 gets the header "Castle 3".
         m_strHeader += " " + levelObj.Soul.Level; 
    }

    /// <summary>
    /// Used directly for HUD areas, whose HelperArea already carries the EHelper value.
    /// </summary>
    public HelperStrings( ESide eSide, EHelper eHelper )
    {
      SetStrings( eSide, eHelper ); 
    } 

    public string StrHeader { get { return m_strHeader; } set { m_strHeader = value; } }
    public string StrDescription { get { return m_strDescription; } set { m_strDescription = value; } }

    /// <summary>
    /// Each side has its own table, selected by eSide. A value missing from the selected table
    /// leaves both strings as they were, so an Order viewer asking for Goblin keeps whatever text
    /// was set before.
    /// </summary>
    public void   SetStrings( ESide eSide, EHelper eHelper )
    {
      if ( eSide == ESide.Order )
      {
        switch ( eHelper )
        {
        case EHelper.Castle:          m_strHeader = "Castle";         m_strDescription = "Crucial stronghold producing gold.";                            break;
        case EHelper.Cottage:         m_strHeader = "Cottage";        m_strDescription = "Home of devoted and content tax payers.";                       break;
        case EHelper.Temple:          m_strHeader = "Temple";         m_strDescription = "A holy place to contemplate faith.";                            break;
        case EHelper.GuardTower:      m_strHeader = "Guard Tower";    m_strDescription = "Typical defensive structure with decent firing rate.";          break;
        case EHelper.CannonTower:     m_strHeader = "Cannon Tower";   m_strDescription = "Heavy artillery with respectable damage, but long reload.";     break;
        case EHelper.MainCamp:        m_strHeader = "Main Camp";      m_strDescription = "Destroy this building to win.";                                 break;
        case EHelper.Slaughterhouse:  m_strHeader = "Slaughterhouse"; m_strDescription = "Production of food for enemies.";                               break;
        case EHelper.SlavesCage:      m_strHeader = "Slaves Cage";    m_strDescription = "It's a trap!";                                                  break;
        case EHelper.ScoutTower:      m_strHeader = "Scout Tower";    m_strDescription = "Armed with sharp arrows.";                                      break;
        case EHelper.PoisonTower:     m_strHeader = "Poison Tower";   m_strDescription = "Feared because of long range poisoned bolts.";                   break;
        case EHelper.Mercenary:       m_strHeader = "Mercenary";      m_strDescription = "Fast, cheap and uneducated lad.";                               break;
        case EHelper.Knight:          m_strHeader = "Knight";         m_strDescription = "Decent, versatile fighting unit.";                              break;
        case EHelper.Paladin:         m_strHeader = "Paladin";        m_strDescription = "Noble, strong and devoted leader.";                             break;
        case EHelper.Armour:          m_strHeader = "Armour";         m_strDescription = "Shield away most of received damage.";                          break;
        case EHelper.Repair:          m_strHeader = "Repair";         m_strDescription = "Increase longevity of a building.";                             break;
        case EHelper.Explosives:      m_strHeader = "Explosives";     m_strDescription = "Three times deadlier towers.";                                  break;
        case EHelper.DoubleEffort:    m_strHeader = "Double Effort";  m_strDescription = "One can work twice faster.";                                    break;
        case EHelper.BuildingPlaceOrder: m_strHeader = "Building Place";  m_strDescription = "Decent spot for our buildings.";                                    break;
        case EHelper.BuildingPlaceChaos: m_strHeader = "Building Place";  m_strDescription = "A place for enemy structures.";                                    break;
        case EHelper.Gold:            m_strHeader = "Gold";           m_strDescription = "Main resource for purchasing warriors and buildings.";          break;
        case EHelper.Faith:           m_strHeader = "Faith";          m_strDescription = "Primary resource for temporary enchants.";                      break;
        case EHelper.Mercenaries:     m_strHeader = "Mercenaries";    m_strDescription = "Count of foreign mercenaries at your service.";                 break;
        case EHelper.Knights:         m_strHeader = "Knights";        m_strDescription = "Number of knights at your service.";                            break;
        case EHelper.Paladins:        m_strHeader = "Paladins";       m_strDescription = "Quantity of noble paladins at your service.";                   break;
        case EHelper.OrderStrength:   m_strHeader = "Order strength"; m_strDescription = "Order warriors are especially strong when it is shining.";      break;
        case EHelper.ChaosStrength:   m_strHeader = "Chaos strength"; m_strDescription = "Chaos warriors are most dangerous when it is glowing.";         break;

        case EHelper.Heal:            m_strHeader = "Regeneration";   m_strDescription = "Slowly restore some of lost warriors' health over time.";       break;
        case EHelper.Sprint:          m_strHeader = "Sprint";         m_strDescription = "Warriors run faster and receive halved tower damage.";          break;
        case EHelper.Might:           m_strHeader = "Might";          m_strDescription = "Boost strength of warriors temporarily.";                       break;
        case EHelper.Duplicate:       m_strHeader = "Duplicate";      m_strDescription = "Make a temporary shadow clones of selected warriors.";          break;
        }
      }
      else
      {
        // The Chaos table covers the Chaos units, enchantments, resources and spells, plus the
        // shared buildings and strength indicators worded from the Chaos point of view.
        switch ( eHelper )
        {
        case EHelper.Castle:          m_strHeader = "Castle";             m_strDescription = "Ugliest structure. Destroy that to honor our people.";      break;
        case EHelper.Cottage:         m_strHeader = "Cottage";            m_strDescription = "Weaklings who support their masters with gold.";            break;
        case EHelper.Temple:          m_strHeader = "Temple";             m_strDescription = "Human shamans, praying for quick death by our hand.";       break;
        case EHelper.GuardTower:      m_strHeader = "Guard Tower";        m_strDescription = "Ugly structure. Fires arrows. Destroy that.";               break;
        case EHelper.CannonTower:     m_strHeader = "Cannon Tower";       m_strDescription = "Uglier strong structure. Very deadly. Avoid.";              break;
        case EHelper.MainCamp:        m_strHeader = "Main Camp";          m_strDescription = "We live here, we die here if it's lost.";                   break;
        case EHelper.Slaughterhouse:  m_strHeader = "Slaughterhouse";     m_strDescription = "Ahh.. Supply of fresh and rotten meat.";                   break;
        case EHelper.SlavesCage:      m_strHeader = "Slaves Cage";        m_strDescription = "Good old trap for enemies to bleed.";                       break;
        case EHelper.ScoutTower:      m_strHeader = "Scout Tower";        m_strDescription = "Cheap and shoots arrows.";                                  break;
        case EHelper.PoisonTower:     m_strHeader = "Poison Tower";       m_strDescription = "Best walls. Best range. Best damage.";                      break;
        case EHelper.Goblin:          m_strHeader = "Goblin";             m_strDescription = "Weak and bold sprinter.";                                   break;
        case EHelper.Orc:             m_strHeader = "Orc";                m_strDescription = "Standard, fearless berserker.";                             break;
        case EHelper.Mutant:          m_strHeader = "Mutant";             m_strDescription = "Exceptionally strong, but slow abomination.";               break;
        case EHelper.Overwork:        m_strHeader = "Overwork";           m_strDescription = "Forget safety - work faster!";                              break;
        case EHelper.Spikes:          m_strHeader = "Spikes";             m_strDescription = "You touch this - you bleed.";                               break;
        case EHelper.Fear:            m_strHeader = "Fear";               m_strDescription = "Run away you cowards!";                                     break;
        case EHelper.PatchUp:         m_strHeader = "Patch up";           m_strDescription = "Shut down and repair quickly!";                             break;
        case EHelper.BuildingPlaceOrder: m_strHeader = "Building Place";      m_strDescription = "This one is cursed. Ignore that.";                          break;
        case EHelper.BuildingPlaceChaos: m_strHeader = "Building Place";      m_strDescription = "We can build here.";                                        break;
        case EHelper.Food:            m_strHeader = "Food";               m_strDescription = "Tasty resource for warriors and buildings.";                break;
        case EHelper.Blood:           m_strHeader = "Blood";              m_strDescription = "Liquid resource for our enchants.";                         break;
        case EHelper.Goblins:         m_strHeader = "Goblins";            m_strDescription = "Live goblins in our army.";                                 break;
        case EHelper.Orcs:            m_strHeader = "Orcs";               m_strDescription = "Capable orcs in our army.";                                 break;
        case EHelper.Mutants:         m_strHeader = "Mutants";            m_strDescription = "Obedient mutants in our army.";                             break;
        case EHelper.OrderStrength:   m_strHeader = "Order strength";     m_strDescription = "Avoid enemies when this is glowing.";                       break;
        case EHelper.ChaosStrength:   m_strHeader = "Chaos strength";     m_strDescription = "Best killing time when this is shiny.";                     break;

        case EHelper.Berserker:       m_strHeader = "Berserker";          m_strDescription = "Turn warriors into mindless killing machines.";             break;
        case EHelper.StoneSkin:       m_strHeader = "Stone skin";          m_strDescription = "Increase defensive characteristics of warriors.";             break;
        case EHelper.Reanimate:       m_strHeader = "Reanimate";          m_strDescription = "Reanimate dead bodies into aggressive zombies.";             break;
        case EHelper.Invisibility:    m_strHeader = "Invisibility";          m_strDescription = "Camouflage warriors until first attack.";             break;

        }
      }
    }
  }

  protected Shop                        m_shop;
  protected World                       m_world;
  /// <summary>
  /// The text currently on display, copied from a HelperStrings in Show.
  /// </summary>
  protected string                      m_strHeader;
  protected string                      m_strDescription;
  /// <summary>
  /// The number of wrapped description rows; Show uses it to shift the box by 15 scaled units per
  /// row.
  /// </summary>
  protected int                         m_nRowCount;
  protected AngelFont                   m_font;
  protected Texture2D                   m_texFont;
  protected Texture2D                   m_texHelper;
  protected Sprite2D                    m_spriteTextBox;
  /// <summary>
  /// Created on the first Show and reused afterwards; its scale is driven by Update.
  /// </summary>
  protected HelperText                  m_Description;
  /// <summary>
  /// Created lazily in Show only when a non-empty header first appears; Update and Hide then write
  /// to it.
  /// </summary>
  protected Text                        m_textHeader;
  /// <summary>
  /// Filled only by the battle constructor; the shop constructor leaves it null.
  /// </summary>
  protected List<HelperArea>            m_HelperAreas;
  /// <summary>
  /// The final center of the box: the requested point, clamped into m_rectHelperBounds, then
  /// shifted by the row correction.
  /// </summary>
  private   Vector2                     m_vHelperPos;
  /// <summary>
  /// The area the box center may occupy, already shrunk by half the box size on every side.
  /// </summary>
  protected Rect                        m_rectHelperBounds;
  protected ESide                       m_eSide;
  /// <summary>
  /// The header position relative to the box center, pre-scaled by the no-stretch factor; Order
  /// uses -37 and Chaos uses -35.
  /// </summary>
  protected Vector2                     m_vHeaderOffset;
  /// <summary>
  /// The box size measured at scale 0.7 in Show, used both for clamping and as the layout area for
  /// the description.
  /// </summary>
  private   Vector2                     m_vTextBoxDimensions = Vector2.zero;
  protected bool                        m_bVisible;
  /// <summary>
  /// Belongs to the battle or shop input object and is passed in by reference, so the zeroing in
  /// Hide is seen by that input code.
  /// </summary>
  protected Phase                       m_ItemHoldPhase;
  /// <summary>
  /// Runs from 0 to its maximum while the pop-up appears; GetScale and GetAlpha map it to size and
  /// opacity.
  /// </summary>
  protected Phase                       m_AppearingPhase = new Phase();
  /// <summary>
  /// The depth of the box sprite; the header and the description are drawn at m_nDepth + 1 so they
  /// sit on the box.
  /// </summary>
  private   int                         m_nDepth;

  // constructor for battle
  public Helper( World world, Battle match, int nDepth )
  {
    // Copies the viewer's side, fonts, textures and hold phase from the battle, so the pop-up
    // matches the HUD of the side being played.
    m_world       = world;
    m_nDepth      = nDepth;
    m_eSide       = match.Game.SharedState.Side;
    m_font        = match.FontHelper;
    m_texFont     = match.m_texFontHelper;
    m_texHelper   = match.m_texHelper;
    m_ItemHoldPhase = match.BattleInput.ItemHoldPhase;

    m_HelperAreas = new List<HelperArea>();
    m_vHeaderOffset = m_eSide == ESide.Order ? new Vector2( 0f, -37.0f * Stage.FixNoStretch )
                                             : new Vector2( 0f, -35.0f * Stage.FixNoStretch );

    // Builds the HUD hit areas for the viewer's side: Order areas all run along the top edge,
    // while Chaos splits them into left-anchored and right-mirrored groups.
    if ( m_eSide == ESide.Order )
    {
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 175.0f, 0.0f,  289.0f, 50.0f ) ), EHelper.Gold,         EFix.Order ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 22.0f,  0.0f,  150.0f, 54.0f ) ), EHelper.Faith,        EFix.Order ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 714.0f, 0.0f,  795.0f, 64.0f ) ), EHelper.Mercenaries,  EFix.Order ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 604.0f, 0.0f,  697.0f, 53.0f ) ), EHelper.Knights,      EFix.Order ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 510.0f, 0.0f,  592.0f, 50.0f ) ), EHelper.Paladins,     EFix.Order ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 300.0f, 0.0f,  367.0f, 60.0f ) ), EHelper.OrderStrength, EFix.Order ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 433.0f, 0.0f,  500.0f, 60.0f ) ), EHelper.ChaosStrength, EFix.Order ) );
    }
    else
    {
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 0.0f,   47.0f, 120.0f, 92.0f ) ), EHelper.Food,         EFix.ChaosLeft ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 0.0f,   0.0f,  144.0f, 42.0f ) ), EHelper.Blood,        EFix.ChaosLeft ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 146.0f, 0.0f,  200.0f, 55.0f ) ), EHelper.OrderStrength, EFix.ChaosLeft ) );

      // These rectangles give xMin greater than xMax on purpose: both are distances from the right
      // edge, and EFix.ChaosRight turns them into ordinary left-to-right pixel ranges.
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 56.0f,  0.0f,    0.0f, 99.0f ) ), EHelper.Goblins,       EFix.ChaosRight ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 120.0f, 0.0f,   64.0f, 88.0f ) ), EHelper.Orcs,          EFix.ChaosRight ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 183.0f, 0.0f,  128.0f, 76.0f ) ), EHelper.Mutants,       EFix.ChaosRight ) );
      m_HelperAreas.Add( new HelperArea( new Rect( Rect.MinMaxRect( 320.0f, 0.0f,  263.0f, 54.0f ) ), EHelper.ChaosStrength, EFix.ChaosRight ) );
    }
  }

  // constructor for shop
  public Helper( World world, Shop shop, int nDepth )
  {
    // The shop version creates no hit areas, so ClickedOnHelperArea always returns null here.
    m_world          = world;
    m_nDepth         = nDepth;
    m_eSide          = shop.Game.SharedState.Side;
    m_font           = shop.FontMain;
    m_texFont        = shop.m_texMainFont;
    m_texHelper      = shop.m_texHelper;
    m_ItemHoldPhase  = shop.ShopInput.ItemHoldPhase;

    m_vHeaderOffset = m_eSide == ESide.Order ? new Vector2( 0f, -37.0f * Stage.FixNoStretch )
                                             : new Vector2( 0f, -35.0f * Stage.FixNoStretch );
  }

  protected string StrHeader    { get { return m_strHeader; }      set { m_strHeader = value; } }
  public    string StrDescription{ get { return m_strDescription; } set { m_strDescription = value; } }
  public    AngelFont Font      { get { return m_font; }     set { m_font = value; } }
  public    bool Visible        { get { return m_bVisible; } set { m_bVisible = value; } }

  /// <summary>
  /// Returns the first area in list order whose rectangle contains the point, so when areas overlap
  /// the earlier one wins; it returns null when none matches or the list is absent.
  /// </summary>
  public HelperArea ClickedOnHelperArea( Vector2 vClickPos )
  {
    if ( m_HelperAreas != null )
    {
      foreach ( HelperArea area in m_HelperAreas )
      {
        Rect rect = area.RectArea;
        if ( rect.Contains( vClickPos ) )
          return area;
      }
    }

    return null; 
  }

  /// <summary>
  /// Rebuilds the sprite's screen rectangle from its center and size. Unity's Rect.Contains
  /// includes the min edges and excludes the max edges.
  /// </summary>
  public bool ClickedOn3dFrame( Sprite2D spriteFrame, Vector2 vClickPos )
  { 
    Rect rect = new Rect( spriteFrame.CenterPos.x - spriteFrame.Width / 2.0f, 
                          spriteFrame.CenterPos.y - spriteFrame.Height / 2.0f, 
                          spriteFrame.Width, 
                          spriteFrame.Height );

    return rect.Contains( vClickPos ) ? true : false;
  }

  /// <summary>
  /// Only a hidden pop-up is rebuilt. A call while it is already visible keeps the old text and
  /// position and just runs Update(0).
  /// </summary>
  public void Show( HelperStrings helperStr, Vector2 vHelpPos, bool bCanBeOverGui )
  {
    if ( !m_bVisible )
    {
      m_bVisible = true;
      m_strDescription = helperStr.StrDescription;
      m_strHeader = helperStr.StrHeader;

      // When bCanBeOverGui is false, bands of 100 scaled units at the top and bottom are excluded
      // so the box stays clear of the HUD bars.
      if ( bCanBeOverGui )
        m_rectHelperBounds = new Rect( Rect.MinMaxRect( 0.0f, 0.0f, Screen.width, Screen.height ) );
      else
        m_rectHelperBounds = new Rect( Rect.MinMaxRect( 0.0f, 100.0f * Stage.FixNoStretch, Screen.width, Screen.height - 100.0f * Stage.FixNoStretch ) );

      // 3d backgray helper
      if ( m_spriteTextBox == null )
        m_spriteTextBox  = m_world.Sprites.Create();

      // The box is sized from the texture at scale 0.7, and that size fixes the clamping margins
      // and the text layout area.
      m_spriteTextBox.Texture = m_texHelper;
      m_spriteTextBox.ResizeToTextureFixNoStretch();
      m_spriteTextBox.Depth = m_nDepth;
      m_spriteTextBox.Scale = 0.7f;
      m_vTextBoxDimensions = new Vector2( m_spriteTextBox.Width, m_spriteTextBox.Height );

      // Shrinking the bounds by half the box size on each side keeps the whole box on screen when
      // its center is clamped. For an 800-wide screen and a 200-wide box, centers are limited to
      // 100..700.
      m_rectHelperBounds.xMin += m_vTextBoxDimensions.x / 2.0f;
      m_rectHelperBounds.xMax -= m_vTextBoxDimensions.x / 2.0f;
      m_rectHelperBounds.yMin += m_vTextBoxDimensions.y / 2.0f;
      m_rectHelperBounds.yMax -= m_vTextBoxDimensions.y / 2.0f;

      m_vHelperPos = new Vector2(  Mathf.Clamp( vHelpPos.x, m_rectHelperBounds.xMin, m_rectHelperBounds.xMax ),
                                   Mathf.Clamp( vHelpPos.y, m_rectHelperBounds.yMin, m_rectHelperBounds.yMax ) );

      // description
      if ( m_Description == null )
      {
        // The initial description scale depends on the side, and Update uses the same 0.45 and
        // 0.50 factors.
        float fhat = m_eSide == ESide.Order ? 0.45f : 0.50f;
        m_Description = new HelperText( m_world, m_font, m_texFont, fhat, m_eSide, m_nDepth + 1 );
      }

      // Wraps the description to the helper texture's width scaled by the no-stretch factor, then
      // moves the box by 15 scaled units per row after clamping. Three rows at a fix of 1 shift it
      // by 45.
      m_nRowCount = HelperText.GetRowCount( m_strDescription, m_font, m_texHelper.width * Stage.FixNoStretch );
      Vector2 vTextCorrectPosiion = new Vector2( 0f, m_nRowCount * 15 * Stage.FixNoStretch );
      m_vHelperPos += vTextCorrectPosiion;

      // The box and the description are placed only for non-empty text; otherwise the sprite keeps
      // its previous center.
      if ( m_strDescription != string.Empty )
      {
        m_spriteTextBox.CenterPos  = m_vHelperPos;
        m_Description.SetText( m_vHelperPos, m_vTextBoxDimensions, m_strDescription );
        m_Description.SetScale( 0.65625f );
        m_Description.SetColour( m_eSide == ESide.Order ? Global.Consts.UI.Helper.OrderTextColour : Global.Consts.UI.Helper.ChaosTextColour );
        m_spriteTextBox.Alpha = 1.0f;
      }

      // header
      if ( m_strHeader != string.Empty )
      {
        // Created once and then reconfigured on every Show, so its font, colour and value always
        // follow the current side and text.
        if ( m_textHeader == null )
          m_textHeader     = m_world.Texts.Create();

        m_textHeader.Font       = m_font;
        m_textHeader.Texture    = m_texFont;
        m_textHeader.Scale      = 0.55f;
        m_textHeader.Depth      = m_nDepth+1;
        // The header starts at the box center plus the full offset; Update later rescales that
        // offset around the box.
        m_textHeader.CenterPos   = m_vHelperPos + m_vHeaderOffset;

        m_textHeader.Colour     = m_eSide == ESide.Order ? Global.Consts.UI.Helper.OrderTextColour : Global.Consts.UI.Helper.ChaosTextColour;
        m_textHeader.Value      = m_strHeader;
        m_textHeader.ResizeToFitTextFixNoStretch();
        // The header starts invisible and is faded in by Update with the same alpha curve as the
        // box.
        m_textHeader.Alpha      = 0.0f;
      }

      // This scale is overwritten by the Update(0) call below whenever the phase is below its
      // maximum, which is the case after Hide has reset it.
      m_spriteTextBox.Scale   = GetScale( m_AppearingPhase.Value ) * 0.8f;
    }

    // A zero delta leaves the phase where it is, but it still applies the matching alpha and scale
    // in the same call, so nothing is drawn with stale values.
    Update( 0 );
  }

  /// <summary>
  /// Does work only while the pop-up is visible and still appearing; once the phase reaches its
  /// maximum, the scale and position stay as they are.
  /// </summary>
  public void Update( float fDeltaTime )
  {
    if ( m_bVisible && !m_AppearingPhase.IsAtMax() )
    {
      // The phase advances by the frame time relative to AnimationDuration, so the animation takes
      // the same time at any frame rate.
      m_AppearingPhase.Increment( fDeltaTime, Global.Consts.UI.Helper.AnimationDuration );
      
      float fAlpha = GetAlpha( m_AppearingPhase.Value );
      m_spriteTextBox.Alpha    = fAlpha * Global.Consts.UI.Helper.Alpha.Final;
      m_textHeader.Alpha       = fAlpha * Global.Consts.UI.Helper.Alpha.Final;
      m_Description.SetAlpha( fAlpha * Global.Consts.UI.Helper.Alpha.Final );
      
      m_spriteTextBox.Scale = GetScale( m_AppearingPhase.Value ) * 1.0f;
      // The header is always drawn at 0.65 of the box scale.
      float fScale    = m_spriteTextBox.Scale * 0.65f / 1.0f;

      float fPerHeight, fSymbAvr;
      m_font.GetTextSize( out fSymbAvr, out fPerHeight, StrHeader );

      // Removes the offset at the header's old scale and adds it back at the new scale, so the
      // header moves toward or away from the box center as the box grows.
      m_textHeader.CenterPos = m_textHeader.CenterPos
                             - m_vHeaderOffset * m_textHeader.Scale
                             + m_vHeaderOffset * fScale;

      // Shifts y by the glyph height times the change in scale, so the header's baseline stays in
      // place rather than its center.
      m_textHeader.CenterPos = new Vector2( m_textHeader.CenterPos.x,
                                            m_textHeader.CenterPos.y + fPerHeight * m_textHeader.Scale
                                                                     - fPerHeight * fScale );
      m_textHeader.Scale     = fScale;  

      // The description follows the box scale with the same per-side factors used when it was
      // created.
      if ( m_eSide == ESide.Order )
        m_Description.SetScale( m_spriteTextBox.Scale * 0.45f );
      else
        m_Description.SetScale( m_spriteTextBox.Scale * 0.50f );
    }
  }

  /// <summary>
  /// Clears the alphas and rewinds the appearing phase so the next Show animates from the start.
  /// </summary>
  public void Hide()
  {
    if ( m_bVisible )
    {
      m_spriteTextBox.Alpha     = 0.0f;
      m_textHeader.Alpha        = 0.0f;
      m_Description.SetAlpha( 0.0f );

      m_bVisible = false;
      m_AppearingPhase.Value = 0.0f;
    }
    
    // The shared item-hold phase is reset even when the pop-up was not visible, so any call to
    // Hide also cancels a press-and-hold in progress.
    m_ItemHoldPhase.Value = 0.0f;
  }

  /// <summary>
  /// Grows from 0.75 to 1 with a sine bump on the squared phase, so the box overshoots before
  /// settling. At phase 0 the result is 0.75, at about 0.7 it is about 1.035, and at 1 it is 1.0.
  /// </summary>
  protected float GetScale( float phaseValue )
  {
    float fScale = Mathf.Lerp( 0.75f, 1.0f, phaseValue );
    float fSin   = Mathf.Sin  ( phaseValue * phaseValue * Mathf.PI ) * 0.11f;

    return fScale + fSin;
  }

  /// <summary>
  /// Squaring the 0.1-to-1 lerp makes the fade start slowly: phase 0 gives 0.01, phase 0.5 gives
  /// about 0.30, and phase 1 gives 1.
  /// </summary>
  protected float GetAlpha( float phaseValue )
  {
    float fAlpha = Mathf.Lerp(    0.1f, 1.0f, phaseValue );
    return fAlpha * fAlpha;
  }
}
