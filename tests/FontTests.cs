/*
 * Loads the shipped font asset and checks its 127-entry character table and the scaled width of
 * one line.
 */
using UnityEngine;
using Xunit;

public class FontTests
{
    [Fact]
    public void TheShippedFontMeasuresTextByItsAdvances()
    {
        var font = new AngelFont();
        Assert.True(font.Load(Resources.Load("Fonts/Font", typeof(TextAsset)) as TextAsset));
        Assert.Equal(127, font.Chars.Length);
        Assert.Equal(13 * 4 * 0.5f, font.ProcessSingleLineInfo("Play", 0.5f).lineWidth, 3);
    }
}
