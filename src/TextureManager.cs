/*
 * Maps each source texture to the texture it is drawn from, a UV rectangle and its pixel size.
 * Textures registered with AddGUITexture map to themselves with full UVs. Textures queued with
 * AddTextureForAtlas map into one packed atlas only once BuildAtlas runs, so lookups for them fail
 * before that.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureManager
{
	protected Dictionary<Texture2D, TextureData> m_allTextures = new Dictionary<Texture2D, TextureData>();
	protected List<Texture2D> m_allTexturesForAtlas = new List<Texture2D>();
	protected Texture2D m_whiteTexture;

#region
#endregion

#region Getters and Setters
	// texture data
	public class TextureData
	{
		public Texture2D m_mainTexture;
		public Rect m_uvRect;
		public int m_nWidth;
		public int m_nHeight;
	}

	public Texture2D WhiteTexture
	{
		get { return m_whiteTexture; }
		set { m_whiteTexture = value; }
	}

	public TextureData GetTextureData(Texture2D texture)
	{
		// The dictionary indexer throws KeyNotFoundException for a texture that was never
		// registered.
		return m_allTextures[texture];
	}

	public void AddTextureForAtlas(Texture2D texture)
	{
		m_allTexturesForAtlas.Add(texture);
	}

	public void CleanUp()
	{
		// Only registered entries are cleared; textures still queued for the atlas stay queued.
		m_allTextures.Clear();
	}

	public Texture2D FindTextureByName(string strName)
	{
		// Linear search that returns the first match by name, or null if none matches.
		foreach (Texture2D key in m_allTextures.Keys)
		{
			if (strName.Equals(key.name))
			{
				return key;
			}
		}
		return null;
	}

	public bool HasGUITextue(Texture2D texture)
	{
		return m_allTextures.ContainsKey(texture);
	}

	public void AddGUITexture(Texture2D texture)
	{
		// Registering a texture twice is ignored, so its first entry stays.
		if (m_allTextures.ContainsKey(texture))
		{
			return;
		}

		TextureData textureData = new TextureData();
		textureData.m_mainTexture = texture;
		textureData.m_uvRect = new Rect(0, 0, 1, 1);
		textureData.m_nWidth = texture.width;
		textureData.m_nHeight = texture.height;
		m_allTextures.Add(texture, textureData);
	}

	public void BuildAtlas()
	{
		const int nAtlasDimension = 2048;
		const int nAtlasPadding = 1;

		Texture2D atlas = new Texture2D(1, 1);
		if (m_allTexturesForAtlas.Count == 0)
		{
			return;
		}

		// Packs up to 2048 pixels per side with 1 pixel of padding. The returned rects follow the
		// input order, which the nIndex walk below relies on.
		Rect[] uv = atlas.PackTextures(m_allTexturesForAtlas.ToArray(), nAtlasPadding, nAtlasDimension);
		int nIndex = 0;
		foreach (Texture2D texture in m_allTexturesForAtlas)
		{
			TextureData texData = new TextureData();
			texData.m_mainTexture = atlas;
			texData.m_uvRect = uv[nIndex++];
			texData.m_nWidth = texture.width;
			texData.m_nHeight = texture.height;
			// Add throws ArgumentException if the texture was already registered or queued twice.
			m_allTextures.Add(texture, texData);
		}
		m_allTexturesForAtlas.Clear();
	}
#endregion
}
