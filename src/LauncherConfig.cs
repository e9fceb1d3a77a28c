using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Bedrock
{
    // Configuración del lanzador: dónde está GTA y qué nick usar / recordar. Se guarda en
    // %AppData%\BedrockLauncher\config.json =)
    public class LauncherConfig
    {
        public string gtaPath { get; set; }       // carpeta del GTA San Andreas
        public string nick { get; set; }          // Nombre_Apellido
        public bool? closeOnPlay { get; set; }    // cerrar el lanzador al jugar

        // por defecto (sin este campo) lo cierra, como hasta ahora =)
        public bool ShouldCloseOnPlay() { return closeOnPlay ?? true; }

        // Carpeta de datos. Podés mudarla con la variable BEDROCK_LAUNCHER_DIR — sobre todo
        // para probar sin tocar la configuración de verdad del jugador =)
        public static string Dir
        {
            get
            {
                // A non-empty BEDROCK_LAUNCHER_DIR replaces the whole data folder, so config.json
                // and the news cache both move with it.
                string over = Environment.GetEnvironmentVariable("BEDROCK_LAUNCHER_DIR");
                if (!string.IsNullOrEmpty(over)) return over;
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "BedrockLauncher");
            }
        }
        public static string FilePath { get { return Path.Combine(Dir, "config.json"); } }

        /// <summary>
        /// A missing, unreadable or malformed file, or JSON that deserializes to null, all give
        /// default settings instead of an error.
        /// </summary>
        public static LauncherConfig Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    var js = new JavaScriptSerializer();
                    var cfg = js.Deserialize<LauncherConfig>(File.ReadAllText(FilePath, Encoding.UTF8));
                    if (cfg != null) return cfg;
                }
            }
            catch { }
            return new LauncherConfig();
        }

        /// <summary>
        /// Save can throw on IO or permission errors, since nothing here catches them.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Dir);
            var js = new JavaScriptSerializer();
            // escrito a mano: gtaPath, nick y closeOnPlay
            var d = new Dictionary<string, object>();
            d["gtaPath"] = gtaPath;
            d["nick"] = nick;
            // A null closeOnPlay is saved as null, and ShouldCloseOnPlay then keeps treating it as
            // true.
            d["closeOnPlay"] = closeOnPlay;
            File.WriteAllText(FilePath, js.Serialize(d), new UTF8Encoding(false));
        }
    }
}
