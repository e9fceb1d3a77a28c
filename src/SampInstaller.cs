/*
 * Keeps a catalog of downloadable installers with their expected SHA-256 and size, and provides
 * the install steps in order. Download fetches or reuses an installer in a temp folder and returns
 * its path only after the hash matches. BuildInstallerStartInfo prepares an elevated silent or
 * interactive run into the game folder, and RunInstaller starts it and blocks until it exits.
 * DetectInstalled works the other way: it names the installed build by hashing samp.dll and, for
 * one build, the files next to it. Player-facing failures are raised as InvalidOperationException
 * with a message meant to be shown as is.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Bedrock
{
    // El instalador de SA-MP que baja el launcher. Son instaladores oficiales
    // del mirror; se verifica el sha256 antes de abrirlos.
    public class SampVersion
    {
        public string Id;
        public string File;
        /// <summary>
        /// The expected hash as lowercase hex, compared as a plain string with the output of
        /// FileSha256.
        /// </summary>
        public string Sha256;
        /// <summary>
        /// The byte count used as the progress total when the server sends no length, and when a
        /// cached file is reused.
        /// </summary>
        public long Size;
        public string Note;
        public bool Recommended;
    }

    public static class Samp
    {
        public const string OfficialMirror = "https://gta-multiplayer.cz/downloads/";
        public const string SteamUrl = "https://store.steampowered.com/app/12120/";
        // winmm.dll del complemento 0.3.7-R5-2 y version.dll de 0.3.7-R5-1:
        // el complemento no cambia samp.dll, se reconoce por estos archivos.
        private const string WinmmR52Mp = "c79ac9445b514ada6245ce12051f4aa57b421d221b91973058ee2abdc259059d";
        private const string VersionR51Mp = "19b0a8995cd38b0ddad93647cd1dd999d8755808bb5488515b6ac20f9877ca85";

        // BEDROCK_SAMP_URL presente = modo prueba: apunta a un servidor local
        // con la misma estructura de archivos.
        public static string BaseUrl
        {
            get
            {
                // Any non-empty BEDROCK_SAMP_URL replaces the mirror. A trailing slash is added
                // when missing, because file names are appended directly.
                string custom = Environment.GetEnvironmentVariable("BEDROCK_SAMP_URL");
                if (string.IsNullOrEmpty(custom)) { return OfficialMirror; }
                return custom.EndsWith("/") ? custom : custom + "/";
            }
        }

        /// <summary>
        /// The first catalog entry is the default, so the recommended version has to stay first in
        /// Versions.
        /// </summary>
        public static SampVersion Default { get { return Versions[0]; } }

        public static string FileSha256(string path)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream f = File.OpenRead(path))
            {
                // Returns 64 lowercase hex characters without dashes, the same form as the catalog
                // and DllHashes entries; it throws if the file can't be opened.
                return BitConverter.ToString(sha.ComputeHash(f)).Replace("-", "").ToLowerInvariant();
            }
        }

        // Qué SA-MP hay en la carpeta del GTA, según el hash de samp.dll.
        public static string DetectInstalled(string gtaPath)
        {
            // Returns null for an empty path, a missing samp.dll or any error while reading, so
            // callers treat null as not installed.
            try
            {
                if (string.IsNullOrEmpty(gtaPath)) { return null; }
                string dll = Path.Combine(gtaPath, "samp.dll");
                if (!File.Exists(dll)) { return null; }
                string label;
                if (!DllHashes.TryGetValue(FileSha256(dll), out label))
                {
                    // Unknown hashes still count as installed and are labelled with the size in
                    // whole KB: a 2,199,552-byte dll shows as 2148 KB.
                    return "desconocida (samp.dll de " + new FileInfo(dll).Length / 1024 + " KB)";
                }
                // El complemento no toca samp.dll: se reconoce por los archivos.
                if (label == "0.3.7-R5")
                {
                    // winmm.dll is checked first, so a folder with both matching files reports
                    // R5-2. With neither file, the base R5-1 label is returned.
                    if (HashIs(Path.Combine(gtaPath, "winmm.dll"), WinmmR52Mp)) { return "0.3.7-R5-2-MP"; }
                    if (HashIs(Path.Combine(gtaPath, "version.dll"), VersionR51Mp)) { return "0.3.7-R5-1-MP"; }
                    return "0.3.7-R5-1";
                }
                return label;
            }
            catch
            {
                return null;
            }
        }

        private static bool HashIs(string path, string hash)
        {
            // A missing or unreadable file counts as not matching instead of throwing.
            try { return File.Exists(path) && FileSha256(path) == hash; }
            catch { return false; }
        }

        public static bool IsRecommendedFamily(string detected)
        {
            // This is a prefix match, so all three R5 labels qualify, while null and the
            // unknown-build label do not.
            return detected != null && detected.StartsWith("0.3.7-R5");
        }

        /// <summary>
        /// Order matters because Default takes index 0. Size and Sha256 must describe exactly the
        /// file served under File from BaseUrl, or Download rejects it.
        /// </summary>
        public static readonly SampVersion[] Versions = new SampVersion[]
        {
            new SampVersion
            {
                Id = "0.3.7-R5-1", File = "sa-mp-0.3.7-R5-1-install.exe", Size = 15531734,
                Sha256 = "550321da5b10c472bc719bca2c0df74b240f80eff828079eb5253598fe112ae3",
                Note = "La que usamos en Bedrock. Recomendada.", Recommended = true
            },
            new SampVersion
            {
                Id = "0.3.7-R3-1", File = "sa-mp-0.3.7-R3-1-install.exe", Size = 15534010,
                Sha256 = "db7d16f07f10ce4fb039cbb72acfcd9cdb94d0ad72f17ac19c3fa8c75929c5b9",
                Note = "Revisión anterior, por si algún mod tuyo la necesita."
            },
            new SampVersion
            {
                Id = "0.3.7-R1", File = "sa-mp-0.3.7-install.exe", Size = 16270006,
                Sha256 = "4bfe8b844a12def72d441fc27c9f155641abe6d99216f1c00292bf0b3685a510",
                Note = "La 0.3.7 original (2015)."
            },
            new SampVersion
            {
                Id = "0.3.DL-R1", File = "sa-mp-0.3.DL-R1-install.exe", Size = 15656217,
                Sha256 = "fddbef743914d6a4a8d9b9895f219864bbb238a447bf36b8a8d652e303d78acb",
                Note = "Con modelos personalizados. También entra a servers 0.3.7."
            }
        };

        // Huellas sha256 de samp.dll instalado -> línea de versión.
        private static readonly Dictionary<string, string> DllHashes = new Dictionary<string, string>
        {
            { "9c9b2cc31a4ced6967420b1880c096b5c4e7630e227aa379be4019c21b6fddc1", "0.3.7-R3-1" },
            { "bccdb297464bd382625635be25585df07a8fa6668bc0015650708e3eb4ffcd4b", "0.3.DL-R1" },
            { "7e30f3c9cd99d5e2932410f486e8139affa2dad19bd65ad9c328f6a4071943f7", "0.3.7-R1" },
            { "b72b5dbe725f81864ca3f78bc7063bda56cc05fc7188af822fa7a754432553a2", "0.3.7-R5" }
        };

        // Los instaladores siempre se bajan a %TEMP%.
        public static string DownloadDir { get { return Path.Combine(Path.GetTempPath(), "BedrockLauncher"); } }

        // Devuelve la ruta del instalador ya verificado.
        public static string Download(SampVersion v, Action<long, long> progress, Func<bool> cancelled)
        {
            // The folder is created on every call; CreateDirectory does nothing if it already
            // exists.
            Directory.CreateDirectory(DownloadDir);
            string dest = Path.Combine(DownloadDir, v.File);

            // Ya estaba bajado de un intento anterior y coincide con el hash.
            if (File.Exists(dest))
            {
                try
                {
                    // A cached file that still hashes correctly is reused and reports full
                    // progress once. A mismatch or a read error falls through, so the file is
                    // deleted and downloaded again.
                    if (FileSha256(dest) == v.Sha256) { progress(v.Size, v.Size); return dest; }
                }
                catch { }
                try { File.Delete(dest); } catch { }
            }

            // Data goes to a .part file first, so the final name appears only after the hash check
            // passes.
            string part = dest + ".part";

            try
            {
                // HTTPS seguro; si en algún Windows viejo no está activo TLS 1.2, seguimos igual.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch { }

            try
            {
                WebRequest req = WebRequest.Create(BaseUrl + v.File);
                // Allows 20 seconds to get a response, then 30 seconds for each read on HTTP
                // requests.
                req.Timeout = 20000;
                HttpWebRequest http = req as HttpWebRequest;
                if (http != null) { http.UserAgent = "BedrockLauncher"; http.ReadWriteTimeout = 30000; }
                using (WebResponse resp = req.GetResponse())
                using (Stream net = resp.GetResponseStream())
                using (FileStream fs = File.Create(part))
                {
                    // ContentLength is -1 when the server omits it, in which case the catalog Size
                    // becomes the progress total.
                    long total = resp.ContentLength > 0 ? resp.ContentLength : v.Size;
                    byte[] buf = new byte[81920];
                    long done = 0;
                    int n;
                    while ((n = net.Read(buf, 0, buf.Length)) > 0)
                    {
                        // Cancellation is checked after each read and before writing, so the chunk
                        // just read is discarded.
                        if (cancelled()) { throw new OperationCanceledException(); }
                        fs.Write(buf, 0, n);
                        done += n;
                        progress(done, total);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // The using blocks have already closed the file when a catch runs, so the partial
                // file can be deleted; cancellation is then rethrown unchanged to the caller.
                TryDelete(part);
                throw;
            }
            catch (WebException e)
            {
                TryDelete(part);
                var resp = e.Response as HttpWebResponse;
                // A 404 means the file is gone from the server, so the message suggests another
                // version; other web errors get a generic connection message.
                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new InvalidOperationException("El instalador de SA-MP " + v.Id + " ya no está en el mirror oficial. Probá con otra versión o bajalo de sa-mp.mp.");
                }
                throw new InvalidOperationException("No pude bajar SA-MP. Fijate que tengas internet y volvé a probar.\n(" + e.Message + ")");
            }
            catch (IOException e)
            {
                TryDelete(part);
                // Disk errors while creating or writing the .part file become a message that names
                // the download folder.
                throw new InvalidOperationException("No pude guardar el instalador en " + DownloadDir + ".\n(" + e.Message + ")");
            }

            // A file with the wrong hash is deleted and never moved to its final name, so it is
            // never handed to the caller.
            if (FileSha256(part) != v.Sha256)
            {
                TryDelete(part);
                throw new InvalidOperationException("El instalador que bajé no coincide con el oficial de SA-MP " + v.Id + ", así que no lo abro. Volvé a probar más tarde.");
            }

            File.Move(part, dest);
            return dest;
        }

        private static void TryDelete(string p)
        {
            try { if (File.Exists(p)) { File.Delete(p); } }
            catch { }
        }

        // Con /S el instalador NSIS no muestra nada; /D elige la carpeta del GTA.
        // NSIS exige que /D sea la ÚLTIMA opción, sin comillas y sin barra final.
        public static ProcessStartInfo BuildInstallerStartInfo(string installer, string gtaPath, bool silent)
        {
            // Trailing backslashes are stripped, so C:\Juegos\GTA\ is passed as C:\Juegos\GTA.
            // UseShellExecute is needed for the runas verb to request elevation.
            string d = gtaPath.TrimEnd('\\');
            return new ProcessStartInfo
            {
                FileName = installer,
                Arguments = (silent ? "/S " : "") + "/D=" + d,
                WorkingDirectory = Path.GetDirectoryName(installer),
                UseShellExecute = true,
                Verb = "runas"    // Windows pide permiso de admin (UAC)
            };
        }

        // Espera a que termine el instalador. Cancelar el UAC levanta win32
        // 1223, que se traduce a algo que el jugador entiende.
        public static int RunInstaller(ProcessStartInfo psi)
        {
            // Errors from starting the process become player-facing InvalidOperationException
            // messages.
            Process p;
            try { p = Process.Start(psi); }
            catch (System.ComponentModel.Win32Exception e)
            {
                if (e.NativeErrorCode == 1223) { throw new InvalidOperationException("Cancelaste el permiso de administrador. Sin ese permiso Windows no deja instalar SA-MP."); }
                throw new InvalidOperationException("No pude abrir el instalador de SA-MP.\n(" + e.Message + ")");
            }
            // Process.Start can return null when no new process is started; that case and an
            // unreadable exit code are both reported as 0.
            if (p == null) { return 0; }
            using (p)
            {
                // Blocks the calling thread until the installer exits.
                p.WaitForExit();
                try { return p.ExitCode; } catch { return 0; }
            }
        }
    }
}
