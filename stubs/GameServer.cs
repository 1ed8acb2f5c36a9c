// Stand-in for the game's server: login, a saved game per ID and the ranking of the 10 best, kept in files under server/ of the current directory.
using System.Collections.Generic;
using System.IO;

static class GameServer
{
	const string DIR = "server";

	static string toHex(J_String s)
	{
		var sb = new System.Text.StringBuilder();
		foreach (var b in s.getBytes())
		{
			sb.Append(((byte)b).ToString("x2"));
		}
		return sb.ToString();
	}

	static J_String fromHex(string h)
	{
		var a = new sbyte[h.Length / 2];
		for (var i = 0; i < a.Length; i++)
		{
			a[i] = (sbyte)System.Convert.ToByte(h.Substring(i * 2, 2), 16);
		}
		return new J_String(a, 0, a.Length);
	}

	static string savePath(J_String id)
	{
		return Path.Combine(DIR, "save_" + toHex(id) + ".dat");
	}

	// 1 when accepted; an empty ID or password is refused
	public static int login(J_String id, J_String pass)
	{
		return id.getBytes().Length > 0 && pass.getBytes().Length > 0 ? 1 : 0;
	}

	public static void save(J_String id, byte[] data)
	{
		Directory.CreateDirectory(DIR);
		File.WriteAllBytes(savePath(id), data);
	}

	// null when there is none
	public static byte[] load(J_String id)
	{
		var p = savePath(id);
		return File.Exists(p) ? File.ReadAllBytes(p) : null;
	}

	// fills names and totals with the best first; returns how many there are, 10 at most
	public static int getRanking(J_String[] names, long[] totals)
	{
		var p = Path.Combine(DIR, "ranking.txt");
		var n = 0;
		if (File.Exists(p))
		{
			foreach (var l in File.ReadAllLines(p))
			{
				var f = l.Split('\t');
				if (n < 10 && f.Length == 2)
				{
					totals[n] = long.Parse(f[0]);
					names[n] = fromHex(f[1]);
					n++;
				}
			}
		}
		return n;
	}

	// enters name and total; returns the place 1.., or 0 when refused (an empty name)
	public static int entry(J_String name, long total)
	{
		if (name == null || name.getBytes().Length == 0)
		{
			return 0;
		}
		var names = new J_String[10];
		var totals = new long[10];
		var n = getRanking(names, totals);
		var place = 0;
		while (place < n && totals[place] >= total)
		{
			place++;
		}
		var lines = new List<string>();
		for (var i = 0; i < n; i++)
		{
			if (i == place)
			{
				lines.Add(total + "\t" + toHex(name));
			}
			lines.Add(totals[i] + "\t" + toHex(names[i]));
		}
		if (place == n)
		{
			lines.Add(total + "\t" + toHex(name));
		}
		Directory.CreateDirectory(DIR);
		File.WriteAllLines(Path.Combine(DIR, "ranking.txt"), lines.GetRange(0, lines.Count < 10 ? lines.Count : 10));
		return place + 1;
	}
}
