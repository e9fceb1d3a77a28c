using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Bedrock
{
    public enum NeonStyle { Primary, Ghost }

    // Botón redondeado: Primary va relleno en degradé, Ghost solo con borde.
    public class NeonButton : Control
    {
        private NeonStyle style = NeonStyle.Primary;
        private int radius = 10;

        public NeonStyle Style { get { return style; } set { style = value; Invalidate(); } }
        public int Radius { get { return radius; } set { radius = value; Invalidate(); } }

        public NeonButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Hq(g);
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1f, Height - 1f);
            Color text;
            using (GraphicsPath path = Theme.Round(r, radius))
            {
                if (!Enabled)
                {
                    // Deshabilitado: gris apagado, sin degradé.
                    using (SolidBrush b = new SolidBrush(Theme.Card)) { g.FillPath(b, path); }
                    using (Pen p = new Pen(Theme.Dim, 1f)) { g.DrawPath(p, path); }
                    text = Theme.Dim;
                }
                else if (style == NeonStyle.Primary)
                {
                    using (LinearGradientBrush b = new LinearGradientBrush(r, Theme.Pink, Theme.Violet, 0f)) { g.FillPath(b, path); }
                    text = Color.White;
                }
                else
                {
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(120, Theme.Card))) { g.FillPath(b, path); }
                    using (Pen p = new Pen(Theme.PinkSoft, 1.2f)) { g.DrawPath(p, path); }
                    text = Theme.Fg;
                }
            }
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, text,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
        }
    }
}
