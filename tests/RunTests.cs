/*
 * Drives MainCanvas through its menus with simulated key presses and typed text, as a player
 * would, and checks its states, funds and map. keys and type feed input and run frames, newCanvas
 * gives a fresh canvas, and newGame uses them to reach a running game. Each test runs in its own
 * empty temporary directory.
 */
using Xunit;

// MainCanvas keeps its keys and typed text in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RunTests
{
	/// <summary>
	/// Saves and the ranking go under server/ in the current directory, so a new directory per test
	/// keeps earlier tests' files out. Within one test, two canvases share the same files.
	/// </summary>
	public RunTests()
	{
		var d = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
		System.IO.Directory.CreateDirectory(d);
		System.IO.Directory.SetCurrentDirectory(d);
	}

	// u d l r: arrows, e: Select, x: Soft1, s: Soft2, 0-9 and *: keypad; each key one frame down, one up
	internal static void keys(MainCanvas c, string k)
	{
		foreach (var ch in k)
		{
			// Letters map through the table, so 'r' at index 3 gives 18 (Right). Any other
			// character is taken as a digit, so '5' gives 5.
			var key = "udlrexs*".IndexOf(ch);
			key = key >= 0 ? new[] { 17, 19, 16, 18, 20, 21, 22, 10 }[key] : ch - '0';
			// A press and a release each get their own frame, so each key costs two run calls.
			c.keyDown(key);
			c.run();
			c.keyUp(key);
			c.run();
		}
	}

	internal static unsafe void type(MainCanvas c, string s)
	{
		var b = new J_String(s).getBytes();
		// The array is one byte longer and starts zeroed, so the text passed by pointer ends in a
		// zero byte. fixed pins it while processIMEEvent reads it.
		var a = new sbyte[b.Length + 1];
		b.CopyTo(a, 0);
		fixed (sbyte* p = a)
		{
			c.processIMEEvent(p);
		}
		// Frames run until the canvas clears m_b2IME. If it never clears, this loop does not end.
		while (MainCanvas.m_b2IME != 0)
		{
			c.run();
		}
	}

	// initFont makes fonts only when the screen size changes: one canvas a process, as the program has
	internal static MainCanvas newCanvas()
	{
		DJFont.m_iScr = 0;
		return new MainCanvas();
	}

	// a new game from the title, paused, with the cursor on map cell (8, 8)
	internal static MainCanvas newGame()
	{
		var c = newCanvas();
		c.init();
		c.run();
		keys(c, "e");
		c.run();
		keys(c, "5");
		return c;
	}

	[Fact]
	public void getDirectionGivesEightDirections()
	{
		var c = newCanvas();
		for (var i = 0; i < 8; i++)
		{
			// For each of the eight directions, a point 5 steps along (getVY, getVX) from (10, 10)
			// must map back to the same direction.
			Assert.Equal(i, c.getDirection(10 + c.getVY(i) * 5, 10 + c.getVX(i) * 5, 10, 10));
		}
	}

	[Fact]
	public void titleStartsNewGameAndContinueNeedsSave()
	{
		var c = newCanvas();
		c.init();
		// Down and Select on the title, with no save in the fresh directory, must leave the state
		// at 2. Up and Select then start a game.
		keys(c, "de");
		Assert.Equal(2, c.m_iState);
		keys(c, "ue");
		c.run();
		Assert.Equal(10, c.m_iState);
		Assert.Equal(100000, c.m_la[1]);
		Assert.Contains(c.m_sbaMapTyp, t => t == 3);
		Assert.Contains(c.m_sbaMapTyp, t => t >= 6);
		var t0 = c.m_la[0];
		c.run();
		// One more frame must move the game clock forward.
		Assert.True(c.m_la[0] > t0);
	}

	[Fact]
	public void railLayAndRemove()
	{
		var c = newGame();
		for (var x = 8; x < 12; x++)
		{
			c.setMapTyp(8, x, 2);
		}
		c.setMapTyp(9, 10, 2);
		// Rail, Lay, the start, three cells right, Yes; then cancel ends laying.
		keys(c, "eeeerrree");
		// Four cells on grass at 1000 + 64 each: 100000 - 4256 = 95744.
		Assert.Equal(100000 - 4 * (1000 + 64), c.m_la[1]);
		Assert.Equal(new[] { 4, 68, 68, 64 }, new[] { c.getMapPrm(8, 8), c.getMapPrm(8, 9), c.getMapPrm(8, 10), c.getMapPrm(8, 11) });
		Assert.Equal(4, c.getMapTyp(8, 11));
		keys(c, "xleede");
		Assert.Equal(0, c.getMapTyp(8, 10));
		Assert.Equal(64, c.getMapPrm(8, 9));
		// Removing the rail at (8, 10) costs another 100, leaving 95644.
		Assert.Equal(100000 - 4 * (1000 + 64) - 100, c.m_la[1]);
		// Remove on grass: a message, nothing changes.
		keys(c, "ueee");
		Assert.Equal(2, c.getMapTyp(9, 10));
		Assert.NotEqual(0, c.m_iMsgWait);
	}

	[Fact]
	public void stationBuildAndRemove()
	{
		var c = newGame();
		c.setMapTyp(8, 8, 2);
		keys(c, "eddee");
		Assert.Equal(5, c.getMapTyp(8, 8));
		// The station on grass costs 20000 + 64, leaving 79936.
		Assert.Equal(100000 - 20000 - 64, c.m_la[1]);
		keys(c, "eede");
		Assert.Equal(0, c.getMapTyp(8, 8));
		Assert.Equal(-1, c.StationY[0]);
	}

	[Fact]
	public void landBuyAndSell()
	{
		var c = newGame();
		for (var y = 8; y < 10; y++)
		{
			for (var x = 8; x < 10; x++)
			{
				c.setMapTyp(y, x, 2);
			}
		}
		keys(c, "edddeeeuree");
		// Four cells at 64 each gives the cost of 256, which moves from funds into m_la[3].
		Assert.Equal(4 * 64, c.m_sqwCost);
		Assert.Equal(0, c.getMapTyp(9, 9));
		Assert.Equal(100000 - 256, c.m_la[1]);
		Assert.Equal(256, c.m_la[3]);
		keys(c, "xeedeeldee");
		Assert.Equal(1, c.getMapTyp(8, 8));
		Assert.Equal(0, c.m_la[3]);
		// Selling returns 95 percent, with integer division: 256 * 95 / 100 = 243, so funds end at
		// 99987.
		Assert.Equal(100000 - 256 + 256 * 95 / 100, c.m_la[1]);
	}

	[Fact]
	public void trainBuyPlaceAndSell()
	{
		var c = newGame();
		c.m_iFY = 8;
		c.m_iFX = 8;
		c.m_swa[5] = 12;
		c.constructRail();
		c.m_swa[5] = 9;
		var funds = c.m_la[1];
		// Train, Buy, slot 0, Yes; then List, slot 0, Place on the rail cell facing east.
		keys(c, "edeeee");
		// A bought train stays off the map (row -1) until it is placed.
		Assert.Equal(-1, c.TrainY[0]);
		Assert.Equal(funds - 20000, c.m_la[1]);
		keys(c, "xdeeeee");
		Assert.Equal(new[] { 8, 8, 2 }, new int[] { c.TrainY[0], c.TrainX[0], c.TrainV[0] });
		// State from the map, then Sell through the list.
		keys(c, "ex");
		keys(c, "ueeeeddee");
		Assert.Equal(-2, c.TrainY[0]);
		// Selling returns 14000 of the 20000 paid and marks the slot with row -2.
		Assert.Equal(funds - 20000 + 14000, c.m_la[1]);
		c.setFund(0);
		keys(c, "xueee");
		Assert.Equal(-2, c.TrainY[0]);
		Assert.NotEqual(0, c.m_iMsgWait);
	}

	[Fact]
	public void pointAndStationTimetables()
	{
		var c = newGame();
		c.m_iFY = 8;
		c.m_iFX = 6;
		c.m_swa[5] = 12;
		c.constructRail();
		c.m_iFY = 8;
		c.m_iFX = 8;
		c.m_swa[4] = 11;
		c.m_swa[5] = 11;
		c.constructRail();
		c.m_swa[4] = 9;
		c.m_swa[5] = 9;
		// The diagonal from (8, 8) to (11, 11) leaves the straight row at (8, 8), so a point must
		// exist there.
		var p = c.searchPointIndex(8, 8);
		Assert.NotEqual(-1, p);
		keys(c, "eeddedex");
		// Timetables hold 48 entries per point or station; the keys set this point's entry at
		// m_iDiaPos.
		Assert.Equal(1, c.toBitFromASB(c.PointDD, p * 48 + c.m_iDiaPos));
		c.m_swa[4] = 8;
		c.m_swa[6] = 7;
		c.setMapTyp(7, 8, 2);
		var st = c.constructStation();
		keys(c, "eddeddeex");
		Assert.Equal(0, c.StationDD[st * 48 + c.m_iDiaPos]);
		// The station's entry at m_iDiaPos must be 0 and the next one, wrapping at 48, must be 2.
		Assert.Equal(2, c.StationDD[st * 48 + (c.m_iDiaPos + 1) % 48]);
	}

	[Fact]
	public void loginSaveAndLoadFromServer()
	{
		var c = newCanvas();
		c.init();
		keys(c, "ddeeuue");
		type(c, "alice");
		keys(c, "dde");
		c.run();
		Assert.Equal(5, c.m_iState);
		keys(c, "eue");
		type(c, "pw");
		keys(c, "de");
		c.run();
		Assert.Equal(6, c.m_iState);
		keys(c, "e");
		c.run();
		Assert.Equal(2, c.m_iState);
		keys(c, "uue");
		c.run();
		keys(c, "5");
		c.setMapTyp(1, 1, 5);
		// Saves to the server under the ID alice; the second canvas then logs in with the same ID
		// and password and reads the same save file.
		keys(c, "eddddede");
		var d = newCanvas();
		d.init();
		keys(d, "ddeeuue");
		type(d, "alice");
		keys(d, "de");
		type(d, "pw");
		keys(d, "de");
		d.run();
		keys(d, "e");
		d.run();
		Assert.Equal(10, d.m_iState);
		Assert.Equal(5, d.getMapTyp(1, 1));
		Assert.Equal(c.m_sbaMapTyp, d.m_sbaMapTyp);
	}

	[Fact]
	public void endRankingEntry()
	{
		var c = newGame();
		keys(c, "5");
		// Sets the clock one minute (60000 ms) short of 323395200000; the next frame must move the
		// state to 11.
		c.m_la[0] = 323395200000L - 60000;
		c.run();
		Assert.Equal(11, c.m_iState);
		keys(c, "ee");
		type(c, "bob");
		keys(c, "de");
		c.run();
		Assert.Equal(14, c.m_iState);
		keys(c, "e");
		Assert.Equal(2, c.m_iState);
		// In an empty ranking GameServer.entry returns place 1.
		Assert.Equal(1, c.m_sba[2]);
		var d = newGame();
		keys(d, "5");
		d.m_la[0] = 323395200000L - 60000;
		// The second game runs in the same directory, so bob's entry is already in the ranking.
		keys(d, "eede");
		d.run();
		Assert.Equal(8, d.m_iState);
		keys(d, "e");
		Assert.Equal(13, d.m_iState);
	}

	[Fact]
	public void cursorMovesRightToTheWidth()
	{
		var c = newCanvas();
		c.setSize(480, 320);
		c.init();
		keys(c, "e");
		c.run();
		for (var i = 0; i < 40; i++)
		{
			keys(c, "r");
			// The cursor column must never pass the right edge of the 480-pixel-wide screen, and
			// after 40 presses it must be within one block of it.
			Assert.True((c.m_swa[5] + 1) * c.m_iBlockSize <= 480);
		}
		Assert.True((c.m_swa[5] + 2) * c.m_iBlockSize >= 480);
		// The view column must have scrolled from its start of -1.
		Assert.True(c.m_swa[9] > -1);
	}

	[Fact]
	public void mapRedrawnUnderCommandMenu()
	{
		var c = newGame();
		var h = c.m_fontM.getHeight();
		var x = c.getWidth() - h;
		var bmp = c.getGraphics().m_bmp;
		// A map pixel one line height from the right edge and 8 lines down, taken before the menus
		// open, must be the same once they close.
		var map = bmp.GetPixel(x, h * 8);
		// Command menu, Train, List; the list closes, then the Train submenu.
		keys(c, "ededexx");
		Assert.Equal(1, c.m_bCmd);
		c.run();
		Assert.Equal(map, bmp.GetPixel(x, h * 8));
	}
}
