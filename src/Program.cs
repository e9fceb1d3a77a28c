/*
 * Holds the options dialog and the program entry point. Main either runs one of two command-line
 * checks, which write a plain-text report to a file and return an exit code, or starts MainForm
 * with the dry-run flag. OptionsForm lays its controls out top to bottom with a running y offset.
 * It rechecks the folder on every edit through RefreshHint, which drives the hint text, the
 * visibility of btnSteam and the state of the install button. The caller reads GtaPath and
 * CloseOnPlay after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Bedrock
{
    // Ventana de opciones del launcher.
    public class OptionsForm : Form
    {
        private readonly TextBox txtPath;
        private readonly Label lblHint;
        private readonly CheckBox chkClose;
        private readonly Label lblSamp;
        private readonly NeonButton btnSamp;
        private readonly NeonButton btnSteam;
        /// <summary>
        /// Only forwarded to SampInstallForm each time the install window opens.
        /// </summary>
        private readonly bool dryRun;

        /// <summary>
        /// Reads the text box live and untrimmed, so it returns whatever was in the box when the
        /// dialog closed.
        /// </summary>
        public string GtaPath { get { return txtPath.Text; } }
        public bool CloseOnPlay { get { return chkClose.Checked; } }

        /// <summary>
        /// A non-null reason adds a message row under the title, and the window is made 36 pixels
        /// taller to fit it.
        /// </summary>
        public OptionsForm(string gtaPath, bool closeOnPlay, string reason, bool dryRun)
        {
            this.dryRun = dryRun;
            SuspendLayout();

            // The coordinates below are written for 96 DPI; in Dpi mode the form scales them on
            // other screens.
            AutoScaleDimensions = new SizeF(96, 96);
            AutoScaleMode = AutoScaleMode.Dpi;
            Text = "Opciones";
            // This is set before the buttons are placed, because Guardar and Cancelar are
            // positioned from ClientSize.Height.
            ClientSize = new Size(520, reason == null ? 330 : 366);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Theme.Night;
            ForeColor = Theme.Fg;
            Font = new Font("Segoe UI", 9.75f);
            // If the icon can't be read, the form keeps the default icon instead of failing.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }

            // Running vertical offset: each row adds its own height plus spacing, so inserting a
            // row shifts every row below it.
            int y = 18;
            var title = new Label { Text = "OPCIONES", AutoSize = true, Location = new Point(20, y), ForeColor = Theme.Cream, Font = Theme.Display(18) };
            Controls.Add(title);
            y += 42;

            if (reason != null)
            {
                Controls.Add(new Label { Text = reason, AutoSize = false, Size = new Size(480, 34), Location = new Point(20, y), ForeColor = Theme.PinkSoft });
                y += 36;
            }

            Controls.Add(new Label { Text = "Carpeta del GTA San Andreas (donde están gta_sa.exe y samp.exe)", AutoSize = true, Location = new Point(20, y), ForeColor = Theme.Muted });
            y += 24;
            txtPath = new TextBox { Text = gtaPath ?? "", Location = new Point(20, y), Width = 370, BackColor = Theme.Card, ForeColor = Theme.Fg, BorderStyle = BorderStyle.FixedSingle, Font = new Font("Segoe UI", 11) };
            // Every edit re-runs the checks, including edits made by Browse, so the hint, the
            // buttons and the version label follow the typed path.
            txtPath.TextChanged += delegate { RefreshHint(); };
            Controls.Add(txtPath);
            var btnBrowse = new NeonButton { Text = "Examinar…", Style = NeonStyle.Ghost, Location = new Point(398, y - 2), Size = new Size(102, 32), Radius = 8 };
            btnBrowse.Click += delegate { Browse(); };
            Controls.Add(btnBrowse);
            y += 36;

            // Text and colour come from RefreshHint, which is called at the end of the
            // constructor.
            lblHint = new Label { AutoSize = false, Size = new Size(480, 36), Location = new Point(20, y), Font = new Font("Segoe UI", 9) };
            Controls.Add(lblHint);
            // Si no está el GTA, este botón abre la ventana con instrucciones.
            btnSteam = new NeonButton { Text = "Necesitás el GTA", Location = new Point(360, y), Size = new Size(140, 32), Radius = 8, Visible = false };
            btnSteam.Click += delegate { NeedGtaDialog.Show(this); };
            Controls.Add(btnSteam);
            y += 40;

            // Instalador de SA-MP: descarga con sha256 y lo corre con UAC.
            // Mientras no haya GTA no hay a dónde instalarlo, así que el botón
            // se bloquea.
            lblSamp = new Label { AutoSize = false, Size = new Size(220, 36), Location = new Point(20, y + 2), Font = new Font("Segoe UI", 9), ForeColor = Theme.Muted };
            Controls.Add(lblSamp);
            btnSamp = new NeonButton { Text = "Instalar o cambiar versión de SA-MP", Style = NeonStyle.Ghost, Location = new Point(244, y), Size = new Size(256, 34), Radius = 8 };
            btnSamp.Click += delegate { InstallSamp(); };
            Controls.Add(btnSamp);
            y += 46;

            chkClose = new CheckBox { Text = "Cerrar el launcher cuando entro al server", Checked = closeOnPlay, AutoSize = true, Location = new Point(22, y), ForeColor = Theme.Fg, Cursor = Cursors.Hand };
            Controls.Add(chkClose);

            var btnOk = new NeonButton { Text = "Guardar", Location = new Point(300, ClientSize.Height - 54), Size = new Size(100, 36) };
            // Save closes the dialog only when the folder passes Gta.ValidateFolder; otherwise it
            // explains the problem according to what is missing.
            btnOk.Click += delegate
            {
                string err = Gta.ValidateFolder(txtPath.Text);
                if (err != null)
                {
                    if (Gta.MissingGta(txtPath.Text)) { NeedGtaDialog.Show(this); }
                    else if (Gta.MissingSamp(txtPath.Text))
                    {
                        // Only here is the player offered the install; answering Yes opens the
                        // install window without closing these options.
                        if (MessageBox.Show(this, err + "\n\n¿Lo instalo ahora?", "Opciones", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            InstallSamp();
                        }
                    }
                    else { MessageBox.Show(this, err, "Opciones", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
                    // The folder is checked again because the install window or the game dialog
                    // may have fixed it in the meantime; if it is still invalid, the dialog stays
                    // open.
                    if (Gta.ValidateFolder(txtPath.Text) != null) { return; }
                }
                // Setting DialogResult on a modal form closes it and returns OK from ShowDialog.
                DialogResult = DialogResult.OK;
            };
            Controls.Add(btnOk);

            var btnCancel = new NeonButton { Text = "Cancelar", Style = NeonStyle.Ghost, Location = new Point(408, ClientSize.Height - 54), Size = new Size(92, 36) };
            btnCancel.Click += delegate { DialogResult = DialogResult.Cancel; };
            Controls.Add(btnCancel);

            CancelButton = null; // Esc lo manejamos en ProcessDialogKey
            ResumeLayout(false);
            RefreshHint();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Esc cancels just like Cancelar, and returning true stops any further handling of the
            // key.
            if (keyData == Keys.Escape) { DialogResult = DialogResult.Cancel; return true; }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Recomputes every piece of state that depends on the path. It can be called repeatedly,
        /// because it only reads the folder and sets control properties.
        /// </summary>
        private void RefreshHint()
        {
            string err = Gta.ValidateFolder(txtPath.Text);
            if (err == null)
            {
                lblHint.ForeColor = Theme.Ok;
                lblHint.Text = "✔ GTA San Andreas y SA-MP encontrados";
            }
            else
            {
                // An empty box is shown in a neutral colour rather than as an error, so a fresh
                // dialog doesn't start in red.
                lblHint.ForeColor = string.IsNullOrEmpty(txtPath.Text) ? Theme.Muted : Theme.Bad;
                lblHint.Text = err;
            }

            bool noGta = Gta.MissingGta(txtPath.Text);
            btnSteam.Visible = noGta;
            // The width 332 leaves room for btnSteam: the label runs from 20 to 352, which ends
            // before the button's left edge at 360.
            lblHint.Width = noGta ? 332 : 480;   // para que no se monte con el botón

            // SA-MP se instala sobre el GTA, y si la carpeta no tiene el GTA
            // no hay a dónde apuntar.
            btnSamp.Enabled = !noGta;
            // Returning here means Samp.DetectInstalled is never run against a folder without the
            // game.
            if (noGta)
            {
                lblSamp.ForeColor = Theme.Dim;
                lblSamp.Text = "SA-MP: primero elegí la carpeta del GTA";
                return;
            }

            string installed = Samp.DetectInstalled(txtPath.Text);
            // The Primary style highlights the button when nothing is installed, and Invalidate
            // repaints it so the change shows at once.
            btnSamp.Style = installed == null ? NeonStyle.Primary : NeonStyle.Ghost;
            btnSamp.Invalidate();
            // There are three outcomes: null means no samp.dll; a label starting with 0.3.7-R5
            // counts as recommended; anything else, including unknown builds, is shown with the
            // recommended version beside it.
            if (installed == null)
            {
                lblSamp.ForeColor = Theme.Bad;
                lblSamp.Text = "SA-MP no instalado";
            }
            else if (Samp.IsRecommendedFamily(installed))
            {
                lblSamp.ForeColor = Theme.Ok;
                lblSamp.Text = "SA-MP " + installed + " ✔";
            }
            else
            {
                lblSamp.ForeColor = Theme.Cream;
                lblSamp.Text = "SA-MP " + installed + "\n(recomendamos 0.3.7-R5-1)";
            }
        }

        // Abre la ventana de elección/instalación de SA-MP. No cierra estas
        // Opciones, porque el paso puede rendirse (UAC, sin red) y desde acá
        // se puede volver a elegir la carpeta.
        private void InstallSamp()
        {
            if (Gta.MissingGta(txtPath.Text)) { NeedGtaDialog.Show(this); return; }   // sin juego no hay a dónde instalar
            // The path is trimmed before it reaches the installer. After the window closes, the
            // hint is refreshed because the folder contents may have changed.
            using (var dlg = new SampInstallForm(txtPath.Text.Trim(), dryRun)) { dlg.ShowDialog(this); }
            RefreshHint();
        }

        private void Browse()
        {
            using (var dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Elegí la carpeta donde está gta_sa.exe y samp.exe";
                dlg.ShowNewFolderButton = false;
                // The current folder is preselected only when it exists; a chosen path goes
                // through TextChanged and so into RefreshHint.
                if (Directory.Exists(txtPath.Text)) { dlg.SelectedPath = txtPath.Text; }
                if (dlg.ShowDialog(this) == DialogResult.OK) { txtPath.Text = dlg.SelectedPath; }
            }
        }
    }

    internal static class Program
    {
        /// <summary>
        /// Windows Forms dialogs such as FolderBrowserDialog need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Test modes are recognised only as the first argument; they skip the window entirely
            // and return their own exit code.
            if (args.Length >= 1 && args[0] == "--selftest") { return SelfTest(args); }
            if (args.Length >= 1 && args[0] == "--samp-test") { return SampTest(args); }

            // --dry-run is accepted anywhere among the arguments.
            bool dryRun = Array.IndexOf(args, "--dry-run") >= 0;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(dryRun));
            return 0;
        }

        // Prueba del instalador de SA-MP: salida, carpeta del GTA y versión.
        private static int SampTest(string[] args)
        {
            var report = new StringBuilder();
            // The arguments are the report file, the game folder and the version id, each
            // optional; missing ones fall back to samptest.txt, null and Samp.Default.
            string output = args.Length > 1 ? args[1] : "samptest.txt";
            string folder = args.Length > 2 ? args[2] : null;
            string versionId = args.Length > 3 ? args[3] : Samp.Default.Id;
            int code = 0;
            try
            {
                report.AppendLine("carpeta: " + folder + " -> " + (Gta.ValidateFolder(folder) ?? "OK"));
                report.AppendLine("falta gta: " + Gta.MissingGta(folder) + "  falta samp: " + Gta.MissingSamp(folder));
                report.AppendLine("samp instalado: " + (Samp.DetectInstalled(folder) ?? "(ninguno)"));

                SampVersion version = null;
                // Looks up the version by exact Id; an unknown id throws ArgumentException, which
                // is reported as code 3.
                foreach (SampVersion v in Samp.Versions)
                {
                    if (v.Id == versionId) { version = v; }
                }
                if (version == null) { throw new ArgumentException("version desconocida: " + versionId); }

                report.AppendLine("bajando: " + Samp.BaseUrl + version.File);
                Stopwatch watch = Stopwatch.StartNew();
                // Performs a real download with a no-op progress callback and no cancellation, so
                // it also exercises the cache reuse and the hash check.
                string installer = Samp.Download(version, (done, total) => { }, () => false);
                report.AppendLine(string.Format("descargado: {0} ({1} bytes, {2} ms)", installer, new FileInfo(installer).Length, watch.ElapsedMilliseconds));
                report.AppendLine("sha256 ok: " + (Samp.FileSha256(installer) == version.Sha256));
                // Only builds the start info and never runs it. A fixed folder is used when none
                // was given, because BuildInstallerStartInfo calls TrimEnd on the path.
                report.AppendLine("comando silencioso: " + Gta.Describe(Samp.BuildInstallerStartInfo(installer, folder ?? "C:\\GTA", true)) + "  [runas]");
            }
            catch (InvalidOperationException e)
            {
                // InvalidOperationException carries the player-facing messages from Download, so
                // it gets its own exit code 5; any other exception gives code 3 with its full
                // text.
                report.AppendLine("ERROR (mensaje al jugador): " + e.Message);
                code = 5;
            }
            catch (Exception e)
            {
                report.AppendLine("EXCEPCION: " + e);
                code = 3;
            }
            // The report is written even after a failure, as UTF-8 without a byte-order mark.
            File.WriteAllText(output, report.ToString(), new UTF8Encoding(false));
            return code;
        }

        // Prueba general: salida, carpeta del GTA y nick.
        private static int SelfTest(string[] args)
        {
            var report = new StringBuilder();
            // The arguments are the report file, the folder and the nick; missing ones default to
            // selftest.txt and null.
            string output = args.Length > 1 ? args[1] : "selftest.txt";
            string folder = args.Length > 2 ? args[2] : null;
            string nick = args.Length > 3 ? args[3] : null;
            int code = 0;
            try
            {
                report.AppendLine("config: " + LauncherConfig.FilePath);
                string folderError = Gta.ValidateFolder(folder);
                report.AppendLine("carpeta: " + (folder ?? "(null)") + " -> " + (folderError ?? "OK"));
                // The checks cascade: passing Nick.IsRp is reported as OK, otherwise a nick that
                // passes Nick.IsShort is flagged, otherwise Nick.Explain gives the reason.
                report.AppendLine("nick: " + (nick ?? "(null)") + " -> " + (Nick.IsRp(nick) ? "OK" : Nick.IsShort(nick) ? "CORTO (solo Diamond)" : "INVALIDO: " + Nick.Explain(nick)));
                report.AppendLine("autodetect: " + (Gta.AutoDetect() ?? "(nada)"));
                report.AppendLine("gta_sa corriendo: " + Gta.IsGtaRunning());
                report.AppendLine("samp instalado: " + (Samp.DetectInstalled(folder) ?? "(ninguno)"));

                // Saves and reloads the config, then compares both fields; a mismatch sets code 2.
                var config = new LauncherConfig { gtaPath = folder, nick = nick };
                config.Save();
                LauncherConfig loaded = LauncherConfig.Load();
                report.AppendLine("config guardada: " + File.ReadAllText(LauncherConfig.FilePath));
                report.AppendLine("config releida: gtaPath=" + loaded.gtaPath + " nick=" + loaded.nick);
                if (loaded.gtaPath != folder || loaded.nick != nick)
                {
                    report.AppendLine("ERROR: la config no coincide");
                    code = 2;
                }

                // The launch command is built only for a folder that passed validation.
                if (folderError == null)
                {
                    report.AppendLine("comando: " + Gta.Describe(Gta.BuildStartInfo(folder)));
                }

                ServerInfo info = Query.Info(2500);
                report.AppendLine(info.Online
                    ? string.Format("server: ONLINE {0}/{1} jugadores, {2} ms, \"{3}\"", info.Players, info.MaxPlayers, info.PingMs, info.Hostname)
                    : "server: sin respuesta");

                NewsSource source;
                List<NewsItem> news = News.Load(5000, out source);
                report.AppendLine("novedades: " + news.Count + " desde " + source + " (" + News.Url + ")");
                if (news.Count > 0)
                {
                    report.AppendLine("  primera: [" + news[0].version + "] " + news[0].title);
                }

                List<Slide> slides = Slides.Load();
                report.AppendLine("fotos del carrusel: " + slides.Count);
                // An empty news or slide list sets code 4, overriding a 2; a folder error then
                // sets 1 only if the code is still 0.
                if (news.Count == 0 || slides.Count == 0) { code = 4; }
                if (folderError != null) { code = code == 0 ? 1 : code; }
            }
            catch (Exception e)
            {
                // Any exception stops the remaining checks and sets code 3, and the partial report
                // is still written.
                report.AppendLine("EXCEPCION: " + e);
                code = 3;
            }
            File.WriteAllText(output, report.ToString(), new UTF8Encoding(false));
            return code;
        }
    }
}
