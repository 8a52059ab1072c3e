using System;
using System.Linq;
using UnityEngine;

//##############################################################################
// Class:			FrequentSoundsManager
// File name:		FrequentSoundsManager.cs
// Date Created:	04/08/08
// Purpose:			A simple class to help us avoid creating an unlimited amount
//					of audio sources, and to account for playing sounds rapidly
//##############################################################################

public class FrequentSoundsManager
{
	/// <summary>
	/// A fixed pool created once in the constructor. Play never adds sources.
	/// </summary>
	protected AudioSource[]	m_audioSourceArray;
	protected float 		m_fMasterVolume = 1.0f;
	
	public FrequentSoundsManager( GameObject gameObject, int nAudioSources )
	{
		// nAudioSources of zero gives an empty pool, and every Play call then does nothing.
		m_audioSourceArray = new AudioSource[nAudioSources];
		
		for ( int i = 0; i < nAudioSources; i++ )
		{
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			m_audioSourceArray[i] = audioSource;
		}
	}
	
	//##############################################################################
	// Function:		MasterVolume property get/set methods.
	// Date Created:	05/05/08
	//##############################################################################
	public float MasterVolume
	{
		get
		{
			return m_fMasterVolume;
		}
		set
		{
			m_fMasterVolume = value;
		}
	}
	
	//##############################################################################
	// Function:		Play
	// Date Created:	04/08/08
	// Description:		Plays an audio clip; picks an audio source to play it on
	//					from the array of available audio sources and adjusts the
	//					volume using the specified volume, the manager's master
	//					volume, and a random value between 0.8f and 1.0f.
	//					The random seed is restored after picking the volume.
	//##############################################################################	
	public void Play( AudioClip audioClip, float fVolume )
	{
		// Takes the first idle source. If all sources are busy, the clip is not played at all.
		foreach ( AudioSource audioSource in m_audioSourceArray )
		{
			if ( !audioSource.isPlaying )
			{
                // The shared random state is saved and restored around the volume draw, so playing
                // a sound does not shift the random sequence other code gets from Global.Random.
                int nRandomSeed = Global.Random.seed;
				// Example: fVolume 0.5 with master 1 gives a volume between 0.4 and 0.5. The clamp
				// keeps large inputs within 0 to 1.
				float fRandomVolume = Mathf.Clamp( fVolume * m_fMasterVolume * Global.Random.Range( 0.8f, 1.0f ), 0.0f, 1.0f );
                Global.Random.seed = nRandomSeed;
					
				audioSource.clip = audioClip;
				audioSource.volume = fRandomVolume;
					
				audioSource.Play();
					
				break;				
			}
		}
	}
}
