/*
 * Pools flying resources texts. Each new instance gets the gameplay, world and list passed to the
 * pool's constructor, the same list reference for every instance, and release hands cleanup to the
 * text's own Deactivate.
 */
using System.Collections;

public class FlyingResourcesTextPool : Pool<FlyingResourcesText>
{
	protected Gameplay m_gameplay;
	protected World m_world;
	protected ArrayList m_oldFlyingResourcesTextList;
	
	public FlyingResourcesTextPool(Gameplay gameplay, World world, ArrayList oldFlyingResourcesTextList, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_gameplay = gameplay;
		m_world = world;
		m_oldFlyingResourcesTextList = oldFlyingResourcesTextList;
	}

	public override FlyingResourcesText AllocateNewDeactivated()
	{
		FlyingResourcesText flyingResourcesText = new FlyingResourcesText();
		flyingResourcesText.Gameplay = m_gameplay;
		flyingResourcesText.World = m_world;
		flyingResourcesText.OldFlyingResourcesTextList = m_oldFlyingResourcesTextList;
		return flyingResourcesText;
	}

	/// <summary>
	/// Nothing is reset on request, so a recycled text keeps whatever state its own Deactivate
	/// left.
	/// </summary>
	public override void Activate(FlyingResourcesText flyingResourcesText)
	{
	}

	public override void Deactivate(FlyingResourcesText flyingResourcesText)
	{
		flyingResourcesText.Deactivate();
	}
}
