/*
 * Abstract base for per-frame logic objects. Each soul holds its game, its god and a linked-list
 * node, and subclasses define Update, which receives the elapsed time.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------
public abstract class Soul
{
	protected Game m_game;
	protected God m_god;
	protected LinkedListNode<Soul> m_node;


//--------------------------------------------------------
	public Game Game { get { return m_game; } set { m_game = value; } }
	public God God { get { return m_god; } set { m_god = value; } }
	public LinkedListNode<Soul> Node { get { return m_node; } set { m_node = value; } }


//--------------------------------------------------------
	public abstract void Update(float fDeltaTime);
}
