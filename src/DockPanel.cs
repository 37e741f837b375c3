/*
 * A panel that paints its own caption strip: a gradient while focus is inside it, otherwise a
 * plain background with an outline, plus the caption text and a close glyph near the right edge.
 * Enter and Leave set m_Focused and repaint. Mouse handlers call DrawEdge to draw a raised or
 * sunken bevel around the close area while the pointer is inside it, using DrawEdge_Drawed to
 * avoid redrawing on every move. A click on an unfocused panel focuses its first child; otherwise
 * a click in the close area raises OnCloseClick.
 */
using System;
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace Velriza.Debugger
{
	public class DockPanel : System.Windows.Forms.Panel
	{
		private System.Drawing.Pen m_Outline;
		private System.Drawing.Brush m_BrushBackground;
		private System.Drawing.Color m_BackgroundClr;
		private System.Drawing.Color m_FocusedClrFrom;
		private System.Drawing.Color m_FocusedClrTo;

		private System.ComponentModel.Container components = null;
		private bool m_Focused = false;
		
		[Category("Action")]
		public event EventHandler OnCloseClick;

		[Category("Appearance")]
		public string Caption
		{
			get { return base.Text; }
			set 
			{
				base.Text = value;
				base.Invalidate();
			}
		}

		/// <summary>
		/// Reports whether focus is inside the panel, as tracked by Enter and Leave, not whether
		/// the panel itself holds focus.
		/// </summary>
		public override bool Focused
		{
			get { return m_Focused; }
		}

		[Category("Appearance")]
		public override System.Drawing.Color BackColor
		{
			get { return m_BackgroundClr; }
			// Replaces the owned brush; no repaint is requested here.
			set 
			{
				m_BackgroundClr = value;
				m_BrushBackground.Dispose();
				m_BrushBackground = new SolidBrush(m_BackgroundClr);
			}
		}

		[Category("Appearance")]
		public System.Drawing.Color FocusedColorFrom
		{
			get { return m_FocusedClrFrom; }
			set 
			{
				m_FocusedClrFrom = value;
			}
		}

		[Category("Appearance")]
		public System.Drawing.Color FocusedColorTo
		{
			get { return m_FocusedClrTo; }
			set 
			{
				m_FocusedClrTo = value;
			}
		}

		[Category("Appearance")]
		public System.Drawing.Color Outline
		{
			get { return m_Outline.Color; }
			set
			{
				// The pen is owned by the panel, so the old one is disposed before replacement.
				m_Outline.Dispose();
				m_Outline = new Pen(value);
			}
		}

		public DockPanel()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.Name = "DockPanel";
			this.Enter += new System.EventHandler(DockPanel_OnEnter);
			this.Leave += new System.EventHandler(DockPanel_OnLeave);

			m_Outline = new Pen(System.Drawing.Color.Gray);
			m_BackgroundClr = SystemColors.Control;
			m_FocusedClrFrom = System.Drawing.Color.RoyalBlue;
			m_FocusedClrTo = System.Drawing.Color.SkyBlue;

			m_BrushBackground = new SolidBrush(m_BackgroundClr);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			// Clearing the flag forces DrawEdge to redraw the bevel in its new state even if one
			// is already shown.
			DrawEdge_Drawed = false;
			DrawEdge(null, true);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			DrawEdge_Drawed = false;
			DrawEdge(null, false);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			DrawEdge_Drawed = false;
			DrawEdge(null, false);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			// The flag is not cleared here, so the bevel is drawn once on entering the area rather
			// than on every move.
			DrawEdge(null, Control.MouseButtons != MouseButtons.None);
		}

		private bool DrawEdge_Drawed = false;
		private void DrawEdge(Graphics graphics, bool SwapEdge)
		{
			// For a 100-pixel-wide panel the bevel box spans x 80 to 94 and y 4 to 14.
			int x1 = base.Width - 20;
			int x2 = base.Width - 6;
			int y1 = 4;
			int y2 = 14;

			Point pt = new Point(MousePosition.X, MousePosition.Y);
			pt = PointToClient(pt);
			// Outside the box, a repaint is requested only if a bevel was drawn, so the paint
			// clears it.
			if (pt.X < x1 || pt.X > x2 || pt.Y < y1 || pt.Y > y2)
			{
				// 不绘制
				if (DrawEdge_Drawed) base.Invalidate();
				DrawEdge_Drawed = false;
				return;
			}

			// 已经绘制
			// A paint has filled the caption over the bevel, so it passes its Graphics to redraw it.
			if (DrawEdge_Drawed && graphics == null) return;

			// 绘制内容
			Graphics created = null;
			// Graphics made here for mouse-driven drawing is disposed below; one passed from
			// OnPaint is left to its owner.
			if (graphics == null) graphics = created = base.CreateGraphics();
			Point pt1 = new Point(x1, y1);
			Point pt2 = new Point(x1, y2);
			Point pt3 = new Point(x2, y1);
			Point pt4 = new Point(x2, y2);
			Pen p1 = new Pen(Color.White);
			Pen p2 = new Pen(Color.Black);
			// Raised draws white on the top and left and black on the bottom and right; pressed
			// swaps them.
			if (!SwapEdge)
			{
				graphics.DrawLine(p1, pt1, pt2);
				graphics.DrawLine(p1, pt1, pt3);
				graphics.DrawLine(p2, pt4, pt2);
				graphics.DrawLine(p2, pt4, pt3);
			}
			else
			{
				graphics.DrawLine(p2, pt1, pt2);
				graphics.DrawLine(p2, pt1, pt3);
				graphics.DrawLine(p1, pt4, pt2);
				graphics.DrawLine(p1, pt4, pt3);
			}

			p1.Dispose();
			p2.Dispose();
			if (created != null) created.Dispose();

			DrawEdge_Drawed = true;
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick (e);

			// focus
			if (!m_Focused && base.Controls.Count != 0)
			{
				foreach(Control child in base.Controls)
				{
					child.Focus();
					return;
				}
			}

			// close?
			Point pt = new Point(MousePosition.X, MousePosition.Y);
			pt = PointToClient(pt);

			// The close hit box reaches Width - 2, four pixels wider on the right than the bevel
			// box.
			int x1 = base.Width - 20;
			int x2 = base.Width - 2;
			int y1 = 4;
			int y2 = 14;
			
			if (pt.X < x1 || pt.X > x2 || pt.Y < y1 || pt.Y > y2) return; // do nothing
			if (OnCloseClick != null) OnCloseClick(this, e); // raise events
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			Graphics graphics = e.Graphics;

			Brush BrushBK;
			Brush BrushFont;

			Rectangle rect1 = new Rectangle(2, 2, base.Width - 2, 14);
			if (m_Focused)
			{
				BrushFont = new SolidBrush(Color.White);
				BrushBK = new Drawing2D.LinearGradientBrush(rect1, m_FocusedClrFrom, m_FocusedClrTo, Drawing2D.LinearGradientMode.Horizontal);
			}
			else
			{
				BrushFont = new SolidBrush(Color.Black);
				// The shared background brush is kept; only the per-paint gradient brush is
				// disposed below.
				BrushBK = m_BrushBackground;
			}
			graphics.FillRectangle(BrushBK, rect1);
			if (m_Focused) BrushBK.Dispose();

			Rectangle rect2 = new Rectangle(base.Width - 20, 0, 16, 16);
			graphics.DrawString(base.Text, base.Font, BrushFont, new Point(2, 2));
			// The glyph is drawn with a Webdings font in a 16x16 box starting at Width - 20.
			Font FontClose = new Font("Webdings", 8);
			graphics.DrawString("r", FontClose, BrushFont, rect2);
			FontClose.Dispose();

			BrushFont.Dispose();

			if (!m_Focused)
				graphics.DrawRectangle(m_Outline, 2, 2, base.Width - 4, 14);

			// The strip fill covers the bevel, so it is redrawn with the current mouse-button
			// state.
			DrawEdge(graphics, Control.MouseButtons != MouseButtons.None);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// Strip and close-box positions depend on Width, so any resize needs a full repaint.
			base.Invalidate();
		}

		private void DockPanel_OnEnter(object sender, EventArgs e)
		{
			m_Focused = true;
			base.Invalidate();
		}

		private void DockPanel_OnLeave(object sender, EventArgs e)
		{
			m_Focused = false;
			base.Invalidate();
		}
	}
}
