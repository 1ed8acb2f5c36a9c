/*
 * Routes each game-screen key press to the first open layer: Yes/No, the followed train, timetable
 * editing, train commands, train list, direction arrow, command menu, then the map cursor. The
 * layers share their open flags (m_bYesNo, m_bTrain, m_bTrainCmd, m_bCmd and the five submenu
 * flags). m_iCmdNow carries a chosen command from the menus through the cursor steps to its
 * confirmation, where it is carried out and the flags are reset.
 */
using CoreJava;

internal partial class MainCanvas
{
	/// <summary>
	/// Keys of the game screen; the first open thing takes them. m_iCmdNow holds the pending
	/// command as command row * 10 + submenu row (11 lay rail, 21 buy train, 22 train list, 41/42
	/// buy or sell land), 61 place train or 63 sell train.
	/// </summary>
	public void checkGameKey()
	{
		int r;
		// The selected list row is m_iTrainC below the top slot m_iTrainS; the list branch
		// recomputes it after its keys move the selection.
		var slot = m_iTrainC + m_iTrainS;
		if (m_bYesNo != 0)
		{
			// Only a train purchase passes its window and flag; other confirmations pass window 0,
			// which init reserves for the title background as no sub window.
			r = checkYesNoKey(m_bBuyTrain != 0 ? m_iWndBuyTrain : 0, m_bBuyTrain);
			if (r == 0)
			{
				return;
			}
			m_bYesNo = 0;
			m_iMsgWait = 0;
			if (r == 1)
			{
				// Only Yes (1) runs the pending command; any other nonzero answer still clears the
				// state below.
				switch (m_iCmdNow)
				{
					case 11:
						constructRail();
						break;
					case 21:
						if (buyTrain() == 0)
						{
							putMsg("Not enough money");
						}
						break;
					case 41:
						buyTochi();
						break;
					case 42:
						sellTochi();
						break;
					case 63:
						sellTrain(slot);
						break;
				}
			}
			// Land commands restart from picking a first corner.
			if (m_iCmdNow == 41 || m_iCmdNow == 42)
			{
				m_iFY = -1;
			}
			// After a sale the train command window closes and the List command (22) is pending
			// again, with the list still open.
			if (m_iCmdNow == 63)
			{
				m_tuw.endCmd(m_iWndTrainCmd);
				m_bTrainCmd = 0;
				m_iCmdNow = 22;
			}
			m_bBuyTrain = 0;
			putTrainList();
			m_bRepaint = 1;
			return;
		}
		if (m_iTrainNo != -1)
		{
			// A fresh press of key 4 or 5 stops following the train.
			if (m_sbaKey[4] == 1 || m_sbaKey[5] == 1)
			{
				m_iTrainNo = -1;
				m_bTrainLock = 0;
				m_bRepaint = 1;
				return;
			}
			checkFunctionKey();
			if (m_sba[6] != 0)
			{
				// The 3D view follows the train.
				m_swa[2] = (short)(TrainY[m_iTrainNo] * 16 + 8);
				// A cell is 16 units in 3D, so +8 centres the view on the train's cell; for
				// example, column 3 gives 56.
				m_swa[3] = (short)(TrainX[m_iTrainNo] * 16 + 8);
				m_bTrainLock = 1;
			}
			return;
		}
		if (m_bPointDia != 0 || m_bStationDia != 0)
		{
			var wnd = (m_bPointDia != 0) ? m_iWndPointCmd : m_iWndStationCmd;
			r = checkDiaKey(wnd);
			// checkDiaKey returns the chosen row + 1. A point keeps straight (0) or branch (1) as
			// one bit per half-hour slot, and a station keeps its stop of 0 (pass) to 5 minutes. A
			// negative result closes the editor.
			if (r > 0 && m_bPointDia != 0)
			{
				setABit(PointDD, searchPointIndex() * 48 + m_iDiaPos, r - 1);
			}
			else if (r > 0)
			{
				StationDD[searchStationIndex() * 48 + m_iDiaPos] = (sbyte)(r - 1);
			}
			else if (r < 0)
			{
				m_tuw.endCmd(wnd);
				m_bPointDia = 0;
				m_bPointCmd = 0;
				m_bStationDia = 0;
				m_bStationCmd = 0;
				m_bRepaint = 1;
			}
			return;
		}
		if (m_bTrainCmd != 0)
		{
			r = checkWndKey(m_iWndTrainCmd);
			if (r < 0)
			{
				m_tuw.endCmd(m_iWndTrainCmd);
				m_bTrainCmd = 0;
			}
			else if ((r == 1 && TrainY[slot] == -1) || (r == 2 && TrainY[slot] >= 0))
			{
				closeMenu();
				if (r == 1)
				{
					// The cursor picks the rail cell, then the arrow its direction.
					m_iCmdNow = 61;
				}
				else
				{
					// A non-negative m_iTrainNo makes the following frames follow this train until
					// it is released.
					m_iTrainNo = slot;
				}
			}
			else if (r == 3)
			{
				m_iCmdNow = 63;
				m_bYesNo = 1;
				readyYesNo();
			}
			else if (r != 0)
			{
				putMsg("Cannot do that here");
			}
			m_bRepaint = 1;
			return;
		}
		if (m_bTrain != 0)
		{
			r = checkTrainListKey();
			slot = m_iTrainC + m_iTrainS;
			if (r < 0)
			{
				m_tuw.swapTextColor(m_iWndTrainList, m_iTrainC);
				m_bTrain = 0;
				m_bCmd = 1;
			}
			else if (r > 0 && m_iCmdNow == 21 && TrainY[slot] == -2)
			{
				m_bBuyTrain = 1;
				m_iBuyTrainClr = 0;
				m_bYesNo = 1;
				readyYesNo();
			}
			else if (r > 0 && m_iCmdNow == 22 && TrainY[slot] != -2)
			{
				m_bTrainCmd = 1;
				m_tuw.startCmd(m_iWndTrainCmd);
			}
			else if (r > 0)
			{
				putMsg("Cannot do that here");
			}
			m_bRepaint = 1;
			return;
		}
		if (m_iArrow != -1)
		{
			// 1 places the train on the cursor cell, heading m_iArrow; any other nonzero result
			// cancels.
			r = checkArrowKey();
			if (r == 1)
			{
				TrainY[slot] = (sbyte)m_swa[6];
				TrainX[slot] = (sbyte)m_swa[7];
				TrainV[slot] = (sbyte)m_iArrow;
				// The train starts with no time counted toward its next cell and no stop pending.
				TrainC[slot] = 0;
				TrainSP[slot] = 0;
			}
			if (r != 0)
			{
				m_iArrow = -1;
				m_iCmdNow = 0;
				m_bRepaint = 1;
			}
			return;
		}
		if (m_bCmd != 0)
		{
			checkCmdKey();
			return;
		}
		checkMapKey();
	}

	/// <summary>
	/// The command menu and its open submenu; the submenu is that of the command row.
	/// </summary>
	public void checkCmdKey()
	{
		var row = m_tuw.m_ia2Pos[m_iWndCmd] + 1;
		int r;
		// With no submenu flag set, the main command menu takes the keys.
		if ((m_bCRail | m_bCTrain | m_bCStation | m_bCTochi | m_bCFunc) == 0)
		{
			r = checkWndKey(m_iWndCmd);
			if (r < 0)
			{
				m_tuw.endCmd(m_iWndCmd);
				m_bCmd = 0;
			}
			else if (r > 0)
			{
				setSubMenu(r, 1);
				m_tuw.startCmd(getSubWnd(r));
			}
			if (r != 0)
			{
				m_bRepaint = 1;
			}
			return;
		}
		r = checkWndKey(getSubWnd(row));
		if (r < 0)
		{
			m_tuw.endCmd(getSubWnd(row));
			setSubMenu(row, 0);
		}
		else if (r > 0)
		{
			// The answer becomes a two-digit command; for example, row 4 (Land) and entry 2 (Sell)
			// give 42.
			doCommand(row * 10 + r);
		}
		if (r != 0)
		{
			m_bRepaint = 1;
		}
	}

	public int getSubWnd(int row)
	{
		int[] a = { m_iWndCRail, m_iWndCTrain, m_iWndCStation, m_iWndCTochi, m_iWndCFunc };
		// row must be 1 to 5, in the command menu's order.
		return a[row - 1];
	}

	public void setSubMenu(int row, int b)
	{
		switch (row)
		{
			case 1:
				m_bCRail = b;
				break;
			case 2:
				m_bCTrain = b;
				break;
			case 3:
				m_bCStation = b;
				break;
			case 4:
				m_bCTochi = b;
				break;
			default:
				m_bCFunc = b;
				break;
		}
	}

	/// <summary>
	/// Closes the command menu, its submenu, the train list and the train commands.
	/// </summary>
	public void closeMenu()
	{
		var row = m_tuw.m_ia2Pos[m_iWndCmd] + 1;
		if (m_bTrainCmd != 0)
		{
			m_tuw.endCmd(m_iWndTrainCmd);
		}
		if (m_bTrain != 0)
		{
			m_tuw.swapTextColor(m_iWndTrainList, m_iTrainC);
		}
		// An open submenu lies over the command menu, so m_bCmd is set to close that menu too.
		if ((m_bCRail | m_bCTrain | m_bCStation | m_bCTochi | m_bCFunc) != 0)
		{
			m_tuw.endCmd(getSubWnd(row));
			setSubMenu(row, 0);
			m_bCmd = 1;
		}
		if (m_bCmd != 0)
		{
			m_tuw.endCmd(m_iWndCmd);
		}
		m_bCmd = 0;
		m_bTrain = 0;
		m_bTrainCmd = 0;
	}

	/// <summary>
	/// A submenu's command on the cursor cell; laying rail, land and trains wait for the cursor.
	/// </summary>
	public void doCommand(int cmd)
	{
		// The cell type under the cursor gates the commands: 4 is rail and 5 is a station.
		var t = getMapTyp(m_swa[6], m_swa[7]);
		if (cmd == 21 || cmd == 22)
		{
			// The train list opens beside the Train submenu.
			m_iCmdNow = cmd;
			m_bCmd = 0;
			m_bTrain = 1;
			putTrainList();
			m_tuw.swapTextColor(m_iWndTrainList, m_iTrainC);
			return;
		}
		closeMenu();
		if (cmd == 11 || cmd == 41 || cmd == 42)
		{
			m_iCmdNow = cmd;
			// These commands wait for the cursor to set a start or a first corner.
			m_iFY = -1;
		}
		else if (cmd == 12 && t == 4)
		{
			removeRail();
		}
		else if ((cmd == 13 && t == 4 && searchPointIndex() != -1) || (cmd == 33 && t == 5))
		{
			// Editing starts at the slot of the current time.
			m_iDiaPos = getDiaTime(0);
			m_iDiaPS = 1;
			m_iDiaPF = -1;
			if (cmd == 13)
			{
				m_bPointDia = 1;
				m_bPointCmd = 1;
				m_tuw.startCmd(m_iWndPointCmd);
			}
			else
			{
				m_bStationDia = 1;
				m_bStationCmd = 1;
				m_tuw.startCmd(m_iWndStationCmd);
			}
		}
		else if (cmd == 31 && t != 4 && t != 5)
		{
			// Build needs a cell that is neither rail nor station.
			if (constructStation() == -1)
			{
				putMsg("No free stations");
			}
		}
		else if (cmd == 32 && t == 5)
		{
			removeStation();
		}
		else if (cmd == 51)
		{
			saveGame(1, 0);
			putMsg("Saved");
		}
		else if (cmd == 52 && m_bLogin != 0)
		{
			saveGame(1, 1);
			putMsg("Saved to server");
		}
		else if (cmd == 52)
		{
			putMsg("Not logged in");
		}
		else
		{
			putMsg("Cannot do that here");
		}
	}

	/// <summary>
	/// The cursor on the map: laying rail from m_iFY/m_iFX (m_iCursor 0), a pending command on the
	/// cursor cell, or the train there or the command menu.
	/// </summary>
	public void checkMapKey()
	{
		var r = checkCursorKey();
		if (r == 1)
		{
			// The commands read the 2D cursor.
			to2D();
			m_bRepaint = 1;
		}
		// m_iCursor 0 means a rail start is set and the cursor picks its end. Confirm prices the
		// plan and asks Yes/No, while cancel drops the start.
		if (m_iCursor == 0)
		{
			if (r == 1)
			{
				putPlan();
				m_bYesNo = 1;
				readyYesNo();
				putMsg(new J_String("Cost " + m_sqwCost), 1000);
			}
			else if (r == -1)
			{
				m_iFY = -1;
				m_iCursor = 1;
				m_iCmdNow = 0;
			}
			return;
		}
		if (r == -1)
		{
			m_iFY = -1;
			m_iCmdNow = 0;
			m_bRepaint = 1;
		}
		if (r != 1)
		{
			return;
		}
		var t = getMapTyp(m_swa[6], m_swa[7]);
		// Rail may start on types 0 to 4, but not on sea, stations or buildings.
		if (m_iCmdNow == 11 && t >= 0 && t <= 4)
		{
			m_iFY = m_swa[6];
			m_iFX = m_swa[7];
			m_iCursor = 0;
		}
		else if ((m_iCmdNow == 41 || m_iCmdNow == 42) && m_iFY == -1)
		{
			m_iFY = m_swa[6];
			m_iFX = m_swa[7];
		}
		else if (m_iCmdNow == 41 || m_iCmdNow == 42)
		{
			selectRegion(m_iFY - m_swa[8], m_iFX - m_swa[9], m_swa[4], m_swa[5], (m_iCmdNow == 41) ? -1 : -2);
			m_bYesNo = 1;
			readyYesNo();
			putMsg(new J_String("Price " + m_sqwCost), 1000);
		}
		else if (m_iCmdNow == 61 && t == 4)
		{
			// A train is placed only on rail; the arrow starts from a direction taken from the
			// cell's rail bits.
			m_iArrow = getVector(getMapPrm(m_swa[6], m_swa[7]));
		}
		else if (m_iCmdNow == 11 || m_iCmdNow == 61)
		{
			putMsg("Cannot do that here");
		}
		else
		{
			// With no command pending, confirm follows the train on this cell, or opens the
			// command menu when there is none.
			m_iTrainNo = getMapTrain(m_swa[6], m_swa[7]);
			if (m_iTrainNo == -1)
			{
				m_bCmd = 1;
				m_tuw.startCmd(m_iWndCmd);
			}
		}
	}
}
