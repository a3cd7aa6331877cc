/*
 * Makes slave entities follow master entities. Locking records the center position and scale of
 * both entities at that moment. Each Update then moves and rescales every slave so it keeps its
 * lock-time offset from its master, stretched by the master's scale ratio. Entries are updated in
 * the order they were locked.
 */
using System.Collections.Generic;

#region Поведение закрепленных сущностей

public class LockedEntitiesManager {
#region Внутренние объекты

    /// <summary>
    /// Закрепленная сущность
    /// </summary>
    public class LockedEntity {
    #region Закрытые объекты

        private readonly Entity2D m_slaveEntity;

        private readonly Entity2D m_masterEntity;

        private readonly FixedVector2 m_vOriginalSlavePos;

        private readonly FixedPoint m_fOriginalSlaveScale;

        private readonly FixedVector2 m_vOriginalMasterPos;

        private readonly FixedPoint m_fOriginalMasterScale;

    #endregion

    #region Конструктор

        /// <summary>
        /// These values are the fixed reference frame: Update never refreshes them, so all later
        /// motion is measured from the moment of locking.
        /// </summary>
        public LockedEntity(Entity2D slaveEntity, Entity2D masterEntity) {
            m_slaveEntity = slaveEntity;
            m_masterEntity = masterEntity;

            m_vOriginalSlavePos = slaveEntity.CenterPos;
            m_fOriginalSlaveScale = slaveEntity.Scale;

            m_vOriginalMasterPos = masterEntity.CenterPos;
            m_fOriginalMasterScale = masterEntity.Scale;
        }

    #endregion

    #region Открытые свойства
		
		/// <summary>
		/// Подчиненная сущность
		/// </summary>
        public Entity2D SlaveEntity {
            get { return m_slaveEntity; }
        }

    #endregion
				
	#region Открытые методы

        public void Update() {
            var offsetMasterPos = m_masterEntity.CenterPos - m_vOriginalMasterPos;
            // Both ratios divide by the master's scale at lock time, so that scale must be
            // non-zero.
            var relScale = m_masterEntity.Scale / m_fOriginalMasterScale;
        
            var offsetMasterScale = (m_masterEntity.Scale - m_fOriginalMasterScale) / m_fOriginalMasterScale;
            // This is the master's current center plus the lock-time offset times the scale ratio.
            // Example: master at (0,0) with scale 1 and slave at (2,0); the master moves to (1,0)
            // at scale 2. The offset is (1,0) and the scale term is 1, so the slave goes to
            // (2,0)+(1,0)+(2,0)*1=(5,0).
            SlaveEntity.CenterPos = m_vOriginalSlavePos + offsetMasterPos + (m_vOriginalSlavePos - m_vOriginalMasterPos) * offsetMasterScale;
            SlaveEntity.Scale = m_fOriginalSlaveScale * relScale;
        }

    #endregion
    }

#endregion

#region Закрытые объекты

    /// <summary>
    /// Все закрепленные сущности
    /// </summary>
    private readonly List<LockedEntity> m_allLockedEntities = new List<LockedEntity>();

#endregion

#region Открытые свойства

    public IEnumerable<LockedEntity> List {
        get { return m_allLockedEntities; }
    }

	#endregion
	
#region Конструктор

	public LockedEntitiesManager() {
	}

#endregion

#region Открытые методы

    public void Lock(Entity2D slaveEntity, Entity2D masterEntity) {
        var lockedEntity = new LockedEntity(slaveEntity, masterEntity);
        m_allLockedEntities.Add(lockedEntity);
    }

    /// <summary>
    /// Removes every entry for this slave, including repeats, since Lock does not check for them.
    /// </summary>
    public void Unlock(Entity2D slaveEntity) {
        m_allLockedEntities.RemoveAll((lockedEntity) => lockedEntity.SlaveEntity == slaveEntity);
    }

    /// <summary>
    /// Entries run in list order, so a slave locked more than once ends up where its last entry
    /// puts it.
    /// </summary>
    public void Update() {
        foreach (var lockedEntity in m_allLockedEntities) {
            lockedEntity.Update();
        }
    }

#endregion
}
	
#endregion
