/*
 * Lays out a string as at most two word-wrapped rows of Text objects inside a box and restyles or
 * moves them together. SetText first returns rows from any earlier call, asks GetRowCount for the
 * row count, creates that many Texts carrying the stored style and scale, then appends words one
 * at a time, wrapping when a word would cross the right edge. The setters store a value for later
 * rows and apply it to current ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoText
{
	protected Text[] m_textRows;
	protected int m_nRows;
	protected int m_nRowCount;
	protected World m_world;
	protected Vector2 m_vOffset = Vector2.zero;
	protected Vector2 m_vSpawnPos;
	protected Vector2 m_vTextBoxMaxPos;
	protected AngelFont m_font;
	protected Texture2D m_texFont;
	protected List<float> m_WordHeights;
	protected float m_fWordHeight;
	/// <summary>
	/// Static, so every InfoText shares it: a new instance or a SetScale call changes the scale
	/// used by all of them for measuring and new rows.
	/// </summary>
	protected static float m_fScale;
	protected float m_fAlpha;
	protected float m_fRotation;
	protected Color m_Colour;
	protected int m_nDepth;
	protected ESide m_side;
	
	
	public InfoText(World world, AngelFont font, Texture2D texFont, ESide side, float fScale)
	{
		m_world = world;
		m_font = font;
		m_texFont = texFont;
		m_side = side;
		m_fScale = fScale;
	}
	
	public int Rows
	{
		get{return m_nRows;}
		set{m_nRows = value;}
	}
	
	public void SetText(Vector2 vPosition, Vector2 vTextBoxDimensions, string text)
	{
		// Releases rows from an earlier SetText so they are not left in the world alongside the
		// new ones.
		DestroyInfo();
		
		m_nRowCount = GetRowCount(text, m_font, vTextBoxDimensions.x);
		m_nRows = 0;
		m_textRows = new Text[m_nRowCount];
		for(int i = 0; i < m_nRowCount; ++i)
		{
			m_textRows[i] = m_world.Texts.Create();
			m_textRows[i].Font = m_font;
			m_textRows[i].Texture = m_texFont;
			m_textRows[i].Colour = m_Colour;
			m_textRows[i].Depth = m_nDepth;
			m_textRows[i].Rotation = m_fRotation;
			m_textRows[i].Alpha = m_fAlpha;
			m_textRows[i].Value = string.Empty;
			// Scale is applied at creation, so the drawn rows use the same factor the word widths
			// are measured with.
			m_textRows[i].Scale = m_fScale;
		}
		m_WordHeights = new List<float>();
		m_WordHeights.Add(0f);
		//this changes the position of the text
		if(m_side == ESide.Order)
		{
			// E.g. 2 rows, factor 1 and a 300 by 80 box on the Order side give (100 - 150, 35 + 17
			// - 40) = (-50, 12); the other side starts 40 units further right.
			m_vOffset = new Vector2(100f*Stage.FixNoStretch - vTextBoxDimensions.x / 2, 35f*Stage.FixNoStretch + ((9 + m_nRowCount*4)*Stage.FixNoStretch - vTextBoxDimensions.y / 2f)); 
		}
		else
		{
			m_vOffset = new Vector2(140f*Stage.FixNoStretch - vTextBoxDimensions.x / 2, 35f*Stage.FixNoStretch + ((9 + m_nRowCount*4)*Stage.FixNoStretch - vTextBoxDimensions.y / 2f));
		}
		// The capturing group keeps every space as a separate token, so spaces are measured and
		// appended like words.
		string[] sentenceWordList = System.Text.RegularExpressions.Regex.Split(text, "( )");
		m_vSpawnPos = vPosition + m_vOffset;
		
		m_vTextBoxMaxPos = vPosition + vTextBoxDimensions + m_vOffset - new Vector2(30f, 0);
		
		for(int i = 0; i < sentenceWordList.Length; ++i)
		{
			m_fWordHeight = 0;
			float fWordWidth;
			
			m_font.GetTextSize(out fWordWidth, out m_fWordHeight, sentenceWordList[i]);
			fWordWidth *= m_fScale*Stage.FixNoStretch;
			m_fWordHeight *= 0.85f*Stage.FixNoStretch;
			
			// Wrap only while a row is left; on the second row a word that does not fit is dropped
			// with a warning.
			if(m_vSpawnPos.x + fWordWidth > m_vTextBoxMaxPos.x && m_nRows < m_nRowCount - 1)
			{
				m_vSpawnPos.x = vPosition.x + m_vOffset.x;
				m_nRows++;
				m_vSpawnPos.y += m_fWordHeight; //move to next line
				m_WordHeights.Add(m_fWordHeight + m_WordHeights[m_WordHeights.Count - 1]);
			}
			
			if(m_vSpawnPos.x + fWordWidth <= m_vTextBoxMaxPos.x)
			{
				m_textRows[m_nRows].CenterPos = new Vector2(vPosition.x + m_vOffset.x, m_vSpawnPos.y);
				m_textRows[m_nRows].Value += sentenceWordList[i];
				m_textRows[m_nRows].ResizeToFitTextFixNoStretch();
				m_textRows[m_nRows].AllignPositionToPixels();
				
				m_vSpawnPos.x += fWordWidth;
			}
			else
			{
				Debug.LogWarning("Text too long, " + sentenceWordList[i] + " Did not fit");
			}
		}
		// One row moves 15 scaled units in y; with two rows (m_nRows 1) only the second moves back
		// 18.
		if(m_nRows == 0)
			m_textRows[0].CenterPos += new Vector2(0f, 15f*Stage.FixNoStretch);
		if(m_nRows == 1)
		{
			m_textRows[1].CenterPos -= new Vector2(0f, 18f*Stage.FixNoStretch);
		}
	}
	
	public void DestroyInfo()
	{
		if(m_textRows != null)
		{
			foreach(Text textRow in m_textRows)
				m_world.Texts.Destroy(textRow);	
		}
	}
	
	public void SetDepth(int nDepth)
	{
		m_nDepth = nDepth;
		foreach(Text textRow in m_textRows)
			textRow.Depth = nDepth;
	}
	
	
	public void SetRotation(float fRotation)
	{
		m_fRotation = fRotation;
		foreach(Text textRow in m_textRows)
			textRow.Rotation = fRotation;
	}
	
	public void SetScale(float fScale)
	{
		m_fScale = fScale;
		for(int i = 0; i < m_textRows.Length; ++i)
		{
			m_textRows[i].CenterPos = m_textRows[i].CenterPos - m_vOffset*m_textRows[i].Scale + m_vOffset*fScale;
			m_textRows[i].CenterPos = new Vector2(m_textRows[i].CenterPos.x,
				m_textRows[i].CenterPos.y - m_WordHeights[i]*m_textRows[i].Scale + m_WordHeights[i]*fScale);
			m_fWordHeight *= fScale;
			m_textRows[i].Scale = fScale;
		}
	}
	public void SetAlpha(float fAlpha)
	{
		m_fAlpha = fAlpha;
		foreach(Text textRow in m_textRows)
			textRow.Alpha = fAlpha;
	}
	
	public void SetColour(Color colour)
	{
		m_Colour = colour;
		foreach(Text textRow in m_textRows)
			textRow.Colour = colour;
	}
	
	public void SetPos(Vector2 vPos)
	{
		// The shift is measured from the first row and applied to all, so the rows keep their
		// spacing.
		Vector2 vDelta = vPos - m_textRows[0].CenterPos;
		foreach(Text textRow in m_textRows)
			textRow.CenterPos += vDelta;
	}
	
	public static int GetRowCount(string text, AngelFont font, float fMaxWidth)
	{
		string[] sentenceWordList = System.Text.RegularExpressions.Regex.Split(text, "( )");
		float width = 0;
		int nRows = 0;
		for(int i = 0; i < sentenceWordList.Length; ++i)
		{
			float fWordWidth;
			float fWordHeight;
			
			font.GetTextSize(out fWordWidth, out fWordHeight, sentenceWordList[i]);
			fWordWidth *= m_fScale*Stage.FixNoStretch;
			
			if(width + fWordWidth > fMaxWidth - 30f)
			{
				width = 0;
				nRows++;
			}
			width += fWordWidth;
		}
		// Caps at two rows: 0 breaks give 1, any higher count gives 2.
		return nRows > 1 ? 2 : nRows + 1;
	}
}
