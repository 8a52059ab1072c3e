/*
 * Keeps a list of warriors in a building and a count per warrior type, always changed together.
 * Add appends and increments; TakeRandom picks a random index, removes that entry and decrements
 * its type's count.
 */
using System.Collections.Generic;

public class WarriorsInBuildingContainer
{
	public WarriorsInBuildingContainer()
	{
		// Counts are seeded for the integer values 0 to 5 only; adding or counting any other
		// EWarrior value finds no key and throws KeyNotFoundException.
		for (int i=0; i<6; i++)
			m_allWarriorsCount[(EWarrior) i] = 0;
	}

	public List<WarriorInBuilding>		List        { get { return m_allWarriors;    } }
	public int							GetCount( EWarrior eWarrior )   { return m_allWarriorsCount[  eWarrior ]; }

	public void				Add( WarriorInBuilding warriorInBuilding )
	{
		m_allWarriors.Add( warriorInBuilding );
		m_allWarriorsCount[ warriorInBuilding.Warrior ]++;
	}

	protected WarriorInBuilding	RemoveAtIndex( int  nWarriorIndex )
	{
		WarriorInBuilding warriorInBuilding = m_allWarriors[ nWarriorIndex ];
		m_allWarriorsCount[ warriorInBuilding.Warrior ]--;
		m_allWarriors.RemoveAt( nWarriorIndex );

		return warriorInBuilding;
	}

	public WarriorInBuilding		TakeRandom()
	{
		// An empty container returns null rather than removing anything.
		if (m_allWarriors.Count == 0)
			return null;

		// The upper bound is the list count, which suits Unity's exclusive integer Range, so every
		// index can be picked.
		int nRandomWarriorIndex = Global.Random.Range( 0, m_allWarriors.Count );
		WarriorInBuilding randomWarriorInBuilding = RemoveAtIndex( nRandomWarriorIndex );

		return randomWarriorInBuilding;
	}

	protected List<WarriorInBuilding>    m_allWarriors  = new List<WarriorInBuilding>();
	protected Dictionary<EWarrior, int>  m_allWarriorsCount = new Dictionary<EWarrior, int>( 6 );
}
