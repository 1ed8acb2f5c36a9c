/*
 * Runs a tile-based rail simulation on a 64 by 64 map, with input handling, drawing and hourly
 * growth of the map. m_scanKey turns the keypad state into per-key counters in m_sbaKey. The
 * check*Key methods read those counters to move cursors and selections, and return 1, -1 or 0 for
 * confirm, cancel or no decision. nextFrame advances the millisecond clock m_la[0] in steps of at
 * most an hour, calling renewPassenger and develop at each hour boundary and advanceTrain for
 * every step. Map state lives in four parallel 4096-cell arrays indexed y*64+x, read through
 * bounds-checked getters that return -1 off the map. Money moves through addFund into m_la[1],
 * while purchases also add to the running total m_la[3]; paint picks what to draw from m_iState.
 */
using CoreJava;

internal partial class MainCanvas : Canvas
{
	/// <summary>
	/// Copies the native string into the shared static m_sIME. While m_b2IME is nonzero, paint
	/// draws nothing at all.
	/// </summary>
	public override unsafe void processIMEEvent(sbyte* s)
	{
		m_sIME.op_Assign(s);
		m_b2IME = 3;
	}

	/// <summary>
	/// Fills the 19 masks that m_scanKey tests, one per key counter. Entry 5 is the union of the
	/// bits of entries 7 and 9, so it reads as held whenever either of those is held.
	/// </summary>
	public void initKey()
	{
		m_iaKA[0] = 131072;
		m_iaKA[1] = 524288;
		m_iaKA[2] = 65536;
		m_iaKA[3] = 262144;
		m_iaKA[4] = 1048576;
		m_iaKA[5] = 2097153;
		m_iaKA[6] = 1024;
		m_iaKA[7] = 2097152;
		m_iaKA[8] = 4194304;
		m_iaKA[9] = 1;
		m_iaKA[10] = 2;
		m_iaKA[11] = 4;
		m_iaKA[12] = 8;
		m_iaKA[13] = 16;
		m_iaKA[14] = 32;
		m_iaKA[15] = 64;
		m_iaKA[16] = 128;
		m_iaKA[17] = 256;
		m_iaKA[18] = 512;
	}

	public void initFont()
	{
		// The shorter screen side is cached in DJFont.m_iScr, so the three fonts are fetched again
		// only when that side changes.
		var side = (getHeight() < getWidth()) ? getHeight() : getWidth();
		if (DJFont.m_iScr != side)
		{
			DJFont.m_iScr = side;
			m_fontM = DJFont.getFont(3);
			m_fontS = DJFont.getFont(2);
			m_fontT = DJFont.getFont(1);
		}
	}

	/// <summary>
	/// Each counter is positive while its key is held and counts up from 1 to 127. While the key is
	/// released it is zero or negative and counts down from 0 to -128. A value of 1 therefore marks
	/// the first scan of a press. Callers test "&gt; 10 and odd" for auto-repeat, which fires on
	/// held scans 11, 13, 15 and so on.
	/// </summary>
	public void m_scanKey()
	{
		var keypadState = getKeypadState();
		for (int i = 0; i < 19; i++)
		{
			if ((keypadState & m_iaKA[i]) == 0)
			{
				// Stops at -128 so the sbyte does not wrap to positive.
				if (m_sbaKey[i] != -128)
				{
					m_sbaKey[i] -= 1;
				}
				// A key released after a long hold goes to 0 at once instead of counting down from
				// its held value.
				if (m_sbaKey[i] > 0)
				{
					m_sbaKey[i] = 0;
				}
			}
			else
			{
				// Stops at 127 so the sbyte does not wrap to negative.
				if (m_sbaKey[i] != 127)
				{
					m_sbaKey[i] += 1;
				}
				// A fresh press lands on exactly 1, whatever negative count the release had
				// reached.
				if (m_sbaKey[i] < 1)
				{
					m_sbaKey[i] = 1;
				}
			}
		}
	}

	/// <summary>
	/// Returns the index of the first zero byte, or the array length when there is none.
	/// </summary>
	public int m_strlen(sbyte[] a)
	{
		int i = 0;
		while (i < a.Length)
		{
			if (a[i] == 0)
			{
				return i;
			}
			i++;
		}
		return i;
	}

	/// <summary>
	/// Gives a deterministic value in 0..n-1 for n &gt; 0. RND_count cycles through 1..2047 and
	/// increments after each call. Each time it wraps, RND_type steps on within 1..1048575, so the
	/// whole sequence depends only on these two fields.
	/// </summary>
	public int RND_get(int n)
	{
		// Also catches the zeroed fields of a new instance: the first call sets count to 1 and
		// type to 1.
		if (RND_count < 1 || RND_count > 2047)
		{
			RND_count = 1;
			RND_type++;
		}
		if (RND_type < 1 || RND_type > 1048575)
		{
			RND_type = 1;
		}
		return (1561650090 - RND_type) / RND_count++ % n;
	}

	public int abs(int n)
	{
		return (n > 0) ? n : -n;
	}

	/// <summary>
	/// Counts the decimal digits of |n|, with 0 giving 1 and anything from 10^11 upwards giving 12.
	/// For example, -12345 gives 5.
	/// </summary>
	public int getKeta(long n)
	{
		if (n < 0L)
		{
			n = -n;
		}
		int result;
		if (n < 10L)
		{
			result = 1;
		}
		else if (n < 100L)
		{
			result = 2;
		}
		else if (n < 1000L)
		{
			result = 3;
		}
		else if (n < 10000L)
		{
			result = 4;
		}
		else if (n < 100000L)
		{
			result = 5;
		}
		else if (n < 1000000L)
		{
			result = 6;
		}
		else if (n < 10000000L)
		{
			result = 7;
		}
		else if (n < 100000000L)
		{
			result = 8;
		}
		else if (n < 1000000000L)
		{
			result = 9;
		}
		else if (n < 10000000000L)
		{
			result = 10;
		}
		else if (n < 100000000000L)
		{
			result = 11;
		}
		else
		{
			result = 12;
		}
		return result;
	}

	public int getKeta(int n)
	{
		// Widening to long before negating keeps -int.MinValue from overflowing.
		return getKeta((long)n);
	}

	public int getSign(int n)
	{
		// Gives -1, 0 or 1. selectRegion uses it to step one cell toward the far corner.
		return (n <= 0) ? ((n < 0) ? -1 : 0) : 1;
	}

	/// <summary>
	/// Counts set bits in the low 8 bits only. For rail direction masks, one bit is drawn as a dead
	/// end by putRail and three bits are a point, as removeRail treats them.
	/// </summary>
	public int countBitByte(int a)
	{
		var num = 0;
		if ((a & 1) == 1)
		{
			num++;
		}
		if ((a & 2) == 2)
		{
			num++;
		}
		if ((a & 4) == 4)
		{
			num++;
		}
		if ((a & 8) == 8)
		{
			num++;
		}
		if ((a & 16) == 16)
		{
			num++;
		}
		if ((a & 32) == 32)
		{
			num++;
		}
		if ((a & 64) == 64)
		{
			num++;
		}
		if ((a & 128) == 128)
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Counts the hex digits of |n|, capped at 8. For example, 255 gives 2 and 256 gives 3.
	/// </summary>
	public int getKetaHex(long n)
	{
		if (n < 0L)
		{
			n = -n;
		}
		int result;
		if (n < 16L)
		{
			result = 1;
		}
		else if (n < 256L)
		{
			result = 2;
		}
		else if (n < 4096L)
		{
			result = 3;
		}
		else if (n < 65536L)
		{
			result = 4;
		}
		else if (n < 1048576L)
		{
			result = 5;
		}
		else if (n < 16777216L)
		{
			result = 6;
		}
		else if (n < 268435456L)
		{
			result = 7;
		}
		else
		{
			result = 8;
		}
		return result;
	}

	/// <summary>
	/// Doubles once per unit of n, so pow_2(3) is 8. Zero or negative n gives 1.
	/// </summary>
	public int pow_2(int n)
	{
		var num = 1;
		while (true)
		{
			n--;
			if (n < 0)
			{
				break;
			}
			num *= 2;
		}
		return num;
	}

	/// <summary>
	/// Grows geometrically: every 8 added to n doubles the result, and n % 8 picks a multiplier
	/// between 1 and 2 from the switch. For example, n = 16 gives 1024, and n = 17 gives
	/// 1024*253/232 = 1116. Any negative n gives 256, because n / 8 truncates toward zero and a
	/// negative remainder falls to default.
	/// </summary>
	public int pow_2_8(int n)
	{
		var num = pow_2(n / 8) * 256;
		int result;
		switch (n % 8)
		{
			case 1:
				result = num * 253 / 232;
				break;
			case 2:
				result = num * 44 / 37;
				break;
			case 3:
				result = num * 83 / 64;
				break;
			case 4:
				result = num * 239 / 169;
				break;
			case 5:
				result = num * 128 / 83;
				break;
			case 6:
				result = num * 37 / 22;
				break;
			case 7:
				result = num * 255 / 139;
				break;
			default:
				result = num;
				break;
		}
		return result;
	}

	/// <summary>
	/// Writes d, which must be 0 or 1, to bit ib of a packed bit array. The bit lives in byte ib/8
	/// under mask 1 &lt;&lt; (ib%8). For example, ib = 10 is mask 4 in byte 1. The first write
	/// clears the bit and the second ORs it back in when d is 1.
	/// </summary>
	public void setABit(sbyte[] asb, int ib, int d)
	{
		var num = ib / 8;
		var num2 = 1 << ib % 8;
		asb[num] = (sbyte)((int)asb[num] & 255 - num2);
		asb[num] = (sbyte)((int)asb[num] | num2 * d);
	}

	/// <summary>
	/// Copies the string's bytes into the fixed buffer, truncating if too long and zero-filling the
	/// rest. When the text is shorter than the buffer, toString recovers it.
	/// </summary>
	public void setSByteA(sbyte[] a, J_String s)
	{
		var bytes = s.getBytes();
		for (int i = 0; i < a.Length; i++)
		{
			if (i < bytes.Length)
			{
				a[i] = bytes[i];
			}
			else
			{
				a[i] = 0;
			}
		}
	}

	/// <summary>
	/// Expands n packed bytes starting at asb[i] into n*8 entries of 0 or 1. Bit j of byte k goes
	/// to index k*8+j, low bit first. A point's 6 bytes thus become 48 entries, the same count as a
	/// StationDD row.
	/// </summary>
	public sbyte[] toASBFromABit(sbyte[] asb, int i, int n)
	{
		var array = new sbyte[n * 8];
		for (int j = 0; j < n; j++)
		{
			toASBFromBit(array, j * 8, asb[j + i]);
		}
		return array;
	}

	public void toASBFromBit(sbyte[] asb, int i, int bt)
	{
		for (int j = 0; j < 8; j++)
		{
			asb[i + j] = (sbyte)toBitFromByte(bt, j);
		}
	}

	public int toBitFromByte(int bt, int i)
	{
		var num = 1 << i;
		// The masked bit divided by its own mask is 1 when set and 0 when clear.
		return (bt & num) / num;
	}

	public int toBitFromASB(sbyte[] asb, int n)
	{
		return toBitFromSBYTE(asb[n / 8], n % 8);
	}

	public int toBitFromSBYTE(sbyte sb, int n)
	{
		n = 1 << n;
		return (toUnsigned(sb) & n) / n;
	}

	public int toUnsigned(sbyte sb)
	{
		if (sb < 0)
		{
			sb = (sbyte)(sb + 256);
		}
		return sb;
	}

	public J_String toString(sbyte[] a)
	{
		// Uses the bytes up to the first zero byte, or the whole array when there is none.
		return new J_String(a, 0, m_strlen(a));
	}

	/// <summary>
	/// Sizes the fixed capacities: 4096 map cells per layer (64*64), 64 points with 6 packed bytes
	/// each, 80 stations with 48 timetable entries each, and 40 trains with 16 passenger-group
	/// slots each. BuyTrainClr has 28 entries, one per m_iBuyTrain value 0..27.
	/// </summary>
	public MainCanvas()
	{
		m_sba = new sbyte[7];
		m_swa = new short[10];
		m_la = new long[8];
		m_sbaMapTyp = new sbyte[4096];
		m_sbaMapPrm = new sbyte[4096];
		m_sbaMapPr2 = new sbyte[4096];
		m_sbaMapVal = new sbyte[4096];
		PointDD = new sbyte[384];
		PointY = new sbyte[64];
		PointX = new sbyte[64];
		RndMap = new short[4096];
		StationDD = new sbyte[3840];
		StationY = new sbyte[80];
		StationX = new sbyte[80];
		StationPDH = new int[80];
		StationPDO = new int[80];
		StationPLM = new int[80];
		StationPTM = new int[80];
		TrainY = new sbyte[40];
		TrainX = new sbyte[40];
		TrainV = new sbyte[40];
		TrainC = new int[40];
		TrainaSS = new sbyte[1280];
		TrainaPaH = new short[640];
		TrainaPaO = new short[640];
		TrainSP = new int[40];
		TrainTyp = new sbyte[40];
		TrainClr = new int[40];
		BuyTrainClr = new int[28];
		LoginID = new sbyte[15];
		LoginPass = new sbyte[15];
	}

	/// <summary>
	/// Finds the first free point slot, where PointY is -1; returns -1 if all 64 are taken. With s
	/// == 0 it only reports the slot without claiming it. Otherwise it stores the cell and clears
	/// the point's 6 bytes of packed data.
	/// </summary>
	public int addPoint(int y, int x, int s)
	{
		var i = 0;
		while (i < 64)
		{
			if (PointY[i] == -1)
			{
				break;
			}
			i++;
		}
		int result;
		if (i == 64)
		{
			result = -1;
		}
		else if (s == 0)
		{
			result = i;
		}
		else
		{
			PointY[i] = (sbyte)y;
			PointX[i] = (sbyte)x;
			for (int j = 0; j < 6; j++)
			{
				PointDD[i * 6 + j] = 0;
			}
			result = i;
		}
		return result;
	}

	/// <summary>
	/// Unloads train n at station st, walking its 16 group slots. Groups are packed from slot 0,
	/// and the first slot with no passengers ends the list. Each group records its boarding station
	/// in TrainaSS and its two passenger counts in TrainaPaH and TrainaPaO.
	/// </summary>
	public void trainGetOff(int n, int st)
	{
		for (var i = 0; i < 16; i++)
		{
			var slot = n * 16 + i;
			var paH = TrainaPaH[slot];
			var paO = TrainaPaO[slot];
			// An empty slot marks the end, because removals below shift every later group down.
			if (paH + paO == 0)
			{
				break;
			}
			var a = TrainaSS[slot];
			var dist = distance(a, st);
			// A group back at its boarding station leaves the train whole. Its counts come off
			// that station's StationPDH and StationPDO, each clamped at 0, and the slot is removed
			// below.
			if (st == a)
			{
				StationPDH[a] -= paH;
				int pdh;
				if (0 > StationPDH[a])
				{
					pdh = 0;
				}
				else
				{
					pdh = StationPDH[a];
				}
				StationPDH[a] = pdh;
				StationPDO[a] -= paO;
				int pdo;
				if (0 > StationPDO[a])
				{
					pdo = 0;
				}
				else
				{
					pdo = StationPDO[a];
				}
				StationPDO[a] = pdo;
			}
			else
			{
				// Groups that boarded fewer than 6 distance units away stay aboard unchanged.
				if (dist < 6)
				{
					continue;
				}
				// Only as many passengers get off as trainGetOff_main can place around st.
				var offH = trainGetOff_main(st, 0, paH);
				var offO = trainGetOff_main(st, 1, paO);
				TrainaPaH[slot] = (short)(TrainaPaH[slot] - offH);
				TrainaPaO[slot] = (short)(TrainaPaO[slot] - offO);
				// Both stations' StationPTM count the unloaded passengers. StationPDH and
				// StationPDO are credited crosswise: the H count goes to the origin's PDH and the
				// destination's PDO, and the O count the other way.
				StationPTM[a] += offH + offO;
				StationPTM[st] += offH + offO;
				StationPDH[a] += offH;
				StationPDH[st] += offO;
				StationPDO[a] += offO;
				StationPDO[st] += offH;
				// Income is distance times unloaded passengers over 5. For example, distance 10
				// with 30 + 20 unloaded adds 100.
				addFund(dist * (offH + offO) / 5);
				// A group that still has passengers keeps its slot.
				if (TrainaPaH[slot] + TrainaPaO[slot] > 0)
				{
					continue;
				}
			}
			// Removes slot i by shifting later groups down and clearing slot 15. The i-- makes the
			// loop look at slot i again, which now holds the shifted group.
			for (var j = i; j < 15; j++)
			{
				var dst = n * 16 + j;
				TrainaSS[dst] = TrainaSS[dst + 1];
				TrainaPaO[dst] = TrainaPaO[dst + 1];
				TrainaPaH[dst] = TrainaPaH[dst + 1];
			}
			TrainaPaO[n * 16 + 15] = 0;
			TrainaPaH[n * 16 + 15] = 0;
			i--;
		}
	}

	/// <summary>
	/// Spreads p passengers of kind t over tiles in diamond rings of radius 1 to 15 around station
	/// s. Each tile takes up to what trainGetOff_main_main accepts. Returns the number placed, p -
	/// left, as soon as none are left or the rings run out. Ring 1, for example, visits (y-1, x),
	/// (y, x-1), (y, x+1) and (y+1, x).
	/// </summary>
	public int trainGetOff_main(int s, int t, int p)
	{
		var left = p;
		var y = StationY[s];
		var x = StationX[s];
		for (var i = 1; i < 16; i++)
		{
			for (var j = -i; j <= i; j++)
			{
				// dx is the x offset that puts (j, dx) on the ring |dy|+|dx| = i. The mirrored
				// tile is skipped when dx is 0, so no tile is counted twice.
				var dx = abs(j) - i;
				left -= trainGetOff_main_main(y + j, x + dx, i, t, left);
				if (dx != 0)
				{
					left -= trainGetOff_main_main(y + j, x - dx, i, t, left);
				}
				if (left == 0)
				{
					return p - left;
				}
			}
		}
		return p - left;
	}

	/// <summary>
	/// Only building tiles accept passengers: types 6..12 are family 0 and types 13..19 are family
	/// 1, each with level 0..6. Off-map tiles read as -1 and return 0.
	/// </summary>
	public int trainGetOff_main_main(int y, int x, int l, int pt, int pe)
	{
		var b = getMapTyp(y, x);
		var level = 0;
		var family = -1;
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
		if (family == -1)
		{
			return 0;
		}
		// Room is (100 - Pr2) * 2^level, scaled by (16 - l)/16 so farther rings take fewer. It is
		// capped at the pe passengers still left.
		var share = (100 - getMapPr2(y, x)) * pow_2(level);
		share = share * (16 - l) / 16;
		if (share > pe)
		{
			share = pe;
		}
		// A tile of the same family as kind pt takes only a sixteenth. For example, level 2, Pr2
		// 20, ring 4 and pe 100 gives 320, then 240, then 100, then 6.
		if (family == pt)
		{
			share /= 16;
		}
		// Pr2 rises by share / 2^level, so a tile that keeps filling nears 100 and accepts less.
		// In the example above, 6 / 4 raises Pr2 by 1.
		addMapPr2(y, x, share / pow_2(level));
		return share;
	}

	/// <summary>
	/// Returns the smallest time until any placed train's next event, or int.MaxValue when there is
	/// none. A negative TrainY means a slot that is empty or bought but not placed. A negative
	/// TrainSP is read as a pending wait of magnitude -TrainSP.
	/// </summary>
	public int advanceTrain_nextCount()
	{
		var min = int.MaxValue;
		for (var i = 0; i < 40; i++)
		{
			if (TrainY[i] < 0)
			{
				continue;
			}
			if (TrainSP[i] < 0)
			{
				if (min > -TrainSP[i])
				{
					min = -TrainSP[i];
				}
				continue;
			}
			// Otherwise the wait is the full time for the train's direction and type, less TrainC
			// already accumulated.
			var t = advanceTrain_timeRequired(TrainV[i], TrainTyp[i] + 3) - TrainC[i];
			if (min > t)
			{
				min = t;
			}
		}
		return min;
	}

	/// <summary>
	/// Odd v, the directions where getVX and getVY are both nonzero, use the larger numerator. The
	/// divisor s grows with train type through TrainTyp+3, so higher types need less time. For
	/// example, s = 3 on an even direction gives 192000.
	/// </summary>
	public int advanceTrain_timeRequired(int v, int s)
	{
		int result;
		if ((v & 1) == 1)
		{
			result = 814587 / s;
		}
		else
		{
			result = 576000 / s;
		}
		return result;
	}

	public void buyTochi()
	{
		// selectRegion resets m_sqwCost, sums the cost and sets every buyable tile in the
		// rectangle to type 0 in the same pass. The cost charged is therefore exactly what was
		// converted.
		selectRegion(m_iFY - m_swa[8], m_iFX - m_swa[9], m_swa[4], m_swa[5], 0);
		addFund(-m_sqwCost);
		// The purchase price moves from the fund into m_la[3].
		m_la[3] += m_sqwCost;
	}

	public void sellTochi()
	{
		// Mode -3 turns type-0 tiles into type 1 and sums their land value. m_la[3] drops by the
		// full sum, while the fund gets back 95%, so a cost of 1000 returns 950.
		selectRegion(m_iFY - m_swa[8], m_iFX - m_swa[9], m_swa[4], m_swa[5], -3);
		m_la[3] -= m_sqwCost;
		addFund(m_sqwCost * 95L / 100L);
	}

	public byte buyTrain()
	{
		// Price is (type+2)*10000, so type 0 costs 20000. Affordability counts m_la[3] as well as
		// the fund, so the fund itself can go below zero.
		var price = (m_iBuyTrain + 2) * 10000;
		if (m_la[1] + m_la[3] < price)
		{
			return 0;
		}
		// 80% of the price is added to m_la[3]; for type 0 that is 16000.
		m_la[3] += price * 8 / 10;
		addFund(-price);
		// Fills the slot highlighted in the train list. TrainY -1 marks a train that is owned but
		// not yet placed.
		var slot = m_iTrainC + m_iTrainS;
		TrainY[slot] = -1;
		TrainTyp[slot] = (sbyte)m_iBuyTrain;
		TrainClr[slot] = BuyTrainClr[m_iBuyTrain];
		return 1;
	}

	public void sellTrain(int n)
	{
		// Reverses the 80% that buyTrain added to m_la[3] but pays out only 70%; type 1 takes
		// 24000 off m_la[3] and adds 21000 to the fund. TrainY -2 marks the slot empty.
		var price = (TrainTyp[n] + 2) * 10000;
		m_la[3] -= price * 8 / 10;
		addFund(price * 7 / 10);
		TrainY[n] = -2;
	}

	/// <summary>
	/// Merges two direction masks into a three-way point. Opposite directions pair as bits 1|16,
	/// 2|32, 4|64 and 8|128. The masks must share no bit, must include one opposite pair, and must
	/// have exactly one other bit at getAngle 1 or less from that pair. The merged mask is
	/// returned, or -1 if any rule fails.
	/// </summary>
	public int checkAddPoint(int a, int b)
	{
		var mask = a | b;
		int result;
		// Overlapping bits make OR smaller than the sum, so shared directions are rejected.
		if (mask != a + b)
		{
			result = -1;
		}
		else
		{
			var straight = 0;
			// A later matching pair overrides an earlier one. Two straight pairs, such as 17|34,
			// leave a two-bit branch that is rejected.
			if ((mask & 17) == 17)
			{
				straight = 17;
			}
			if ((mask & 34) == 34)
			{
				straight = 34;
			}
			if ((mask & 68) == 68)
			{
				straight = 68;
			}
			if ((mask & 136) == 136)
			{
				straight = 136;
			}
			if (straight == 0)
			{
				result = -1;
			}
			else
			{
				// Example: a=17 and b=2 give branch 2 on axis 1 against axis 0, angle 1, so 19 is
				// returned. b=4 is on axis 2, angle 2, so -1 is returned.
				var branch = mask - straight;
				if (countBitByte(branch) != 1)
				{
					result = -1;
				}
				else if (getAngle(straight, branch) > 1)
				{
					result = -1;
				}
				else
				{
					result = mask;
				}
			}
		}
		return result;
	}

	public int checkArrowKey()
	{
		if (m_sbaKey[0] == 1 || m_sbaKey[1] == 1 || m_sbaKey[2] == 1 || m_sbaKey[3] == 1)
		{
			// Cycles m_iArrow to the next direction present in the rail mask under the cursor,
			// starting from the current arrow.
			m_iArrow = nextVector(getMapPrm(m_swa[4] + m_swa[8], m_swa[5] + m_swa[9]), m_iArrow);
			m_bRepaint = 1;
		}
		int result;
		if (m_sbaKey[4] == 1)
		{
			result = 1;
		}
		else if (m_sbaKey[5] == 1)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Moves the cursor on a fresh press or on auto-repeat, then returns 1, -1, or 0 after
	/// checkFunctionKey. m_sba[6] == 0 is the 2D view: m_swa[4] and m_swa[5] are the cursor's
	/// screen row and column, m_swa[8] and m_swa[9] the view offset, and their sum is the map cell
	/// in m_swa[6] and m_swa[7]. Any movement cancels a shown message.
	/// </summary>
	public int checkCursorKey()
	{
		if (m_sba[6] == 0)
		{
			if (m_sbaKey[0] == 1 || (m_sbaKey[0] > 10 && (m_sbaKey[0] & 1) == 1))
			{
				// The map cell stays below 64. Near the top edge the view scrolls and the cursor
				// stays put, leaving room for one line of the medium font.
				if (m_swa[8] + m_swa[4] + 1 < 64)
				{
					if ((m_swa[4] + 2) * m_iBlockSize >= getHeight() - m_fontM.getHeight())
					{
						m_swa[8] = (short)(m_swa[8] + 1);
					}
					else
					{
						m_swa[4] = (short)(m_swa[4] + 1);
					}
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (m_sbaKey[1] == 1 || (m_sbaKey[1] > 10 && (m_sbaKey[1] & 1) == 1))
			{
				if (m_swa[8] + m_swa[4] > 0)
				{
					// When bit 0 of m_sba[5] is set, paint shows the fund window, and num is the
					// number of rows it covers. The cursor keeps num+2 rows above the bottom. The
					// view may scroll below the map by up to num+2 rows, so map row 0 can still be
					// reached there: with num 0, the cursor settles at row 2 while m_swa[8] goes
					// down to -2.
					var num = m_sba[5] & 1;
					num *= m_fontM.getHeight() * 2 / m_iBlockSize;
					if (m_swa[4] < num + 3)
					{
						if (m_swa[8] >= -num - 1)
						{
							m_swa[8] = (short)(m_swa[8] - 1);
						}
					}
					else
					{
						m_swa[4] = (short)(m_swa[4] - 1);
					}
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (m_sbaKey[2] == 1 || (m_sbaKey[2] > 10 && (m_sbaKey[2] & 1) == 1))
			{
				// On the left the cursor stops at column 1, and the offset may reach -1 so map
				// column 0 can be reached.
				if (m_swa[5] < 2)
				{
					if (m_swa[9] >= 0)
					{
						m_swa[9] = (short)(m_swa[9] - 1);
					}
				}
				else
				{
					m_swa[5] = (short)(m_swa[5] - 1);
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (m_sbaKey[3] == 1 || (m_sbaKey[3] > 10 && (m_sbaKey[3] & 1) == 1))
			{
				if (m_swa[9] + m_swa[5] + 1 < 64)
				{
					if ((m_swa[5] + 2) * m_iBlockSize >= getWidth())
					{
						m_swa[9] = (short)(m_swa[9] + 1);
					}
					else
					{
						m_swa[5] = (short)(m_swa[5] + 1);
					}
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			m_swa[6] = (short)(m_swa[4] + m_swa[8]);
			m_swa[7] = (short)(m_swa[5] + m_swa[9]);
		}
		else
		{
			// In the 3D view, m_swa[2] and m_swa[3] are fine coordinates. Each key moves them
			// along a diagonal: by m_swa[1] per scan after 10 held scans, and by half that before.
			if (m_sbaKey[0] > 0)
			{
				if (m_sbaKey[0] > 10)
				{
					m_swa[2] = (short)(m_swa[2] + m_swa[1]);
					m_swa[3] = (short)(m_swa[3] + m_swa[1]);
				}
				else
				{
					m_swa[2] = (short)(m_swa[2] + m_swa[1] / 2);
					m_swa[3] = (short)(m_swa[3] + m_swa[1] / 2);
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (m_sbaKey[1] > 0)
			{
				if (m_sbaKey[1] > 10)
				{
					m_swa[2] = (short)(m_swa[2] - m_swa[1]);
					m_swa[3] = (short)(m_swa[3] - m_swa[1]);
				}
				else
				{
					m_swa[2] = (short)(m_swa[2] - m_swa[1] / 2);
					m_swa[3] = (short)(m_swa[3] - m_swa[1] / 2);
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (m_sbaKey[2] > 0)
			{
				if (m_sbaKey[2] > 10)
				{
					m_swa[2] = (short)(m_swa[2] + m_swa[1]);
					m_swa[3] = (short)(m_swa[3] - m_swa[1]);
				}
				else
				{
					m_swa[2] = (short)(m_swa[2] + m_swa[1] / 2);
					m_swa[3] = (short)(m_swa[3] - m_swa[1] / 2);
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (m_sbaKey[3] > 0)
			{
				if (m_sbaKey[3] > 10)
				{
					m_swa[2] = (short)(m_swa[2] - m_swa[1]);
					m_swa[3] = (short)(m_swa[3] + m_swa[1]);
				}
				else
				{
					m_swa[2] = (short)(m_swa[2] - m_swa[1] / 2);
					m_swa[3] = (short)(m_swa[3] + m_swa[1] / 2);
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			int num3;
			// Clamps both fine coordinates to 0..1023, so dividing by 16 below gives a map cell in
			// 0..63.
			if (0 > m_swa[2])
			{
				num3 = 0;
			}
			else
			{
				num3 = m_swa[2];
			}
			m_swa[2] = (short)num3;
			int num5;
			if (0 > m_swa[3])
			{
				num5 = 0;
			}
			else
			{
				num5 = m_swa[3];
			}
			m_swa[3] = (short)num5;
			int num7;
			if (1023 < m_swa[2])
			{
				num7 = 1023;
			}
			else
			{
				num7 = m_swa[2];
			}
			m_swa[2] = (short)num7;
			int num9;
			if (1023 < m_swa[3])
			{
				num9 = 1023;
			}
			else
			{
				num9 = m_swa[3];
			}
			m_swa[3] = (short)num9;
			m_swa[6] = (short)(m_swa[2] / 16);
			m_swa[7] = (short)(m_swa[3] / 16);
		}
		int result;
		if (m_sbaKey[4] == 1)
		{
			m_iMsgWait = 0;
			result = 1;
		}
		else if (m_sbaKey[5] == 1)
		{
			m_iMsgWait = 0;
			result = -1;
		}
		else
		{
			checkFunctionKey();
			result = 0;
		}
		return result;
	}

	public int checkTrainListKey()
	{
		if (m_sbaKey[0] == 1 || (m_sbaKey[0] > 10 && (m_sbaKey[0] & 1) == 1))
		{
			// m_iTrainS is the first train shown in the list and m_iTrainC the highlighted row
			// within it. The old row's colours are swapped back before the highlight moves.
			m_tuw.m_t.swapColor(m_tuw.getText(m_iWndTrainList, m_iTrainC));
			// Post-decrement: at row 0 the move is undone and the list scrolls up one train
			// instead, when it can.
			if (m_iTrainC-- == 0)
			{
				m_iTrainC = 0;
				if (m_iTrainS > 0)
				{
					m_iTrainS--;
					putTrainList();
				}
			}
			m_tuw.swapTextColor(m_iWndTrainList, m_iTrainC);
			m_bRepaint = 1;
		}
		if (m_sbaKey[1] == 1 || (m_sbaKey[1] > 10 && (m_sbaKey[1] & 1) == 1))
		{
			m_tuw.m_t.swapColor(m_tuw.getText(m_iWndTrainList, m_iTrainC));
			m_iTrainC++;
			// Past the last visible row getText returns -1. The highlight steps back and the list
			// scrolls down while the bottom train index stays under 39, the last of 40 slots.
			if (m_tuw.getText(m_iWndTrainList, m_iTrainC) == -1)
			{
				m_iTrainC--;
				if (m_iTrainS + m_iTrainC < 39)
				{
					m_iTrainS++;
					putTrainList();
				}
			}
			m_tuw.swapTextColor(m_iWndTrainList, m_iTrainC);
			m_bRepaint = 1;
		}
		if (m_sbaKey[2] == 1 || (m_sbaKey[2] > 10 && (m_sbaKey[2] & 1) == 1))
		{
			m_bRepaint = 1;
		}
		if (m_sbaKey[3] == 1 || (m_sbaKey[3] > 10 && (m_sbaKey[3] & 1) == 1))
		{
			m_bRepaint = 1;
		}
		int result;
		if (m_sbaKey[4] == 1)
		{
			result = 1;
		}
		else if (m_sbaKey[5] == 1)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Moves m_iDiaPos through the 48 timetable slots by m_iDiaPS, then lets checkWndKey handle up,
	/// down, confirm and cancel. With step 1 and m_iDiaPF -1, position 47 moving right wraps to 0
	/// and position 0 moving left wraps to 47. Steps larger than 1 are undone if they pass the
	/// limits set by m_iDiaPF.
	/// </summary>
	public int checkDiaKey(int iWnd)
	{
		if (m_sbaKey[2] == 1 || (m_sbaKey[2] > 10 && (m_sbaKey[2] & 1) == 1))
		{
			m_iDiaPos -= m_iDiaPS;
			if (m_iDiaPS > 1 && m_iDiaPos < m_iDiaPF)
			{
				m_iDiaPos += m_iDiaPS;
			}
			if (m_iDiaPS == 1 && m_iDiaPos < 0)
			{
				m_iDiaPos = 47;
			}
			m_bRepaint = 1;
		}
		if (m_sbaKey[3] == 1 || (m_sbaKey[3] > 10 && (m_sbaKey[3] & 1) == 1))
		{
			m_iDiaPos += m_iDiaPS;
			if (m_iDiaPF == -1 && m_iDiaPos == 48)
			{
				m_iDiaPos = 0;
			}
			if (m_iDiaPS > 1 && m_iDiaPF != -1)
			{
				if (m_iDiaPF <= m_iDiaPos - 48)
				{
					m_iDiaPos -= m_iDiaPS;
				}
			}
			// Never allows a position more than 48 beyond m_iDiaPF.
			if (m_iDiaPF + 48 < m_iDiaPos)
			{
				m_iDiaPos -= m_iDiaPS;
			}
			m_bRepaint = 1;
		}
		return checkWndKey(iWnd);
	}

	public int checkWndKey(int iWnd)
	{
		if (m_sbaKey[1] == 1)
		{
			m_tuw.cmdDown(iWnd);
			m_bRepaint = 1;
		}
		if (m_sbaKey[0] == 1)
		{
			m_tuw.cmdUp(iWnd);
			m_bRepaint = 1;
		}
		int result;
		if (m_sbaKey[4] == 1)
		{
			// Returns position+1 on confirm and -(position+1) on cancel, so 0 means no decision
			// and the sign tells which key. For example, position 2 gives 3 or -3.
			result = m_tuw.m_ia2Pos[iWnd] + 1;
		}
		else if (m_sbaKey[5] == 1)
		{
			result = -m_tuw.m_ia2Pos[iWnd] - 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Drives a yes/no window plus two rows above it in window iWnd. m_iYesNoY 0 is the yes/no row,
	/// with m_iYesNoPos 0 or 1 as the choice. Rows -1 and -2 are text entries m_iYesNoY+2 of iWnd.
	/// Up and down auto-repeat only after 15 held scans, later than the other keys.
	/// </summary>
	public int checkYesNoKey(int iWnd, int bSub)
	{
		int result;
		if (iWnd != 0)
		{
			if (m_sbaKey[0] == 1 || ((m_sbaKey[0] > 15 && (m_sbaKey[0] & 1) == 1) || m_sbaKey[1] == 1 || (m_sbaKey[1] > 15 && (m_sbaKey[1] & 1) == 1)))
			{
				if (m_bBuyTrain != 0 && m_iBuyTrainClr != 0)
				{
					// In the train purchase dialog with a colour part picked, up and down adjust
					// one byte of the chosen preset colour. m_iBuyTrainClr 1, 2 and 3 pick bytes
					// 2, 1 and 0.
					var num = 3 - m_iBuyTrainClr;
					var byteFromInt = getByteFromInt(BuyTrainClr[m_iBuyTrain], num);
					if (m_sbaKey[0] > 0)
					{
						// Stopping at 255 and at 0 keeps the ±1 from carrying or borrowing into
						// the neighbouring byte.
						if (byteFromInt < 255)
						{
							BuyTrainClr[m_iBuyTrain] += 1 << num * 8;
						}
					}
					else if (byteFromInt > 0)
					{
						BuyTrainClr[m_iBuyTrain] -= 1 << num * 8;
					}
				}
				else
				{
					if (m_iYesNoY == 0)
					{
						m_tuw.swapTextColor(m_iWndYesNo, m_iYesNoPos);
						// While the selection is off the yes/no row, the unchosen entry gets a
						// different foreground colour. Returning to the row restores it.
						m_tuw.setTextFC(m_iWndYesNo, 1 - m_iYesNoPos, 6710886);
					}
					else
					{
						m_tuw.swapTextColor(iWnd, m_iYesNoY + 2);
					}
					if (m_sbaKey[0] > 0)
					{
						if (m_iYesNoY > -2)
						{
							m_iYesNoY -= 1;
						}
					}
					else if (m_iYesNoY < 0)
					{
						m_iYesNoY++;
					}
					if (m_iYesNoY == 0)
					{
						m_tuw.setTextFC(m_iWndYesNo, 1 - m_iYesNoPos, 16777215);
						m_tuw.swapTextColor(m_iWndYesNo, m_iYesNoPos);
					}
					else
					{
						m_tuw.swapTextColor(iWnd, m_iYesNoY + 2);
					}
				}
				m_bRepaint = 1;
			}
		}
		if (m_sbaKey[2] == 1 || ((m_sbaKey[2] > 15 && (m_sbaKey[2] & 1) == 1) || (m_sbaKey[3] == 1 || (m_sbaKey[3] > 15 && (m_sbaKey[3] & 1) == 1))))
		{
			if (m_iYesNoY == 0)
			{
				m_tuw.swapTextColor(m_iWndYesNo, m_iYesNoPos);
				m_iYesNoPos = 1 - m_iYesNoPos;
				m_tuw.swapTextColor(m_iWndYesNo, m_iYesNoPos);
			}
			else if (m_iYesNoY == -1)
			{
				if (m_bBuyTrain != 0)
				{
					if (m_sbaKey[2] > 0)
					{
						// On row -1 left and right pick the colour part 0..3. On row -2 they pick
						// the train type 0..27, matching the 28 entries of BuyTrainClr.
						if (m_iBuyTrainClr > 0)
						{
							m_iBuyTrainClr--;
						}
					}
					else if (m_iBuyTrainClr < 3)
					{
						m_iBuyTrainClr++;
					}
				}
			}
			else if (m_bBuyTrain != 0)
			{
				if (m_sbaKey[2] > 0)
				{
					if (m_iBuyTrain > 0)
					{
						m_iBuyTrain--;
					}
				}
				else if (m_iBuyTrain < 27)
				{
					m_iBuyTrain++;
				}
			}
			m_bRepaint = 1;
		}
		if (m_sbaKey[4] == 1)
		{
			if (m_iYesNoY == 0)
			{
				m_tuw.swapTextColor(m_iWndYesNo, m_iYesNoPos);
			}
			else if (bSub != 0)
			{
				m_tuw.swapTextColor(iWnd, m_iYesNoY + 2);
				// On a sub-row, confirm with the first choice returns to the yes/no row and falls
				// through to return 1. With the second choice it returns 0 and keeps the dialog
				// open.
				if (m_iYesNoPos == 0)
				{
					m_tuw.setTextFC(m_iWndYesNo, 1 - m_iYesNoPos, 16777215);
					m_iYesNoY = 0;
				}
				else
				{
					result = 0;
					return result;
				}
			}
			else
			{
				// Without bSub, confirm off the yes/no row returns the choice but leaves m_bYesNo
				// set.
				result = m_iYesNoPos + 1;
				return result;
			}
			m_bYesNo = 0;
			result = m_iYesNoPos + 1;
		}
		else if (m_sbaKey[5] == 1)
		{
			if (m_iYesNoY == 0)
			{
				m_tuw.swapTextColor(m_iWndYesNo, m_iYesNoPos);
			}
			else
			{
				m_tuw.swapTextColor(iWnd, m_iYesNoY + 2);
				m_tuw.setTextFC(m_iWndYesNo, 1 - m_iYesNoPos, 16777215);
				if (bSub != 0)
				{
					m_iYesNoY = 0;
				}
			}
			// Cancel always closes the dialog and the purchase flag.
			m_bBuyTrain = 0;
			m_bYesNo = 0;
			result = -m_iYesNoPos - 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public void constructRail()
	{
		// The direction runs from the fixed start cell m_iFY, m_iFX to the cursor cell. Passing 1
		// commits the rail, where putPlan's 0 only previews it; m_sqwCost is charged as it stands
		// afterwards.
		extendRail(getDirection(m_swa[4] + m_swa[8], m_swa[5] + m_swa[9], m_iFY, m_iFX), 1);
		addFund(-m_sqwCost);
	}

	/// <summary>
	/// Takes the first free of 80 slots at the cursor cell, or returns -1 when all are used. Every
	/// one of the 48 timetable entries starts at 2. A non-empty tile is bought first at its land
	/// value. The tile becomes type 5 with the station index as its Prm, which lets develop find
	/// the station from the tile.
	/// </summary>
	public int constructStation()
	{
		var i = 0;
		while (i < 80)
		{
			if (StationY[i] == -1)
			{
				break;
			}
			i++;
		}
		int result;
		if (i == 80)
		{
			result = -1;
		}
		else
		{
			var y = m_swa[6];
			var x = m_swa[7];
			StationY[i] = (sbyte)y;
			StationX[i] = (sbyte)x;
			for (int j = 0; j < 48; j++)
			{
				StationDD[i * 48 + j] = 2;
			}
			StationPLM[i] = 0;
			StationPTM[i] = 0;
			if (getMapTyp(y, x) != 0)
			{
				var landValue = getLandValue(y, x);
				m_la[3] += landValue;
				addFund(-landValue);
			}
			setMapTyp(y, x, 5, i);
			// Costs 20000 from the fund, 16000 of which is added to m_la[3].
			m_la[3] += 16000L;
			addFund(-20000L);
			result = i;
		}
		return result;
	}

	/// <summary>
	/// Builds a new map from the RND_get sequence. Every cell starts as type 2 with value 0. Two
	/// seeds of type 3 then grow by full sweeps, in which each type-2 cell next to type 3 converts
	/// with a 1-in-8 roll per such neighbour, until at least 500 cells have converted. The growth
	/// check runs only after a whole sweep, and cells converted earlier in a sweep count as
	/// neighbours later in it.
	/// </summary>
	public void createMap()
	{
		for (var i = 0; i < 64; i++)
		{
			for (var j = 0; j < 64; j++)
			{
				setMapTyp(i, j, 2);
				m_sbaMapVal[i * 64 + j] = 0;
			}
		}
		m_sbaMapTyp[RND_get(64) * 64 + RND_get(64)] = 3;
		m_sbaMapTyp[RND_get(64) * 64 + RND_get(64)] = 3;
		var k = 0;
		while (k < 500)
		{
			for (var l = 0; l < 64; l++)
			{
				for (var m = 0; m < 64; m++)
				{
					if (getMapTyp(l, m) != 2)
					{
						continue;
					}
					if ((getMapTyp(l - 1, m) == 3 && RND_get(8) == 0) || (getMapTyp(l + 1, m) == 3 && RND_get(8) == 0) || (getMapTyp(l, m - 1) == 3 && RND_get(8) == 0) || (getMapTyp(l, m + 1) == 3 && RND_get(8) == 0))
					{
						setMapTyp(l, m, 3);
						k++;
					}
				}
			}
		}
		// Scatters 100 more type-3 cells, then grows them again by at least 500.
		var n = 0;
		while (n < 100)
		{
			var num = RND_get(64);
			var num2 = RND_get(64);
			if (getMapTyp(num, num2) == 2)
			{
				setMapTyp(num, num2, 3);
				n++;
			}
		}
		var num3 = 0;
		while (num3 < 500)
		{
			for (var num4 = 0; num4 < 64; num4++)
			{
				for (var num5 = 0; num5 < 64; num5++)
				{
					if (getMapTyp(num4, num5) != 2)
					{
						continue;
					}
					if ((getMapTyp(num4 - 1, num5) == 3 && RND_get(8) == 0) || (getMapTyp(num4 + 1, num5) == 3 && RND_get(8) == 0) || (getMapTyp(num4, num5 - 1) == 3 && RND_get(8) == 0) || (getMapTyp(num4, num5 + 1) == 3 && RND_get(8) == 0))
					{
						setMapTyp(num4, num5, 3);
						num3++;
					}
				}
			}
		}
		// Places at least 24 family-0 buildings in clusters within 3 cells of random centres.
		// RND_get(5)/4 is 1 only for a roll of 4, so one building in five starts at level 1. Cells
		// off the map or not of type 2 are skipped.
		var num6 = 0;
		while (num6 < 24)
		{
			var num7 = RND_get(56) + 4;
			var num8 = RND_get(56) + 4;
			for (var num9 = 0; num9 < 6; num9++)
			{
				var num10 = num7 + RND_get(7) - 3;
				var num11 = num8 + RND_get(7) - 3;
				if (getMapTyp(num10, num11) == 2)
				{
					setMapTyp(num10, num11, RND_get(5) / 4 + 6);
					num6++;
				}
			}
		}
		// Places exactly 5 family-1 buildings, with rows and columns in 20..43.
		var num12 = 0;
		while (num12 < 5)
		{
			var num13 = RND_get(24) + 20;
			var num14 = RND_get(24) + 20;
			if (getMapTyp(num13, num14) == 2)
			{
				setMapTyp(num13, num14, RND_get(5) / 4 + 13);
				num12++;
			}
		}
		// Turns RndMap into a permutation of 0..4095 by swapping each entry with a random one.
		// develop visits cells in this order.
		for (var num15 = 0; num15 < 4096; num15++)
		{
			RndMap[num15] = (short)num15;
		}
		for (var num16 = 0; num16 < 4096; num16++)
		{
			var num17 = RndMap[num16];
			var num18 = RND_get(4096);
			RndMap[num16] = RndMap[num18];
			RndMap[num18] = num17;
		}
	}

	/// <summary>
	/// Runs once per game hour from nextFrame. Each placed station has a 1-in-30 chance to grow one
	/// building. The family follows the larger of StationPDH and StationPDO. Family 1 halves the
	/// demand, takes a bonus of -1 and uses range 160 instead of 256.
	/// </summary>
	public void develop()
	{
		for (var i = 0; i < 80; i++)
		{
			if (StationY[i] == -1 || RND_get(30) > 0)
			{
				continue;
			}
			var family = 0;
			var range = 256;
			var bonus = 0;
			var demand = StationPDH[i];
			if (StationPDH[i] < StationPDO[i])
			{
				family = 1;
				demand = StationPDO[i] / 2;
				bonus = -1;
				range = 160;
			}
			if (demand < 5)
			{
				continue;
			}
			// Multiplying two rolls and dividing by 4096 favours small offsets: at most 15 cells
			// for range 256 and 6 for range 160, with a random sign.
			var dy = RND_get(range) * RND_get(range) / 4096 * (RND_get(2) * 2 - 1);
			var dx = RND_get(range) * RND_get(range) / 4096 * (RND_get(2) * 2 - 1);
			var y = dy + StationY[i];
			var x = dx + StationX[i];
			var cost = eviction(y, x);
			if (family == 1)
			{
				// For family 1, any family-1 neighbour cancels the -1 bonus. Each neighbour of
				// type 14 or more doubles the demand.
				if (getMapTyp(y - 1, x) >= 13)
				{
					bonus = 0;
				}
				if (getMapTyp(y + 1, x) >= 13)
				{
					bonus = 0;
				}
				if (getMapTyp(y, x - 1) >= 13)
				{
					bonus = 0;
				}
				if (getMapTyp(y, x + 1) >= 13)
				{
					bonus = 0;
				}
				if (getMapTyp(y - 1, x) >= 14)
				{
					demand *= 2;
				}
				if (getMapTyp(y + 1, x) >= 14)
				{
					demand *= 2;
				}
				if (getMapTyp(y, x - 1) >= 14)
				{
					demand *= 2;
				}
				if (getMapTyp(y, x + 1) >= 14)
				{
					demand *= 2;
				}
			}
			// Level shrinks with distance and with the cost of clearing the tile. For example, a
			// roll of 9999 gives 99; on the station's own row and column 99 / 10 = 9, while one
			// cell away 99 / 60 = 1. eviction's int.MaxValue drives the level negative for tiles
			// that can never be cleared.
			var level = Math.sqrt(RND_get(demand)) / (abs(dy) * 50 + 10 + abs(dx) * 50) - cost + bonus;
			// Besides negative levels, a level below the clearing cost is rejected unless the tile
			// is type 3.
			if (level < 0 || (level < cost && getMapTyp(y, x) != 3))
			{
				continue;
			}
			if (level >= 6)
			{
				level = 6;
			}
			// The demand counter behind the growth is reset.
			if (family == 0)
			{
				StationPDH[i] = 0;
			}
			else
			{
				StationPDO[i] = 0;
			}
			// The tile type becomes 6 + 7*family + level, which stays within 6..12 or 13..19
			// because level is capped at 6.
			setMapTyp(y, x, level + family * 7 + 6);
			setMapPrm(y, x, 0);
		}
		// Updates land values for 16 cells per call, in RndMap order. m_swa[0] is a cursor that
		// wraps at 4096, so a full pass takes 256 calls.
		for (var k = 0; k < 16; k++)
		{
			var yx = RndMap[m_swa[0]];
			if (m_sbaMapTyp[yx] == 5)
			{
				var st = m_sbaMapPrm[yx];
				// A station cell's value moves by one toward sqrt(StationPLM)/4. It rises only
				// below that target and below 127, and otherwise falls.
				if (m_sbaMapVal[yx] < Math.sqrt(StationPLM[st]) / 4 && m_sbaMapVal[yx] < 127)
				{
					addMapVal(yx, 1);
				}
				else
				{
					addMapVal(yx, -1);
				}
			}
			else
			{
				// Any other cell is raised to one below its best neighbour, so value spreads out
				// from stations and falls by one per cell: a neighbour of 10 lifts a 0 cell to 9.
				var best = searchNeiLandVal(yx);
				if (m_sbaMapVal[yx] < best - 1)
				{
					setMapVal(yx, best - 1);
				}
			}
			m_swa[0] = (short)(m_swa[0] + 1);
			if (m_swa[0] == 4096)
			{
				m_swa[0] = 0;
			}
		}
	}

	/// <summary>
	/// Returns the highest value among the four neighbours. Off-map neighbours read as -1, the
	/// starting value, so they never win.
	/// </summary>
	public int searchNeiLandVal(int yx)
	{
		var num = yx / 64;
		var num2 = yx % 64;
		var num3 = -1;
		var num4 = getMapVal(num - 1, num2);
		if (num3 < num4)
		{
			num3 = num4;
		}
		num4 = getMapVal(num + 1, num2);
		if (num3 < num4)
		{
			num3 = num4;
		}
		num4 = getMapVal(num, num2 - 1);
		if (num3 < num4)
		{
			num3 = num4;
		}
		num4 = getMapVal(num, num2 + 1);
		if (num3 < num4)
		{
			num3 = num4;
		}
		return num3;
	}

	/// <summary>
	/// Gives the circular distance between two of 8 directions; 7 against 2, for example, gives 3.
	/// </summary>
	public int diffVector(int a, int b)
	{
		var num = abs(a - b);
		int result;
		if (num < 4)
		{
			result = num;
		}
		else
		{
			result = 8 - num;
		}
		return result;
	}

	/// <summary>
	/// Straight-line distance in cells between two stations, as Math.sqrt returns it; offsets of 6
	/// and 8 give 10.
	/// </summary>
	public int distance(int a, int b)
	{
		var dy = StationY[a] - StationY[b];
		var dx = StationX[a] - StationX[b];
		return Math.sqrt(dy * dy + dx * dx);
	}

	/// <summary>
	/// Draws a filled triangle inside the cursor cell pointing along m_iArrow. Map rows grow upward
	/// while screen y grows downward, so vy is subtracted for the tip.
	/// </summary>
	public void drawArrow()
	{
		var num = m_iBlockSize / 2;
		var vy = getVY(m_iArrow);
		var vx = getVX(m_iArrow);
		var num2 = getHeight() - m_swa[4] * m_iBlockSize - num;
		var num3 = m_swa[5] * m_iBlockSize + num;
		var array = new int[3];
		var array2 = new int[3];
		if (abs(vy) + abs(vx) == 2)
		{
			// Diagonal arrows shorten to two thirds so the tip stays inside the cell.
			num = num * 2 / 3;
		}
		array[0] = num2 - vy * num;
		array2[0] = num3 + vx * num;
		// The base is set back from the centre, and its two corners spread across the direction by
		// half the length.
		num2 += vy * (num - 1);
		num3 -= vx * (num - 1);
		array2[1] = num3 + vy * num / 2;
		array[1] = num2 + vx * num / 2;
		array2[2] = num3 - vy * num / 2;
		array[2] = num2 - vx * num / 2;
		m_tug.setColor(16711680);
		m_tug.m_g.fillPolygon(array2, array, 3);
	}

	/// <summary>
	/// Gives the cost develop must beat to replace a tile. Types 0, 4 and 5 and off-map cells
	/// return int.MaxValue, so they are never replaced. Types 1 and 2 cost 0 and type 3 costs 2. A
	/// building costs 2*2^level, so type 9 or type 16 costs 16.
	/// </summary>
	public int eviction(int y, int x)
	{
		var typ = getMapTyp(y, x);
		int result;
		if (typ == -1)
		{
			result = int.MaxValue;
		}
		else
		{
			switch (typ)
			{
				case 4:
				case 5:
				case 0:
					result = int.MaxValue;
					break;
				default:
					if (typ == 2 || typ == 1)
					{
						result = 0;
					}
					else if (typ == 3)
					{
						result = 2;
					}
					else if (typ < 13)
					{
						result = pow_2(typ - 6) * 2;
					}
					else
					{
						result = pow_2(typ - 13) * 2;
					}
					break;
			}
		}
		return result;
	}

	/// <summary>
	/// Compares the axes, 0..3, of two direction masks with wraparound, giving 0..2. For example,
	/// 17 against 136 is axes 0 and 3, which gives 1.
	/// </summary>
	public int getAngle(int pa, int pb)
	{
		var num = getDirection(pa);
		var direction = getDirection(pb);
		var num2 = abs(num - direction);
		int result;
		if (num2 < 2)
		{
			result = num2;
		}
		else
		{
			result = 4 - num2;
		}
		return result;
	}

	public int getClrR(int c)
	{
		return getByteFromInt(c, 2);
	}

	public int getClrG(int c)
	{
		return getByteFromInt(c, 1);
	}

	public int getClrB(int c)
	{
		return getByteFromInt(c, 0);
	}

	public int getByteFromInt(int v, int n)
	{
		int result;
		if (n == 0)
		{
			result = (v & 255);
		}
		else if (n == 1)
		{
			result = (v >> 8 & 255);
		}
		else
		{
			// Byte 2 is shifted without a mask, which gives the top byte only for values of 24
			// bits or fewer.
			result = (v >> 16);
		}
		return result;
	}

	/// <summary>
	/// Maps the clock plus ms to a 30-minute slot of the day, 0..47; 09:45 gives slot 19.
	/// </summary>
	public int getDiaTime(int ms)
	{
		return (int)((m_la[0] + ms) / 1000L / 60L / 30L % 48L);
	}

	public int getDirection(int y, int x, int w, int v)
	{
		// Adding 256 before dividing by 512 rounds to the nearest sector. A result of 8 is the
		// same sector as 0, so it folds back to keep directions within 0..7.
		var num = (Math.atan2(x - v, y - w) + 256) / 512;
		int result;
		if (num == 8)
		{
			result = 0;
		}
		else
		{
			result = num;
		}
		return result;
	}

	/// <summary>
	/// Returns the axis of the first opposite pair that p touches. An empty mask also gives 0.
	/// </summary>
	public int getDirection(int p)
	{
		int result;
		if ((p & 17) != 0)
		{
			result = 0;
		}
		else if ((p & 34) != 0)
		{
			result = 1;
		}
		else if ((p & 68) != 0)
		{
			result = 2;
		}
		else if ((p & 136) != 0)
		{
			result = 3;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Counts whole hours since clock zero, not the hour of the day; nextFrame takes % 24 for that.
	/// </summary>
	public int getHour(int ams)
	{
		return (int)((m_la[0] + ams) / 1000L / 60L / 60L);
	}

	public int getHour()
	{
		return getHour(0);
	}

	public int getLandValue(int y, int x)
	{
		return getLandValue(getMapVal(y, x));
	}

	/// <summary>
	/// Example: value 16 gives 1024 / 4 = 256, and value 0 gives 64.
	/// </summary>
	public int getLandValue(int v)
	{
		return pow_2_8(v) / 4;
	}

	public int getTrainP(int n)
	{
		var num = 0;
		for (var i = 0; i < 16; i++)
		{
			num += TrainaPaH[n * 16 + i];
			num += TrainaPaO[n * 16 + i];
		}
		return num;
	}

	/// <summary>
	/// Returns the index of the lowest set bit in the low 8 bits, or -1 if none is set.
	/// </summary>
	public int getVector(int d)
	{
		int result;
		if ((d & 1) != 0)
		{
			result = 0;
		}
		else if ((d & 2) != 0)
		{
			result = 1;
		}
		else if ((d & 4) != 0)
		{
			result = 2;
		}
		else if ((d & 8) != 0)
		{
			result = 3;
		}
		else if ((d & 16) != 0)
		{
			result = 4;
		}
		else if ((d & 32) != 0)
		{
			result = 5;
		}
		else if ((d & 64) != 0)
		{
			result = 6;
		}
		else if ((d & 128) != 0)
		{
			result = 7;
		}
		else
		{
			result = -1;
		}
		return result;
	}

	public int getVectorDiff(int v, int w)
	{
		var num = abs(v - w);
		if (num > 4)
		{
			num = 8 - num;
		}
		return num;
	}

	public int getVectorDiffFromD(int a, int b)
	{
		return getVectorDiff(getVector(a), getVector(b));
	}

	/// <summary>
	/// Returns -1 off the map. A stored Prm can also be negative, as renewPassenger drives it below
	/// zero, so callers that need to tell the two apart must check bounds themselves.
	/// </summary>
	public int getMapPrm(int y, int x)
	{
		int result;
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			result = -1;
		}
		else
		{
			result = m_sbaMapPrm[y * 64 + x];
		}
		return result;
	}

	public int getMapPr2(int y, int x)
	{
		int result;
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			result = -1;
		}
		else
		{
			result = m_sbaMapPr2[y * 64 + x];
		}
		return result;
	}

	public int getMapVal(int y, int x)
	{
		int result;
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			result = -1;
		}
		else
		{
			result = m_sbaMapVal[y * 64 + x];
		}
		return result;
	}

	/// <summary>
	/// Trains not on the map have negative TrainY, so only placed trains can match.
	/// </summary>
	public int getMapTrain(int y, int x)
	{
		var i = 0;
		while (i < 40)
		{
			if (TrainY[i] == y && TrainX[i] == x)
			{
				return i;
			}
			i++;
		}
		return -1;
	}

	public int getMapTyp(int y, int x)
	{
		int result;
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			result = -1;
		}
		else
		{
			result = m_sbaMapTyp[y * 64 + x];
		}
		return result;
	}

	/// <summary>
	/// Directions form a clockwise ring with map y pointing up: 0 is (vy 1, vx 0), 2 is (0, 1), 4
	/// is (-1, 0) and 6 is (0, -1). Odd directions are the diagonals between them, such as 1 = (1,
	/// 1).
	/// </summary>
	public int getVX(int d)
	{
		int result;
		if (d == 0 || d == 4)
		{
			result = 0;
		}
		else if (d < 4)
		{
			result = 1;
		}
		else
		{
			result = -1;
		}
		return result;
	}

	public int getVY(int d)
	{
		int result;
		if (d == 2 || d == 6)
		{
			result = 0;
		}
		else if (d > 2 && d < 6)
		{
			result = -1;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Resets the view flags, then either loads save slot 1 or starts a new game. The load happens
	/// when the title menu selection is nonzero. A failed load returns to the title screen, state
	/// 2.
	/// </summary>
	public void startGame(int bNet)
	{
		m_sba[2] = 0;
		m_bCmd = 0;
		m_bCRail = 0;
		m_bPointCmd = 0;
		m_bTrain = 0;
		m_iTrainC = 0;
		m_iTrainS = 0;
		m_iBeforeMonth = 0;
		m_iFY = -1;
		m_iArrow = -1;
		m_iCursor = 1;
		m_iTrainNo = -1;
		if (m_tuw.m_ia2Pos[m_iWndTitleMenu] != 0)
		{
			if (loadGame(1, bNet) != 0)
			{
				setFund();
			}
			else
			{
				m_sba[2] = 0;
				m_iState = 2;
				m_tuw.startCmd(m_iWndTitleMenu);
				m_bRepaint = 1;
				return;
			}
		}
		else
		{
			// New game: the clock, the view, the fine 3D coordinates of 136 (cell 8, matching
			// m_swa[6] and m_swa[7]), a fund of 100000 and a new map are set up.
			m_sba[4] = 12;
			m_la[0] = 7776000000L;
			m_la[3] = 0L;
			m_swa[8] = -1;
			m_swa[9] = -1;
			m_swa[1] = 7;
			m_swa[4] = 9;
			m_swa[5] = 9;
			m_swa[6] = 8;
			m_swa[7] = 8;
			m_swa[2] = 136;
			m_swa[3] = 136;
			setFund(100000L);
			m_swa[0] = 0;
			m_la[2] = 0L;
			createMap();
			// Marks every train, point and station slot free, using the sentinels the search
			// methods test for.
			for (var i = 0; i < 40; i++)
			{
				TrainY[i] = -2;
			}
			for (var j = 0; j < 64; j++)
			{
				PointY[j] = -1;
			}
			for (var k = 0; k < 80; k++)
			{
				StationY[k] = -1;
			}
			// Builds the 28 preset colours from the base-3 digits of l. Each digit subtracts a
			// multiple of its own constant from 16777215, and the top digit l/9 reaches 3 only for
			// l = 27.
			for (var l = 0; l < 28; l++)
			{
				var num = l % 3;
				var num2 = l / 3 % 3;
				var num3 = l / 9;
				BuyTrainClr[l] = 16777215 - num * 2236928 - num2 * 2228258 - num3 * 8738;
			}
		}
		renewBlockSize(0);
		putDT();
		m_iState = 10;
		m_bRepaint = 1;
		// The clock value checked here is the one at which nextFrame stops advancing. A game
		// already at that point is saved and goes straight to the ranking screen.
		if (m_la[0] == 323395200000L && m_sba[2] == 0)
		{
			saveGame(1, 0);
			drawRank();
			m_iState = 11;
		}
	}

	/// <summary>
	/// Places the fund window near the bottom and changes the zoom m_swa[1] by a, resetting it to 7
	/// when it falls below 1. The cell size is the largest of 3, side/64 and side*8/zoom/20. For
	/// example, side 240 at zoom 7 gives 13. The cursor's screen row and column are then pulled in
	/// until they fit, moving the map cell with them. Returns 1 when the size changed, or when it
	/// is stuck at the minimum while a is positive.
	/// </summary>
	public byte renewBlockSize(int a)
	{
		m_tuw.m_iaY[m_iWndFund] = getHeight() - m_fontM.getHeight() * 13 / 6;
		var num4 = m_iBlockSize;
		m_swa[1] += (short)a;
		if (m_swa[1] < 1)
		{
			m_swa[1] = 7;
		}
		var num = (getHeight() < getWidth()) ? getHeight() : getWidth();
		var num2 = (3 > num / 64) ? 3 : (num / 64);
		var num3 = (num * 8 / m_swa[1] / 20 > num2) ? (num * 8 / m_swa[1] / 20) : num2;
		m_iBlockSize = num3;
		while (getHeight() < (m_swa[4] + 1) * m_iBlockSize + m_fontM.getHeight())
		{
			m_swa[4] -= 1;
			m_swa[6] -= 1;
		}
		while (getWidth() < (m_swa[5] + 1) * m_iBlockSize)
		{
			m_swa[5] -= 1;
			m_swa[7] -= 1;
		}
		byte result;
		if (num4 == m_iBlockSize)
		{
			result = (byte)((m_iBlockSize == num2 && a > 0) ? 1 : 0);
		}
		else
		{
			result = 1;
		}
		return result;
	}

	public void nextFrame(int ms)
	{
		var t = Module1.timeGetTime();
		// m_iMsgWait counts frames while a message shows; reaching 0 forces a redraw without it.
		if (m_iMsgWait > 0)
		{
			m_iMsgWait--;
			if (m_iMsgWait == 0)
			{
				m_bRepaint = 1;
			}
		}
		// No time passes when ms is 0 or while m_sba[3] is positive.
		if (ms == 0 || m_sba[3] > 0)
		{
			return;
		}
		do
		{
			// Time advances in steps of at most an hour. A step that crosses an hour boundary is
			// cut to end exactly on it, and the hourly updates run before the trains move through
			// that shortened step. For example, from 10:59:00 with 120000 ms, the first step is
			// 60000 with hour 11 updates, and the second step is 60000 with none.
			var step = (ms < 3600000) ? ms : 3600000;
			var hour = getHour(step);
			if (getHour() != hour)
			{
				step = (int)(hour * 1000L * 60L * 60L - m_la[0]);
				renewPassenger((int)(hour % 24L));
				develop();
			}
			// advanceTrain may cover less than asked; the loop then stops and the rest of ms is
			// dropped.
			var done = advanceTrain(step, t);
			m_la[0] += done;
			ms -= done;
			if (m_la[0] == 323395200000L)
			{
				break;
			}
			if (done != step)
			{
				break;
			}
		}
		while (ms > 0);
		putDT();
	}

	public void getTimeString(ref J_String a, long t)
	{
		var c = Calendar.getInstance();
		c.setTimeInMillis(t);
		getTimeString_main(ref a, c);
	}

	public void getTimeString_main(ref J_String a, Calendar c)
	{
		createTimeString(ref a, c.get(1), c.get(2));
	}

	public void paint(Graphics g)
	{
		J_String b = default;
		// Nothing is drawn before state 2 or while m_b2IME is set.
		if (m_iState < 2)
		{
			return;
		}
		if (m_b2IME == 0)
		{
			m_bPaint = 1;
			// The same Graphics is bound to m_tug and to the window system for this frame only,
			// and unlocked at the end.
			g.@lock();
			m_tug.m_g = g;
			m_tuw.m_t.m_tug = m_tug;
			m_tuw.m_tug = m_tuw.m_t.m_tug;
			m_tug.setFont(m_fontM);
			switch (m_iState - 2)
			{
				case 0:
					m_tuw.put(m_iWndTitleBG);
					m_tuw.put(m_iWndTitleMenu);
					break;
				case 1:
					m_tuw.put(m_iWndTitleBG);
					m_tuw.put(m_iWndTitleSonotaA);
					break;
				case 2:
					m_tuw.put(m_iWndTitleBG);
					m_tuw.setString(m_iWndTitleLogin, 4, new J_String(LoginID));
					toAsterString(ref b, LoginPass);
					m_tuw.setString(m_iWndTitleLogin, 5, b);
					m_tuw.put(m_iWndTitleLogin);
					m_tuw.setY(m_iWndYesNo, getHeight() * 3 / 5);
					m_tuw.put(m_iWndYesNo);
					if (m_iMsgWait != 0)
					{
						m_tuw.put(m_iWndMsg);
					}
					break;
				case 3:
					m_tuw.put(m_iWndTitleBG);
					m_tuw.put(m_iWndTitleLogin);
					m_tuw.put(m_iWndMsg);
					break;
				case 4:
					m_tuw.put(m_iWndTitleBG);
					m_tuw.put(m_iWndTitleSonotaB);
					break;
				case 5:
				case 6:
					m_tuw.put(m_iWndMsg);
					break;
				case 7:
					m_tug.setColor(0);
					g.fillRect(0, 0, getWidth(), getHeight());
					break;
				case 8:
					// While a menu or timetable is open and the frame comes from a repaint
					// request, the map is not redrawn and the previous one stays under the
					// overlays.
					if ((m_bCmd == 0 && m_bPointDia == 0 && m_bStationDia == 0) || m_bRepaint == 0)
					{
						putMap(g);
					}
					m_tuw.put(m_iWndDate);
					m_tuw.put(m_iWndTime);
					if (m_bCmd != 0)
					{
						m_tuw.put(m_iWndCmd);
						if (m_bCRail != 0)
						{
							m_tuw.put(m_iWndCRail);
						}
						if (m_bCTrain != 0)
						{
							m_tuw.put(m_iWndCTrain);
						}
						if (m_bCStation != 0)
						{
							m_tuw.put(m_iWndCStation);
						}
						if (m_bCTochi != 0)
						{
							m_tuw.put(m_iWndCTochi);
						}
						if (m_bCFunc != 0)
						{
							m_tuw.put(m_iWndCFunc);
						}
					}
					if (m_bCTrain != 0)
					{
						m_tuw.put(m_iWndCTrain);
					}
					if ((m_sba[5] & 1) != 0)
					{
						m_tuw.put(m_iWndFund);
					}
					// Layers are drawn in order, so later windows cover earlier ones. The cursor
					// is drawn while m_iCursor is set; otherwise, once a start cell exists, the
					// rail plan is drawn instead.
					if (m_iCursor != 0)
					{
						putCursor(g);
					}
					else if (m_iFY != -1)
					{
						putPlan();
					}
					if (m_bTrain != 0)
					{
						m_tuw.put(m_iWndTrainList);
					}
					if (m_iArrow != -1)
					{
						drawArrow();
					}
					if (m_bPointDia != 0)
					{
						putPointDia();
					}
					if (m_bStationDia != 0)
					{
						putStationDia();
					}
					if (m_bTrainCmd != 0)
					{
						m_tuw.put(m_iWndTrainCmd);
					}
					if (m_iTrainNo != -1)
					{
						putTrainState();
						m_tuw.put(m_iWndTrainState);
					}
					if (m_bBuyTrain != 0)
					{
						putBuyTrain();
						m_tuw.put(m_iWndBuyTrain);
					}
					if (m_iMsgWait != 0)
					{
						m_tuw.put(m_iWndMsg);
					}
					if (m_bYesNo != 0)
					{
						m_tuw.setY(m_iWndYesNo, getHeight() * 3 / 5);
						m_tuw.put(m_iWndYesNo);
					}
					break;
				case 9:
					putMap(g);
					m_tuw.put(m_iWndDate);
					m_tuw.put(m_iWndTime);
					m_tuw.put(m_iWndRank);
					// The yes/no prompt on this screen appears only when m_la[4] is below fund
					// plus m_la[3].
					if (m_la[4] < m_la[1] + m_la[3])
					{
						m_tuw.setY(m_iWndYesNo, getHeight() / 2 + m_fontM.getHeight() * 6 / 2);
						m_tuw.put(m_iWndYesNo);
					}
					break;
				case 10:
					m_tuw.put(m_iWndEntryMain);
					m_tuw.put(m_iWndEntryCmd);
					break;
				case 11:
					putMap(g);
					m_tuw.put(m_iWndDate);
					m_tuw.put(m_iWndTime);
					m_tuw.put(m_iWndRank);
					break;
				case 12:
					m_tuw.put(m_iWndRankResultMain);
					m_tuw.put(m_iWndRankResultCmd);
					break;
			}
			g.unlock(1);
			m_bRepaint = 0;
			m_bPaint = 0;
		}
	}

	/// <summary>
	/// Walks every cell of the rectangle from screen cell (y, x) to (w, v) inclusive, in whichever
	/// direction getSign gives. Each cell is offset by the view scroll. It outlines each selected
	/// cell and adds its price into m_sqwCost, which starts at 0.
	/// </summary>
	public void selectRegion(int y, int x, int w, int v, int s)
	{
		m_sqwCost = 0L;
		m_tug.setColor(6710886);
		var num = y;
		while (true)
		{
			var num2 = x;
			while (true)
			{
				var num3 = num + m_swa[8];
				var num4 = num2 + m_swa[9];
				// For s of -1 or more, cells that isBuyLand accepts cost their land value plus 100
				// for type 3. A building adds 2^level*(level+2)*200, so level 2 adds 3200. With s
				// of 0 or more, the cell also becomes type s.
				if (s >= -1)
				{
					if (isBuyLand(num3, num4) != 0)
					{
						m_tug.m_g.drawRect(num2 * m_iBlockSize, getHeight() - (num + 1) * m_iBlockSize, m_iBlockSize, m_iBlockSize);
						m_sqwCost += getLandValue(num + m_swa[8], num2 + m_swa[9]);
						var num5 = getMapTyp(num3, num4);
						if (num5 == 3)
						{
							m_sqwCost += 100L;
						}
						if (num5 >= 6 && num5 <= 12)
						{
							m_sqwCost += pow_2(num5 - 6) * (num5 + 2 - 6) * 200;
						}
						if (num5 >= 13 && num5 <= 19)
						{
							m_sqwCost += pow_2(num5 - 13) * (num5 + 2 - 13) * 200;
						}
						if (s >= 0)
						{
							setMapTyp(num3, num4, s);
						}
					}
				}
				else if (getMapTyp(num3, num4) == 0)
				{
					m_tug.m_g.drawRect(num2 * m_iBlockSize, getHeight() - (num + 1) * m_iBlockSize, m_iBlockSize, m_iBlockSize);
					m_sqwCost += getLandValue(num + m_swa[8], num2 + m_swa[9]);
					if (s == -3)
					{
						setMapTyp(num3, num4, 1);
					}
				}
				// The inner loop ends only when the column equals v, so the walk needs single
				// steps toward v.
				if (num2 == v)
				{
					break;
				}
				num2 += getSign(v - x);
			}
			if (num == w)
			{
				break;
			}
			num += getSign(w - y);
		}
	}

	/// <summary>
	/// Rejects types 0, 4 and 5; everything else passes, including off-map cells, which read as -1.
	/// </summary>
	public byte isBuyLand(int y, int x)
	{
		var mapTyp = getMapTyp(y, x);
		byte result;
		if (mapTyp == 0)
		{
			result = 0;
		}
		else if (mapTyp == 4)
		{
			result = 0;
		}
		else if (mapTyp == 5)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Renders the 3D view with a parallel projection. The short side spans m_swa[1]*32 units and
	/// the long side is scaled by the aspect ratio. The camera sits 1000 units back on both axes
	/// and 900 up, looking at the fine cursor point, with m_swa[3] as x and m_swa[2] as y. Tiles
	/// are 16 units, so objects go at cell*16+8.
	/// </summary>
	public unsafe void putMap3D()
	{
		var graphics3D = m_tug.m_g3;
		Module1.wglMakeCurrent(m_gl.m_hDC, Module1.g_hRC);
		Module1.glClear(16640u);
		Module1.glLoadIdentity();
		int num;
		int num2;
		if (getWidth() < getHeight())
		{
			num = m_swa[1] * 32;
			num2 = m_swa[1] * 32 * getHeight() / getWidth();
		}
		else
		{
			num = m_swa[1] * 32 * getWidth() / getHeight();
			num2 = m_swa[1] * 32;
		}
		graphics3D.setParallelView(num, num2);
		var eye = new Vector3D(m_swa[3] - 1000, m_swa[2] - 1000, 900f);
		var target = new Vector3D(m_swa[3], m_swa[2], 0f);
		var up = new Vector3D(0f, 0f, 1f);
		m_trans.lookAt(eye, target, up);
		graphics3D.setTransform(m_trans);
		var light = new Light();
		light.setMode(128);
		light.setColor(16777215);
		light.setIntensity(4f);
		graphics3D.addLight(light, null);
		// m_la[0] is in milliseconds, as getHour shows. The directional light therefore exists
		// only between 04:00 and 20:00, and its x direction follows the hours from noon. Its
		// intensity is about 0.73 at noon and fades toward 0 near the ends of that window.
		var num3 = (int)(m_la[0] % 86400000L);
		num3 = 43200000 - num3;
		var num4 = 32400000 - abs(num3);
		if (num4 > 3600000)
		{
			var light2 = new Light();
			light2.setMode(129);
			light2.setColor(16777215);
			light2.setIntensity((float)(0.82f - 3.24e+07 / (float)num4 / 11d));
			light2.setVector(new Vector3D((float)(-(float)num3 / 1000d / 60d / 60d), 2f, -3f));
			graphics3D.addLight(light2, null);
		}
		graphics3D.renderObject3D(m_prSea, null);
		for (var i = 0; i < 8; i++)
		{
			for (var j = 0; j < 8; j++)
			{
				// The ground is 64 pieces in an 8 by 8 grid; i*64/8+j is just i*8+j.
				var num5 = i * 64 / 8 + j;
				graphics3D.renderObject3D(m_praGround[num5], null);
			}
		}
		for (var k = 0; k < 64; k++)
		{
			for (var l = 0; l < 64; l++)
			{
				var num6 = getMapTyp(k, l);
				if (num6 < 6 || num6 > 19)
				{
					continue;
				}
				var transform = new Transform();
				transform.translate(l * 16 + 8, k * 16 + 8, 0f);
				// Building types 6..19 map to the 14 entries of m_praBuilding.
				graphics3D.renderObject3D(m_praBuilding[num6 - 6], transform);
			}
		}
		for (var m = 0; m < 80; m++)
		{
			if (StationY[m] < 0)
			{
				continue;
			}
			var transform = new Transform();
			transform.translate(StationX[m] * 16 + 8, StationY[m] * 16 + 8, 0f);
			graphics3D.renderObject3D(m_prPlatform, transform);
		}
		for (var n = 0; n < 40; n++)
		{
			if (TrainY[n] < 0)
			{
				continue;
			}
			// All trains share one primitive, so its colour must be set before each render. The
			// rotation of 45 degrees per direction step is negated to match the clockwise order of
			// directions.
			setPrimitiveTrainClr(TrainClr[n]);
			var transform = new Transform();
			transform.translate(TrainX[n] * 16 + 8, TrainY[n] * 16 + 8, 0f);
			transform.rotate(0f, 0f, 1f, -TrainV[n] * 45);
			graphics3D.renderObject3D(m_prTrain, transform);
		}
		if (m_bTrainLock == 0)
		{
			set3dCursor();
			graphics3D.renderObject3D(m_prCursorP, null);
			graphics3D.renderObject3D(m_prCursorW, null);
		}
		graphics3D.flushBuffer();
	}

	/// <summary>
	/// Writes cursor geometry into the shared vertex arrays as x, y, z triples. The pointer is a
	/// triangle with its tip on the fine point and its other corners 30 units up. The cell marker's
	/// 16 vertices trace two nested squares as pairs of corners, inset 1 and 2 units inside the
	/// 16-unit cell.
	/// </summary>
	public void set3dCursor()
	{
		var array = m_prCursorP.getVertexArray();
		array[0] = m_swa[3];
		array[1] = m_swa[2];
		array[2] = 0;
		array[3] = m_swa[3] + 5;
		array[4] = m_swa[2] + -5;
		array[5] = 30;
		array[6] = m_swa[3] + -5;
		array[7] = m_swa[2] + 5;
		array[8] = 30;
		var num6 = m_swa[6] * 16;
		var num7 = m_swa[7] * 16;
		array = m_prCursorW.getVertexArray();
		array[0] = num7 + 1;
		array[1] = num6 + 1;
		array[2] = 1;
		array[3] = num7 + 15;
		array[4] = num6 + 1;
		array[5] = 1;
		array[6] = num7 + 15;
		array[7] = num6 + 1;
		array[8] = 1;
		array[9] = num7 + 15;
		array[10] = num6 + 15;
		array[11] = 1;
		array[12] = num7 + 15;
		array[13] = num6 + 15;
		array[14] = 1;
		array[15] = num7 + 1;
		array[16] = num6 + 15;
		array[17] = 1;
		array[18] = num7 + 1;
		array[19] = num6 + 15;
		array[20] = 1;
		array[21] = num7 + 1;
		array[22] = num6 + 1;
		array[23] = 1;
		array[24] = num7 + 2;
		array[25] = num6 + 2;
		array[26] = 1;
		array[27] = num7 + 14;
		array[28] = num6 + 2;
		array[29] = 1;
		array[30] = num7 + 14;
		array[31] = num6 + 2;
		array[32] = 1;
		array[33] = num7 + 14;
		array[34] = num6 + 14;
		array[35] = 1;
		array[36] = num7 + 14;
		array[37] = num6 + 14;
		array[38] = 1;
		array[39] = num7 + 2;
		array[40] = num6 + 14;
		array[41] = 1;
		array[42] = num7 + 2;
		array[43] = num6 + 14;
		array[44] = 1;
		array[45] = num7 + 2;
		array[46] = num6 + 2;
		array[47] = 1;
	}

	public unsafe void putMsg(sbyte* s, int t)
	{
		putMsg(new J_String(s), t);
	}

	/// <summary>
	/// The string is copied into the message window, which shows for t frames counted down in
	/// nextFrame.
	/// </summary>
	public void putMsg(J_String s, int t)
	{
		m_tuw.setString(m_iWndMsg, 0, new J_String(s));
		m_iMsgWait = t;
	}

	/// <summary>
	/// Previews the rail from the start cell to the cursor using screen pixel positions. Both
	/// positions carry the same font offset, so only the direction between them matters.
	/// </summary>
	public void putPlan()
	{
		var num = m_swa[4] * m_iBlockSize + m_fontM.getHeight();
		var num2 = m_swa[5] * m_iBlockSize;
		var num3 = m_iFY - m_swa[8];
		var num4 = m_iFX - m_swa[9];
		var num5 = num3 * m_iBlockSize + m_fontM.getHeight();
		var num6 = num4 * m_iBlockSize;
		extendRail(getDirection(num, num2, num5, num6), 0);
	}

	public void putDiaGraduation()
	{
		var num = m_tuw.m_iaY[m_iWndDia] + m_iDiaSize * 7;
		var num2 = m_tuw.m_iaX[m_iWndDia] + m_iDiaSize * 4;
		m_tug.setColor(16777215);
		for (var i = 0; i <= m_iDiaSize * 5; i += m_iDiaSize * 5)
		{
			m_tug.m_g.drawLine(num2, num + i, num2 + m_iDiaSize * 48, num + i);
		}
		for (var j = 0; j <= m_iDiaSize * 48; j += m_iDiaSize * 4)
		{
			m_tug.m_g.drawLine(num2 + j, num, num2 + j, num + m_iDiaSize * 5);
		}
	}

	public void putDiaMain()
	{
		m_tuw.put(m_iWndDia);
		putDiaGraduation();
	}

	public void putPointDia()
	{
		putDiaMain();
		// The point's 6 packed bytes are expanded to 48 entries, so putDiaData draws points and
		// stations alike.
		putDiaData(toASBFromABit(PointDD, searchPointIndex() * 6, 6), 0);
		if (m_bPointCmd != 0)
		{
			m_tuw.put(m_iWndPointCmd);
		}
	}

	public void putStationDia()
	{
		putDiaMain();
		putDiaData(StationDD, searchStationIndex() * 48);
		putStationState();
		if (m_bStationCmd != 0)
		{
			m_tuw.put(m_iWndStationCmd);
			m_tuw.put(m_iWndStationState);
		}
	}

	/// <summary>
	/// Each bit is a half-segment from the cell centre, going clockwise on screen from bit 1 up: 2
	/// up-right, 4 right, 8 down-right, 16 down, 32 down-left, 64 left, 128 up-left. A single-bit
	/// mask also gets a dark square marking a dead end.
	/// </summary>
	public void putRail(int y, int x, int t, int c)
	{
		var num = m_iBlockSize / 2;
		var num2 = getHeight() - (y * m_iBlockSize + num);
		var num3 = x * m_iBlockSize + num;
		if ((t & 1) != 0)
		{
			putRail_main(num2, num3, -num, 0, c);
		}
		if ((t & 2) != 0)
		{
			putRail_main(num2, num3, -num, num, c);
		}
		if ((t & 4) != 0)
		{
			putRail_main(num2, num3, 0, num, c);
		}
		if ((t & 8) != 0)
		{
			putRail_main(num2, num3, num, num, c);
		}
		if ((t & 16) != 0)
		{
			putRail_main(num2, num3, num, 0, c);
		}
		if ((t & 32) != 0)
		{
			putRail_main(num2, num3, num, -num, c);
		}
		if ((t & 64) != 0)
		{
			putRail_main(num2, num3, 0, -num, c);
		}
		if ((t & 128) != 0)
		{
			putRail_main(num2, num3, -num, -num, c);
		}
		if (countBitByte(t) == 1)
		{
			m_tug.setColor(0);
			m_tug.m_g.fillRect(num3 - 2, num2 - 2, 5, 5);
		}
	}

	/// <summary>
	/// Draws two dark lines shifted one pixel to either side of the segment, then the coloured line
	/// between them, giving an outline.
	/// </summary>
	public void putRail_main(int y, int x, int w, int v, int c)
	{
		var num = 0;
		var num2 = 0;
		var num3 = 0;
		var num4 = 0;
		if (v == 0)
		{
			num = -1;
			num3 = 1;
		}
		else if (w == 0)
		{
			num2 = -1;
			num4 = 1;
		}
		else if (v * w > 0)
		{
			num2 = 1;
			num3 = 1;
		}
		else
		{
			num2 = -1;
			num3 = 1;
		}
		m_tug.setColor(0);
		m_tug.m_g.drawLine(x + num, y + num2, x + v + num, y + w + num2);
		m_tug.m_g.drawLine(x + num3, y + num4, x + v + num3, y + w + num4);
		m_tug.setColor(c);
		m_tug.m_g.drawLine(x, y, x + v, y + w);
	}

	/// <summary>
	/// Reads as many values as the array holds, in index order; the matching writeDOS overload
	/// writes them in the same order.
	/// </summary>
	public void readDIS(DataInputStream dis, int[] v)
	{
		for (var i = 0; i < v.Length; i++)
		{
			v[i] = dis.readInt();
		}
	}

	public void readDIS(DataInputStream dis, short[] v)
	{
		for (var i = 0; i < v.Length; i++)
		{
			v[i] = dis.readShort();
		}
	}

	public void readDIS(DataInputStream dis, long[] v)
	{
		for (var i = 0; i < v.Length; i++)
		{
			v[i] = dis.readLong();
		}
	}

	/// <summary>
	/// For each direction of the tile under the cursor, removes the opposite bit from the neighbour
	/// in that direction. Bit 1, for instance, clears 16 on the cell at y+1. A neighbour left with
	/// no bits becomes type 0. The tile itself is cleared for 100.
	/// </summary>
	public void removeRail()
	{
		var mapPrm = getMapPrm(m_swa[6], m_swa[7]);
		if ((mapPrm & 1) != 0)
		{
			removeRail_main(16, 1, 0);
		}
		if ((mapPrm & 2) != 0)
		{
			removeRail_main(32, 1, 1);
		}
		if ((mapPrm & 4) != 0)
		{
			removeRail_main(64, 0, 1);
		}
		if ((mapPrm & 8) != 0)
		{
			removeRail_main(128, -1, 1);
		}
		if ((mapPrm & 16) != 0)
		{
			removeRail_main(1, -1, 0);
		}
		if ((mapPrm & 32) != 0)
		{
			removeRail_main(2, -1, -1);
		}
		if ((mapPrm & 64) != 0)
		{
			removeRail_main(4, 0, -1);
		}
		if ((mapPrm & 128) != 0)
		{
			removeRail_main(8, 1, -1);
		}
		setMapTyp(m_swa[6], m_swa[7], 0);
		addFund(-100L);
		// A three-bit tile was a point, so its slot is freed; the slot is found by its
		// still-stored coordinates.
		if (countBitByte(mapPrm) == 3)
		{
			PointY[searchPointIndex()] = -1;
		}
	}

	public void removeRail_main(int p, int w, int v)
	{
		var y = m_swa[6] + w;
		var x = m_swa[7] + v;
		setMapPrm(y, x, getMapPrm(y, x) ^ p);
		if (getMapPrm(y, x) == 0)
		{
			setMapTyp(y, x, 0);
		}
	}

	/// <summary>
	/// Expects a station under the cursor, since the index found is used directly.
	/// </summary>
	public void removeStation()
	{
		StationY[searchStationIndex()] = -1;
		setMapTyp(m_swa[6], m_swa[7], 0);
		addFund(-1000L);
	}

	/// <summary>
	/// Updates every building tile once an hour. Pr2 decays by Pr2/8 + 8 and is floored at 0, so 80
	/// becomes 62.
	/// </summary>
	public void renewPassenger(int nt)
	{
		for (var i = 0; i < 64; i++)
		{
			for (var j = 0; j < 64; j++)
			{
				var mapTyp = getMapTyp(i, j);
				var level = -1;
				if (mapTyp >= 6 && mapTyp <= 12)
				{
					level = mapTyp - 6;
				}
				if (mapTyp >= 13 && mapTyp <= 19)
				{
					level = mapTyp - 13;
				}
				if (level == -1)
				{
					continue;
				}
				addMapPr2(i, j, -getMapPr2(i, j) / 8 - 8);
				if (getMapPr2(i, j) < 0)
				{
					setMapPr2(i, j, 0);
				}
				// A positive Prm decays the same way, and the tile goes no further this hour.
				if (getMapPrm(i, j) > 0)
				{
					addMapPrm(i, j, -getMapPrm(i, j) / 8 - 8);
					if (getMapPrm(i, j) < 0)
					{
						setMapPrm(i, j, 0);
					}
					continue;
				}
				// The rest runs only when the hour of day is 0, that is once a day.
				if (nt != 0)
				{
					continue;
				}
				// A negative Prm is the chance out of 3000 that the building reverts to type 2.
				if (RND_get(3000) < -getMapPrm(i, j))
				{
					setMapTyp(i, j, 2);
				}
				// mapTyp - level is the family base, 6 or 13, so Prm sinks by one a day down to -6
				// or -13. A family-0 building reaches -6 after six days and then reverts with
				// chance 6 in 3000 a day.
				if (getMapPrm(i, j) > -(mapTyp - level))
				{
					addMapPrm(i, j, -1);
				}
			}
		}
	}

	/// <summary>
	/// Boards a new passenger group onto train n at the station beside it, which must exist. It
	/// returns without boarding when all 16 slots are in use. Passengers are gathered in sixteenths
	/// from diamond rings of radius 1 to 15 around the station, two kinds per tile, and gathering
	/// stops once the check against 250 aboard trips.
	/// </summary>
	public void takeTrain(int n, int sms)
	{
		var onBoard = 0;
		var i = 0;
		while (i < 16)
		{
			var group = TrainaPaO[n * 16 + i] + TrainaPaH[n * 16 + i];
			if (group == 0)
			{
				break;
			}
			onBoard += group;
			i++;
		}
		if (i == 16)
		{
			return;
		}
		// i becomes the absolute slot index of the first empty group.
		i += n * 16;
		var st = searchStopStation(n);
		var y = StationY[st];
		var x = StationX[st];
		TrainaSS[i] = (sbyte)st;
		var fromO = 0;
		var fromH = 0;
		for (var j = 1; j < 16; j++)
		{
			int dy;
			for (dy = -j; dy <= j; dy++)
			{
				var dx = abs(dy) - j;
				var got = takeTrain_main(y + dy, x + dx, j, sms, 0);
				fromH += got;
				if (onBoard + (fromO + fromH + got >> 4) >= 250)
				{
					break;
				}
				got = takeTrain_main(y + dy, x + dx, j, sms, 1);
				fromO += got;
				if (onBoard + (fromO + fromH + got >> 4) >= 250)
				{
					break;
				}
				if (dx == 0)
				{
					continue;
				}
				got = takeTrain_main(y + dy, x - dx, j, sms, 0);
				fromH += got;
				if (onBoard + (fromO + fromH + got >> 4) >= 250)
				{
					break;
				}
				got = takeTrain_main(y + dy, x - dx, j, sms, 1);
				fromO += got;
				if (onBoard + (fromO + fromH + got >> 4) >= 250)
				{
					break;
				}
			}
			// The ring was left at the limit: no further ring boards.
			if (dy <= j)
			{
				break;
			}
		}
		// Stored counts are whole passengers: 100 sixteenths of H become 6.
		TrainaPaH[i] = (short)(fromH >> 4);
		TrainaPaO[i] = (short)(fromO >> 4);
	}

	public void writeDOS(DataOutputStream dos, long[] dt)
	{
		for (var i = 0; i < dt.Length; i++)
		{
			dos.writeLong(dt[i]);
		}
	}

	public void writeDOS(DataOutputStream dos, int[] dt)
	{
		for (var i = 0; i < dt.Length; i++)
		{
			dos.writeInt(dt[i]);
		}
	}

	public void writeDOS(DataOutputStream dos, short[] dt)
	{
		for (var i = 0; i < dt.Length; i++)
		{
			dos.writeShort(dt[i]);
		}
	}

	/// <summary>
	/// Writes the bytes raw in one call, unlike the element-wise overloads.
	/// </summary>
	public void writeDOS(DataOutputStream dos, sbyte[] dt)
	{
		dos.write(dt, 0, dt.Length);
	}

	/// <summary>
	/// Free slots hold PointY -1, which never matches an on-map row.
	/// </summary>
	public int searchPointIndex(int y, int x)
	{
		var i = 0;
		while (i < 64)
		{
			if (PointY[i] == y && PointX[i] == x)
			{
				return i;
			}
			i++;
		}
		return -1;
	}

	public int searchPointIndex()
	{
		return searchPointIndex(m_swa[4] + m_swa[8], m_swa[5] + m_swa[9]);
	}

	public int searchStationIndex(int y, int x)
	{
		var i = 0;
		while (i < 80)
		{
			if (StationY[i] == y && StationX[i] == x)
			{
				return i;
			}
			i++;
		}
		return -1;
	}

	public int searchStationIndex()
	{
		return searchStationIndex(m_swa[4] + m_swa[8], m_swa[5] + m_swa[9]);
	}

	/// <summary>
	/// Looks for a station on the tile 90 degrees clockwise of the train's direction, then on the
	/// opposite side; &amp; 7 wraps the direction. A train heading 0 checks x+1, then x-1. Returns
	/// -1 if neither holds a station.
	/// </summary>
	public int searchStopStation(int n)
	{
		var d = TrainV[n] + 2 & 7;
		var y = TrainY[n] + getVY(d);
		var x = TrainX[n] + getVX(d);
		var st = searchStationIndex(y, x);
		int result;
		if (st != -1)
		{
			result = st;
		}
		else
		{
			d = TrainV[n] + 6 & 7;
			y = TrainY[n] + getVY(d);
			x = TrainX[n] + getVX(d);
			st = searchStationIndex(y, x);
			if (st != -1)
			{
				result = st;
			}
			else
			{
				result = -1;
			}
		}
		return result;
	}

	public void addFund(long l)
	{
		// Every fund change goes through setFund, which stores m_la[1] and then calls the
		// parameterless overload.
		setFund(m_la[1] + l);
	}

	public void setFund(long l)
	{
		m_la[1] = l;
		setFund();
	}

	/// <summary>
	/// Off-map writes are ignored. Type and Prm are always written together, so changing a type
	/// resets Prm (to 0 in the three-argument overload), and the cell's 3D data is then updated.
	/// </summary>
	public void setMapTyp(int y, int x, int t, int p)
	{
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			return;
		}
		m_sbaMapTyp[y * 64 + x] = (sbyte)t;
		m_sbaMapPrm[y * 64 + x] = (sbyte)p;
		setMapTyp3D(y, x);
	}

	public void setMapTyp(int y, int x, int t)
	{
		setMapTyp(y, x, t, 0);
	}

	public void addMapPrm(int y, int x, int a)
	{
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			return;
		}
		// The sum is cast to sbyte, so results outside -128..127 wrap around.
		m_sbaMapPrm[y * 64 + x] = (sbyte)(m_sbaMapPrm[y * 64 + x] + a);
	}

	public void addMapPr2(int y, int x, int a)
	{
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			return;
		}
		m_sbaMapPr2[y * 64 + x] = (sbyte)(m_sbaMapPr2[y * 64 + x] + a);
	}

	public void setMapPrm(int y, int x, int p)
	{
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			return;
		}
		m_sbaMapPrm[y * 64 + x] = (sbyte)p;
	}

	public void setMapPr2(int y, int x, int p)
	{
		if (y < 0 || y >= 64 || x < 0 || x >= 64)
		{
			return;
		}
		m_sbaMapPr2[y * 64 + x] = (sbyte)p;
	}

	public void addMapVal(int yx, int a)
	{
		setMapVal(yx, m_sbaMapVal[yx] + a);
	}

	/// <summary>
	/// For types 0, 4 and 5, the tiles isBuyLand rejects, m_la[3] follows the change in land value.
	/// Going from 8 to 16 adds 256 - 128 = 128.
	/// </summary>
	public void setMapVal(int yx, int p)
	{
		var y = yx / 64;
		var x = yx % 64;
		var mapTyp = getMapTyp(y, x);
		switch (mapTyp)
		{
			case 4:
			case 5:
			case 0:
				m_la[3] -= getLandValue(y, x);
				m_la[3] += getLandValue(p);
				break;
		}
		m_sbaMapVal[yx] = (sbyte)p;
	}

	/// <summary>
	/// Sets the first five colour entries of the shared train primitive.
	/// </summary>
	public void setPrimitiveTrainClr(int c)
	{
		var array = m_prTrain.getColorArray();
		array[4] = c;
		array[3] = c;
		array[2] = c;
		array[1] = c;
		array[0] = c;
	}

	/// <summary>
	/// Leaves the 3D view, if active. The cursor moves to the screen centre and the view offset is
	/// chosen so the cursor keeps the cell picked in 3D. The loops then shift the offset until that
	/// cell lies in 0..63.
	/// </summary>
	public void to2D()
	{
		if (m_sba[6] == 0)
		{
			return;
		}
		m_sba[6] = 0;
		m_swa[4] = (short)(getHeight() / m_iBlockSize / 2);
		m_swa[5] = (short)(getWidth() / m_iBlockSize / 2);
		m_swa[8] = (short)(m_swa[6] - m_swa[4]);
		m_swa[9] = (short)(m_swa[7] - m_swa[5]);
		while (true)
		{
			m_swa[6] = (short)(m_swa[4] + m_swa[8]);
			if (m_swa[6] >= 0)
			{
				break;
			}
			m_swa[8] = (short)(m_swa[8] + 1);
		}
		while (true)
		{
			m_swa[7] = (short)(m_swa[5] + m_swa[9]);
			if (m_swa[7] >= 0)
			{
				break;
			}
			m_swa[9] = (short)(m_swa[9] + 1);
		}
		while (true)
		{
			m_swa[6] = (short)(m_swa[4] + m_swa[8]);
			if (m_swa[6] < 64)
			{
				break;
			}
			m_swa[8] = (short)(m_swa[8] - 1);
		}
		while (true)
		{
			m_swa[7] = (short)(m_swa[5] + m_swa[9]);
			if (m_swa[7] < 64)
			{
				break;
			}
			m_swa[9] = (short)(m_swa[9] - 1);
		}
	}

	/// <summary>
	/// Returns the next direction bit of d after v, wrapping at 8; v = -1 starts the search at bit
	/// 0. d must have one of its low 8 bits set, or the loop never ends. For example, d = 17 with v
	/// = 0 gives 4.
	/// </summary>
	public int nextVector(int d, int v)
	{
		do
		{
			v++;
			if (v == 8)
			{
				v = 0;
			}
		}
		while ((1 << v & d) == 0);
		return v;
	}

	public readonly TUGrph m_tug = new TUGrph();

	public readonly TUWnd2 m_tuw = new TUWnd2();

	/// <summary>
	/// Shared by all instances: one key mask and one counter per key index.
	/// </summary>
	public static int[] m_iaKA = new int[19];

	public static sbyte[] m_sbaKey = new sbyte[19];

	public DJFont m_fontM;

	public DJFont m_fontS;

	public DJFont m_fontT;

	/// <summary>
	/// Together with RND_count, the whole state of RND_get.
	/// </summary>
	public int RND_type;

	public int RND_count;

	/// <summary>
	/// Screen selector; paint draws nothing below 2, and state 10 is the running map.
	/// </summary>
	public int m_iState;

	public int m_iWndTitleBG;

	public int m_iWndTitleMenu;

	public int m_iWndTitleSonotaA;

	public int m_iWndTitleSonotaB;

	public int m_iWndTitleLogin;

	public int m_iWndCmd;

	public int m_iWndCRail;

	public int m_iWndCTrain;

	public int m_iWndCStation;

	public int m_iWndCTochi;

	public int m_iWndCFunc;

	public int m_iWndDate;

	public int m_iWndFund;

	public int m_iWndTime;

	public int m_iWndMsg;

	public int m_iWndCoordinate;

	public int m_iWndPointCmd;

	public int m_iWndStationCmd;

	public int m_iWndStationState;

	public int m_iWndTrainCmd;

	public int m_iWndTrainState;

	public int m_iWndDia;

	public int m_iWndDiaTime;

	public int m_iWndTrainList;

	public int m_iWndRank;

	public int m_iWndYesNo;

	public int m_iWndBuyTrain;

	public int m_iWndEntryMain;

	public int m_iWndEntryCmd;

	public int m_iWndRankResultMain;

	public int m_iWndRankResultCmd;

	/// <summary>
	/// Frames left for the current message; 0 means none is shown.
	/// </summary>
	public int m_iMsgWait;

	public int m_bRepaint;

	public int m_bPaint;

	public int m_bSend;

	public int m_bLogin;

	/// <summary>
	/// Nonzero blocks all drawing in paint; processIMEEvent sets it to 3.
	/// </summary>
	public static int m_b2IME;

	public readonly static J_String m_sIME = new J_String();

	public J_String m_sNickName;

	/// <summary>
	/// Index of the direction shown by drawArrow, or -1 for none.
	/// </summary>
	public int m_iArrow;

	public int m_bCmd;

	public int m_bCRail;

	public int m_bCStation;

	public int m_bCTrain;

	public int m_bCTochi;

	public int m_bCFunc;

	public int m_iCmdNow;

	public int m_iCursor;

	public int m_iYesNoPos;

	public int m_iYesNoY;

	public int m_iSubCmdPos;

	/// <summary>
	/// Running total filled by selectRegion and charged by the build and land actions.
	/// </summary>
	public long m_sqwCost;

	/// <summary>
	/// Map cell where a rail plan or region starts; -1 means no start is set.
	/// </summary>
	public int m_iFY;

	public int m_iFX;

	public int m_iFT;

	public int m_iSY;

	public int m_iDia;

	public int m_bPointDia;

	public int m_bPointCmd;

	public int m_bStationDia;

	public int m_bStationCmd;

	public int m_bTrainCmd;

	public int m_bBuyTrain;

	public int m_bYesNo;

	/// <summary>
	/// Timetable position 0..47, moved by m_iDiaPS and bounded by m_iDiaPF in checkDiaKey.
	/// </summary>
	public int m_iDiaPos;

	public int m_iDiaPF;

	public int m_iDiaPS;

	public int m_iTrainNo;

	public int m_bTrainLock;

	/// <summary>
	/// Highlighted row of the train list, counted from the first shown train m_iTrainS.
	/// </summary>
	public int m_iTrainC;

	public int m_iTrainS;

	public int m_bTrain;

	public uint m_dwCount;

	public int m_iBeforeHour;

	public int m_iBeforeMonth;

	/// <summary>
	/// Train type chosen for purchase, 0..27, which also indexes BuyTrainClr.
	/// </summary>
	public int m_iBuyTrain;

	/// <summary>
	/// Colour part being edited: 0 for none, 1 to 3 for bytes 2 to 0 of the preset.
	/// </summary>
	public int m_iBuyTrainClr;

	public int m_iPYB;

	public int m_iPXB;

	public Transform m_trans;

	public Primitive m_prCursorW;

	public Primitive m_prCursorP;

	public Primitive m_prSea;

	public Primitive m_prPlatform;

	public Primitive m_prTrain;

	public Primitive[] m_praGround;

	public Primitive[] m_praBuilding;

	/// <summary>
	/// Pixel size of one map cell, set by renewBlockSize.
	/// </summary>
	public int m_iBlockSize;

	public int m_iDiaSize;

	/// <summary>
	/// m_sba[3] pauses nextFrame when positive, bit 0 of m_sba[5] shows the fund window, and
	/// m_sba[6] nonzero is the 3D view.
	/// </summary>
	public sbyte[] m_sba;

	/// <summary>
	/// m_swa[0] is develop's RndMap cursor and m_swa[1] the zoom. m_swa[2] and m_swa[3] are the
	/// fine 3D coordinates 0..1023. m_swa[4] and m_swa[5] are the cursor's screen row and column,
	/// m_swa[6] and m_swa[7] its map cell, and m_swa[8] and m_swa[9] the view offset.
	/// </summary>
	public short[] m_swa;

	/// <summary>
	/// m_la[0] is the clock in milliseconds and m_la[1] the fund. m_la[3] is raised by purchases
	/// and lowered by sales, and buyTrain counts it together with the fund.
	/// </summary>
	public long[] m_la;

	/// <summary>
	/// Tile type per cell, index y*64+x; 6..12 and 13..19 are the two building families.
	/// </summary>
	public sbyte[] m_sbaMapTyp;

	/// <summary>
	/// Per-cell parameter: rail direction bits, the station index on type 5, or a growth counter on
	/// buildings.
	/// </summary>
	public sbyte[] m_sbaMapPrm;

	/// <summary>
	/// Per-cell fill of a building, raised as passengers arrive and decayed hourly.
	/// </summary>
	public sbyte[] m_sbaMapPr2;

	/// <summary>
	/// Land value per cell, spread outward from stations by develop and priced by getLandValue.
	/// </summary>
	public sbyte[] m_sbaMapVal;

	/// <summary>
	/// Six packed bytes per point, expanded to 48 entries for display.
	/// </summary>
	public sbyte[] PointDD;

	/// <summary>
	/// Row of each point slot, -1 when free.
	/// </summary>
	public sbyte[] PointY;

	public sbyte[] PointX;

	public short[] RndMap;

	public sbyte[] StationDD;

	/// <summary>
	/// Row of each station slot, -1 when free.
	/// </summary>
	public sbyte[] StationY;

	public sbyte[] StationX;

	/// <summary>
	/// Demand counters that develop reads to pick a family and trainGetOff changes.
	/// </summary>
	public int[] StationPDH;

	public int[] StationPDO;

	public int[] StationPLM;

	/// <summary>
	/// Count of passengers unloaded at or returning from the station.
	/// </summary>
	public int[] StationPTM;

	/// <summary>
	/// Row of each train slot: -2 empty, -1 bought but not placed.
	/// </summary>
	public sbyte[] TrainY;

	public sbyte[] TrainX;

	public sbyte[] TrainV;

	public int[] TrainC;

	/// <summary>
	/// Boarding station of each passenger group, at index train*16 + slot.
	/// </summary>
	public sbyte[] TrainaSS;

	public short[] TrainaPaH;

	public short[] TrainaPaO;

	/// <summary>
	/// A negative value is a wait of that magnitude, used by advanceTrain_nextCount.
	/// </summary>
	public int[] TrainSP;

	public sbyte[] TrainTyp;

	public int[] TrainClr;

	public int[] BuyTrainClr;

	public sbyte[] LoginID;

	public sbyte[] LoginPass;

	public sbyte m_bPutTNo;
}
