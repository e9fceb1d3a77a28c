/*
 * Draws a pill-shaped progress bar: a dark rounded track with a thin outline, and inside it a
 * rounded fill whose width follows Value, painted with a left-to-right gradient.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Bedrock
{
    // Barra de progreso redondeada con relleno en degradé.
    public class NeonProgress : Control
    {
        private float value;

        public float Value
        {
            get { return value; }
            // Clamps to 0..1, so 1.5 becomes 1 and -0.2 becomes 0; OnPaint relies on this range
            // when it scales the fill width.
            set { this.value = Math.Max(0f, Math.Min(1f, value)); Invalidate(); }
        }

        public NeonProgress()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Hq(g);
            // The half-pixel inset puts the 1px outline on pixel centres, so the stroke stays
            // inside the control.
            RectangleF outer = new RectangleF(0.5f, 0.5f, Width - 1f, Height - 1f);
            float r = outer.Height / 2f;
            using (GraphicsPath path = Theme.Round(outer, r))
            {
                using (SolidBrush b = new SolidBrush(Theme.Night)) { g.FillPath(b, path); }
                using (Pen p = new Pen(Color.FromArgb(90, 76, 138), 1f)) { g.DrawPath(p, path); }
            }
            if (value > 0f)
            {
                float pad = 2f;
                // The width never drops below the fill height, which keeps both ends round: with a
                // track 11 high and 199 wide, value 0.01 gives 1.95 but draws 7, while 0.5 gives
                // 97.5.
                float fillW = Math.Max(outer.Height - pad * 2, (outer.Width - pad * 2) * value);
                RectangleF fill = new RectangleF(outer.X + pad, outer.Y + pad, fillW, outer.Height - pad * 2);
                float fr = fill.Height / 2f;
                // The gradient spans the whole track rather than the fill, so each point keeps its
                // colour as the bar grows.
                using (GraphicsPath path = Theme.Round(fill, fr))
                using (LinearGradientBrush b = new LinearGradientBrush(outer, Theme.Pink, Theme.Violet, 0f))
                {
                    g.FillPath(b, path);
                }
            }
        }
    }
}
