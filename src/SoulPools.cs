/// <summary>
/// Three pools recycle souls for one SoulKeeper. Activation appends the soul to the keeper's
/// AllSoulsList and stores the returned node on the soul; deactivation removes it by that node and
/// clears it, so a soul sits in the list only while in use.
/// </summary>
public class WarriorSoulPool : Pool<WarriorSoul>
{
	protected SoulKeeper m_soulKeeper;
	
	public WarriorSoulPool(SoulKeeper soulKeeper, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_soulKeeper = soulKeeper;
	}

	public override WarriorSoul AllocateNewDeactivated()
	{
		WarriorSoul warriorSoul = new WarriorSoul();
		return warriorSoul;
	}
	
	public override void Activate(WarriorSoul soul)
	{
		soul.Node = m_soulKeeper.AllSoulsList.AddLast(soul);
	}

	public override void Deactivate(WarriorSoul soul)
	{
		// Removing by node avoids searching the list, and clearing it leaves a released soul with
		// no link into the list.
		m_soulKeeper.AllSoulsList.Remove(soul.Node);
		soul.Node = null;
	}
}

public class LevelObjSoulPool : Pool<LevelObjSoul>
{
	protected SoulKeeper m_soulKeeper;
	
	public LevelObjSoulPool(SoulKeeper soulKeeper, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_soulKeeper = soulKeeper;
	}

	public override LevelObjSoul AllocateNewDeactivated()
	{
		LevelObjSoul levelObjSoul = new LevelObjSoul();
		return levelObjSoul;
	}
	
	public override void Activate(LevelObjSoul soul)
	{
		soul.Node = m_soulKeeper.AllSoulsList.AddLast(soul);
		// Clears targeting and firing state and resets reload phase and level to 1, so a recycled
		// soul starts like a new one.
		soul.TargetModel = null;
		soul.FireCount = 0;
		soul.ReloadPhase.Value = 1;
		soul.Level = 1;
	}

	public override void Deactivate(LevelObjSoul soul)
	{
		m_soulKeeper.AllSoulsList.Remove(soul.Node);
		soul.Node = null;
	}
}

public class CameraSoulPool : Pool<CameraSoul>
{
	protected SoulKeeper m_soulKeeper;
	
	public CameraSoulPool(SoulKeeper soulKeeper, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_soulKeeper = soulKeeper;
	}

	public override CameraSoul AllocateNewDeactivated()
	{
		CameraSoul camSoul = new CameraSoul();
		return camSoul;
	}
	
	public override void Activate(CameraSoul soul)
	{
		soul.Node = m_soulKeeper.AllSoulsList.AddLast(soul);
	}

	public override void Deactivate(CameraSoul soul)
	{
		m_soulKeeper.AllSoulsList.Remove(soul.Node);
		soul.Node = null;
	}
}
