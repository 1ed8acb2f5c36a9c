// Replacement of the missing CoreJava platform library: Canvas, the drawing area, keypad and text input of the game's window.
using System.Windows.Forms;

namespace CoreJava
{
	class Canvas
	{
		int m_iWidth = 480;
		int m_iHeight = 480;
		int m_iKeys;
		int m_iPressed;
		Graphics m_g;
		// the window showing the back buffer; null when headless
		Form m_wnd;

		public int getWidth()
		{
			return m_iWidth;
		}

		public int getHeight()
		{
			return m_iHeight;
		}

		public void setSize(int w, int h)
		{
			m_iWidth = w;
			m_iHeight = h;
			m_g = null;
		}

		// the back buffer; it keeps its pixels between frames
		public Graphics getGraphics()
		{
			if (m_g == null)
			{
				m_g = new Graphics(new System.Drawing.Bitmap(m_iWidth, m_iHeight));
			}
			return m_g;
		}

		// one bit 1 << key per held key; a key pressed and released since the last poll still shows
		public int getKeypadState()
		{
			var k = m_iKeys | m_iPressed;
			m_iPressed = 0;
			return k;
		}

		public void keyDown(int key)
		{
			if (key >= 0)
			{
				m_iKeys |= 1 << key;
				m_iPressed |= 1 << key;
			}
		}

		public void keyUp(int key)
		{
			if (key >= 0)
			{
				m_iKeys &= ~(1 << key);
			}
		}

		// keyboard to keypad: digits 0..9, * 10, Left 16, Up 17, Right 18, Down 19, Select 20, Soft1 21, Soft2 22
		public static int getKey(Keys k)
		{
			if (k >= Keys.D0 && k <= Keys.D9)
			{
				return k - Keys.D0;
			}
			if (k >= Keys.NumPad0 && k <= Keys.NumPad9)
			{
				return k - Keys.NumPad0;
			}
			switch (k)
			{
				case Keys.Multiply:
					return 10;
				case Keys.Left:
					return 16;
				case Keys.Up:
					return 17;
				case Keys.Right:
					return 18;
				case Keys.Down:
					return 19;
				case Keys.Enter:
					return 20;
				case Keys.Escape:
					return 21;
				case Keys.F2:
					return 22;
			}
			return -1;
		}

		// shows the back buffer in the window and takes its keys
		public void attach(Form f)
		{
			m_wnd = f;
			var pb = new PictureBox();
			pb.Dock = DockStyle.Fill;
			f.ClientSize = new System.Drawing.Size(m_iWidth, m_iHeight);
			f.Controls.Add(pb);
			f.KeyPreview = true;
			f.KeyDown += (o, e) => keyDown(getKey(e.KeyCode));
			f.KeyUp += (o, e) => keyUp(getKey(e.KeyCode));
			m_g = null;
			pb.Image = getGraphics().m_bmp;
			m_g.m_ctl = pb;
		}

		public virtual unsafe void processIMEEvent(sbyte* s)
		{
		}

		// text input: a small dialog with the current text; OK hands the text to processIMEEvent
		public unsafe void imeOn(J_String s)
		{
			if (m_wnd == null)
			{
				return;
			}
			var d = new Form();
			var tb = new TextBox();
			var ok = new Button();
			d.Text = "Input";
			d.ClientSize = new System.Drawing.Size(240, 60);
			tb.SetBounds(8, 6, 224, 20);
			tb.Text = s.ToString();
			ok.SetBounds(160, 32, 72, 24);
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			d.Controls.Add(tb);
			d.Controls.Add(ok);
			d.AcceptButton = ok;
			if (d.ShowDialog(m_wnd) == DialogResult.OK)
			{
				var a = new J_String(tb.Text).getBytes();
				var b = new sbyte[a.Length + 1];
				a.CopyTo(b, 0);
				fixed (sbyte* p = b)
				{
					processIMEEvent(p);
				}
			}
			d.Dispose();
			m_wnd.Focus();
			m_iKeys = 0;
		}
	}
}
