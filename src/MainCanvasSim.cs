using CoreJava;

internal partial class MainCanvas
{
	public GLContext m_gl;

	/// <summary>
	/// Runs the trains through ms, one train event at a time. Returns the time advanced, which is
	/// less than ms once more than half a 100 ms frame of real time has passed since t.
	/// </summary>
	public int advanceTrain(int ms, uint t)
	{
		var num = 0;
		while (num < ms)
		{
			var num2 = advanceTrain_nextCount();
			if (num2 > ms - num)
			{
				num2 = ms - num;
			}
			num += num2;
			for (var i = 0; i < 40; i++)
			{
				if (TrainY[i] < 0)
				{
					continue;
				}
				// A negative TrainSP is a stop counting down; the train departs at 0.
				if (TrainSP[i] < 0)
				{
					TrainSP[i] += num2;
					continue;
				}
				TrainC[i] += num2;
				if (TrainC[i] >= advanceTrain_timeRequired(TrainV[i], TrainTyp[i] + 3))
				{
					TrainC[i] = 0;
					advanceTrain_move(i, num);
				}
			}
			if (Module1.timeGetTime() - t > 50)
			{
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// Moves train n one cell, ms into the frame. A train that cannot enter the next cell, or finds
	/// no exit on it, turns back. A point entered from its trunk sends it straight on (bit 0) or
	/// into the branch (bit 1). It stops at a station beside the new cell when the timetable says so.
	/// </summary>
	public void advanceTrain_move(int n, int ms)
	{
		var v = (int)TrainV[n];
		var num = v + 4 & 7;
		var y = TrainY[n] + getVY(v);
		var x = TrainX[n] + getVX(v);
		var mapPrm = getMapPrm(y, x);
		if (getMapTyp(y, x) != 4 || (mapPrm & 1 << num) == 0)
		{
			TrainV[n] = (sbyte)num;
			return;
		}
		TrainY[n] = (sbyte)y;
		TrainX[n] = (sbyte)x;
		var num2 = -1;
		var num3 = -1;
		for (var i = 0; i < 8; i++)
		{
			if (i == num || (mapPrm & 1 << i) == 0 || diffVector(i, v) > 1)
			{
				continue;
			}
			if (num2 == -1)
			{
				num2 = i;
			}
			else
			{
				num3 = i;
			}
		}
		if (num2 == -1)
		{
			v = num;
		}
		else if (num3 == -1)
		{
			v = num2;
		}
		else if (toBitFromASB(PointDD, searchPointIndex(y, x) * 48 + getDiaTime(ms)) == 1)
		{
			v = (num2 == v) ? num3 : num2;
		}
		TrainV[n] = (sbyte)v;
		var num4 = searchStopStation(n);
		if (num4 != -1 && StationDD[num4 * 48 + getDiaTime(ms)] > 0)
		{
			var num5 = StationDD[num4 * 48 + getDiaTime(ms)] * 60000;
			trainGetOff(n, num4);
			takeTrain(n, num5);
			TrainSP[n] = -num5;
		}
	}

	/// <summary>
	/// Sixteenths of passengers of kind pt (0 homes, 1 offices) that the building at (y, x) in
	/// ring l sends during a stop of sms ms. The other family sends a sixteenth as many. The
	/// building's prm rises with what it sent, so it sends fewer until renewPassenger lowers it.
	/// </summary>
	public int takeTrain_main(int y, int x, int l, int sms, int pt)
	{
		var b = getMapTyp(y, x);
		var num = -1;
		var num2 = 0;
		if (b >= 6 && b <= 12)
		{
			num = 0;
			num2 = b - 6;
		}
		if (b >= 13 && b <= 19)
		{
			num = 1;
			num2 = b - 13;
		}
		var mapPrm = getMapPrm(y, x);
		if (num == -1 || mapPrm >= 100)
		{
			return 0;
		}
		var num3 = (100 - mapPrm) * pow_2(num2);
		num3 = num3 * (16 - l) / 16;
		num3 = num3 * sms / 60000;
		if (num != pt)
		{
			num3 /= 16;
		}
		addMapPrm(y, x, num3 / pow_2(num2) / 16);
		return num3;
	}

	/// <summary>
	/// The straight rail from (m_iFY, m_iFX) in direction d, as many steps as the cursor cell is
	/// away, up to the first link a cell cannot take. m_sqwCost is its price. bBuild == 0 draws
	/// it in grey; otherwise it is laid and the start moves to its end.
	/// </summary>
	public void extendRail(int d, int bBuild)
	{
		var num = abs(m_swa[4] + m_swa[8] - m_iFY);
		var num2 = abs(m_swa[5] + m_swa[9] - m_iFX);
		if (num < num2)
		{
			num = num2;
		}
		var y = m_iFY;
		var x = m_iFX;
		var b = 0;
		m_sqwCost = 0L;
		for (var i = 0; i < num; i++)
		{
			var num3 = y + getVY(d);
			var num4 = x + getVX(d);
			if (extendRail_check(y, x, b | 1 << d) == 0 || extendRail_check(num3, num4, 1 << (d + 4 & 7)) == 0)
			{
				break;
			}
			extendRail_main(y, x, b | 1 << d, bBuild);
			y = num3;
			x = num4;
			b = 1 << (d + 4 & 7);
		}
		if (b != 0)
		{
			extendRail_main(y, x, b, bBuild);
		}
		if (bBuild != 0)
		{
			m_iFY = y;
			m_iFX = x;
		}
	}

	/// <summary>
	/// 1 when cell (y, x) can take the rail bits b besides its own: not off the map, a station or
	/// a building; two bits at most 45 degrees from straight; three only as a point with a free slot.
	/// </summary>
	public int extendRail_check(int y, int x, int b)
	{
		var mapTyp = getMapTyp(y, x);
		var num = (mapTyp == 4) ? (getMapPrm(y, x) & 255) : 0;
		var num2 = num | b;
		var num3 = countBitByte(num2);
		if (mapTyp == -1 || mapTyp >= 5 || num3 >= 4)
		{
			return 0;
		}
		if (num3 == 2 && getVectorDiffFromD(num2 & -num2, num2 - (num2 & -num2)) < 3)
		{
			return 0;
		}
		if (num3 == 3 && (checkAddPoint(num, num2 - num) == -1 || addPoint(y, x, 0) == -1))
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Prices the rail bits b on cell (y, x): 1000 for a cell not yet rail, plus its land value
	/// when not owned. bBuild == 0 draws them; otherwise they are laid, the land joins the assets
	/// and a third bit claims a point.
	/// </summary>
	public void extendRail_main(int y, int x, int b, int bBuild)
	{
		var mapTyp = getMapTyp(y, x);
		var num = (mapTyp == 4) ? (getMapPrm(y, x) & 255) : 0;
		if (mapTyp != 4)
		{
			var num2 = (mapTyp != 0) ? getLandValue(y, x) : 0;
			m_sqwCost += 1000 + num2;
			if (bBuild != 0)
			{
				m_la[3] += num2;
			}
		}
		if (bBuild == 0)
		{
			putRail(y - m_swa[8], x - m_swa[9], b, 8421504);
			return;
		}
		setMapTyp(y, x, 4, num | b);
		if (countBitByte(num) < 3 && countBitByte(num | b) == 3)
		{
			addPoint(y, x, 1);
		}
	}

	public void setMapTyp3D(int y, int x)
	{
		m_praGround[y / 8 * 8 + x / 8].getColorArray()[y % 8 * 8 + x % 8] = m_iaMapClr[getMapTyp(y, x) + 1];
	}

	/// <summary>
	/// Fresh presses on the game screen: * 2D/3D, Soft2 fund window, 1/3 zoom, 7/9 speed, 5 pause.
	/// </summary>
	public void checkFunctionKey()
	{
		if (m_sbaKey[6] == 1)
		{
			if (m_sba[6] == 0)
			{
				m_sba[6] = 1;
				m_swa[2] = (short)(m_swa[6] * 16 + 8);
				m_swa[3] = (short)(m_swa[7] * 16 + 8);
			}
			else
			{
				to2D();
			}
			m_bRepaint = 1;
		}
		if (m_sbaKey[8] == 1)
		{
			m_sba[5] ^= 1;
			m_bRepaint = 1;
		}
		if (m_sbaKey[10] == 1 && renewBlockSize(-1) == 1)
		{
			m_bRepaint = 1;
		}
		if (m_sbaKey[12] == 1 && renewBlockSize(1) == 1)
		{
			m_bRepaint = 1;
		}
		if (m_sbaKey[16] == 1 && m_sba[4] > 0)
		{
			m_sba[4]--;
			m_bRepaint = 1;
		}
		if (m_sbaKey[18] == 1 && m_sba[4] < 64)
		{
			m_sba[4]++;
			m_bRepaint = 1;
		}
		if (m_sbaKey[14] == 1)
		{
			m_sba[3] ^= 1;
			m_bRepaint = 1;
		}
	}

	/// <summary>
	/// Writes the whole game to save&lt;n&gt;.dat in the current directory, or to the server under
	/// LoginID when bNet != 0.
	/// </summary>
	public void saveGame(int n, int bNet)
	{
		var ms = new System.IO.MemoryStream();
		var dos = new DataOutputStream(ms);
		writeDOS(dos, m_sba);
		writeDOS(dos, m_swa);
		writeDOS(dos, m_la);
		dos.writeInt(RND_type);
		dos.writeInt(RND_count);
		writeDOS(dos, m_sbaMapTyp);
		writeDOS(dos, m_sbaMapPrm);
		writeDOS(dos, m_sbaMapPr2);
		writeDOS(dos, m_sbaMapVal);
		writeDOS(dos, PointDD);
		writeDOS(dos, PointY);
		writeDOS(dos, PointX);
		writeDOS(dos, RndMap);
		writeDOS(dos, StationDD);
		writeDOS(dos, StationY);
		writeDOS(dos, StationX);
		writeDOS(dos, StationPDH);
		writeDOS(dos, StationPDO);
		writeDOS(dos, StationPLM);
		writeDOS(dos, StationPTM);
		writeDOS(dos, TrainY);
		writeDOS(dos, TrainX);
		writeDOS(dos, TrainV);
		writeDOS(dos, TrainC);
		writeDOS(dos, TrainaSS);
		writeDOS(dos, TrainaPaH);
		writeDOS(dos, TrainaPaO);
		writeDOS(dos, TrainSP);
		writeDOS(dos, TrainTyp);
		writeDOS(dos, TrainClr);
		writeDOS(dos, BuyTrainClr);
		if (bNet != 0)
		{
			GameServer.save(new J_String(LoginID), ms.ToArray());
		}
		else
		{
			System.IO.File.WriteAllBytes("save" + n + ".dat", ms.ToArray());
		}
		dos.close();
	}

	/// <summary>
	/// Reads what saveGame wrote and recolours the 3D ground. Returns 1, or 0 when there is no save.
	/// </summary>
	public int loadGame(int n, int bNet)
	{
		var path = "save" + n + ".dat";
		var array = (bNet != 0) ? GameServer.load(new J_String(LoginID)) : (System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null);
		if (array == null)
		{
			return 0;
		}
		var dis = new DataInputStream(new System.IO.MemoryStream(array));
		dis.readFully(m_sba);
		readDIS(dis, m_swa);
		readDIS(dis, m_la);
		RND_type = dis.readInt();
		RND_count = dis.readInt();
		dis.readFully(m_sbaMapTyp);
		dis.readFully(m_sbaMapPrm);
		dis.readFully(m_sbaMapPr2);
		dis.readFully(m_sbaMapVal);
		dis.readFully(PointDD);
		dis.readFully(PointY);
		dis.readFully(PointX);
		readDIS(dis, RndMap);
		dis.readFully(StationDD);
		dis.readFully(StationY);
		dis.readFully(StationX);
		readDIS(dis, StationPDH);
		readDIS(dis, StationPDO);
		readDIS(dis, StationPLM);
		readDIS(dis, StationPTM);
		dis.readFully(TrainY);
		dis.readFully(TrainX);
		dis.readFully(TrainV);
		readDIS(dis, TrainC);
		dis.readFully(TrainaSS);
		readDIS(dis, TrainaPaH);
		readDIS(dis, TrainaPaO);
		readDIS(dis, TrainSP);
		dis.readFully(TrainTyp);
		readDIS(dis, TrainClr);
		readDIS(dis, BuyTrainClr);
		dis.close();
		for (var i = 0; i < 64; i++)
		{
			for (var j = 0; j < 64; j++)
			{
				setMapTyp3D(i, j);
			}
		}
		return 1;
	}
}
