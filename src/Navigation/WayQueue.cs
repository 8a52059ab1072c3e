using System;
using System.Collections.Generic;
using UnityEngine;

namespace Navigation
{
    /// <summary>
    /// Represents a queue of waypoints. Unlike the built-in queue this is preallocated and has minimal cost for all operations.
    /// </summary>
    class WayQueue
    {
		// -------------------------------- methods ---------------------------------
		// -------- public methods  --------

        /// NULLCTOR
        public WayQueue()
        {
            m_WayQueue = new Waypoint[k_MaxPossibleSize];
        }

        /// CONSTRUCTOR
        /// sets size
        public WayQueue( uint size)
        {
            m_WayQueue = new Waypoint[size];
        }

        /// New element at the end of queue
        public void Enqueue( Waypoint wp)
        {
            // Once finalised, nothing more can be queued until Clear.
            if( m_Finalised)
            {
                Debug.LogError( "Waypoint Queue cannot enqueue items when it has been finalised.");
                return;
            }
            if( m_NextPosition >= m_WayQueue.Length)
            {
                Debug.LogError( "Waypoint Queue has exceeded the preallocation size of " + m_WayQueue.Length.ToString() + ".");
                return;
            }

            m_WayQueue[m_NextPosition] = wp;

            m_NextPosition++;
        }

        /// Finalises the queue, meaning no more items can be added until the queue has been cleared.
        public void Finalise()
        {
            m_Finalised = true;
        }

        /// CLEAR
        public void Clear()
        {
            // Clear only resets the count and the flag. Old waypoints stay in the array and are
            // overwritten by later Enqueue calls.
            m_NextPosition = 0;
            m_Finalised = false;
        }

        /// DEQUEUE
        public Waypoint Dequeue()
        {
            if( m_NextPosition <= 0)
            {
                Debug.LogError( "Waypoint Queue cannot dequeue with no remaining items");
                return null;
            }
            m_NextPosition--;
            return m_WayQueue[m_NextPosition];
        }
		
		// -------- member variables  --------
		
		private Waypoint[]	m_WayQueue = null;

        private uint		m_NextPosition;

        private bool		m_Finalised;

        private const UInt32	k_MaxPossibleSize = 64;
    };
}
