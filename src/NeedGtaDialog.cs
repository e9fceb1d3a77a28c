using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bedrock
{
    // Ventana para el que todavía no tiene el GTA San Andreas: qué hacer y link a la tienda.
    public static class NeedGtaDialog
    {
        public static void Show(IWin32Window owner)
        {
            using (var f = new Form())
            {
                Theme.Dialog(f, "Necesitás el GTA San Andreas", new Size(480, 290));
                f.KeyPreview = true;
                f.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Escape) { f.Close(); } };

                f.Controls.Add(new Label { Text = "NECESITÁS EL GTA", AutoSize = true, Location = new Point(20, 18), ForeColor = Theme.Cream, Font = Theme.Display(18) });
                f.Controls.Add(new Label
                {
                    Text = "Para jugar en el server necesitás el GTA San Andreas para PC instalado, y encima el cliente SA-MP 0.3.7.\n\n" +
                           "1. Comprá el GTA San Andreas (por ejemplo en Steam) e instalalo.\n" +
                           "2. Volvé a Opciones y elegí la carpeta donde quedó, la que tiene gta_sa.exe.\n" +
                           "3. Instalá SA-MP con el botón de Opciones y tocá JUGAR.",
                    AutoSize = false, Size = new Size(440, 150), Location = new Point(20, 64), ForeColor = Theme.Fg
                });

                var btnStore = new NeonButton { Text = "Ver en Steam", Location = new Point(240, 230), Size = new Size(130, 36) };
                btnStore.Click += delegate { MainForm.OpenUrl(Samp.SteamUrl); };
                f.Controls.Add(btnStore);
                var btnClose = new NeonButton { Text = "Cerrar", Style = NeonStyle.Ghost, Location = new Point(378, 230), Size = new Size(82, 36) };
                btnClose.Click += delegate { f.Close(); };
                f.Controls.Add(btnClose);

                f.ShowDialog(owner);
            }
        }
    }
}
