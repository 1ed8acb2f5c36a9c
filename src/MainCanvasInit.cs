using CoreJava;

internal partial class MainCanvas
{
	/// <summary>
	/// Colours of the map types at type + 1: sea (off the map), owned land, vacant land, grass,
	/// forest, rail, station, homes level 0..6, offices level 0..6.
	/// </summary>
	public static readonly int[] m_iaMapClr = {
		2117824, 11571296, 13680768, 6336576, 2125856, 11571296, 14737632,
		15777952, 15769728, 14712928, 13656128, 12599344, 10498080, 8396816,
		10535152, 8429792, 6324432, 4219072, 3162272, 2109568, 1056864 };

	/// <summary>
	/// Adds a window at (y, x), w wide, with one row per text under each other. Rows are white on
	/// the window colour c, so swapColor can highlight them.
	/// </summary>
	public int addWnd(int y, int x, int w, int c, params string[] rows)
	{
		var h = m_fontM.getHeight();
		var n = m_tuw.add(y, x, h * rows.Length, w, c);
		for (var i = 0; i < rows.Length; i++)
		{
			m_tuw.addText(n, h * i, h / 4, 16777215, c, new J_String(rows[i]));
		}
		return n;
	}

	/// <summary>
	/// Keys, fonts, every window (the title background first: window 0 reads as "no sub window"),
	/// the 3D objects, then the title menu.
	/// </summary>
	public void init()
	{
		initKey();
		initFont();
		m_tug.m_g = getGraphics();
		var h = m_fontM.getHeight();
		var w = getWidth();
		var hh = getHeight();
		var c = 3355494;
		m_iWndTitleBG = m_tuw.add(0, 0, hh, w, 2121760);
		m_tuw.addText(m_iWndTitleBG, hh / 4, w / 4, 16777215, new J_String("Railway"));
		m_iWndTitleMenu = addWnd(hh / 2, w / 4, w / 2 + h, c, "New game", "Continue", "Others");
		m_iWndTitleSonotaA = addWnd(hh / 2, w / 4, w / 2 + h, c, "Login", "Back");
		m_iWndTitleSonotaB = addWnd(hh / 2, w / 4, w / 2 + h, c, "Load from server", "Back");
		// Rows 0 ID and 1 Password are highlighted by checkYesNoKey; 4 and 5 hold the values.
		m_iWndTitleLogin = m_tuw.add(h, w / 8, h * 6, w * 3 / 4, c);
		m_tuw.addText(m_iWndTitleLogin, h, h / 4, 16777215, c, new J_String("ID"));
		m_tuw.addText(m_iWndTitleLogin, h * 3, h / 4, 16777215, c, new J_String("Password"));
		m_tuw.addText(m_iWndTitleLogin, 0, h / 4, 16777215, new J_String("Login"));
		m_tuw.addText(m_iWndTitleLogin, h * 5, h / 4, 16777215, new J_String("Enter on a row to type"));
		m_tuw.addText(m_iWndTitleLogin, h * 2, h, 16777215, new J_String());
		m_tuw.addText(m_iWndTitleLogin, h * 4, h, 16777215, new J_String());
		m_iWndYesNo = m_tuw.add(hh * 3 / 5, w / 4, h, w / 2, c);
		m_tuw.addText(m_iWndYesNo, 0, h / 4, 16777215, c, new J_String("Yes"));
		m_tuw.addText(m_iWndYesNo, 0, w / 4, 16777215, c, new J_String("No"));
		m_iWndMsg = addWnd(hh * 3 / 5 - h * 2, 0, w, 8388608, "");
		m_iWndDate = addWnd(0, 0, h * 4, 0, "");
		m_iWndTime = addWnd(0, w - h * 3, h * 3, 0, "");
		m_iWndFund = addWnd(hh - h * 13 / 6, 0, w, 0, "", "");
		m_iWndCmd = addWnd(h, 0, h * 5, c, "Rail", "Train", "Station", "Land", "Function");
		m_iWndCRail = addWnd(h, h * 5, h * 4, c, "Lay", "Remove", "Points");
		m_iWndCTrain = addWnd(h * 2, h * 5, h * 3, c, "Buy", "List");
		m_iWndCStation = addWnd(h * 3, h * 5, h * 5, c, "Build", "Remove", "Timetable");
		m_iWndCTochi = addWnd(h * 4, h * 5, h * 3, c, "Buy", "Sell");
		m_iWndCFunc = addWnd(h * 5, h * 5, h * 8, c, "Save", "Save to server");
		m_iWndTrainList = addWnd(h * 4, h * 5, w - h * 5, c, "", "", "", "", "", "", "", "");
		m_iWndTrainCmd = addWnd(h * 5, 0, h * 4, c, "Place", "State", "Sell");
		m_iWndTrainState = addWnd(hh - h * 13 / 6 - h * 3, 0, h * 9, c, "", "", "");
		m_iWndBuyTrain = addWnd(hh * 3 / 5 - h * 4, w / 8, w * 3 / 4, c, "", "", "        ");
		// 48 slots of m_iDiaSize plus 8 for the margins of putDiaGraduation's grid.
		m_iDiaSize = w / 56;
		m_iWndDia = addWnd(h, 0, w, c, "Timetable");
		m_tuw.m_iaW[m_iWndDia] = m_iDiaSize * 14;
		m_iWndDiaTime = addWnd(h, w - h * 3, h * 3, c, "");
		m_iWndPointCmd = addWnd(h + m_iDiaSize * 14, 0, h * 5, c, "Straight", "Branch");
		m_iWndStationCmd = addWnd(h + m_iDiaSize * 14, 0, h * 3, c, "Pass", "1 min", "2 min", "3 min", "4 min", "5 min");
		m_iWndStationState = addWnd(h + m_iDiaSize * 14, h * 3, w - h * 3, c, "", "", "", "");
		m_iWndRank = addWnd(hh / 2 - h * 5 / 2, 0, w, c, "Result", "", "", "", "");
		// The entry and the ranking result cover the screen.
		m_iWndEntryMain = addWnd(0, 0, w, c, "Ranking entry", "", "");
		m_tuw.m_iaW[m_iWndEntryMain] = hh;
		m_iWndEntryCmd = addWnd(h * 5, w / 4, w / 2, c, "Name", "Send", "Cancel");
		m_iWndRankResultMain = addWnd(0, 0, w, c, "Ranking", "", "", "", "", "", "", "", "", "", "", "");
		m_tuw.m_iaW[m_iWndRankResultMain] = hh;
		m_iWndRankResultCmd = addWnd(hh - h, w / 4, w / 2, c, "OK");
		// 3D objects: the renderer is a stand-in, so they are blank with the arrays that are written.
		m_tug.m_g3 = new Graphics3D();
		m_trans = new Transform();
		m_prSea = new Primitive(0, 0);
		m_praGround = new Primitive[64];
		for (var i = 0; i < 64; i++)
		{
			m_praGround[i] = new Primitive(0, 64);
		}
		m_praBuilding = new Primitive[14];
		for (var i = 0; i < 14; i++)
		{
			m_praBuilding[i] = new Primitive(0, 0);
		}
		m_prPlatform = new Primitive(0, 0);
		m_prTrain = new Primitive(0, 5);
		m_prCursorP = new Primitive(9, 0);
		m_prCursorW = new Primitive(48, 0);
		m_gl = new GLContext();
		m_sNickName = new J_String();
		m_iTrainNo = -1;
		m_iArrow = -1;
		m_iFY = -1;
		m_iState = 2;
		m_tuw.startCmd(m_iWndTitleMenu);
		m_bRepaint = 1;
	}
}
