using UnityEngine;

namespace Navigation
{
	/**
	* Waypoint represents a destination target. A waypoint is essentially a point in
	* parent space with additional data for use in navigation operations.
	*/
	public class Waypoint
	{
		public enum EType
		{
			Waypoint,
			Attack,
			Disband,
		}
		
		// -------------------------------- methods ---------------------------------
		// -------- public methods  --------
		
		/** Constructor */
		public Waypoint( Vector2 Pos, float fReachDistance)
		{
		    m_Position = Pos;
			m_fReachDistance = fReachDistance;
		    // Type is always Waypoint from this constructor and has no setter.
		    m_Type = EType.Waypoint;
		}

		// Position access.
		public Vector2 Position
		{
			get
			{
				return m_Position;
			}
			set
			{
				m_Position = value;
			}
		}
		
		public float ReachDistance
		{
			get
			{
				return m_fReachDistance;
			}
			set
			{
				m_fReachDistance = value;
			}
		}

		public EType Type
		{
			get
			{
		    	return m_Type;
			}
		}
		
		// -------- member variables  --------

		protected EType				m_Type;

		protected Vector2			m_Position;
		
		protected float				m_fReachDistance;
	};
}
