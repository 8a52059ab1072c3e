/*
 * Runs a lockstep command exchange with a web server for two-player battles. Local actions become
 * text commands stamped with a future frame and batched in m_strCommands. Each POST sends that
 * batch, and the reply carries commands from both sides plus a next ID. Update keeps one request
 * in flight, parsing each reply and sending the next one at once. Received commands are queued per
 * frame and run by ExecuteCommands, which advances the frame counter. CanPlay lets play go on only
 * while both players have joined and both have reported frames beyond the current one. Start must
 * run before Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkManager
{
	#region Networking
	/// <summary>
	/// Seconds ahead that new commands are scheduled, so they can reach both clients before that
	/// frame runs; a command arriving for a frame already run sets m_bForceStop.
	/// </summary>
	protected const float TIME_FUTURE_ADD = 2.0f;
	protected const float MAX_PING_TIME = 1.0f;

	protected Battle m_battle;
	protected Game m_game;
	protected WWW m_www;
	protected float m_fLastCheckTime = 0.0f;
	protected float m_fTimeSinceRequestSent = 0.0f;
	/// <summary>
	/// Kept after sending so ResendRequest can post the same batch again after an error.
	/// </summary>
	protected WWWForm m_form;
	/// <summary>
	/// Sent as "ff" and replaced by the number after '|' in each reply.
	/// </summary>
	protected int m_nNextID = 0;
	protected bool m_bForceStop = false;
	/// <summary>
	/// Counts executed NewOrder/NewChaos commands; CanPlay needs exactly 2.
	/// </summary>
	protected int m_nPlayersCount = 0;
	protected int m_nCurrentFrame = 0;
	/// <summary>
	/// Latest frame each side has reported. The Order value starts at 0 and blocks play until an
	/// Order marker arrives; the Chaos value starts at 20000, so its check passes until a Chaos
	/// marker replaces it.
	/// </summary>
	protected int m_nOrderFrame = 0;
	protected int m_nChaosFrame = 20000;
	protected string m_strCommands = string.Empty;
	/// <summary>
	/// Received commands keyed by the frame they must run on.
	/// </summary>
	protected Dictionary<int, List<string>> m_strCommandsQueue = new Dictionary<int, List<string>>();

	/// <summary>
	/// Appends "frame-data" with '.' between entries, e.g. "0-NewOrder.99-OrderFrame". Data must
	/// not contain '.', '-' or '|', since ParseMessage splits on them.
	/// </summary>
	protected void AddCommand(int nFrame, string strData)
	{
		if (m_strCommands.Length > 0)
		{
			m_strCommands += '.';
		}
		m_strCommands += nFrame.ToString() + '-' + strData;
	}

	protected int GetFutureFrame()
	{
		// If the fixed step were 0.02 s, 2.0 / 0.02 rounds to 100, so commands land 100 frames
		// ahead.
		int nFutureFrame = m_nCurrentFrame + Mathf.RoundToInt(TIME_FUTURE_ADD/Global.Consts.Battle.Physics.FixedUpdateStep.Default);
		return nFutureFrame;
	}

	public void AddCommand(string strData)
	{
		int nFutureFrame = GetFutureFrame();
		AddCommand(nFutureFrame, strData);
	}

	public void AddHireWarriorCommand(EWarrior eWarrior)
	{
		// ExecuteCommand matches the warrior by the enum name at the end of this string.
		string strCommand = "Hire" + eWarrior.ToString();
		AddCommand(strCommand); 
	}

	public void AddBuyBuildingCommand(ELevelObj eLevelObj, Vector3 vPosition)
	{
		// The x and y components are each encoded through Global.Math, giving e.g.
		// "Buy<obj>@<x>x<y>", which TryParsePosition reads back.
		int nX = Global.Math.Get16bitIntFromPosFloat(vPosition.x);
		int nY = Global.Math.Get16bitIntFromPosFloat(vPosition.y);
		string strCommand = "Buy" + eLevelObj + "@" + nX + "x" + nY;
		AddCommand(strCommand);
	}

	public void AddEnchantBuildingCommand(EEnchantment eUpgrade, Vector3 vPosition)
	{
		int nX = Global.Math.Get16bitIntFromPosFloat(vPosition.x);
		int nY = Global.Math.Get16bitIntFromPosFloat(vPosition.y);
		string strCommand = "Enchant" + eUpgrade + "@" + nX + "x" + nY;
		AddCommand(strCommand);
	}

	public void AddSellBuildingCommand(Vector3 vPosition)
	{
		int nX = Global.Math.Get16bitIntFromPosFloat(vPosition.x);
		int nY = Global.Math.Get16bitIntFromPosFloat(vPosition.y);
		// The local side name is placed at index 4; ExecuteCommand reads exactly 5 characters
		// there.
		string strCommand = "Sell" + m_game.SharedState.Side + "@" + nX + "x" + nY;
		AddCommand(strCommand);
	}

	public void AddTargetBuildingCommand(bool bShouldTarget, Vector3 vPosition)
	{
		int nX = Global.Math.Get16bitIntFromPosFloat(vPosition.x);
		int nY = Global.Math.Get16bitIntFromPosFloat(vPosition.y);
		// Targeting names the enemy side, so the receiver searches the opponent's objects.
		ESide eEnemySide = ItemDataManager.GetEnemySide(m_game.SharedState.Side);
		string strCommand = bShouldTarget ? "Target" : "Untarget";
		strCommand += eEnemySide + "@" + nX + "x" + nY;
		AddCommand(strCommand);
	}

	protected void SentNewRequest()
	{
		const string strURL = "http://www.game-server.example/eq_player.php";

		// With both players joined, each batch carries "<Side>Frame" at one frame before the
		// future frame. This tells the peer how far this client's commands are complete.
		if (m_nPlayersCount == 2)
		{
			string strCurrentFrame = m_battle.Game.SharedState.Side + "Frame";
			AddCommand(GetFutureFrame() - 1, strCurrentFrame);
		}

		m_form = new WWWForm();
		m_form.AddField("ff", m_nNextID);
		m_form.AddField("msg", m_strCommands);
		m_www = new WWW(strURL, m_form);
		// Commands added after this point go into the next batch.
		m_strCommands = string.Empty;
		m_fTimeSinceRequestSent = 0.0f;
	}

	protected void ResendRequest()
	{
		const string strURL = "http://www.game-server.example/eq_player.php";
		m_www = new WWW(strURL, m_form);
		m_fTimeSinceRequestSent = 0.0f;
	}

	public void Start(Battle match, Game game)
	{
		m_battle = match;
		m_game = game;

		// new game
		string strNew = "New" + game.SharedState.Side.ToString();
		// Frame 0 makes the receiver run it as soon as the reply is parsed rather than queue it.
		AddCommand(0, strNew);
		SentNewRequest();
	}

	public bool CanPlay()
	{
		// Both reported frames must be strictly above the current frame; once set, m_bForceStop
		// keeps this false, since nothing in this class clears it.
		return m_nPlayersCount == 2 && m_nOrderFrame > m_nCurrentFrame && m_nChaosFrame > m_nCurrentFrame && !m_bForceStop;
	}

	protected void ExecuteCommand(string strCommand)
	{
		// Tries EWarrior values 0 to 5 and takes the first whose name ends the command.
		if (strCommand.StartsWith("Hire") && strCommand.Length > 6)
		{
			for (int i = 0; i < 6; i++)
			{
				EWarrior eWarrior = (EWarrior)i;
				if (strCommand.EndsWith(eWarrior.ToString()))
				{
					m_battle.TryPurchaseWarriorInMainBuilding(eWarrior);
					break;
				}
			}
		}
		else if (strCommand.StartsWith("Buy") && strCommand.Length > 3 && strCommand.IndexOf('@') >= 3)
		{
			// The type name sits between "Buy" and '@' and must equal one of ELevelObj values 0 to
			// 11. A bad position ends the command with no effect.
			int nIndex = strCommand.IndexOf('@');
			string strType = strCommand.Substring(3, nIndex - 3);
			string strXY = strCommand.Substring(nIndex + 1);
			for (int i = 0; i < 12; i++)
			{
				ELevelObj eLevelObj = (ELevelObj)i;
				if (strType.Equals(eLevelObj.ToString()))
				{
					int nX, nY;
					if (!TryParsePosition(strXY, out nX, out nY))
					{
						break;
					}
					float fX = Global.Math.GetPosFloatFrom16bitInt(nX);
					float fY = Global.Math.GetPosFloatFrom16bitInt(nY);
					Vector2 vPosition = new Vector2(fX, fY);
					ESide eSide = ItemDataManager.GetLevelObjSide(eLevelObj);
					// The build is requested against the nearest level object of the type's side
					// to the decoded position.
					LevelObjModel lvlObjModel = m_game.World.LevelObjs.FindAnyNearestLevelObjToPos(vPosition, eSide);
					GameObject gameObj = m_battle.GetLevelObjPrefab(eLevelObj);
					m_battle.TryBuild(gameObj, lvlObjModel);
					break;
				}
			}
		}
		else if (strCommand.StartsWith("Enchant") && strCommand.Length > 3 && strCommand.IndexOf('@') >= 7)
		{
			// Same layout as Buy after the 7-letter prefix. The enchantment is applied only if an
			// object is found, it has a soul and that soul accepts it.
			int nIndex = strCommand.IndexOf('@');
			string strType = strCommand.Substring(7, nIndex - 7);
			string strXY = strCommand.Substring(nIndex + 1);
			for (int i = 0; i < 8; i++)
			{
				EEnchantment eUpgrade = (EEnchantment)i;
				if (strType.Equals(eUpgrade.ToString()))
				{
					int nX, nY;
					if (!TryParsePosition(strXY, out nX, out nY))
					{
						break;
					}
					float fX = Global.Math.GetPosFloatFrom16bitInt(nX);
					float fY = Global.Math.GetPosFloatFrom16bitInt(nY);
					Vector2 vPosition = new Vector2(fX, fY);
					ESide eSide = ItemDataManager.GetEnchantSide(eUpgrade);
					LevelObjModel lvlObjModel = m_game.World.LevelObjs.FindAnyNearestLevelObjToPos(vPosition, eSide);
					if (lvlObjModel != null)
					{
						LevelObjSoul soul = lvlObjModel.Soul;
						if (soul != null && soul.CanApplyEnchantment(eUpgrade))
						{
							soul.ApplyEnchantment(eUpgrade);
						}
					}
					break;
				}
			}
		}
		else if (strCommand == ("OrderAttack"))
		{
			// The Attack/Defend commands switch warrior spawning on or off for that side.
			m_battle.SetSpawningWarriors(ESide.Order, true);
		}
		else if (strCommand == ("OrderDefend"))
		{
			m_battle.SetSpawningWarriors(ESide.Order, false);
		}
		else if (strCommand.StartsWith("Sell") && strCommand.Length > 12)
		{
			// For "SellOrder@12x34", characters 4–8 are "Order" and the position starts at index
			// 10; any name other than "Order" there means Chaos.
			ESide eSide = (strCommand.Substring(4, 5).Equals("Order")) ? ESide.Order : ESide.Chaos;
			string strXY = strCommand.Substring(10);
			int nX, nY;
			if (TryParsePosition(strXY, out nX, out nY))
			{
				float fX = Global.Math.GetPosFloatFrom16bitInt(nX);
				float fY = Global.Math.GetPosFloatFrom16bitInt(nY);
				Vector2 vPosition = new Vector2(fX, fY);
				LevelObjModel lvlObjModel = m_game.World.LevelObjs.FindAnyNearestLevelObjToPos(vPosition, eSide);
				if (m_battle.CanSellBuilding(lvlObjModel))
				{
					m_battle.SellBuilding(lvlObjModel);
				}
			}
		}
		else if (strCommand.StartsWith("Target") || strCommand.StartsWith("Untarget"))
		{
			bool bTarget = strCommand.StartsWith("Target");
			// For "TargetChaos@12x34", strData is "Chaos@12x34": its first 5 characters give the
			// side, and from index 6 on comes "12x34".
			string strData = bTarget ? strCommand.Substring(6) : strCommand.Substring(8);
			int nX, nY;
			if (strData.Length > 6 && TryParsePosition(strData.Substring(6), out nX, out nY))
			{
				ESide eSide = (strData.Substring(0, 5).Equals("Order")) ? ESide.Order : ESide.Chaos;
				float fX = Global.Math.GetPosFloatFrom16bitInt(nX);
				float fY = Global.Math.GetPosFloatFrom16bitInt(nY);
				Vector3 vPosition = new Vector3(fX, fY, 0);
				LevelObjModel lvlObjModel = m_game.World.LevelObjs.FindAnyNearestLevelObjToPos(vPosition, eSide);
				LevelObjModel lvlObjModel2 = m_game.World.LevelObjs.FindAnyNearestLevelObjToPos(vPosition, ESide.Neutral);
				// Picks whichever of the side's object and the neutral object is closer; on equal
				// distance the neutral one wins.
				LevelObjModel lvlObjToTarget = lvlObjModel;
				// search nearest between side and neutral
				if (lvlObjModel == null)
				{
					lvlObjToTarget = lvlObjModel2;
				}
				else if (lvlObjModel2 != null)
				{
					float fDist1 = (lvlObjModel.Position - vPosition).sqrMagnitude;
					float fDist2 = (lvlObjModel2.Position - vPosition).sqrMagnitude;
					lvlObjToTarget = (fDist1 < fDist2) ? lvlObjModel : lvlObjModel2;
				}
				m_battle.TargetingManager.SetEffectiveTargeting(lvlObjToTarget, eSide, bTarget);
				if (bTarget && m_battle.TargetingManager.CanTargetLevelObj(lvlObjToTarget))
				{
					m_battle.CheckForWarriorsToAttackTargetedLevelObj(lvlObjToTarget);
				}
				else if (!bTarget)
				{
					m_battle.CheckForWarriorsToNotAttackUntargetedLevelObj(lvlObjToTarget);
				}
			}
		}
		else if (strCommand == ("ChaosAttack"))
		{
			m_battle.SetSpawningWarriors(ESide.Chaos, true);
		}
		else if (strCommand == ("ChaosDefend"))
		{
			m_battle.SetSpawningWarriors(ESide.Chaos, false);
		}
		else if (strCommand == ("NewOrder"))
		{
			// Each join command adds one player, whichever side sent it.
			m_nPlayersCount++;
		}
		else if (strCommand == ("NewChaos"))
		{
			m_nPlayersCount++;
		}

		// Runs after every command, matched or not.
		m_battle.SoulKeeper.SoulsUpdated = 0;
	}

	private static bool TryParsePosition(string strXY, out int nX, out int nY)
	{
		nX = 0;
		nY = 0;
		// Splits at the first 'x': "123x456" gives 123 and 456. A missing 'x' or non-integer parts
		// return false.
		int nIndex = strXY.IndexOf('x');
		return nIndex >= 0 && int.TryParse(strXY.Substring(0, nIndex), out nX) && int.TryParse(strXY.Substring(nIndex + 1), out nY);
	}

	protected void ParseMessage(string strMessage)
	{
		// A reply must be "<commands>|<nextID>"; any other shape is discarded whole and leaves
		// m_nNextID unchanged.
		string[] strDataAll = strMessage.Split('|');
		if (strDataAll.Length != 2)
		{
			return;
		}

		string[] strCommands = strDataAll[0].Split('.');
		foreach (string strCommand in strCommands)
		{
			// Entries without exactly one '-' or with a non-integer frame are skipped.
			string[] strData = strCommand.Split('-');
			if (strData.Length != 2)
			{
				continue;
			}
			int nActionFrame;
			if (!int.TryParse(strData[0], out nActionFrame))
			{
				continue;
			}
			// Frame markers only update the reported frames; any marker not starting with "Order"
			// counts as Chaos.
			if (strData[1].EndsWith("Frame"))
			{
				if (strData[1].StartsWith("Order"))
				{
					m_nOrderFrame = nActionFrame;
				}
				else
				{
					m_nChaosFrame = nActionFrame;
				}
				continue;
			}
			else if (nActionFrame == 0)
			{
				ExecuteCommand(strData[1]);
				continue;
			}
			else if (nActionFrame <= m_nCurrentFrame)
			{
				// The command's frame has already run here, so the clients can no longer agree;
				// play is stopped.
				m_bForceStop = true;
				Debug.Log("Network problems!");
				continue;
			}
			else
			{
				// Several commands may share a frame, so each frame holds a list.
				if (!m_strCommandsQueue.ContainsKey(nActionFrame))
				{
					m_strCommandsQueue.Add(nActionFrame, new List<string>());
				}
				m_strCommandsQueue[nActionFrame].Add(strData[1]);
			}
		}
		int nNextID;
		if (int.TryParse(strDataAll[1], out nNextID))
		{
			m_nNextID = nNextID;
		}
	}

	public void ExecuteCommands()
	{
		// Increments before the lookup, so the first call runs frame 1; frame 0 commands already
		// ran during parsing.
		m_nCurrentFrame++;
		if (m_strCommandsQueue.ContainsKey(m_nCurrentFrame))
		{
			List<string> strCommands = m_strCommandsQueue[m_nCurrentFrame];
			if (strCommands.Count > 1)
			{
				// Sorting makes the run order independent of arrival order within a frame.
				strCommands.Sort();
			}
			foreach (string strCommand in strCommands)
			{
				ExecuteCommand(strCommand);
			}
			m_strCommandsQueue.Remove(m_nCurrentFrame);
		}
	}

	public void Update(float fDeltaTime)
	{
		m_fTimeSinceRequestSent += fDeltaTime;

		// On error the same form is posted again. On success the reply is parsed and a new batch
		// sent, so one request is always pending. m_www must be set by Start first.
		if (m_www.isDone && !string.IsNullOrEmpty(m_www.error))
		{
			ResendRequest();
		}
		else if (m_www.isDone)
		{
			int nPing = Mathf.CeilToInt(m_fTimeSinceRequestSent*1000);
			ParseMessage(m_www.text);
			SentNewRequest();

		}
	}

	#endregion

	/// <summary>
	/// Setting this shifts which queued frame runs next and what GetFutureFrame returns.
	/// </summary>
	public int CurrentFrame
	{
		get { return m_nCurrentFrame; }
		set { m_nCurrentFrame = value; }
	}
}
