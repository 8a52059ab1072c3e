/*
 * Builds the map marker for one campaign battle: a sprite whose texture depends on whether the
 * battle is completed and, for completed battles, a row of star sprites filled up to the stored
 * star count. Each star is handed to a locked-entities manager together with the marker sprite.
 * The marker sprite is wrapped in a button that is added to the shared RelatedButtons group, with
 * the battle number as its float value. UpdatePos moves that button's entity to the default
 * position plus an offset and, for completed battles, then calls the manager's Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleMarker
{
    // References
    private Game m_game;
    
    // Related Entities
    private Texture2D m_texStarEmpty;
    /// <summary>
    /// Star textures are only assigned for completed battles; for other markers both stay null.
    /// </summary>
    private Texture2D m_texStarFull;
  
    // Related Entities
    private List<Sprite2D> m_spriteStars;
    /// <summary>
    /// Shared button group; UpdatePos looks up this marker's button by indexing its list with the
    /// battle number.
    /// </summary>
    protected RelatedButtons m_battleButtons;
    
    protected int m_nBattleNum;
    protected bool m_bCompleted;
    /// <summary>
    /// Base centre of the marker; UpdatePos always adds its offset to this value, never to the
    /// current position.
    /// </summary>
    protected Vector2 m_vDefaultPos;
    
    protected LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();
    
    /// <summary>
    /// Star centres relative to the marker centre, laid out as a five-point arc; the star loop
    /// indexes this array up to MaxStars - 1, so MaxStars must stay at most five.
    /// </summary>
    protected Vector2[] m_vStarOffsets = new Vector2[] {    new Vector2(-30f, 15f), new Vector2(-17f, 27f), 
                                                            new Vector2(0f, 32f), new Vector2(17f, 27f), 
                                                            new Vector2(30f, 15f) };
    
    // Constructor
    public BattleMarker(World world, Game game, RelatedButtons battleButtons, int nBattleNum, Texture2D[] texBattleMarkerPics, Vector2 vDefaultPos, bool bCompleted)
    {
        // Initialize values
        m_game = game;
        m_nBattleNum = nBattleNum;
        m_bCompleted = bCompleted;
        m_battleButtons = battleButtons;
        m_vDefaultPos = vDefaultPos;
        
        // Create battle sprite
        Sprite2D battleSprite = world.Sprites.Create();
        battleSprite.Depth = 3;
        battleSprite.CenterPos = vDefaultPos;
        if (bCompleted)
        {
            // The picture array is read by index: 0 for an uncompleted marker, 1 for a completed
            // one, 2 and 3 for empty and full stars, so completed markers need at least four
            // entries.
            battleSprite.Texture = texBattleMarkerPics[1];
            battleSprite.ResizeToTextureFix();
            
            // Create battle star sprites
            m_spriteStars = new List<Sprite2D>();
            m_texStarEmpty = texBattleMarkerPics[2];
            m_texStarFull = texBattleMarkerPics[3];
            for (int i = 0; i < Global.Consts.CampaignMaps.MaxStars; ++ i)
            {
                Sprite2D starSprite = world.Sprites.Create();
                // The stored value for this battle is the number of full stars; for example 3 with
                // five stars makes stars 0 to 2 full and 3 to 4 empty.
                if (i < game.SharedState.OrderCompletedMaps[m_nBattleNum])
                {
                    starSprite.Texture = m_texStarFull;
                }
                else
                {
                    starSprite.Texture = m_texStarEmpty;
                }
                starSprite.ResizeToTextureFix();
                starSprite.Depth = 4;
                starSprite.CenterPos = vDefaultPos + m_vStarOffsets[i];
                m_spriteStars.Add(starSprite);
                
                (m_lockedEntitiesManager as LockedEntitiesManager).Lock(starSprite, battleSprite);
            }
        }
        else 
        {
            battleSprite.Texture = texBattleMarkerPics[0];
            battleSprite.ResizeToTextureFix();
        }
        
        // Create a button related to battle sprite
        Button battleButton = ButtonFactory.CreateMainMenuButton(battleSprite);
        // Stores the battle number on the button as a float, so it can be read back from the
        // button alone.
        battleButton.FloatValue = nBattleNum;
        (m_battleButtons as RelatedButtons).Add(battleButton);
    }
    
    // Properties //////////////////////////////////////////////////////////////
    public bool Completed
    {
        get { return m_bCompleted; }
        set { m_bCompleted = value; }
    }
    /////////////////////////////////////////////////////// End Of Properties //
    
    // Methods /////////////////////////////////////////////////////////////////
    public void UpdatePos(Vector2 vOffset)
    {
        // Update battle pic:
        (m_battleButtons as RelatedButtons).AllButtonsList[m_nBattleNum].Entity.CenterPos = m_vDefaultPos + vOffset;
        
        // Update Star Sprites
        if (m_bCompleted)
            (m_lockedEntitiesManager as LockedEntitiesManager).Update();
    }
    /////////////////////////////////////////////////////////// End Of Methods //
}
