/*
 * Parses a text font descriptor made of keyed lines (info, common, char, kerning) into a table of
 * per-character metrics indexed by character code, then measures a single line of text with that
 * table. Load reads the asset twice. The first pass finds the largest char id to size the table,
 * and the second fills charset data, glyph rectangles and kerning lists. ProcessSingleLineInfo and
 * GetTextSize look up each character by its code, so Load must run before either of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


public class AngelFont {
  #region STRUCT_DEFINE

  /// <summary>
  /// A kerning pair, stored in the list of the pair's first character; second is the code of the
  /// character that follows.
  /// </summary>
  public struct Kerning {
    public ushort second; // second letter
    public ushort amount;
  }

  /// <summary>
  /// Result of measuring one line; ProcessSingleLineInfo fills only lineWidth and lineHeight, so
  /// lineNumber stays zero.
  /// </summary>
  public struct LineInfo {
    public int lineNumber;

    public float lineWidth;

    public float lineHeight;
  }
  #endregion  

  #region DATA DEFINE
  /// <summary>
  /// Indexed directly by character code, with one entry for each code from zero to the largest id
  /// seen; codes with no char line keep all-zero metrics.
  /// </summary>
  private AngelFont.Character[] m_Chars;

  private AngelFont.CharsetInfo m_Charset;

  public class Character {
    public int x;				// the x offset into the image
    public int y;				// the y offset into the image
    public int width;			// the width of the image
    public int height;			// the height of the image
    public int xoffset;			// the X offset to add when the character is rendered
    public int yoffset;			// the Y offset to add when the character is rendered
    public int xadvance;		// the amount to increment the X offset by when moving to the next character
    public List<Kerning> kerningList = new List<Kerning>();

  }


  public struct CharsetInfo {
    public int lineHeight;	//Line height
    public int ibase;			//Baseline of the whole workset, no chars is below it.
    public int renderSize;	//Render size(in texture file) Generater use
    public int width;		//Texture file width
    public int height;		//Texture file height
    public int numChars;		//Charset num
  }
  #endregion

  #region interface

  public AngelFont.CharsetInfo Charset {
    get { return m_Charset; }
  }
  public AngelFont.Character[] Chars {
    get { return m_Chars; }
  }
  #endregion


  public bool Load( TextAsset textAsset ) {
    // Splitting on both space and equals turns id=65 into two tokens, so each key's value is read
    // from the next token at i+1.
    char[] splitters = new char[] { ' ', '=' };
    
    // counting the number of chars
    string s;
    var ms = new System.IO.MemoryStream( textAsset.bytes );
    var sr = new StreamReader( ms );
    int numChars = 0;
    while ((s = sr.ReadLine()) != null) {
        var split = s.Split(splitters);
        if (split[0] == "char") {
            for (int i = 1; i < split.Length; i++) {
                if (split[i] == "id") {
                    int charValue = int.Parse(split[i+1]);
                    // Example: ids 32 and 126 give numChars 127.
                    if (charValue >= numChars) {
                        numChars = charValue+1;
                    }
                }
            }
        }
    }

    m_Chars = new Character[numChars];
    for (int j=0;j<numChars;j++) {
        m_Chars[j] = new Character();
    }
    
    // read it for a second time
    sr.DiscardBufferedData();
    // Rewinds the shared memory stream after the buffered data is discarded, so the second pass
    // starts at the beginning.
    sr.BaseStream.Seek( 0, System.IO.SeekOrigin.Begin );
    sr.BaseStream.Position = 0;
    while ((s = sr.ReadLine()) != null) {
        var split = s.Split(splitters);
        if (split[0] == "info") {
            for (int i = 1; i < split.Length; i++) {
                if (split[i] == "size") {
                    m_Charset.renderSize = int.Parse(split[i+1]);
                }
            }
        } else if (split[0] == "common") {
            for (int i = 1; i < split.Length; i++) {
                if (split[i] == "lineHeight") {
                    m_Charset.lineHeight = int.Parse(split[i+1]);
                } else if (split[i] == "base") {
                    m_Charset.ibase = int.Parse(split[i+1]);
                } else if (split[i] == "scaleW") {
                    m_Charset.width = int.Parse(split[i+1]);
                } else if (split[i] == "scaleH") {
                    m_Charset.height = int.Parse(split[i+1]);
                }
            }
        } else if (split[0] == "page") {
            for (int i = 1; i < split.Length; i++) {
                if (split[i] == "file") {
                }
            }
        } else if (split[0] == "char") {
            // Each field is written to whichever entry charNo holds at that moment, so id must
            // come before the other keys on the line.
            int charNo = 0;
            for (int i=1;i<split.Length; i++) {
                if (split[i] == "id") {
                    charNo = int.Parse(split[i+1]);
                } else if (split[i] == "x") {
                    m_Chars[charNo].x = int.Parse(split[i+1]);
                } else if (split[i] == "y") {
                    // Flips y to count from the bottom of the texture using scaleH, so the common
                    // line must come before any char line; for example, height 256 and y=10 give
                    // 246.
                    m_Chars[charNo].y = m_Charset.height -  int.Parse(split[i+1]);
                } else if (split[i] == "width") {
                    m_Chars[charNo].width = int.Parse(split[i+1]);
                } else if (split[i] == "height") {
                    m_Chars[charNo].height = int.Parse(split[i+1]);
                } else if (split[i] == "xoffset") {
                    m_Chars[charNo].xoffset = int.Parse(split[i+1]);
                } else if (split[i] == "yoffset") {
                    m_Chars[charNo].yoffset = int.Parse(split[i+1]);
                } else if (split[i] == "xadvance") {
                    m_Chars[charNo].xadvance = int.Parse(split[i+1]);
                }
            }
        } else if (split[0] == "kerning") {
            int first = 0;
            Kerning kerning = new Kerning();
            for (int i=1;i<split.Length;i++) {
                if (split[i] == "first") {
                    first = int.Parse(split[i+1]);
                } else if (split[i] == "second") {
                    kerning.second = (ushort)int.Parse(split[i+1]);
                } else if (split[i] == "amount") {
                    kerning.amount = (ushort)int.Parse(split[i+1]);
                }
            }

            m_Chars[first].kerningList.Add(kerning);
        }

    }
    
    // close file
    sr.Close();
    sr.Dispose();
    ms.Close();
    ms.Dispose();

    return true;
  }

  /// <summary>
  /// Sums xadvance times sizeScale; newline, carriage return and tab count as a space, and codes at
  /// or beyond Chars.Length add nothing. Example: xadvance 10 and 12 at scale 2 give width 44.
  /// </summary>
  public LineInfo ProcessSingleLineInfo( string text, float sizeScale ) {
    LineInfo out_formatInfo = new LineInfo();

    for (int i=0; i < text.Length; i++) {
      char rid = text[i];
      if (text[i] == '\n' || text[i] == '\r' || text[i] == '\t') {
        rid = ' ';
      }
      if (rid < Chars.Length) {
        Character rawCharInfo = Chars[rid];
        float deltaLength = rawCharInfo.xadvance*sizeScale;
        out_formatInfo.lineWidth += deltaLength;
      }
    } // end of the for loop

    // Height depends only on the charset, so an empty string gives width 0 and this height.
    out_formatInfo.lineHeight = Charset.lineHeight*sizeScale;

    return out_formatInfo;
  }

  /// <summary>
  /// Measures at scale 1, in the font file's unscaled units.
  /// </summary>
  public void GetTextSize(out float w, out float h, string text) {
    LineInfo formatInfo = this.ProcessSingleLineInfo(text, 1.0f);
    w = formatInfo.lineWidth;
    h = formatInfo.lineHeight;
  }
}
