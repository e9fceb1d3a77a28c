/*
 * Builds a fixed-size launcher window, checks the game folder and nickname, polls the server's
 * status, shows news, and starts the game client. The constructor loads the config, fills in a
 * missing game path or nick, builds the controls, and then refreshes the nick and folder labels.
 * The Shown event starts the first server query, a 30-second repeat timer and the news load, and
 * opens the options dialog if the folder is not valid. Both background loads run on pool threads
 * and hand their results back to the UI thread through BeginInvoke. Play checks the nick, folder,
 * running game and server state in turn, saves the config, writes the registry and starts the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Bedrock
{
    // La ventana principal: logo real, server en vivo, noticias de la web y el botón JUGAR.
    public class MainForm : Form
    {
        /// <summary>
        /// Height of the top bar. The background painting uses it for the solid header, the start
        /// of the gradient, the grid limits and the accent line drawn at HeaderH - 1.
        /// </summary>
        private const int HeaderH = 104;

        /// <summary>
        /// When true, Play shows the launch command instead of writing the registry or starting
        /// anything. The title and OptionsForm also receive the flag.
        /// </summary>
        private readonly bool dryRun;
        /// <summary>
        /// Shared, mutable settings. ShowOptions and Play change them and persist them through
        /// SaveConfig.
        /// </summary>
        private readonly LauncherConfig cfg;

        private TextBox txtNick;
        private Label lblNickHint;
        private Label lblGta;

        private Label lblStatus;
        private Label lblPlayers;
        private Label lblNewsSource;
        private Label lblIp;

        private NeonButton btnPlay;
        private NewsView news;

        private Image headerLogo;
        /// <summary>
        /// Set only by ShowStatus on the UI thread. It stays false until the first query answers,
        /// so pressing Play before then asks for confirmation.
        /// </summary>
        private bool serverOnline;
        private Timer queryTimer;

        public MainForm(bool dryRun)
        {
            this.dryRun = dryRun;
            cfg = LauncherConfig.Load();
            // An auto-detected path is only held in memory here; it is written to disk only when
            // options are accepted or Play saves.
            if (string.IsNullOrEmpty(cfg.gtaPath)) cfg.gtaPath = Gta.AutoDetect();
            if (string.IsNullOrEmpty(cfg.nick)) {
                // A nick read from the game client is kept only if it passes the Nombre_Apellido
                // check, so a short nick is never prefilled.
                string n = Gta.ReadSampNick();
                if (Nick.IsRp(n)) cfg.nick = n;
            }
            BuildUi();
            // Runs after BuildUi because txtNick and lblGta exist only from then on. The explicit
            // RefreshNickHint call still sets the hint when no text-change event fires.
            txtNick.Text = cfg.nick ?? "";
            RefreshGta();
            RefreshNickHint();
        }

        /// <summary>
        /// Returns null when no embedded resource has that name. OnPaintBackground checks for null
        /// before drawing the logo.
        /// </summary>
        private static Image Res(string name)
        {
            Stream s = typeof(MainForm).Assembly.GetManifestResourceStream(name);
            if (s != null) return Image.FromStream(s);
            return null;
        }

        private void BuildUi()
        {
            SuspendLayout();
            // All coordinates below are fixed pixels for a 980x640 client at 96 DPI, and Dpi
            // scaling rescales them together.
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Text = "Neon Rol Arcade" + (dryRun ? " (modo prueba)" : "");
            ClientSize = new Size(980, 640);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Theme.Night;
            ForeColor = Theme.Fg;
            Font = new Font("Segoe UI", 9.75F);
            DoubleBuffered = true;
            // If icon extraction throws, the error is ignored and the form keeps its default icon.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }

            headerLogo = Res("Bedrock.brand.logo-horizontal.png");

            // --- Barra superior: estado del server ---
            lblStatus = new Label();
            // Spans x 660 to 960, which leaves a 20 px margin against the 980 px client width.
            lblStatus.AutoSize = false; lblStatus.Size = new Size(300, 26); lblStatus.Location = new Point(660, 26);
            lblStatus.TextAlign = ContentAlignment.MiddleRight;
            lblStatus.BackColor = Color.Transparent;
            lblStatus.ForeColor = Theme.Muted;
            lblStatus.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            lblStatus.Text = "● CONSULTANDO…";
            Controls.Add(lblStatus);

            lblPlayers = new Label();
            lblPlayers.AutoSize = false; lblPlayers.Size = new Size(300, 22); lblPlayers.Location = new Point(660, 54);
            lblPlayers.TextAlign = ContentAlignment.MiddleRight;
            lblPlayers.BackColor = Color.Transparent;
            lblPlayers.ForeColor = Theme.Muted;
            // Shows the address as a placeholder until the first ShowStatus replaces it.
            lblPlayers.Text = "IP " + Server.Address;
            Controls.Add(lblPlayers);

            // --- Banner rotativo (las mismas slides de la web) ---
            Banner banner = new Banner(Slides.Load());
            banner.Location = new Point(20, 122);
            banner.Size = new Size(600, 300);
            Controls.Add(banner);

            // --- Noticias (las mismas de la web) ---
            Label ln = new Label();
            ln.Text = "NOVEDADES"; ln.AutoSize = true; ln.Location = new Point(18, 434);
            ln.BackColor = Color.Transparent; ln.ForeColor = Theme.Cream;
            ln.Font = Theme.Display(17F);
            Controls.Add(ln);

            lblNewsSource = new Label();
            lblNewsSource.AutoSize = false; lblNewsSource.Size = new Size(330, 22); lblNewsSource.Location = new Point(290, 440);
            lblNewsSource.TextAlign = ContentAlignment.MiddleRight;
            lblNewsSource.BackColor = Color.Transparent;
            lblNewsSource.ForeColor = Theme.Dim;
            lblNewsSource.Font = new Font("Segoe UI", 8.25F);
            Controls.Add(lblNewsSource);

            news = new NewsView();
            news.Location = new Point(20, 470);
            news.Size = new Size(600, 154);
            // Items without a url do nothing. OpenUrl filters everything else further.
            news.ItemClicked += delegate(NewsItem it) {
                if (!string.IsNullOrEmpty(it.url)) OpenUrl(it.url);
            };
            Controls.Add(news);

            // --- Panel lateral: jugar ---
            int px = SidePanel.X + 18, pw = SidePanel.Width - 36;
            int py = SidePanel.Y + 16;

            // py advances by each control's height plus a gap: caption 138, nick box 168, hint
            // 204, caption 238, folder label 268, options 308, play 360, IP 444, links 476, social
            // 522. Everything stays above the tip at 576.
            Controls.Add(Caption("TU PERSONAJE", px, py));
            py += 30;
            txtNick = new TextBox();
            txtNick.Location = new Point(px, py);
            txtNick.Width = pw;
            // Caps the typed nick at 23 characters.
            txtNick.MaxLength = 23;
            txtNick.BackColor = Theme.Card;
            txtNick.ForeColor = Theme.Fg;
            txtNick.BorderStyle = BorderStyle.FixedSingle;
            txtNick.Font = new Font("Segoe UI", 13F);
            // The hint is reevaluated on every keystroke.
            txtNick.TextChanged += delegate { RefreshNickHint(); };
            Controls.Add(txtNick);

            py += 36;
            lblNickHint = SmallLabel(px, py, pw, 20);
            Controls.Add(lblNickHint);

            py += 34;
            Controls.Add(Caption("GTA SAN ANDREAS", px, py));
            py += 30;
            lblGta = SmallLabel(px, py, pw, 36);
            lblGta.Cursor = Cursors.Hand;
            // A null reason opens the options dialog without an explanatory message, the same as
            // the Opciones button.
            lblGta.Click += delegate { ShowOptions(null); };
            Controls.Add(lblGta);

            py += 40;
            NeonButton btnOpts = new NeonButton();
            btnOpts.Text = "⚙  Opciones";
            btnOpts.Style = NeonStyle.Ghost;
            btnOpts.Location = new Point(px, py);
            btnOpts.Size = new Size(pw, 34);
            btnOpts.Radius = 8;
            btnOpts.Click += delegate { ShowOptions(null); };
            Controls.Add(btnOpts);

            py += 52;
            btnPlay = new NeonButton();
            btnPlay.Text = "JUGAR";
            btnPlay.Location = new Point(px, py);
            btnPlay.Size = new Size(pw, 74);
            btnPlay.Radius = 14;
            btnPlay.Font = Theme.Display(30F);
            btnPlay.Click += delegate { Play(); };
            Controls.Add(btnPlay);

            py += 84;
            lblIp = new Label();
            lblIp.AutoSize = false; lblIp.Size = new Size(pw, 22); lblIp.Location = new Point(px, py);
            lblIp.TextAlign = ContentAlignment.MiddleCenter;
            lblIp.BackColor = Color.Transparent;
            lblIp.ForeColor = Theme.Muted;
            lblIp.Cursor = Cursors.Hand;
            lblIp.Text = Server.Address + "  ·  clic para copiar";
            lblIp.Click += delegate {
                // The confirmation text is never reset here. A clipboard exception leaves the
                // label unchanged.
                try { Clipboard.SetText(Server.Address); lblIp.Text = "✔ IP copiada"; lblIp.ForeColor = Theme.Ok; }
                catch { }
            };
            Controls.Add(lblIp);

            py += 32;
            // Splits 284 px minus two 6 px gaps: bw = 272 / 3 = 90. The third button gets 284 -
            // 192 = 92, so the row ends exactly at 942 despite the rounding.
            int bw = (pw - 12) / 3;
            AddLink("Web", "https://neon-rol.example", px, py, bw);
            AddLink("Discord", "https://discord.gg/neonrolarcade", px + bw + 6, py, bw);
            AddLink("Tienda", "https://neon-rol.example/tienda/cajas", px + (bw + 6) * 2, py, pw - (bw + 6) * 2);

            py += 46;
            FlowLayoutPanel social = new FlowLayoutPanel();
            social.Location = new Point(px, py);
            social.Size = new Size(pw, 24);
            social.BackColor = Color.Transparent;
            social.FlowDirection = FlowDirection.LeftToRight;
            social.WrapContents = false;
            social.Padding = new Padding(0);
            social.Margin = new Padding(0);
            string[][] reds = new string[][] {
                new string[] { "Instagram", "https://instagram.com/neonrolarcade" },
                new string[] { "TikTok", "https://tiktok.com/@neonrolarcade" },
                new string[] { "YouTube", "https://youtube.com/neonrolarcade" }
            };
            foreach (string[] r in reds) {
                // Each click handler keeps its own url for its link.
                string url = r[1];
                LinkLabel ll = new LinkLabel();
                ll.Text = r[0];
                ll.AutoSize = true;
                ll.LinkColor = Theme.PinkSoft;
                ll.ActiveLinkColor = Theme.Cream;
                ll.VisitedLinkColor = Theme.PinkSoft;
                ll.LinkBehavior = LinkBehavior.HoverUnderline;
                ll.BackColor = Color.Transparent;
                ll.Margin = new Padding(0, 2, 14, 0);
                ll.Font = new Font("Segoe UI", 9F);
                ll.LinkClicked += delegate { OpenUrl(url); };
                social.Controls.Add(ll);
            }
            Controls.Add(social);

            Label tip = new Label();
            tip.AutoSize = false; tip.Size = new Size(pw, 34);
            // Anchored to the panel's bottom edge rather than to py: 622 - 46 = 576, and the 34 px
            // height ends at 610.
            tip.Location = new Point(px, SidePanel.Bottom - 46);
            tip.TextAlign = ContentAlignment.MiddleCenter;
            tip.BackColor = Color.Transparent;
            tip.ForeColor = Theme.Dim;
            tip.Font = new Font("Segoe UI", 8F);
            tip.Text = "Necesitás GTA San Andreas con el cliente SA-MP 0.3.7.\nSeguinos: @neonrolarcade";
            Controls.Add(tip);

            ResumeLayout(false);

            queryTimer = new Timer();
            // Ticks arrive on the UI thread every 30 seconds, and each tick queues a fresh
            // background query.
            queryTimer.Interval = 30000;
            queryTimer.Tick += delegate { StartQuery(); };
            // Deferred to Shown so the folder prompt has a visible owner window and background
            // loading starts only once the form is on screen.
            Shown += delegate {
                StartQuery();
                queryTimer.Start();
                LoadNews();
                if (Gta.ValidateFolder(cfg.gtaPath) != null)
                    ShowOptions("Primero decinos dónde tenés instalado el GTA San Andreas con SA-MP 0.3.7.");
            };
        }

        // Panel lateral, en coordenadas fijas para que nada se superponga.
        private static readonly Rectangle SidePanel = new Rectangle(640, 122, 320, 500);

        /// <summary>
        /// Paints the whole backdrop under the controls. The transparent labels rely on it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Hq(g);
            using (SolidBrush head = new SolidBrush(Theme.Night))
                g.FillRectangle(head, 0, 0, ClientSize.Width, HeaderH);
            Rectangle rest = new Rectangle(0, HeaderH, ClientSize.Width, ClientSize.Height - HeaderH);
            using (LinearGradientBrush bg = new LinearGradientBrush(rest, Theme.Night, Theme.Sky, 90F))
                g.FillRectangle(bg, rest);
            using (Pen grid = new Pen(Color.FromArgb(22, Theme.Pink), 1))
            {
                // Horizontal lines get farther apart going up because the step is (height - y) / 6
                // + 14. At a height of 640 the lines fall at 632, 617, 600, 580 and so on,
                // stopping above y = 304.
                for (int y = ClientSize.Height - 8; y > HeaderH + 200; y -= (ClientSize.Height - y) / 6 + 14)
                    g.DrawLine(grid, 0, y, ClientSize.Width, y);
                int cx = ClientSize.Width / 2;
                // Draws 25 lines that fan out from 22 px spacing at y = HeaderH + 230 to 120 px
                // spacing at the bottom edge.
                for (int i = -12; i <= 12; i++)
                    g.DrawLine(grid, cx + i * 22, HeaderH + 230, cx + i * 120, ClientSize.Height);
            }
            // Logo rosa en la barra superior
            if (headerLogo != null) {
                int lh = 96;
                // Keeps the aspect ratio at a height of 96. A 400x100 image is drawn 384 px wide.
                int lw = headerLogo.Width * lh / headerLogo.Height;
                g.DrawImage(headerLogo, new Rectangle(12, 4, lw, lh));
            }
            // Línea de color bajo la barra
            using (LinearGradientBrush bar = new LinearGradientBrush(
                new Rectangle(0, HeaderH - 1, ClientSize.Width, 3), Theme.Pink, Theme.Violet, 0F))
                g.FillRectangle(bar, 0, HeaderH - 1, ClientSize.Width, 3);
            // Tarjeta del panel lateral
            using (GraphicsPath card = Theme.Round(new RectangleF(SidePanel.X + 0.5f, SidePanel.Y + 0.5f, SidePanel.Width - 1, SidePanel.Height - 1), 16))
            {
                // An alpha of 215 lets a little of the gradient and grid show through the card.
                using (SolidBrush b = new SolidBrush(Color.FromArgb(215, Theme.Card)))
                    g.FillPath(b, card);
                using (Pen p = new Pen(Color.FromArgb(110, Theme.Pink), 1.2F))
                    g.DrawPath(p, card);
            }
        }

        private Label Caption(string text, int x, int y)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            // Places the caption one pixel left of x.
            l.Location = new Point(x - 1, y);
            l.ForeColor = Theme.Cream;
            l.BackColor = Color.Transparent;
            l.Font = Theme.Display(14F);
            return l;
        }

        private Label SmallLabel(int x, int y, int w, int h)
        {
            Label l = new Label();
            l.AutoSize = false; l.Size = new Size(w, h); l.Location = new Point(x, y);
            l.ForeColor = Theme.Muted; l.BackColor = Color.Transparent;
            l.Font = new Font("Segoe UI", 8.75F);
            return l;
        }

        /// <summary>
        /// The button is added directly to the form's controls and opens its url through OpenUrl.
        /// </summary>
        private void AddLink(string text, string url, int x, int y, int w)
        {
            NeonButton b = new NeonButton();
            b.Text = text;
            b.Style = NeonStyle.Ghost;
            b.Location = new Point(x, y);
            b.Size = new Size(w, 36);
            b.Radius = 8;
            b.Click += delegate { OpenUrl(url); };
            Controls.Add(b);
        }

        // --- Nick ---
        private void RefreshNickHint()
        {
            // The same trimmed text that Play validates.
            string n = txtNick.Text.Trim();
            if (n.Length == 0) {
                lblNickHint.ForeColor = Theme.Muted;
                lblNickHint.Text = "Nombre_Apellido, ej: Juan_Perez";
            } else if (Nick.IsRp(n)) {
                lblNickHint.ForeColor = Theme.Ok;
                lblNickHint.Text = "✔ Nick válido";
            } else if (Nick.IsShort(n)) {
                lblNickHint.ForeColor = Theme.Cream;
                lblNickHint.Text = "Nick corto: solo para BR Diamond.";
            } else {
                lblNickHint.ForeColor = Theme.Bad;
                lblNickHint.Text = "Formato: Nombre_Apellido (letras y un _)";
            }
        }

        private void RefreshGta()
        {
            // The code treats a null result as a valid folder and any other value as the message
            // to show.
            string err = Gta.ValidateFolder(cfg.gtaPath);
            if (err == null) {
                lblGta.ForeColor = Theme.Ok;
                lblGta.Text = "✔ Listo para jugar\n" + ShortPath(cfg.gtaPath);
            } else {
                lblGta.ForeColor = Theme.Bad;
                lblGta.Text = string.IsNullOrEmpty(cfg.gtaPath) ? "✖ Falta elegir la carpeta del GTA" : "✖ " + err;
            }
        }

        private static string ShortPath(string p)
        {
            if (p == null) return "";
            // Keeps at most 44 characters: a 60-character path becomes an ellipsis plus its last
            // 43 characters.
            return p.Length <= 44 ? p : "…" + p.Substring(p.Length - 43);
        }

        private void ShowOptions(string reason)
        {
            // Cancel leaves cfg untouched. OK copies both settings, saves them and refreshes the
            // folder label, and the reason is shown inside the dialog.
            using (OptionsForm f = new OptionsForm(cfg.gtaPath, cfg.ShouldCloseOnPlay(), reason, dryRun)) {
                if (f.ShowDialog(this) != DialogResult.OK) return;
                cfg.gtaPath = f.GtaPath;
                cfg.closeOnPlay = f.CloseOnPlay;
                SaveConfig();
                RefreshGta();
            }
        }

        private void SaveConfig()
        {
            // A save error is reported in a warning and not thrown, and the in-memory cfg keeps
            // its new values.
            try { cfg.Save(); }
            catch (Exception ex) { Warn("No pude guardar la configuración:\n" + ex.Message); }
        }

        // --- Jugar ---
        private void Play()
        {
            string n = txtNick.Text.Trim();
            if (!Nick.IsRp(n)) {
                // A nick that is neither valid nor short stops here with an explanation. A short
                // nick goes on only after the user answers Yes.
                if (!Nick.IsShort(n)) { Warn(Nick.Explain(n)); txtNick.Focus(); return; }
                DialogResult r = MessageBox.Show(this,
                    "\"" + n + "\" no tiene el formato Nombre_Apellido.\n" +
                    "Los nicks cortos son solo para BR Diamond; si no lo tenés, el server te va a pedir otro.\n\n" +
                    "¿Querés entrar igual?", "Nick corto",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (r != DialogResult.Yes) return;
            }

            string err = Gta.ValidateFolder(cfg.gtaPath);
            if (err != null) {
                ShowOptions(err);
                // Validates again after the dialog and goes on only if the user fixed the folder.
                if (Gta.ValidateFolder(cfg.gtaPath) != null) return;
            }

            // Saved before the test-mode branch, so a test-mode run also persists the nick.
            cfg.nick = n;
            SaveConfig();

            ProcessStartInfo psi = Gta.BuildStartInfo(cfg.gtaPath);

            // Test mode returns before the running-game check, the server prompt and any registry
            // write.
            if (dryRun) {
                MessageBox.Show(this,
                    "Modo prueba: no se toca el registro ni se abre nada.\n\n" +
                    "Nick: " + n + "\nComando:\n" + Gta.Describe(psi),
                    "Neon Launcher", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (Gta.IsGtaRunning()) {
                Warn("Ya tenés el GTA San Andreas abierto. Cerralo y volvé a tocar JUGAR.");
                return;
            }
            // Also true before the first query result, which makes the user confirm.
            if (!serverOnline) {
                DialogResult r = MessageBox.Show(this,
                    "El server no está respondiendo ahora (puede estar reiniciando).\n" +
                    "¿Querés abrir SA-MP igual?", "Neon Launcher",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (r != DialogResult.Yes) return;
            }

            // The registry is written before the process starts. Any exception aborts the launch
            // and leaves the button enabled.
            try {
                Gta.WriteSampRegistry(cfg.gtaPath, n);
                Process.Start(psi);
            } catch (Exception ex) {
                Warn("No pude abrir SA-MP:\n" + ex.Message);
                return;
            }

            // Blocks repeated clicks for 2.5 seconds. After that the window closes or the button
            // resets, depending on the close-on-play setting.
            btnPlay.Enabled = false;
            btnPlay.Text = "¡A ROLEAR!";
            Timer t = new Timer();
            t.Interval = 2500;
            t.Tick += delegate {
                t.Stop();
                if (cfg.ShouldCloseOnPlay()) Close();
                else { btnPlay.Enabled = true; btnPlay.Text = "JUGAR"; }
            };
            t.Start();
        }

        // --- Estado en vivo ---
        private void StartQuery()
        {
            // Query.Info runs off the UI thread with a 2500 ms argument. The IsDisposed check and
            // the swallowed BeginInvoke exception cover a form closed while the query was running.
            ThreadPool.QueueUserWorkItem(delegate {
                ServerInfo info = Query.Info(2500);
                if (IsDisposed) return;
                try { BeginInvoke((MethodInvoker)delegate { ShowStatus(info); }); }
                catch { }
            });
        }

        private void ShowStatus(ServerInfo info)
        {
            // Refreshed on every result, so Play always sees the latest answer.
            serverOnline = info.Online;
            if (info.Online) {
                lblStatus.ForeColor = Theme.Ok;
                lblStatus.Text = "● SERVER ONLINE";
                lblPlayers.ForeColor = Theme.Fg;
                // Renders, for example, 12 of 100 players with a 45 ms ping as "12/100 jugadores
                // ·  45 ms".
                lblPlayers.Text = string.Format("{0}/{1} jugadores  ·  {2} ms", info.Players, info.MaxPlayers, info.PingMs);
            } else {
                lblStatus.ForeColor = Theme.Bad;
                lblStatus.Text = "● SIN RESPUESTA";
                lblPlayers.ForeColor = Theme.Muted;
                lblPlayers.Text = "Puede estar reiniciando. IP " + Server.Address;
            }
        }

        private void LoadNews()
        {
            ThreadPool.QueueUserWorkItem(delegate {
                NewsSource src;
                // src reports where the items came from and picks the source caption below.
                List<NewsItem> items = News.Load(5000, out src);
                if (IsDisposed) return;
                try {
                    BeginInvoke((MethodInvoker)delegate {
                        news.SetItems(items);
                        // Online leaves the caption empty, Cache shows the saved-from-last-time
                        // text, and any other source shows the bundled text.
                        lblNewsSource.Text = src == NewsSource.Online ? "" : (src == NewsSource.Cache ? "guardadas de la última vez" : "incluidas en el launcher");
                    });
                }
                catch { }
            });
        }

        private void Warn(string msg)
        {
            MessageBox.Show(this, msg, "Neon Launcher", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        internal static void OpenUrl(string url)
        {
            Uri u;
            // Only absolute http or https URLs are opened; anything else returns silently.
            if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return;
            if (u.Scheme != Uri.UriSchemeHttp && u.Scheme != Uri.UriSchemeHttps) return;
            // UseShellExecute hands the URL to the default browser, and a launch failure is
            // ignored.
            try { Process.Start(new ProcessStartInfo(u.AbsoluteUri) { UseShellExecute = true }); }
            catch { }
        }
    }
}
