/*
 * Types a string out one glyph at a time, creating a Letter per visible character and wrapping
 * words within a window width and a row limit. SpawnText starts a new string and retires the
 * previous one. Update animates existing letters and spends accumulated time on spawning the next
 * characters. Only two generations live at once: m_allNewLetters for the current text and
 * m_allOldLetters fading out from the previous one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LettersManager 
{
    protected World         m_world;
    protected AngelFont     m_font;
    protected Texture2D     m_fontTexture;
    protected int           m_nDepth;

    protected float         m_fSpawnTime;
    protected int           m_nSpawnLetter;
    protected Vector2	    m_vSpawnPos;
    protected float         m_fLeftMarginX;
    protected float         m_fWindowWidth;
    protected int           m_nRow;
    protected bool          m_bChaos;

    protected string        m_strTextToSpawn    = string.Empty;
    protected List<Letter>	m_allOldLetters     = new List<Letter>(0);
    protected List<Letter>	m_allNewLetters     = new List<Letter>(0);

    /// <summary>
    /// Only the first SpawnText waits m_fDelayBeforeFirstText, which it does by starting the spawn
    /// timer that far below zero.
    /// </summary>
    protected bool          m_bVeryFirstText    = true;
    protected float         m_fDelayBeforeFirstText = Global.Consts.Story.Letters.SpawnDelay.InitialDelay;

    public LettersManager(World world, AngelFont font, Texture2D fontTexture, bool bChaos, int nDepth)
    {
        m_world         = world;
        m_font          = font;
        m_fontTexture   = fontTexture;
        m_bChaos        = bChaos;
        m_nDepth        = nDepth;
    }

    public World World
    {
        get { return m_world; }
    }

    public Vector2 SpawnPos
    {
        get { return m_vSpawnPos; }
        set { m_vSpawnPos = value; }
    }

    public float WindowWidth
    {
        get { return m_fWindowWidth; }
        set { m_fWindowWidth = value; }
    }

    public float DelayBeforeFirstText
    {
        get { return m_fDelayBeforeFirstText; }
        set { m_fDelayBeforeFirstText = value; }
    }

    /// <summary>
    /// Offsets the start by half the measured size and uses the text's own width as the window
    /// width.
    /// </summary>
    public void SpawnCenteredText(string strText, Vector2 vCenterPixel)
    {
        float width     = 0.0f;
	    float height    = 0.0f;
        m_font.GetTextSize(out width, out height, strText);

        SpawnText(strText, new Vector2(vCenterPixel.x - width / 2, vCenterPixel.y - height / 2), width);
    }

    public void SpawnText(string strText, Vector2 vTopLeftPixel, float fWindowWidth)
    {
        m_strTextToSpawn        = strText;
        m_nSpawnLetter          = 0;
        m_fSpawnTime            = m_bVeryFirstText ? -m_fDelayBeforeFirstText : 0.0f;
        m_bVeryFirstText        = false;
        m_nRow                  = 1;

        // Despite the name, each new Letter is centered on this position.
        m_vSpawnPos             = vTopLeftPixel;
        m_fLeftMarginX          = vTopLeftPixel.x;
        m_fWindowWidth          = fWindowWidth;

        // Letters still fading from the text before last are destroyed now. The current letters
        // then start fading and become the old set.
        foreach (Letter ltr in m_allOldLetters)
        {
            this.World.Texts.Destroy(ltr.Sprite);
        }
        m_allOldLetters.Clear();

        foreach (Letter ltr in m_allNewLetters)
        {
            ltr.StartToFadeOut();
        }
        m_allOldLetters = m_allNewLetters;
        m_allNewLetters = new List<Letter>(0);
    }

    public bool IsSpawning()
    {
        return m_nSpawnLetter < m_strTextToSpawn.Length;
    }

    /// <summary>
    /// Returns the text from nStartingPos up to the next space, or a single space when it starts on
    /// one. Accepted characters (letters, digits, - . , !) continue the word until some other
    /// character has been seen; after that, the next accepted one ends it. From the start of
    /// "ab#cd" it returns "ab#". The result is used only to measure width for wrapping.
    /// </summary>
    protected string FindWordInString(string strText, int nStartingPos)
    {
        bool bFoundNonSpaceCharacters       = false;
        int nSubstringLength                = 0;

        for (; nStartingPos + nSubstringLength < strText.Length; nSubstringLength++)
        {
            char chr = strText[nStartingPos + nSubstringLength];
            if (chr == ' ')              // Found space
            {
                if (nSubstringLength == 0)
                {
                    nSubstringLength++; // Add a space to prevent empty strings from being returned
                }

                break;  // Found the end of the word.
            }
            else 
            {
                if (  (chr >= 'a' && chr <= 'z')
                    || (chr >= 'A' && chr <= 'Z')
                    || (chr >= '0' && chr <= '9')
                    || (chr == '-')
                    || (chr == '.')
                    || (chr == ',')
                    || (chr == '!')
                    )
                {
                    if (bFoundNonSpaceCharacters)
                        break;
                }
                else 
                {   // Enters here if the character is not accepted, and does NOT break the word
                    bFoundNonSpaceCharacters = true;
                }
            }
        }

        return strText.Substring(nStartingPos, nSubstringLength);
    }

    /// <summary>
    /// Returns how long to wait after this character; '.', '!', ':', ';', '?' and '#' share the
    /// Sentence delay.
    /// </summary>
    protected float GetSpawnTime(string strLetter)
    {
        if (strLetter == " ")
            return Global.Consts.Story.Letters.SpawnDelay.Space;
        else if (strLetter == ",")
            return Global.Consts.Story.Letters.SpawnDelay.Comma;
        else if (".!:;?#".Contains(strLetter))
            return Global.Consts.Story.Letters.SpawnDelay.Sentence;

        return Global.Consts.Story.Letters.SpawnDelay.Default;
    }

    /// <summary>
    /// Runs one 60-second update. This spawns as many letters as that much spawn time covers and
    /// also advances every existing letter's animation by 60 seconds.
    /// </summary>
    public void ForceSpawnAllText()
    {
        Update(60.0f);
    }

    protected bool NewLine()
    {
        float fBetweenLinePixels = m_bChaos ? Global.Consts.Story.TextWindow.NextLineOffsetY.Chaos * Stage.FixY :
                                              Global.Consts.Story.TextWindow.NextLineOffsetY.Order * Stage.FixY;
        // The x value returns to the left margin, so wrapped lines start at the window's left edge.
        m_vSpawnPos     = new Vector2(m_fLeftMarginX, m_vSpawnPos.y + fBetweenLinePixels);
        m_nRow++;

        // Past RowsMax, spawning ends by jumping the index to the end of the text, and callers
        // break so the index is not advanced past it.
        if (m_nRow > Global.Consts.Story.TextWindow.RowsMax.Default)
        {
            m_nSpawnLetter = m_strTextToSpawn.Length;
            return false;
        }

        return true;
    }

    public void Update(float fDeltaTime)
    {
        foreach (Letter ltr in m_allOldLetters)
        {
            ltr.Update(fDeltaTime);
        }

        foreach (Letter ltr in m_allNewLetters)
        {
            ltr.Update(fDeltaTime);
        }

        if (IsSpawning())
        {
            m_fSpawnTime += fDeltaTime;
        }

        // Each pass charges Default up front and refunds Default minus the character's own delay,
        // so the net charge is GetSpawnTime. After a comma, for example, the timer drops by the
        // Comma delay, and the next character waits until it has built back up to Default.
        while (IsSpawning() && m_fSpawnTime >= Global.Consts.Story.Letters.SpawnDelay.Default)
        {
            string strLetter = m_strTextToSpawn[m_nSpawnLetter].ToString();
            m_fSpawnTime -= Global.Consts.Story.Letters.SpawnDelay.Default;

            // Handling space
            if (strLetter == " ")   
            {
                float sizeX, sizeY;
                m_font.GetTextSize(out sizeX, out sizeY, " ");
                m_vSpawnPos = new Vector2(m_vSpawnPos.x + sizeX, m_vSpawnPos.y);
            }
            else if (strLetter == "#")  // Newline
            {
                // Newlines create no Letter. Breaking here skips the index increment, because
                // NewLine already moved the index to the end.
                if (!NewLine())
                    break;
            }
            else    // Not a space, not a newline
            {
                // Getting next word
                string strWord  = FindWordInString(m_strTextToSpawn, m_nSpawnLetter);

                // Finding positions and size of the word
                float fWidth, fHeight;
                // The word is measured at every letter, so mid-word only the rest of the word is
                // checked against the remaining width.
                m_font.GetTextSize(out fWidth, out fHeight, strWord);

                // If the word doesn't fit in this row, start a new line
                float fMaxWidth = m_fLeftMarginX + m_fWindowWidth;
                // fMaxWidth is based on the left margin, so a word wraps when it would run past
                // the window's right edge.
                if (m_vSpawnPos.x + fWidth > fMaxWidth)
                {
                    if (!NewLine())
                        break;
                }

                // Creating the letter
                Color col = m_bChaos ? Global.Consts.UI.FontColour.StoryChaosText : Global.Consts.UI.FontColour.StoryOrderText;
                Letter sprLetter    = new Letter(World, m_vSpawnPos, strLetter, m_font, m_fontTexture, col, m_nDepth);
                m_allNewLetters.Add(sprLetter);

                // Positioning the next letter
                m_vSpawnPos = new Vector2(m_vSpawnPos.x + sprLetter.Sprite.Width, m_vSpawnPos.y);

                // Updating the letter right away so there's no delay in character spawning
                sprLetter.Update(m_fSpawnTime);
            }

            m_nSpawnLetter++;
            m_fSpawnTime += Global.Consts.Story.Letters.SpawnDelay.Default - GetSpawnTime(strLetter);
        }
    }
}
