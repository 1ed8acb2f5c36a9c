using CoreJava;

internal partial class MainCanvas
{
	/// <summary>
	/// Fund window: funds m_la[1] and assets m_la[3].
	/// </summary>
	public void setFund()
	{
		m_tuw.setString(m_iWndFund, 0, new J_String("Funds " + m_la[1]));
		m_tuw.setString(m_iWndFund, 1, new J_String("Assets " + m_la[3]));
	}

	/// <summary>
	/// Date and time windows. On a new month this month's station passengers become last month's.
	/// </summary>
	public void putDT()
	{
		J_String a = null;
		getTimeString(ref a, m_la[0]);
		m_tuw.setString(m_iWndDate, 0, a);
		var min = (int)(m_la[0] % 86400000L / 60000L);
		m_tuw.setString(m_iWndTime, 0, new J_String((min / 60).ToString("00") + ":" + (min % 60).ToString("00")));
		var c = Calendar.getInstance();
		c.setTimeInMillis(m_la[0]);
		var month = c.get(1) * 12 + c.get(2);
		if (m_iBeforeMonth != 0 && m_iBeforeMonth != month)
		{
			for (var i = 0; i < 80; i++)
			{
				StationPLM[i] = StationPTM[i];
				StationPTM[i] = 0;
			}
		}
		m_iBeforeMonth = month;
	}

	/// <summary>
	/// "1970/04" from the year and the 0-based month.
	/// </summary>
	public void createTimeString(ref J_String a, int year, int month)
	{
		a = new J_String(year + "/" + (month + 1).ToString("00"));
	}

	/// <summary>
	/// One '*' per byte of the C string in a.
	/// </summary>
	public void toAsterString(ref J_String b, sbyte[] a)
	{
		b = new J_String(new string('*', m_strlen(a)));
	}

	/// <summary>
	/// 2D: every visible cell in its type's colour (off the map as sea), rails, station platforms,
	/// then the placed trains as boxes of their colour.
	/// </summary>
	public void putMap(Graphics g)
	{
		if (m_sba[6] != 0)
		{
			putMap3D();
			return;
		}
		var bs = m_iBlockSize;
		for (var r = 0; r * bs < getHeight(); r++)
		{
			for (var c = 0; c * bs < getWidth(); c++)
			{
				var y = r + m_swa[8];
				var x = c + m_swa[9];
				var typ = getMapTyp(y, x);
				var sy = getHeight() - (r + 1) * bs;
				m_tug.setColor(m_iaMapClr[typ + 1]);
				g.fillRect(c * bs, sy, bs, bs);
				if (typ == 4)
				{
					putRail(r, c, getMapPrm(y, x), 16777215);
				}
				if (typ == 5)
				{
					m_tug.setColor(6710886);
					g.fillRect(c * bs + 1, sy + bs / 3, bs - 2, bs / 3);
				}
			}
		}
		for (var i = 0; i < 40; i++)
		{
			if (TrainY[i] < 0)
			{
				continue;
			}
			m_tug.setColor(TrainClr[i]);
			g.fillRect((TrainX[i] - m_swa[9]) * bs + bs / 4, getHeight() - (TrainY[i] - m_swa[8] + 1) * bs + bs / 4, bs / 2, bs / 2);
		}
	}

	/// <summary>
	/// 2D only: the cursor cell's outline; while buying or selling land with a corner set, the
	/// region's outline and its price under the date.
	/// </summary>
	public void putCursor(Graphics g)
	{
		if (m_sba[6] != 0)
		{
			return;
		}
		if (m_iFY != -1 && (m_iCmdNow == 41 || m_iCmdNow == 42))
		{
			selectRegion(m_iFY - m_swa[8], m_iFX - m_swa[9], m_swa[4], m_swa[5], (m_iCmdNow == 41) ? -1 : -2);
			m_tug.setColor(16777215);
			m_tug.m_g.lj(new J_String("Price " + m_sqwCost), 0, m_fontM.getHeight() + m_tug.m_iAscent);
		}
		m_tug.setColor(16711680);
		g.drawRect(m_swa[5] * m_iBlockSize, getHeight() - (m_swa[4] + 1) * m_iBlockSize, m_iBlockSize, m_iBlockSize);
	}

	/// <summary>
	/// Train list rows for slots m_iTrainS..+7: free, not placed, or the passengers on board.
	/// </summary>
	public void putTrainList()
	{
		for (var i = 0; i < 8; i++)
		{
			var n = m_iTrainS + i;
			var s = (n + 1).ToString().PadLeft(2) + " ";
			if (TrainY[n] == -2)
			{
				s += "----";
			}
			else
			{
				s += "Type " + TrainTyp[n] + " " + ((TrainY[n] == -1) ? "not placed" : (getTrainP(n) + " pass."));
			}
			m_tuw.setString(m_iWndTrainList, i, new J_String(s));
		}
	}

	/// <summary>
	/// Train m_iTrainNo: number and type, passengers, running or stopped.
	/// </summary>
	public void putTrainState()
	{
		m_tuw.setString(m_iWndTrainState, 0, new J_String("Train " + (m_iTrainNo + 1) + " Type " + TrainTyp[m_iTrainNo]));
		m_tuw.setString(m_iWndTrainState, 1, new J_String("Passengers " + getTrainP(m_iTrainNo)));
		m_tuw.setString(m_iWndTrainState, 2, new J_String((TrainSP[m_iTrainNo] < 0) ? "Stopped" : "Running"));
	}

	/// <summary>
	/// Station under the cursor: passengers this and last month, home and office demand.
	/// </summary>
	public void putStationState()
	{
		var n = searchStationIndex();
		m_tuw.setString(m_iWndStationState, 0, new J_String("This month " + StationPTM[n]));
		m_tuw.setString(m_iWndStationState, 1, new J_String("Last month " + StationPLM[n]));
		m_tuw.setString(m_iWndStationState, 2, new J_String("Home demand " + StationPDH[n]));
		m_tuw.setString(m_iWndStationState, 3, new J_String("Office demand " + StationPDO[n]));
	}

	/// <summary>
	/// Type and price, R G B with '>' before the channel being changed, and a sample of the colour.
	/// </summary>
	public void putBuyTrain()
	{
		var c = BuyTrainClr[m_iBuyTrain];
		m_tuw.setString(m_iWndBuyTrain, 0, new J_String("Type " + m_iBuyTrain + " Price " + (m_iBuyTrain + 2) * 10000));
		var a = new int[] { getClrR(c), getClrG(c), getClrB(c) };
		var s = "";
		for (var i = 0; i < 3; i++)
		{
			s += ((m_iBuyTrainClr == i + 1) ? ">" : " ") + "RGB"[i] + " " + a[i] + " ";
		}
		m_tuw.setString(m_iWndBuyTrain, 1, new J_String(s));
		m_tuw.setTextBC(m_iWndBuyTrain, 2, c);
	}

	/// <summary>
	/// The 48 slots of d from o as bars in putDiaGraduation's grid, slot m_iDiaPos framed and its
	/// time in the time window.
	/// </summary>
	public void putDiaData(sbyte[] d, int o)
	{
		var top = m_tuw.m_iaY[m_iWndDia] + m_iDiaSize * 7;
		var left = m_tuw.m_iaX[m_iWndDia] + m_iDiaSize * 4;
		m_tug.setColor(16776960);
		for (var j = 0; j < 48; j++)
		{
			m_tug.m_g.fillRect(left + j * m_iDiaSize, top + (5 - d[o + j]) * m_iDiaSize, m_iDiaSize - 1, d[o + j] * m_iDiaSize);
		}
		m_tug.setColor(16711680);
		m_tug.m_g.drawRect(left + m_iDiaPos * m_iDiaSize, top, m_iDiaSize, m_iDiaSize * 5);
		m_tuw.setString(m_iWndDiaTime, 0, new J_String((m_iDiaPos / 2).ToString("00") + ":" + (m_iDiaPos % 2 * 30).ToString("00")));
		m_tuw.put(m_iWndDiaTime);
	}

	/// <summary>
	/// Result window; m_la[4] = the server ranking's 10th total (0 with fewer). A total above it
	/// readies Yes/No for the ranking entry.
	/// </summary>
	public void drawRank()
	{
		var names = new J_String[10];
		var totals = new long[10];
		m_la[4] = (GameServer.getRanking(names, totals) < 10) ? 0L : totals[9];
		var total = m_la[1] + m_la[3];
		m_tuw.setString(m_iWndRank, 1, new J_String("Funds " + m_la[1]));
		m_tuw.setString(m_iWndRank, 2, new J_String("Assets " + m_la[3]));
		m_tuw.setString(m_iWndRank, 3, new J_String("Total " + total));
		m_tuw.setString(m_iWndRank, 4, new J_String("10th place " + m_la[4]));
		if (m_la[4] < total)
		{
			readyYesNo();
		}
	}
}
