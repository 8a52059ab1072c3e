/*
 * Base for game screens: a Game reference set from outside, scale factors against an 800 by 480
 * layout, and an update event that records every handler in a list. SetupWorld removes all
 * recorded handlers, so subclasses call it first and subscribe afterwards; UpdateWorld raises the
 * event with the frame's delta time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Stage : MonoBehaviour
{
	private Game m_game;

	public static float FixX {get{return (float)Screen.width/800.0f;}}
	public static float FixY {get{return (float)Screen.height/480.0f;}}
	/// <summary>
	/// The smaller factor keeps proportions: on 1600x960 both are 2, on 1600x480 it is 1.
	/// </summary>
	public static float FixNoStretch {get{return Mathf.Min(FixX,FixY);}}

	public Game Game
	{
		set
		{
			m_game = value;
		}

		get
		{
			return m_game;
		}
	}

    public class UpdateEventArgs : EventArgs
    {
        private float m_fDeltaTime;

        public UpdateEventArgs(float fDeltaTime)
        {
            m_fDeltaTime = fDeltaTime;
        }

        public float GetDeltaTime()
        {
            return m_fDeltaTime;
        }
    }

	// Defining the updateEvent
	public event System.EventHandler UpdateEvent
	{
		add 
		{
			m_updateEvent += value;
			m_allEventHandlers.Add(value);
		}
		
		remove 
		{
			m_updateEvent -= value;
			m_allEventHandlers.Remove(value);
		}
	}

    private System.EventHandler m_updateEvent;
	protected List<System.EventHandler> m_allEventHandlers = new List<System.EventHandler>();

	public abstract void AddGUITextures(TextureManager manager);

	public virtual void SetupWorld(World world)
	{
		RemoveAllUpdateEvents();
	}

	protected void RemoveAllUpdateEvents()
	{
		// Each removal goes through the remove accessor, which takes the handler out of the list,
		// so the loop ends once the list is empty.
		while (m_allEventHandlers.Count > 0)
		{
			EventHandler eventHandler = m_allEventHandlers[0];
			UpdateEvent -= eventHandler;
		}
	}

	public virtual void UpdateWorld(World world,float fDeltaTime)
	{
		if (null != m_updateEvent)
		{
			EventArgs eventArgs = new UpdateEventArgs(fDeltaTime);
			m_updateEvent(this, eventArgs);
		}
	}

	public virtual void RenderParticles(World world)
	{
	}
}
