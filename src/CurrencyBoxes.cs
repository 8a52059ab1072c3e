/*
 * Builds the currency header: a crown box, a diamond box and an experience bar with its fill, each
 * with a text, plus three buttons made by ButtonFactory.CreateMainMenuButton. Positions are design
 * coordinates multiplied by Stage.FixX and Stage.FixY. Update re-reads the Order crowns, diamonds
 * and stars from the game's SharedState on every call and re-fits the texts, so the display
 * follows those values without callers pushing changes.
 */
using UnityEngine;

public class CurrencyBoxes
{
	/// <summary>
	/// texCurrencyPics needs at least six entries: 0 crown box, 1 diamond box, 2 experience box, 3
	/// experience fill, 4 the plus icon used by both plus buttons, and 5 the game-insight icon.
	/// Texts and buttons use depth nDepth + 1, one layer from the boxes at nDepth.
	/// </summary>
	public CurrencyBoxes( World world, Game game, Texture2D[] texCurrencyPics, AngelFont font, 
		Texture2D texFont, int nDepth )
	{
		m_game = game;
		
		m_spriteCrownBox = world.Sprites.Create();
		m_spriteCrownBox.Texture = texCurrencyPics[0];
		m_spriteCrownBox.ResizeToTextureFix();
		m_spriteCrownBox.Depth = nDepth;
		m_spriteCrownBox.CenterPos = new Vector2( 415 * Stage.FixX, 20 * Stage.FixY );
		
		m_textCrowns = world.Texts.Create();
		m_textCrowns.Font = font;
		m_textCrowns.Texture = texFont;
		m_textCrowns.Depth = nDepth + 1;
		m_textCrowns.Colour = Global.Consts.Shop.OrderCurrencyColour;
		m_textCrowns.Value = game.SharedState.PlayerOrderCrowns.ToString();
		m_textCrowns.ResizeToFitTextFix();
		m_textCrowns.Scale = 0.6f;
		// The centre is pulled left by half the width times the 0.6 scale, so the number ends near
		// 475 * FixX. The scale is set before this line so that the offset uses it.
		m_textCrowns.CenterPos =
			new Vector2( 475 * Stage.FixX - m_textCrowns.Width / 2 * m_textCrowns.Scale, 24 * Stage.FixY );
		
		Sprite2D spriteCrownPlus = world.Sprites.Create();
		spriteCrownPlus.Texture = texCurrencyPics[4];
		spriteCrownPlus.ResizeToTextureFixNoStretch();
		spriteCrownPlus.Depth = nDepth + 1;
		m_btnCrownPlus = ButtonFactory.CreateMainMenuButton( spriteCrownPlus );
		// The entity is placed after CreateMainMenuButton, so this move reaches the entity but not
		// the state positions copied during creation.
		m_btnCrownPlus.Entity.CenterPos =
			new Vector2( 495 * Stage.FixX, 21 * Stage.FixY );

		
		m_spriteDiamondBox = world.Sprites.Create();
		m_spriteDiamondBox.Texture = texCurrencyPics[1];
		m_spriteDiamondBox.ResizeToTextureFix();
		m_spriteDiamondBox.Depth = nDepth;
		m_spriteDiamondBox.CenterPos = new Vector2( 615 * Stage.FixX, 22 * Stage.FixY );
		
		m_textDiamonds = world.Texts.Create();
		m_textDiamonds.Font = font;
		m_textDiamonds.Texture = texFont;
		m_textDiamonds.Depth = nDepth + 1;
		m_textDiamonds.Scale = 0.6f;
		m_textDiamonds.Colour = Global.Consts.Shop.OrderCurrencyColour;
		m_textDiamonds.Value = game.SharedState.PlayerOrderDiamonds.ToString();
		m_textDiamonds.ResizeToFitTextFix();
		m_textDiamonds.CenterPos =
			new Vector2( 675 * Stage.FixX - m_textDiamonds.Width / 2 * m_textCrowns.Scale, 24 * Stage.FixY );
		
		Sprite2D spriteDiamundPlus = world.Sprites.Create();
		spriteDiamundPlus.Texture = texCurrencyPics[4];
		spriteDiamundPlus.ResizeToTextureFixNoStretch();
		spriteDiamundPlus.Depth = nDepth + 1;
		m_btnDiamondPlus = ButtonFactory.CreateMainMenuButton( spriteDiamundPlus );
		m_btnDiamondPlus.Entity.CenterPos =
			new Vector2( 695 * Stage.FixX, 23 * Stage.FixY );

		
		m_spriteXpBox = world.Sprites.Create();
		m_spriteXpBox.Texture = texCurrencyPics[2];
		m_spriteXpBox.ResizeToTextureFix();
		m_spriteXpBox.Depth = nDepth;
		m_spriteXpBox.CenterPos = new Vector2( 211 * Stage.FixX, 22 * Stage.FixY );

		m_spriteXpFill = world.Sprites.Create();
		m_spriteXpFill.Texture = texCurrencyPics[3];
		m_spriteXpFill.ResizeToTextureFix();
		m_spriteXpFill.Depth = nDepth + 1;
		// Adding half the fill's width puts its left edge at 157 * FixX.
		m_spriteXpFill.CenterPos = new Vector2( 157 * Stage.FixX + m_spriteXpFill.Width / 2, 22 * Stage.FixY );
		
		m_textStars = world.Texts.Create();
		m_textStars.Font = font;
		m_textStars.Texture = texFont;
		m_textStars.Depth = nDepth + 1;
		m_textStars.Scale = 0.6f;
		m_textStars.Colour = Global.Consts.Shop.OrderCurrencyColour;
		m_textStars.Value = game.SharedState.PlayerOrderStars.ToString();
		m_textStars.ResizeToFitTextFix();
		// The stars text is centred at 138 * FixX with no width offset, so a longer number extends
		// in both directions.
		m_textStars.CenterPos =
			new Vector2( 138 * Stage.FixX, 24 * Stage.FixY );
		
		Sprite2D spriteGameInsightPlus = world.Sprites.Create();
		spriteGameInsightPlus.Texture = texCurrencyPics[5];
		spriteGameInsightPlus.ResizeToTextureFix();
		spriteGameInsightPlus.Depth = nDepth + 1;
		m_btnGameInsight = ButtonFactory.CreateMainMenuButton( spriteGameInsightPlus );
		m_btnGameInsight.Entity.CenterPos =
			new Vector2( 760f * Stage.FixX, 23 * Stage.FixY );
	}
	
	public Text TextCrowns
	{
		get { return m_textCrowns; }
		set { m_textCrowns = value; }
	}
	
	public Text TextDiamonds
	{
		get { return m_textDiamonds; }
		set { m_textDiamonds = value; }
	}

	public Text TextLvl
	{
		get { return m_textStars; }
		set { m_textStars = value; }
	}

	/// <summary>
	/// Only the Order-side values are read, whatever side the player is on.
	/// </summary>
	protected void UpdateValues()
	{
		m_textCrowns.Value = m_game.SharedState.PlayerOrderCrowns.ToString();
		m_textCrowns.ResizeToFitTextFix();
		
		m_textDiamonds.Value = m_game.SharedState.PlayerOrderDiamonds.ToString();
		m_textDiamonds.ResizeToFitTextFix();
		
		m_textStars.Value = m_game.SharedState.PlayerOrderStars.ToString();
		m_textStars.ResizeToFitTextFix();
	}

	public void Update( float fDeltaTime )
	{
		UpdateValues();
	}


	protected Game			m_game;
	
	protected Text			m_textCrowns;
	protected Text			m_textDiamonds;
	protected Text			m_textStars;
	
	protected Sprite2D		m_spriteCrownBox;
	protected Sprite2D		m_spriteDiamondBox;
	protected Sprite2D		m_spriteXpBox;
	protected Sprite2D		m_spriteXpFill;

	protected Button		m_btnCrownPlus;
	protected Button		m_btnDiamondPlus;
	protected Button		m_btnGameInsight;
}
