using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Bedrock
{
    // Lista de novedades: versión, tipo y fecha, título, texto y "leer más" si hay link.
    public class NewsView : Panel
    {
        private static readonly Font HeadFont = new Font("Segoe UI", 8f);
        private static readonly Font TitleFont = new Font("Segoe UI", 10.5f, FontStyle.Bold);
        private static readonly Font BodyFont = new Font("Segoe UI", 9f);

        public event Action<NewsItem> ItemClicked;

        public NewsView()
        {
            AutoScroll = true;
            BackColor = Theme.Card;
        }

        public void SetItems(List<NewsItem> items)
        {
            SuspendLayout();
            Controls.Clear();
            AutoScrollPosition = Point.Empty;
            int w = ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 20;
            int y = 8;
            foreach (NewsItem item in items)
            {
                string head = (item.version ?? "") + "  ·  " + (item.type ?? "").ToUpperInvariant() + "  ·  " + (item.date ?? "");
                y = AddLabel(head, HeadFont, Theme.PinkSoft, item, y, w);
                y = AddLabel(item.title, TitleFont, Theme.Fg, item, y, w);
                // \n corta la línea y una línea en blanco arma un párrafo nuevo.
                if (!string.IsNullOrEmpty(item.body))
                {
                    y = AddLabel(item.body.Replace("\r", ""), BodyFont, Theme.Muted, item, y, w);
                }
                if (!string.IsNullOrEmpty(item.url))
                {
                    var more = new LinkLabel { Text = "leer más", AutoSize = true, Location = new Point(10, y), LinkColor = Theme.PinkSoft, ActiveLinkColor = Theme.Cream, VisitedLinkColor = Theme.PinkSoft };
                    more.LinkClicked += delegate { Raise(item); };
                    Controls.Add(more);
                    y += 22;
                }
                y += 12;
            }
            ResumeLayout(true);
        }

        private int AddLabel(string text, Font font, Color color, NewsItem item, int y, int w)
        {
            Size size = TextRenderer.MeasureText(text, font, new Size(w, 0), TextFormatFlags.WordBreak);
            var l = new Label { Text = text, Font = font, ForeColor = color, AutoSize = false, Location = new Point(10, y), Size = new Size(w, size.Height + 2) };
            if (!string.IsNullOrEmpty(item.url)) { l.Cursor = Cursors.Hand; }
            l.Click += delegate { Raise(item); };
            Controls.Add(l);
            return y + l.Height;
        }

        private void Raise(NewsItem item)
        {
            if (ItemClicked != null) { ItemClicked(item); }
        }
    }
}
