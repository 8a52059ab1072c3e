/*
 * Tracks floating resource texts in two lists. Texts requested from the pool are active and get
 * updated each frame, while a text whose animation finishes adds itself to the old list, which is
 * handed to the pool at construction. Each Update first destroys the previous frame's finished
 * texts, then advances the rest.
 */
using System.Collections;

public class FlyingResourcesTexts
{
	protected Gameplay                m_gameplay;
	protected FlyingResourcesTextPool m_pool;

	protected ArrayList               m_activeFlyingResourcesTextList;
	protected ArrayList               m_oldFlyingResourcesTextList;

	public FlyingResourcesTexts(Gameplay gameplay, int nEstimatedMax)
	{
		m_gameplay                      = gameplay;
		m_activeFlyingResourcesTextList = new ArrayList(nEstimatedMax);
		m_oldFlyingResourcesTextList    = new ArrayList(nEstimatedMax);
		m_pool                          = new FlyingResourcesTextPool(gameplay, gameplay.Game.World, m_oldFlyingResourcesTextList, nEstimatedMax);
	}

	//
	//Protected methods.
	//

	protected void RemoveOldFlyingResourcesText()
	{
		foreach (object obj in m_oldFlyingResourcesTextList)
		{
			FlyingResourcesText flyingResourceText = (FlyingResourcesText)obj;
			Destroy(flyingResourceText);
		}

		// Destroy never touches this list, so it is emptied here after the loop.
		m_oldFlyingResourcesTextList.Clear();
	}

	//
	//Public methods.
	//

	public FlyingResourcesText Create()
	{
		FlyingResourcesText flyingResourceText = m_pool.Request();		
		m_activeFlyingResourcesTextList.Add(flyingResourceText);

		return flyingResourceText;
	}

	public void Destroy(FlyingResourcesText flyingResourceText)
	{
		m_activeFlyingResourcesTextList.Remove(flyingResourceText);
		m_pool.Release(flyingResourceText);
	}

	public void AllocateMax()
	{
		m_pool.AllocateMax();
	}

	public void Update(float fDeltaTime)
	{
		// Finished texts are only queued during the loop below and removed afterward, because
		// removing from an ArrayList while enumerating it throws.
		RemoveOldFlyingResourcesText();

		float fAlphaMult = m_gameplay.Game.World.ActiveCamera.GUIAlphaMult;
		foreach (object obj in m_activeFlyingResourcesTextList)
		{
			FlyingResourcesText flyingResourceText = (FlyingResourcesText)obj;
			flyingResourceText.Update(fDeltaTime, fAlphaMult);
		}
	}
}
