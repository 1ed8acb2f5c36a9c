using CoreJava;

internal partial class MainCanvas
{
	/// <summary>
	/// One frame: keys, the text typed in the input dialog, the current state's keys, the clock and
	/// the end of the game, then paint.
	/// </summary>
	public void run()
	{
		m_scanKey();
		if (m_b2IME != 0)
		{
			// No key is handled while the typed text is handed over.
			if (m_b2IME == 3)
			{
				if (m_iState == 4)
				{
					setSByteA(m_iYesNoY == -2 ? LoginID : LoginPass, m_sIME);
				}
				else
				{
					m_sNickName = new J_String(m_sIME);
					m_tuw.setString(m_iWndEntryMain, 1, m_sNickName);
				}
			}
			m_b2IME -= 1;
			if (m_b2IME == 0)
			{
				m_bRepaint = 1;
			}
		}
		else
		{
			checkStateKey();
		}
		var end = m_la[0] == 323395200000L;
		nextFrame((m_iState == 10 && !end) ? pow_2_8(m_sba[4]) * 100 : 0);
		if (m_iState == 10 && m_la[0] == 323395200000L && m_sba[2] == 0)
		{
			saveGame(1, 0);
			drawRank();
			m_iState = 11;
			m_bRepaint = 1;
		}
		paint(getGraphics());
	}

	/// <summary>
	/// Readies the Yes/No window with "Yes" highlighted.
	/// </summary>
	public void readyYesNo()
	{
		m_iYesNoPos = 0;
		m_iYesNoY = 0;
		m_tuw.swapTextColor(m_iWndYesNo, 0);
	}

	public byte anyKey()
	{
		for (var i = 0; i < 19; i++)
		{
			if (m_sbaKey[i] == 1)
			{
				return 1;
			}
		}
		return 0;
	}

	public void putMsg(string s)
	{
		putMsg(new J_String(s), 20);
	}

	/// <summary>
	/// Ends the game: it is saved as finished and the title comes back.
	/// </summary>
	public void finishGame()
	{
		m_sba[2] = 1;
		saveGame(1, 0);
		m_iState = 2;
		m_tuw.startCmd(m_iWndTitleMenu);
		m_bRepaint = 1;
	}

	/// <summary>
	/// Keys of the title, login and ranking screens; state 10 is the game.
	/// </summary>
	public void checkStateKey()
	{
		var r = 0;
		switch (m_iState)
		{
			case 2:
				r = checkWndKey(m_iWndTitleMenu);
				if (r > 0)
				{
					m_tuw.endCmd(m_iWndTitleMenu);
					if (r == 3)
					{
						m_iState = 3;
						m_tuw.startCmd(m_iWndTitleSonotaA);
					}
					else
					{
						m_iState = 9;
					}
				}
				break;
			case 3:
				r = checkWndKey(m_iWndTitleSonotaA);
				if (r != 0)
				{
					m_tuw.endCmd(m_iWndTitleSonotaA);
					if (r == 1)
					{
						m_iState = 4;
						readyYesNo();
					}
					else
					{
						m_iState = 2;
						m_tuw.startCmd(m_iWndTitleMenu);
					}
				}
				break;
			case 4:
				r = checkYesNoKey(m_iWndTitleLogin, 0);
				if (r > 0 && m_iYesNoY < 0)
				{
					imeOn(new J_String(m_iYesNoY == -2 ? LoginID : LoginPass));
				}
				else if (r == 1)
				{
					m_iCmdNow = 71;
					putMsg(new J_String("Connecting..."), 0);
					m_iState = 7;
				}
				else if (r != 0)
				{
					m_iState = 3;
					m_tuw.startCmd(m_iWndTitleSonotaA);
				}
				break;
			case 5:
				if (anyKey() != 0)
				{
					m_iMsgWait = 0;
					m_iState = 4;
					readyYesNo();
				}
				break;
			case 6:
				r = checkWndKey(m_iWndTitleSonotaB);
				if (r != 0)
				{
					m_tuw.endCmd(m_iWndTitleSonotaB);
					if (r == 1)
					{
						m_iState = 9;
					}
					else
					{
						m_iState = 2;
						m_tuw.startCmd(m_iWndTitleMenu);
					}
				}
				break;
			case 7:
				connect();
				break;
			case 8:
				if (anyKey() != 0)
				{
					m_iState = 13;
				}
				break;
			case 9:
				// The title's "Others" row means the game comes from the server.
				startGame(m_tuw.m_ia2Pos[m_iWndTitleMenu] == 2 ? 1 : 0);
				break;
			case 10:
				checkGameKey();
				break;
			case 11:
				if (m_la[4] < m_la[1] + m_la[3])
				{
					r = checkYesNoKey(0, 0);
					if (r == 1)
					{
						m_iState = 12;
						m_tuw.setString(m_iWndEntryMain, 1, m_sNickName);
						m_tuw.setString(m_iWndEntryMain, 2, new J_String("Total " + (m_la[1] + m_la[3])));
						m_tuw.startCmd(m_iWndEntryCmd);
					}
					else if (r != 0)
					{
						m_iState = 13;
					}
				}
				else if (anyKey() != 0)
				{
					finishGame();
				}
				break;
			case 12:
				r = checkWndKey(m_iWndEntryCmd);
				if (r == 1)
				{
					imeOn(m_sNickName);
				}
				else if (r != 0)
				{
					m_tuw.endCmd(m_iWndEntryCmd);
					if (r == 2)
					{
						m_iCmdNow = 72;
						putMsg(new J_String("Sending..."), 0);
						m_iState = 7;
					}
					else
					{
						m_iState = 13;
					}
				}
				break;
			case 13:
			case 14:
				if (anyKey() != 0)
				{
					finishGame();
				}
				break;
		}
	}

	/// <summary>
	/// The server call pending in m_iCmdNow, a frame after "Connecting..." was shown: 71 login, 72
	/// ranking entry.
	/// </summary>
	public void connect()
	{
		if (m_iCmdNow == 71)
		{
			if (GameServer.login(new J_String(LoginID), new J_String(LoginPass)) != 0)
			{
				m_bLogin = 1;
				m_iState = 6;
				m_tuw.startCmd(m_iWndTitleSonotaB);
			}
			else
			{
				m_iState = 5;
				putMsg("Login failed");
			}
			return;
		}
		var total = m_la[1] + m_la[3];
		var place = GameServer.entry(m_sNickName, total);
		if (place == 0)
		{
			m_iState = 8;
			putMsg("Could not send");
			return;
		}
		var names = new J_String[10];
		var totals = new long[10];
		var n = GameServer.getRanking(names, totals);
		for (var i = 0; i < 10; i++)
		{
			m_tuw.setString(m_iWndRankResultMain, i + 1, new J_String(i < n ? (i + 1) + " " + totals[i] + " " + names[i] : ""));
		}
		m_tuw.setString(m_iWndRankResultMain, 11, new J_String("Your place " + place + ": " + total));
		m_iState = 14;
	}
}
