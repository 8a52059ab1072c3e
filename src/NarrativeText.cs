/*
 * Word-wraps a string into up to three Text rows drawn in black. SetText gets the row count from
 * GetRowCount, creates the rows from the world, then appends words one at a time and wraps when
 * the next word would pass the box's right edge. Widths are scaled only by Stage.FixNoStretch,
 * with no right margin. The setters only change existing rows and store nothing for rows made
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class NarrativeText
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
	
	
	public NarrativeText(World world, AngelFont font, Texture2D texFont)
	{
		m_world = world;
		m_font = font;
		m_texFont = texFont;
	}
	
	public int Rows
	{
		get{return m_nRows;}
		set{m_nRows = value;}
	}
	
	public void SetText(Vector2 vPosition, Vector2 vTextBoxDimensions, string text)
	{
		m_nRowCount = GetRowCount(text, m_font, vTextBoxDimensions.x);
		m_nRows = 0;
		m_textRows = new Text[m_nRowCount];
		for(int i = 0; i < m_nRowCount; ++i)
		{
			m_textRows[i] = m_world.Texts.Create();
			m_textRows[i].Font = m_font;
			m_textRows[i].Texture = m_texFont;
			m_textRows[i].Value = string.Empty;
		}
		m_WordHeights = new List<float>();
		m_WordHeights.Add(0f);
		//this changes the position of the text
		m_vOffset = new Vector2(130f*Stage.FixNoStretch - vTextBoxDimensions.x / 2, (9 + m_nRowCount*4)*Stage.FixNoStretch - vTextBoxDimensions.y / 2f); 
		// The capturing group keeps every space as a separate token, so spaces are measured and
		// appended like words.
		string[] sentenceWordList = System.Text.RegularExpressions.Regex.Split(text, "( )");
		m_vSpawnPos = vPosition + m_vOffset; 
		
		// No margin here: a row may run to the full box width, matching the fMaxWidth test in
		// GetRowCount.
		m_vTextBoxMaxPos = vPosition + vTextBoxDimensions + m_vOffset;
		
		for(int i = 0; i < sentenceWordList.Length; ++i)
		{
			m_fWordHeight = 0;
			float fWordWidth;
			
			m_font.GetTextSize(out fWordWidth, out m_fWordHeight, sentenceWordList[i]);
			fWordWidth *= Stage.FixNoStretch;
			m_fWordHeight *= 0.85f*Stage.FixNoStretch;
			
			// Wrap only while a row is left; on the last row a word that does not fit is dropped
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
				// Colour is set only on rows that receive a word, so an unused row keeps the
				// colour it had when created.
				m_textRows[m_nRows].Colour = Color.black;
				m_vSpawnPos.x += fWordWidth;
			}
			else
			{
				Debug.LogWarning("Text too long, " + sentenceWordList[i] + " Did not fit");
			}
		}
	}
	
	public void DestroyNarrative()
	{
		if(m_textRows != null)
		{
			foreach(Text textRow in m_textRows)
				m_world.Texts.Destroy(textRow);	
		}
	}
	
	public void SetDepth(int nDepth)
	{
		foreach(Text textRow in m_textRows)
			textRow.Depth = nDepth;
	}
	
	
	public void SetRotation(float fRotation)
	{
		foreach(Text textRow in m_textRows)
			textRow.Rotation = fRotation;
	}
	
	public void SetScale(float fScale)
	{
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
		foreach(Text textRow in m_textRows)
			textRow.Alpha = fAlpha;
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
			fWordWidth *= Stage.FixNoStretch;
			
			if(width + fWordWidth > fMaxWidth)
			{
				width = 0;
				nRows++;
			}
			width += fWordWidth;
		}
		// Caps at three rows: 0 breaks give 1, 2 give 3, more still give 3.
		return nRows > 2 ? 3 : nRows + 1;
	}
}
