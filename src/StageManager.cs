/*
 * Runs one stage at a time: SwitchToStage queues a stage, which starts at once when none runs and
 * otherwise at the end of the next Update. Starting resets the world, sets the stage up and
 * updates it once with zero time.
 */
using UnityEngine;

public class StageManager
{
	public StageManager(Game game)
	{
		m_game = game;
	}

	protected Game m_game;

	protected Stage m_stageCurrent;
	protected Stage m_stageNext;

	public Stage StageCurrent
	{
		get
		{
			return m_stageCurrent;
		}
	}
	
	public void SwitchToStage(Stage stage)
	{
		m_stageNext = stage;
		if (null == m_stageCurrent)
		{
			SwitchToNextStage();
		}
	}

	protected void SwitchToNextStage()
	{
		m_stageCurrent = m_stageNext;
		m_stageNext = null;

		m_stageCurrent.Game = m_game;

		m_game.ResetWorld();

		m_stageCurrent.SetupWorld(m_game.World);
		m_stageCurrent.UpdateWorld(m_game.World,0.0f);

		m_bSetDeltaTimeToZero = true;
	}

	protected bool m_bSetDeltaTimeToZero = true;

	public void Update()
	{
		// Delta time is capped at one second, and the first update after a switch gets zero.
		float fDeltaTime = Mathf.Min(1.0f,Time.deltaTime);
		if(m_bSetDeltaTimeToZero)
		{
			fDeltaTime = 0.0f;
			m_bSetDeltaTimeToZero = false;
		}

		if(m_stageCurrent!=null)
		{
			if(fDeltaTime >= 0.0f)
			{
				m_stageCurrent.UpdateWorld(m_game.World,fDeltaTime);
			}
		}

		if (m_stageNext != null)
		{
			SwitchToNextStage();
		}
	}
}
