// Replacement of the missing CoreJava platform library: Graphics over a System.Drawing bitmap.
using System.Drawing;

namespace CoreJava
{
	class Graphics
	{
		public readonly Bitmap m_bmp;
		readonly System.Drawing.Graphics m_g;
		Color m_c = Color.Black;
		Font m_f = SystemFonts.DefaultFont;
		// the window control that shows m_bmp; null when headless
		public System.Windows.Forms.Control m_ctl;

		public Graphics(Bitmap bmp)
		{
			m_bmp = bmp;
			m_g = System.Drawing.Graphics.FromImage(bmp);
		}

		public void @lock()
		{
		}

		public void unlock(int b)
		{
			m_g.Flush();
			m_ctl?.Invalidate();
		}

		public void setColor(int rgb)
		{
			m_c = Color.FromArgb(rgb >> 16 & 255, rgb >> 8 & 255, rgb & 255);
		}

		public void setFont(Font f)
		{
			m_f = f;
		}

		public void fillRect(int x, int y, int w, int h)
		{
			using (var b = new SolidBrush(m_c))
			{
				m_g.FillRectangle(b, x, y, w, h);
			}
		}

		public void drawRect(int x, int y, int w, int h)
		{
			using (var p = new Pen(m_c))
			{
				m_g.DrawRectangle(p, x, y, w, h);
			}
		}

		public void drawLine(int x1, int y1, int x2, int y2)
		{
			using (var p = new Pen(m_c))
			{
				m_g.DrawLine(p, x1, y1, x2, y2);
			}
		}

		public void fillPolygon(int[] xs, int[] ys, int n)
		{
			var pa = new Point[n];
			for (var i = 0; i < n; i++)
			{
				pa[i] = new Point(xs[i], ys[i]);
			}
			using (var b = new SolidBrush(m_c))
			{
				m_g.FillPolygon(b, pa);
			}
		}

		// s with its baseline at y
		public void lj(J_String s, int x, int y)
		{
			var ff = m_f.FontFamily;
			var ascent = m_f.Size * ff.GetCellAscent(m_f.Style) / ff.GetEmHeight(m_f.Style);
			using (var b = new SolidBrush(m_c))
			{
				m_g.DrawString(s.ToString(), m_f, b, x, y - ascent, StringFormat.GenericTypographic);
			}
		}
	}
}
