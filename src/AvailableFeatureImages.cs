using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to keep track of images of buildings and warriors. Allows to quickly find free images.
/// </summary>
public class AvailableFeatureImages
{
	public AvailableFeatureImages( Texture2D[] allTextures)
	{
		m_listOfAvailabelIndices = new List<int>( allTextures.Length);
		m_allTextureIndices = new Dictionary<Texture2D, int>( allTextures.Length);
		foreach( Texture2D tex in allTextures)
		{
			// Each texture gets its array index, so the list initially holds 0..n-1, all of them
			// free.
			int nIndex = m_nFreeIndices++;
			m_listOfAvailabelIndices.Add( nIndex);
			m_allTextureIndices.Add( tex, nIndex);
			
			m_allTextures = allTextures;
		}
	}
	
	public Texture2D GetRandomTexture()
	{
		if( m_nFreeIndices == 0)
		{
			Debug.LogError( "No available feature images!");
			return null;
		}
		
		// Only the first m_nFreeIndices entries of the list are free. The picked entry is replaced
		// by the last free one. For example, with free [0,1,2], picking slot 0 leaves [2,1] free.
		int nRandomIndex = Random.Range( 0, m_nFreeIndices);
		Texture2D randomTex = m_allTextures[ m_listOfAvailabelIndices[ nRandomIndex]];
		--m_nFreeIndices;
		
		// Last element not used - take it in place of used random index.
		if( nRandomIndex < m_nFreeIndices)
		{
			m_listOfAvailabelIndices[ nRandomIndex] = m_listOfAvailabelIndices[ m_nFreeIndices];
		}
		
		return randomTex;
	}
	
	public void ReleaseTexture( Texture2D tex)
	{
		int index = m_allTextureIndices[ tex];
		// The released index goes back at the end of the free range. The texture must currently be
		// taken, or an index would be listed twice.
		m_listOfAvailabelIndices[ m_nFreeIndices] = index;
		++m_nFreeIndices;
	}
	
	
	protected int					m_nFreeIndices;
	protected List<int>				m_listOfAvailabelIndices;
	
	protected Texture2D[]			m_allTextures;
	protected Dictionary<Texture2D, int>
									m_allTextureIndices;
}
