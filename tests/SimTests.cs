/*
 * Exercises the simulation directly, without menus: each test lays land, rail and stations with
 * MainCanvas methods, places train 0 and moves the game clock on with nextFrame. It then checks
 * the train's cell, direction and stop state, its passengers and the funds. The helpers only set
 * fields and call construct methods, so they depend on the view sitting at the map's corner.
 */
using Xunit;

public class SimTests
{
	/// <summary>
	/// Each test saves into its own empty current directory.
	/// </summary>
	public SimTests()
	{
		var d = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
		System.IO.Directory.CreateDirectory(d);
		System.IO.Directory.SetCurrentDirectory(d);
	}

	static MainCanvas canvas()
	{
		var c = RunTests.newCanvas();
		c.init();
		return c;
	}

	/// <summary>
	/// A new game with the view at the map's corner (screen row/col = map row/col) and owned land
	/// on rows y..w, cols x..v.
	/// </summary>
	static MainCanvas newGame(int y, int x, int w, int v)
	{
		var c = canvas();
		c.startGame(0);
		c.m_swa[8] = 0;
		c.m_swa[9] = 0;
		// When w < y or v < x no land is set, as the function-key test uses.
		for (var i = y; i <= w; i++)
		{
			for (var j = x; j <= v; j++)
			{
				c.setMapTyp(i, j, 0);
			}
		}
		return c;
	}

	static void cursor(MainCanvas c, int y, int x)
	{
		// Both pairs are set to the same cell, so rail runs from (m_iFY, m_iFX) to this one cell.
		c.m_swa[4] = c.m_swa[6] = (short)y;
		c.m_swa[5] = c.m_swa[7] = (short)x;
	}

	static void rail(MainCanvas c, int y, int x, int w, int v)
	{
		c.m_iFY = y;
		c.m_iFX = x;
		cursor(c, w, v);
		c.constructRail();
	}

	static void place(MainCanvas c, int y, int x, int v)
	{
		c.TrainY[0] = (sbyte)y;
		c.TrainX[0] = (sbyte)x;
		c.TrainV[0] = (sbyte)v;
		c.TrainTyp[0] = 0;
		c.TrainC[0] = 0;
		c.TrainSP[0] = 0;
	}

	/// <summary>
	/// Runs the clock ms on; nextFrame may stop early after 50 ms of real time.
	/// </summary>
	static void run(MainCanvas c, long ms)
	{
		var end = c.m_la[0] + ms;
		while (c.m_la[0] < end)
		{
			// Passes only the time left, and calls again with what remains after any early stop.
			c.nextFrame((int)(end - c.m_la[0]));
		}
	}

	// A type 0 train takes 192000 ms per straight cell and 271529 ms per diagonal one.

	[Fact]
	public void trainStopsCarriesAndEarns()
	{
		var c = newGame(9, 8, 13, 32);
		rail(c, 10, 10, 10, 30);
		cursor(c, 11, 12);
		c.constructStation();
		cursor(c, 11, 24);
		c.constructStation();
		c.setMapTyp(12, 12, 6);
		c.setMapTyp(12, 24, 13);
		place(c, 10, 10, 2);
		var f = c.m_la[1];
		// 384000 ms is two straight cells at 192000 each, so from column 10 the train reaches the
		// station at column 12 and stands with TrainSP -120000.
		run(c, 384000);
		Assert.Equal(12, c.TrainX[0]);
		Assert.Equal(-120000, c.TrainSP[0]);
		Assert.True(c.getTrainP(0) > 0);
		// Six hours (21600000 ms) of running must log passengers at the first station and raise
		// funds.
		run(c, 6 * 3600000L);
		Assert.True(c.StationPTM[0] > 0);
		Assert.True(c.m_la[1] > f);
	}

	[Fact]
	public void boardingStopsAtTheLimitForAllRings()
	{
		var c = newGame(9, 8, 13, 32);
		rail(c, 10, 10, 10, 30);
		cursor(c, 11, 12);
		c.constructStation();
		// Homes level 6 in rings 1 and 2: ring 1 alone reaches 250 passengers.
		c.setMapTyp(12, 12, 12);
		c.setMapTyp(9, 12, 12);
		place(c, 10, 12, 2);
		var p = c.getMapPrm(9, 12);
		c.takeTrain(0, 60000);
		Assert.True(c.getTrainP(0) >= 250);
		// Boarding stops at 250, so the ring 2 home at (9, 12) keeps its value.
		Assert.Equal(p, c.getMapPrm(9, 12));
	}

	[Fact]
	public void stationSetToPassIsPassed()
	{
		var c = newGame(9, 8, 11, 20);
		rail(c, 10, 10, 10, 20);
		cursor(c, 11, 12);
		var st = c.constructStation();
		for (var i = 0; i < 48; i++)
		{
			// All 48 entries set to 0 make the train pass: after two cells it is at column 12 with
			// speed 0 and no passengers.
			c.StationDD[st * 48 + i] = 0;
		}
		place(c, 10, 10, 2);
		run(c, 384000);
		Assert.Equal(12, c.TrainX[0]);
		Assert.Equal(0, c.TrainSP[0]);
		Assert.Equal(0, c.getTrainP(0));
	}

	[Fact]
	public void junctionFollowsPointBit()
	{
		var c = newGame(19, 9, 24, 21);
		rail(c, 20, 10, 20, 20);
		rail(c, 20, 15, 23, 18);
		var p = c.searchPointIndex(20, 15);
		Assert.Equal(70, c.getMapPrm(20, 15));
		place(c, 20, 12, 2);
		// Three cells (576000 ms) bring the train to the point at column 15; with the bit 0 it
		// keeps direction 2.
		run(c, 576000);
		Assert.Equal(15, c.TrainX[0]);
		Assert.Equal(2, c.TrainV[0]);
		// With the bit set for the current timetable slot, the train takes direction 1 and one
		// diagonal cell (271529 ms) brings it to (21, 16).
		c.setABit(c.PointDD, p * 48 + c.getDiaTime(0), 1);
		place(c, 20, 12, 2);
		run(c, 576000);
		Assert.Equal(1, c.TrainV[0]);
		run(c, 271529);
		Assert.Equal(21, c.TrainY[0]);
		Assert.Equal(16, c.TrainX[0]);
	}

	[Fact]
	public void deadEndTurnsTrainBack()
	{
		var c = newGame(39, 9, 41, 15);
		rail(c, 40, 10, 40, 14);
		place(c, 40, 12, 2);
		// The rail ends at column 14, so after two cells the train faces direction 6 and one cell
		// later is back at column 13.
		run(c, 384000);
		Assert.Equal(14, c.TrainX[0]);
		Assert.Equal(6, c.TrainV[0]);
		run(c, 192000);
		Assert.Equal(13, c.TrainX[0]);
		place(c, 40, 14, 2);
		run(c, 192000);
		Assert.Equal(14, c.TrainX[0]);
		Assert.Equal(6, c.TrainV[0]);
	}

	[Fact]
	public void planStopsBeforeStationAndFourthBit()
	{
		var c = newGame(29, 8, 38, 22);
		cursor(c, 30, 15);
		c.constructStation();
		c.m_iFY = 30;
		c.m_iFX = 10;
		cursor(c, 30, 20);
		c.extendRail(2, 0);
		// On owned land each cell costs 1000, so 5000 is columns 10..14; the plan stops before the
		// station at column 15 and builds nothing.
		Assert.Equal(5000, c.m_sqwCost);
		Assert.Equal(0, c.getMapTyp(30, 10));
		rail(c, 34, 10, 34, 20);
		rail(c, 34, 15, 37, 18);
		c.m_iFY = 37;
		c.m_iFX = 15;
		cursor(c, 34, 15);
		c.extendRail(4, 0);
		// Going up from row 37, the plan covers three cells (3000), and building stops at row 35,
		// leaving the point at (34, 15) as it was.
		Assert.Equal(3000, c.m_sqwCost);
		c.constructRail();
		Assert.Equal(35, c.m_iFY);
		Assert.Equal(70, c.getMapPrm(34, 15));
	}

	[Fact]
	public void loadGivesBackSavedGame()
	{
		var c = newGame(49, 9, 51, 15);
		rail(c, 50, 10, 50, 14);
		place(c, 50, 12, 2);
		c.saveGame(1, 0);
		var d = canvas();
		// Slot 2 holds nothing and gives 0; slot 1 gives 1 and must return the map, trains, the
		// clock array and the ground colours.
		Assert.Equal(0, d.loadGame(2, 0));
		Assert.Equal(1, d.loadGame(1, 0));
		Assert.Equal(c.m_sbaMapTyp, d.m_sbaMapTyp);
		Assert.Equal(c.m_sbaMapPrm, d.m_sbaMapPrm);
		Assert.Equal(c.TrainY, d.TrainY);
		Assert.Equal(c.TrainX, d.TrainX);
		Assert.Equal(c.m_la, d.m_la);
		Assert.Equal(c.m_praGround[49].getColorArray(), d.m_praGround[49].getColorArray());
	}

	[Fact]
	public void functionKeysChangeSpeedPauseAndFund()
	{
		var c = newGame(0, 0, -1, -1);
		// m_sbaKey is static and shared by all tests, so each key set here is put back to 0.
		MainCanvas.m_sbaKey[18] = 1;
		MainCanvas.m_sbaKey[14] = 1;
		MainCanvas.m_sbaKey[8] = 1;
		c.checkFunctionKey();
		// With keys 18, 14 and 8 down, m_sba[4] must become 13 and m_sba[3] and m_sba[5] 1; key 16
		// then brings m_sba[4] to 12 and leaves m_sba[3] at 1.
		Assert.Equal(13, c.m_sba[4]);
		Assert.Equal(1, c.m_sba[3]);
		Assert.Equal(1, c.m_sba[5]);
		MainCanvas.m_sbaKey[18] = 0;
		MainCanvas.m_sbaKey[14] = 0;
		MainCanvas.m_sbaKey[8] = 0;
		MainCanvas.m_sbaKey[16] = 1;
		c.checkFunctionKey();
		Assert.Equal(12, c.m_sba[4]);
		Assert.Equal(1, c.m_sba[3]);
		MainCanvas.m_sbaKey[16] = 0;
	}
}
