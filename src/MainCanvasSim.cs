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
		var done = 0;
		while (done < ms)
		{
			var step = advanceTrain_nextCount();
			if (step > ms - done)
			{
				step = ms - done;
			}
			done += step;
			for (var i = 0; i < 40; i++)
			{
				if (TrainY[i] < 0)
				{
					continue;
				}
				// A negative TrainSP is a stop counting down; the train departs at 0.
				if (TrainSP[i] < 0)
				{
					TrainSP[i] += step;
					continue;
				}
				TrainC[i] += step;
				if (TrainC[i] >= advanceTrain_timeRequired(TrainV[i], TrainTyp[i] + 3))
				{
					TrainC[i] = 0;
					advanceTrain_move(i, done);
				}
			}
			if (Module1.timeGetTime() - t > 50)
			{
				break;
			}
		}
		return done;
	}

	/// <summary>
	/// Moves train n one cell, ms into the frame. A train that cannot enter the next cell, or finds
	/// no exit on it, turns back. A point entered from its trunk sends it straight on (bit 0) or
	/// into the branch (bit 1). It stops at a station beside the new cell when the timetable says so.
	/// </summary>
	public void advanceTrain_move(int n, int ms)
	{
		int v = TrainV[n];
		var back = v + 4 & 7;
		var y = TrainY[n] + getVY(v);
		var x = TrainX[n] + getVX(v);
		var mapPrm = getMapPrm(y, x);
		if (getMapTyp(y, x) != 4 || (mapPrm & 1 << back) == 0)
		{
			TrainV[n] = (sbyte)back;
			return;
		}
		TrainY[n] = (sbyte)y;
		TrainX[n] = (sbyte)x;
		var exit1 = -1;
		var exit2 = -1;
		for (var i = 0; i < 8; i++)
		{
			if (i == back || (mapPrm & 1 << i) == 0 || diffVector(i, v) > 1)
			{
				continue;
			}
			if (exit1 == -1)
			{
				exit1 = i;
			}
			else
			{
				exit2 = i;
			}
		}
		if (exit1 == -1)
		{
			v = back;
		}
		else if (exit2 == -1)
		{
			v = exit1;
		}
		else if (toBitFromASB(PointDD, searchPointIndex(y, x) * 48 + getDiaTime(ms)) == 1)
		{
			v = (exit1 == v) ? exit2 : exit1;
		}
		TrainV[n] = (sbyte)v;
		var st = searchStopStation(n);
		if (st != -1 && StationDD[st * 48 + getDiaTime(ms)] > 0)
		{
			var stop = StationDD[st * 48 + getDiaTime(ms)] * 60000;
			trainGetOff(n, st);
			takeTrain(n, stop);
			TrainSP[n] = -stop;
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
		var family = -1;
		var level = 0;
		if (b >= 6 && b <= 12)
		{
			family = 0;
			level = b - 6;
		}
		if (b >= 13 && b <= 19)
		{
			family = 1;
			level = b - 13;
		}
		var mapPrm = getMapPrm(y, x);
		if (family == -1 || mapPrm >= 100)
		{
			return 0;
		}
		var share = (100 - mapPrm) * pow_2(level);
		share = share * (16 - l) / 16;
		share = share * sms / 60000;
		if (family != pt)
		{
			share /= 16;
		}
		addMapPrm(y, x, share / pow_2(level) / 16);
		return share;
	}

	/// <summary>
	/// The straight rail from (m_iFY, m_iFX) in direction d, as many steps as the cursor cell is
	/// away, up to the first link a cell cannot take. m_sqwCost is its price. bBuild == 0 draws
	/// it in grey; otherwise it is laid and the start moves to its end.
	/// </summary>
	public void extendRail(int d, int bBuild)
	{
		var steps = abs(m_swa[4] + m_swa[8] - m_iFY);
		var dx = abs(m_swa[5] + m_swa[9] - m_iFX);
		if (steps < dx)
		{
			steps = dx;
		}
		var y = m_iFY;
		var x = m_iFX;
		var b = 0;
		m_sqwCost = 0L;
		for (var i = 0; i < steps; i++)
		{
			var ny = y + getVY(d);
			var nx = x + getVX(d);
			if (extendRail_check(y, x, b | 1 << d) == 0 || extendRail_check(ny, nx, 1 << (d + 4 & 7)) == 0)
			{
				break;
			}
			extendRail_main(y, x, b | 1 << d, bBuild);
			y = ny;
			x = nx;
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
		var bits = (mapTyp == 4) ? (getMapPrm(y, x) & 255) : 0;
		var mask = bits | b;
		var count = countBitByte(mask);
		if (mapTyp == -1 || mapTyp >= 5 || count >= 4)
		{
			return 0;
		}
		if (count == 2 && getVectorDiffFromD(mask & -mask, mask - (mask & -mask)) < 3)
		{
			return 0;
		}
		if (count == 3 && (checkAddPoint(bits, mask - bits) == -1 || addPoint(y, x, 0) == -1))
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
		var bits = (mapTyp == 4) ? (getMapPrm(y, x) & 255) : 0;
		if (mapTyp != 4)
		{
			var value = (mapTyp != 0) ? getLandValue(y, x) : 0;
			m_sqwCost += 1000 + value;
			if (bBuild != 0)
			{
				m_la[3] += value;
			}
		}
		if (bBuild == 0)
		{
			putRail(y - m_swa[8], x - m_swa[9], b, 8421504);
			return;
		}
		setMapTyp(y, x, 4, bits | b);
		if (countBitByte(bits) < 3 && countBitByte(bits | b) == 3)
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
