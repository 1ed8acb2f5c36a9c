// Replacement of the Windows API the game calls: timeGetTime is the real clock; the OpenGL calls are stand-ins that do nothing.
static class Module1
{
	public static System.IntPtr g_hRC;

	static readonly System.Diagnostics.Stopwatch m_sw = System.Diagnostics.Stopwatch.StartNew();

	public static uint timeGetTime()
	{
		return (uint)m_sw.ElapsedMilliseconds;
	}

	public static int wglMakeCurrent(System.IntPtr hDC, System.IntPtr hRC)
	{
		return 1;
	}

	public static void glClear(uint mask)
	{
	}

	public static void glLoadIdentity()
	{
	}
}

// Stand-in for the OpenGL context of the 3D view.
class GLContext
{
	public System.IntPtr m_hDC;
}
