using System.Windows.Forms;

static class Program
{
	/// <summary>
	/// A fixed 480x480 window with the game in it; a 100 ms timer runs one frame.
	/// </summary>
	[System.STAThread]
	static void Main()
	{
		var f = new Form();
		f.Text = "Railway";
		f.FormBorderStyle = FormBorderStyle.FixedSingle;
		f.MaximizeBox = false;
		var mc = new MainCanvas();
		mc.attach(f);
		mc.init();
		var t = new Timer();
		t.Interval = 100;
		t.Tick += (o, e) =>
		{
			t.Stop();
			mc.run();
			t.Start();
		};
		t.Start();
		Application.Run(f);
	}
}
