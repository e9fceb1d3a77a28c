using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Bedrock.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void MainWindowIsBuiltWithItsParts()
        {
            Environment.SetEnvironmentVariable("BEDROCK_LAUNCHER_DIR", Temp.Dir());
            new LauncherConfig { gtaPath = Temp.Dir(gta: true, samp: true), nick = "Juan_Perez" }.Save();
            using (var form = new MainForm(true))
            {
                Control[] parts = form.Controls.Cast<Control>().ToArray();
                Assert.EndsWith("(modo prueba)", form.Text);
                Assert.Single(parts.OfType<Banner>());
                Assert.Single(parts.OfType<NewsView>());
                Assert.Contains(parts.OfType<NeonButton>(), b => b.Text == "JUGAR");
                Assert.Equal("Juan_Perez", parts.OfType<TextBox>().Single().Text);
                Assert.Contains(parts, c => c.Text.StartsWith("✔ Listo para jugar"));
                Assert.Contains(parts, c => c.Text == "✔ Nick válido");
            }
        }

        // Corre Bedrock.exe con mono y los BEDROCK_* apuntando a puertos cerrados de esta máquina.
        internal static int RunExe(string args, string server = "127.0.0.1:9", string newsUrl = "http://127.0.0.1:9/news.json", string sampUrl = "http://127.0.0.1:9/")
        {
            var psi = new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" " + args) { UseShellExecute = false };
            psi.EnvironmentVariables["BEDROCK_LAUNCHER_DIR"] = Temp.Dir();
            psi.EnvironmentVariables["BEDROCK_SERVER"] = server;
            psi.EnvironmentVariables["BEDROCK_NEWS_URL"] = newsUrl;
            psi.EnvironmentVariables["BEDROCK_SAMP_URL"] = sampUrl;
            using (Process p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(60000));
                return p.ExitCode;
            }
        }

        [Fact]
        public void SelfTestReportsAndReturnsCodes()
        {
            string game = Temp.Dir(gta: true, samp: true);
            string report = Path.Combine(Temp.Dir(), "out.txt");
            Assert.Equal(0, RunExe("--selftest \"" + report + "\" \"" + game + "\" Juan_Perez"));
            string text = File.ReadAllText(report);
            Assert.Contains("config releida: gtaPath=" + game + " nick=Juan_Perez", text);
            Assert.Contains("comando: \"" + Path.Combine(game, "samp.exe") + "\" 127.0.0.1:9", text);
            Assert.Contains("server: sin respuesta", text);
            Assert.Contains("novedades: 2 desde Embedded", text);
            Assert.Contains("fotos del carrusel: 3", text);

            Assert.Equal(1, RunExe("--selftest \"" + report + "\" \"" + Temp.Dir() + "\" Juan_Perez"));
        }
    }
}
