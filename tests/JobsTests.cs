using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Bedrock.Tests
{
    // Los trabajos que hablan con la red o abren el juego, contra pares en 127.0.0.1.
    public class JobsTests
    {
        private static byte[] InfoReply(byte[] request)
        {
            var r = new List<byte>(request.Take(11)) { 0 };
            byte[] name = Encoding.ASCII.GetBytes("Server de prueba");
            r.AddRange(BitConverter.GetBytes((ushort)27));
            r.AddRange(BitConverter.GetBytes((ushort)100));
            r.AddRange(BitConverter.GetBytes(name.Length));
            r.AddRange(name);
            return r.ToArray();
        }

        [Fact]
        public void QueryOnlineShortReplyAndOffline()
        {
            using (Peers.Udp(InfoReply))
            {
                ServerInfo info = Query.Info(2000);
                Assert.True(info.Online);
                Assert.Equal(27, info.Players);
                Assert.Equal(100, info.MaxPlayers);
                Assert.Equal("Server de prueba", info.Hostname);
            }
            using (Peers.Udp(req => req.Take(11).ToArray()))
            {
                Assert.False(Query.Info(2000).Online);
            }
            Assert.False(Query.Info(1000).Online);
        }

        [Fact]
        public void NewsFromWebThenCacheThenEmbedded()
        {
            Environment.SetEnvironmentVariable("BEDROCK_LAUNCHER_DIR", Temp.Dir());
            string feed = "{\"items\":[{\"version\":\"9.9.9\",\"title\":\"Desde la web\"}]}";
            string url;
            NewsSource source;
            using (Peers.Http(c => Peers.Send(c, 200, Encoding.UTF8.GetBytes(feed)), out url))
            {
                Environment.SetEnvironmentVariable("BEDROCK_NEWS_URL", url + "news.json");
                Assert.Equal("Desde la web", News.Load(3000, out source)[0].title);
                Assert.Equal(NewsSource.Online, source);
                // Una respuesta que no es un feed no pisa la copia buena.
                feed = "<html>mantenimiento</html>";
                Assert.Equal("Desde la web", News.Load(3000, out source)[0].title);
                Assert.Equal(NewsSource.Cache, source);
            }
            File.Delete(Path.Combine(LauncherConfig.Dir, "news_cache.json"));
            Assert.Equal(News.Embedded().Count, News.Load(3000, out source).Count);
            Assert.Equal(NewsSource.Embedded, source);
        }

        private static HttpListener Mirror(out string url)
        {
            HttpListener http = Peers.Http(c =>
            {
                if (c.Request.Url.AbsolutePath.EndsWith(Samp.Versions[0].File)) { Peers.Send(c, 200, Encoding.ASCII.GetBytes("no es el instalador")); }
                else if (c.Request.Url.AbsolutePath.EndsWith(Samp.Versions[1].File)) { Peers.Send(c, 200, new byte[300000]); }
                else { Peers.Send(c, 404, new byte[0]); }
            }, out url);
            Environment.SetEnvironmentVariable("BEDROCK_SAMP_URL", url);
            return http;
        }

        [Fact]
        public void DownloadRefusesBadHashAnd404AndCancelsWithoutPartFile()
        {
            string url;
            using (Mirror(out url))
            {
                var e = Assert.Throws<InvalidOperationException>(() => Samp.Download(Samp.Versions[0], (d, t) => { }, () => false));
                Assert.Contains("no coincide", e.Message);
                e = Assert.Throws<InvalidOperationException>(() => Samp.Download(Samp.Versions[3], (d, t) => { }, () => false));
                Assert.Contains("ya no está en el mirror", e.Message);
                Assert.Throws<OperationCanceledException>(() => Samp.Download(Samp.Versions[1], (d, t) => { }, () => true));
            }
            foreach (SampVersion v in Samp.Versions)
            {
                Assert.False(File.Exists(Path.Combine(Samp.DownloadDir, v.File + ".part")));
                Assert.False(File.Exists(Path.Combine(Samp.DownloadDir, v.File)));
            }
        }

        [Fact]
        public void SampTestReportsTheRefusal()
        {
            string url;
            using (Mirror(out url))
            {
                string report = Path.Combine(Temp.Dir(), "samp.txt");
                Assert.Equal(5, LauncherTests.RunExe("--samp-test \"" + report + "\" \"" + Temp.Dir(gta: true, samp: true) + "\"", sampUrl: url));
                Assert.Contains("ERROR (mensaje al jugador): El instalador que bajé no coincide", File.ReadAllText(report));
            }
        }

        [Fact]
        public void SampWindowDownloadsAndShowsTheRefusal()
        {
            string url;
            using (Mirror(out url))
            {
                Form form;
                Thread ui = Peers.Show(() => new SampInstallForm(Temp.Dir(gta: true), true), out form);
                Peers.Click(Peers.On(form, () => form.Controls.OfType<NeonButton>().Single(b => b.Text == "Instalar")));
                Peers.Until(() => Peers.On(form, () => form.Controls.OfType<Label>().Any(l => l.Text.Contains("no coincide"))));
                form.Invoke((MethodInvoker)form.Close);
                Assert.True(ui.Join(10000));
            }
        }

        [Fact]
        public void PlayStartsSampOnTheServerAndCloses()
        {
            string game = Temp.Dir(gta: true);
            string samp = Path.Combine(game, Gta.SampExe);
            File.WriteAllText(samp, "#!/bin/sh\necho \"$*|$(pwd)\" > \"$(dirname \"$0\")/samp.log\"\n");
            Process.Start("chmod", "+x \"" + samp + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("BEDROCK_LAUNCHER_DIR", Temp.Dir());
            Environment.SetEnvironmentVariable("BEDROCK_NEWS_URL", "http://127.0.0.1:9/news.json");
            new LauncherConfig { gtaPath = game, nick = "Juan_Perez" }.Save();
            using (Peers.Udp(InfoReply))
            {
                Form form;
                Thread ui = Peers.Show(() => new MainForm(false), out form);
                Peers.Until(() => Peers.On(form, () => form.Controls.OfType<Label>().Any(l => l.Text == "● SERVER ONLINE")));
                Peers.Click(Peers.On(form, () => form.Controls.OfType<NeonButton>().Single(b => b.Text == "JUGAR")));
                Assert.True(ui.Join(15000));
                string log = Path.Combine(game, "samp.log");
                Peers.Until(() => File.Exists(log) && File.ReadAllText(log).Length > 0);
                Assert.Equal(Server.Address + "|" + game, File.ReadAllText(log).Trim());
            }
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\SAMP"))
            {
                Assert.Equal("Juan_Perez", k.GetValue("PlayerName"));
                Assert.Equal(Path.Combine(game, Gta.GtaExe), k.GetValue("gta_sa_exe"));
            }
        }
    }
}
