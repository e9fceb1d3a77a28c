using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Bedrock
{
    // Banner rotativo: una slide por vez (imagen, pastilla amarilla, título y texto).
    public class Banner : Control
    {
        private readonly List<Slide> slides;
        private readonly Timer timer;
        private int index;

        public Banner(List<Slide> slides)
        {
            this.slides = slides;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            // Pasa a la siguiente cada 6 segundos.
            timer = new Timer { Interval = 6000 };
            timer.Tick += delegate
            {
                if (this.slides.Count == 0) { return; }
                index = (index + 1) % this.slides.Count;
                Invalidate();
            };
            timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { timer.Dispose(); }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Hq(g);
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1f, Height - 1f);
            using (GraphicsPath card = Theme.Round(r, 16))
            {
                using (SolidBrush b = new SolidBrush(Theme.Card)) { g.FillPath(b, card); }
                if (slides.Count > 0)
                {
                    Slide s = slides[index];
                    g.SetClip(card);
                    // La imagen cubre todo el banner, recortada al centro.
                    float scale = Math.Max(Width / (float)s.Image.Width, Height / (float)s.Image.Height);
                    float iw = s.Image.Width * scale, ih = s.Image.Height * scale;
                    g.DrawImage(s.Image, (Width - iw) / 2, (Height - ih) / 2, iw, ih);
                    RectangleF low = new RectangleF(0, Height * 0.4f, Width, Height * 0.6f + 1);
                    using (LinearGradientBrush shade = new LinearGradientBrush(low, Color.FromArgb(0, Theme.Night), Color.FromArgb(230, Theme.Night), 90f))
                    {
                        g.FillRectangle(shade, low);
                    }
                    g.ResetClip();

                    using (Font tagFont = new Font("Segoe UI", 8.5f, FontStyle.Bold))
                    using (Font titleFont = Theme.Display(20f))
                    using (Font textFont = new Font("Segoe UI", 10f))
                    {
                        if (!string.IsNullOrEmpty(s.tag))
                        {
                            Size ts = TextRenderer.MeasureText(s.tag, tagFont);
                            RectangleF pill = new RectangleF(18, 18, ts.Width + 14, ts.Height + 6);
                            using (GraphicsPath p = Theme.Round(pill, pill.Height / 2))
                            using (SolidBrush b = new SolidBrush(Theme.Cream)) { g.FillPath(b, p); }
                            TextRenderer.DrawText(g, s.tag, tagFont, Rectangle.Round(pill), Theme.Night, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }
                        TextRenderer.DrawText(g, s.title, titleFont, new Rectangle(20, Height - 112, Width - 40, 44), Color.White, TextFormatFlags.Bottom | TextFormatFlags.EndEllipsis);
                        TextRenderer.DrawText(g, s.text, textFont, new Rectangle(20, Height - 66, Width - 40, 50), Theme.Fg, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
                    }
                }
                using (Pen p = new Pen(Color.FromArgb(110, Theme.Pink), 1.2f)) { g.DrawPath(p, card); }
            }
        }
    }
}
