/*
 * Texture-holding 2D entity whose helpers size it from the texture's pixels: unscaled, stretched
 * by Stage.FixX/FixY, or uniformly scaled.
 */
using UnityEngine;


public class Sprite2D : Entity2D
{
  private Texture2D m_texture;

  public Sprite2D()
  {
  }

  public Texture2D Texture
  {
    get { return m_texture; }
    set { m_texture = value; }
  }

  public void ResizeToTexture()
  {
    Width = m_texture.width;
    Height = m_texture.height;
  }

  public void ResizeToTextureFix()
  {
    Width = m_texture.width * Stage.FixX;
    Height = m_texture.height * Stage.FixY;
  }

  public void ResizeToTextureFixNoStretch()
  {
    // The smaller factor keeps the aspect ratio. For example, FixX 1.5 and FixY 1.2 scale both
    // sides by 1.2.
    float k = Mathf.Min(Stage.FixX, Stage.FixY);
    Width = m_texture.width * k;
    Height = m_texture.height * k;
  }
}
