using System;
using System.IO;
using Xunit;

// Las pruebas cambian variables BEDROCK_* del proceso: una por vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bedrock.Tests
{
    static class Temp
    {
        // Carpeta nueva y vacía; con gta/samp crea esos .exe vacíos adentro.
        public static string Dir(bool gta = false, bool samp = false)
        {
            string d = Path.Combine(Path.GetTempPath(), "bedrock-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            if (gta) { File.WriteAllText(Path.Combine(d, Gta.GtaExe), ""); }
            if (samp) { File.WriteAllText(Path.Combine(d, Gta.SampExe), ""); }
            return d;
        }
    }
}
