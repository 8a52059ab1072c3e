/*
 * Makes slave entities follow the movement and scale changes of master entities. Each pair stores
 * both entities' positions and scales at lock time, and every Update rebuilds the slave from how
 * far the master has moved since then. A slave locked to several masters is updated in lock order,
 * so the last pair wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class LockedEntitiesManager
{
    protected class LockedEntity
    {
        protected Entity2D m_slaveEntity;
        protected Entity2D m_masterEntity;

        protected Vector2 m_vOriginalSlavePos;
        protected float m_fOriginalSlaveScale;
        protected Vector2 m_vOriginalMasterPos;
        protected float m_fOriginalMasterScale;

        public LockedEntity(Entity2D slaveEntity, Entity2D masterEntity)
        {
            m_slaveEntity = slaveEntity;
            m_masterEntity = masterEntity;
            m_vOriginalSlavePos = slaveEntity.CenterPos;
            m_fOriginalSlaveScale = slaveEntity.Scale;
            m_vOriginalMasterPos = masterEntity.CenterPos;
            m_fOriginalMasterScale = masterEntity.Scale;
        }
        
        // Properties
        public Entity2D SlaveEntity {
            get { return m_slaveEntity; }
            set { m_slaveEntity = value; }
        }
        
        public Entity2D MasterEntity {
            get { return m_masterEntity; }
            set { m_masterEntity = value; }
        }

        public void Update()
        {
            // maintain scaling and position of slave entity with respect to master entity

            Vector2 vDeltaPos = m_masterEntity.CenterPos - m_vOriginalMasterPos;
            float fDeltaScale = m_masterEntity.Scale - m_fOriginalMasterScale;

            // The slave moves with the master, and its offset from the master grows by the scale
            // change. Master at (0,0) scale 1, slave at (10,0) scale 1; if the master moves to
            // (5,0) at scale 1.5, the slave goes to (10,0)+(5,0)+(10,0)*0.5 = (20,0).
            m_slaveEntity.CenterPos = m_vOriginalSlavePos + vDeltaPos + (m_vOriginalSlavePos - m_vOriginalMasterPos) * fDeltaScale;
            // Scale is added rather than multiplied: a slave at 0.5 ends at 1.0 when its master
            // goes from 1 to 1.5.
            m_slaveEntity.Scale = m_fOriginalSlaveScale + fDeltaScale;
        }

    }

    protected List<LockedEntity> m_allLockedEntities = new List<LockedEntity>();

    public LockedEntitiesManager()
    {
    }

    public void Lock(Entity2D slaveEntity, Entity2D masterEntity)
    {
        LockedEntity lockedEntity = new LockedEntity(slaveEntity, masterEntity);
        m_allLockedEntities.Add(lockedEntity);
    }

    /// <summary>
    /// Removes every pair with this slave, including duplicates; nothing happens if there are none.
    /// </summary>
    public void Unlock(Entity2D slaveEntity)
    {
        m_allLockedEntities.RemoveAll( lockedEntity => lockedEntity.SlaveEntity == slaveEntity );
    }

    public void Update()
    {
        foreach (LockedEntity lockedEntity in m_allLockedEntities)
        {   lockedEntity.Update();
        }
    }

}
