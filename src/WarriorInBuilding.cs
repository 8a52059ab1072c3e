/// <summary>
/// Record of a warrior kept inside a building: its type, current and maximum health, current and
/// maximum experience, level (starting at 1), home object, poison damage and whether it was
/// summoned. Every property reads and writes its field with no checks. The type starts as
/// EWarrior.Unknown. WarriorsInBuildingContainer counts entries by Warrior when they are added, so
/// changing Warrior afterwards leaves the count under the old type.
/// </summary>
public class WarriorInBuilding
{
	protected EWarrior  	m_eWarrior        = EWarrior.Unknown;
	protected float     	m_fHealthNow;
	protected float     	m_fHealthMax;
	protected int       	m_nExperienceNow;
	protected int       	m_nExperienceMax;
	protected int       	m_nLevel          = 1;
	protected LevelObjModel	m_home;
	protected float     	m_fPoisonDamage;
	protected bool      	m_bSummoned;

	public WarriorInBuilding()
	{
	}

	public EWarrior		Warrior         { get { return m_eWarrior;			} set { m_eWarrior   = value;  } }
	public float		HealthNow       { get { return m_fHealthNow;		} set { m_fHealthNow = value;  } }
	public float		HealthMax       { get { return m_fHealthMax;		} set { m_fHealthMax = value;  } }
	public int			ExperienceNow   { get { return m_nExperienceNow;	} set { m_nExperienceNow = value;  } }
	public int			ExperienceMax   { get { return m_nExperienceMax;	} set { m_nExperienceMax = value;  } }
	public int			Level           { get { return m_nLevel;			} set { m_nLevel = value;  } }
	public LevelObjModel		Home            { get { return m_home;				} set { m_home = value;  } }
	public float		PoisonDamage    { get { return m_fPoisonDamage;		} set { m_fPoisonDamage = value;  } }
	public bool			Summoned        { get { return m_bSummoned;			} set { m_bSummoned = value;  } }
}
