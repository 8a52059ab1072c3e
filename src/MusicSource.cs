/*
 * Wraps an AudioSource; Volume reads and writes that source, so assign it first.
 */
using UnityEngine;

public class MusicSource 
{
	private AudioSource m_audioSource;
	
	public MusicSource()
	{
	}
	
	public AudioSource AudioSource
	{
		get{return m_audioSource;}
		set{m_audioSource = value;}
	}
	
	public float Volume
	{
		get{return m_audioSource.volume;}
		set{m_audioSource.volume = value;}
	}
}
