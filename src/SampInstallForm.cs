using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Bedrock
{
    // Elegir una versión de SA-MP, bajarla del mirror (con sha256) e instalarla en la carpeta del GTA.
    public class SampInstallForm : Form
    {
        private readonly string gtaPath;
        private readonly bool dryRun;
        private readonly RadioButton[] options;
        private readonly NeonProgress progress;
        private readonly Label lblStatus;
        private readonly NeonButton btnInstall;
        private readonly NeonButton btnCancel;
        private volatile bool cancel;
        private bool busy;

        public SampInstallForm(string gtaPath, bool dryRun)
        {
            this.gtaPath = gtaPath;
            this.dryRun = dryRun;
            SuspendLayout();

            Theme.Dialog(this, "SA-MP" + (dryRun ? " (modo prueba)" : ""), new Size(520, 480));

            int y = 18;
            Controls.Add(new Label { Text = "INSTALAR SA-MP", AutoSize = true, Location = new Point(20, y), ForeColor = Theme.Cream, Font = Theme.Display(18) });
            y += 42;
            Controls.Add(new Label { Text = "Elegí la versión. La bajamos del mirror, chequeamos que sea la oficial y la instalamos en:\n" + gtaPath, AutoSize = false, Size = new Size(480, 52), Location = new Point(20, y), ForeColor = Theme.Muted });
            y += 58;

            options = new RadioButton[Samp.Versions.Length];
            for (int i = 0; i < Samp.Versions.Length; i++)
            {
                SampVersion v = Samp.Versions[i];
                options[i] = new RadioButton
                {
                    Text = v.Id + "  (" + (v.Size / 1048576.0).ToString("0.0") + " MB)\n" + v.Note,
                    Tag = v, Checked = v == Samp.Default, AutoSize = false, Size = new Size(480, 42),
                    Location = new Point(22, y), ForeColor = Theme.Fg, Cursor = Cursors.Hand
                };
                Controls.Add(options[i]);
                y += 46;
            }

            y += 6;
            progress = new NeonProgress { Location = new Point(20, y), Size = new Size(480, 18) };
            Controls.Add(progress);
            y += 26;
            lblStatus = new Label { AutoSize = false, Size = new Size(480, 62), Location = new Point(20, y), ForeColor = Theme.Muted, Font = new Font("Segoe UI", 9) };
            Controls.Add(lblStatus);

            btnInstall = new NeonButton { Text = "Instalar", Location = new Point(300, ClientSize.Height - 54), Size = new Size(100, 36) };
            btnInstall.Click += delegate { Install(); };
            Controls.Add(btnInstall);
            // Mientras baja, Cancelar corta la descarga; si no, cierra.
            btnCancel = new NeonButton { Text = "Cerrar", Style = NeonStyle.Ghost, Location = new Point(408, ClientSize.Height - 54), Size = new Size(92, 36) };
            btnCancel.Click += delegate
            {
                if (busy) { cancel = true; lblStatus.Text = "Cancelando…"; }
                else { Close(); }
            };
            Controls.Add(btnCancel);
            FormClosing += delegate { cancel = true; };
            ResumeLayout(false);
        }

        private void Install()
        {
            SampVersion v = null;
            foreach (RadioButton r in options)
            {
                if (r.Checked) { v = (SampVersion)r.Tag; }
            }
            if (v == null) { return; }

            SetBusy(true);
            cancel = false;
            progress.Value = 0;
            lblStatus.ForeColor = Theme.Muted;
            lblStatus.Text = "Bajando SA-MP " + v.Id + "…";
            ThreadPool.QueueUserWorkItem(delegate
            {
                string result;
                Color color = Theme.Bad;
                try
                {
                    string installer = Samp.Download(v, (done, total) => Ui(delegate
                    {
                        progress.Value = total > 0 ? (float)done / total : 0f;
                        lblStatus.Text = string.Format("Bajando SA-MP {0}… {1:0.0} de {2:0.0} MB", v.Id, done / 1048576.0, total / 1048576.0);
                    }), () => cancel);
                    ProcessStartInfo psi = Samp.BuildInstallerStartInfo(installer, gtaPath, true);
                    if (dryRun)
                    {
                        result = "Modo prueba: bajado y verificado, no se abre nada.\nComando: " + Gta.Describe(psi);
                        color = Theme.Cream;
                    }
                    else
                    {
                        Ui(delegate { lblStatus.Text = "Instalando SA-MP " + v.Id + "… aceptá el permiso de administrador."; });
                        int code = Samp.RunInstaller(psi);
                        string now = Samp.DetectInstalled(gtaPath) ?? "ninguna";
                        if (code == 0) { result = "✔ Listo. SA-MP en la carpeta: " + now; color = Theme.Ok; }
                        else { result = "El instalador terminó con código " + code + ". SA-MP en la carpeta: " + now; }
                    }
                }
                catch (OperationCanceledException)
                {
                    result = "Cancelaste la descarga.";
                    color = Theme.Muted;
                }
                catch (Exception e)
                {
                    // Los mensajes de Download y RunInstaller ya están escritos para el jugador.
                    result = e.Message;
                }
                Ui(delegate
                {
                    SetBusy(false);
                    lblStatus.ForeColor = color;
                    lblStatus.Text = result;
                });
            });
        }

        private void SetBusy(bool on)
        {
            busy = on;
            foreach (RadioButton r in options) { r.Enabled = !on; }
            btnInstall.Enabled = !on;
            btnCancel.Text = on ? "Cancelar" : "Cerrar";
        }

        // La descarga corre en otro hilo; la ventana puede haberse cerrado.
        private void Ui(MethodInvoker action)
        {
            if (IsDisposed) { return; }
            try { BeginInvoke(action); }
            catch { }
        }
    }
}
