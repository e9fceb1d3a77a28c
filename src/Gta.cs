using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Bedrock
{
    // Todo lo que tiene que ver con localizar y validar la instalación de GTA SA y armar
    // cómo se abre SAMP =)
    public static class Gta
    {
        public const string GtaExe = "gta_sa.exe";
        public const string SampExe = "samp.exe";

        // Devuelve null si la carpeta es válida, o un mensaje con lo que falta
        public static string ValidateFolder(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return "Elegí la carpeta donde tenés instalado el GTA San Andreas.";
            if (!Directory.Exists(path)) return "Esa carpeta no existe.";
            bool hasGta = File.Exists(Path.Combine(path, GtaExe));
            bool hasSamp = File.Exists(Path.Combine(path, SampExe));
            if (!hasGta && !hasSamp) return "En esa carpeta no está el GTA San Andreas (falta gta_sa.exe y samp.exe).";
            if (!hasGta) return "Falta gta_sa.exe en esa carpeta. Elegí la carpeta principal del GTA San Andreas.";
            if (!hasSamp) return "Tenés el GTA pero no el cliente SA-MP (falta samp.exe). Instalalo con el botón de SA-MP.";
            return null;
        }

        // la carpeta existe, pero falta el GTA
        public static bool MissingGta(string path)
        {
            // Any exception from the path checks, such as illegal characters, counts as "not
            // missing" rather than being thrown.
            try { return !string.IsNullOrWhiteSpace(path) && Directory.Exists(path) && !File.Exists(Path.Combine(path, GtaExe)); }
            catch { return false; }
        }
        // el GTA está, pero no el cliente
        public static bool MissingSamp(string path)
        {
            try { return !string.IsNullOrWhiteSpace(path) && File.Exists(Path.Combine(path, GtaExe)) && !File.Exists(Path.Combine(path, SampExe)); }
            catch { return false; }
        }

        // Busca el GTA San Andreas: primero el registro (si jugó alguna vez se acuerda), después
        // rutas instaladas típicas =)
        public static string AutoDetect()
        {
            // Candidates are tried in insertion order and the first that fully validates wins, so
            // the registry path beats the fixed install locations.
            var candidates = new List<string>();
            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\SAMP"))
                {
                    if (k != null)
                    {
                        string exe = k.GetValue("gta_sa_exe") as string;
                        // Only the folder of the stored gta_sa.exe path is kept, because
                        // ValidateFolder expects a directory.
                        if (!string.IsNullOrEmpty(exe)) candidates.Add(Path.GetDirectoryName(exe));
                    }
                }
            }
            catch { }

            string pf86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            foreach (string pref in new string[] { pf86, pf })
            {
                // This skips a special folder that resolves to empty so no relative path is tried.
                if (string.IsNullOrEmpty(pref)) continue;
                candidates.Add(Path.Combine(pref, @"Rockstar Games\GTA San Andreas"));
                candidates.Add(Path.Combine(pref, @"GTA San Andreas"));
            }
            candidates.Add(@"C:\GTA San Andreas");
            candidates.Add(@"D:\GTA San Andreas");
            foreach (string c in candidates)
            {
                // A candidate with an invalid path is skipped instead of aborting the search.
                try { if (ValidateFolder(c) == null) return c; } catch { }
            }
            return null;
        }

        // ¿el GTA está andando?
        public static bool IsGtaRunning()
        {
            // This matches by process name without extension, so any process called gta_sa counts,
            // whatever folder it runs from.
            return Process.GetProcessesByName("gta_sa").Length > 0;
        }

        // El nick actual de SA-MP (puede haberlo cambiado otro lanzador)
        public static string ReadSampNick()
        {
            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\SAMP"))
                {
                    return k == null ? null : k.GetValue("PlayerName") as string;
                }
            }
            catch { return null; }
        }

        // El nick y la ruta los lee el cliente SA-MP de esta clave al arrancar
        public static void WriteSampRegistry(string gtaPath, string nick)
        {
            // CreateSubKey makes the key if it is absent, and registry errors propagate to the
            // caller.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\SAMP"))
            {
                k.SetValue("PlayerName", nick, RegistryValueKind.String);
                // The full exe path is stored, which is what AutoDetect later reduces back to a
                // folder.
                k.SetValue("gta_sa_exe", Path.Combine(gtaPath, GtaExe), RegistryValueKind.String);
            }
        }

        // samp.exe <ip:puerto>: Arguments = la dirección COMPLETA, y CWD = la carpeta del GTA.
        public static ProcessStartInfo BuildStartInfo(string gtaPath)
        {
            return new ProcessStartInfo {
                FileName         = Path.Combine(gtaPath, SampExe),
                Arguments        = Server.Address,
                WorkingDirectory = gtaPath,
                UseShellExecute  = true       // ShellExecute de la API de Win32
            };
        }

        public static string Describe(ProcessStartInfo psi)
        {
            return "\"" + psi.FileName + "\" " + psi.Arguments + "   (en " + psi.WorkingDirectory + ")";
        }
    }
}
