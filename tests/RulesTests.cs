/*
 * Checks the launcher's rules with xUnit: nick format and error messages, GTA folder validation,
 * config save and load, and the embedded news and slides. The folder and config tests build fresh
 * empty folders through Temp.Dir, optionally holding empty gta_sa.exe and samp.exe files.
 */
using System;
using System.IO;
using Xunit;

namespace Bedrock.Tests
{
    public class RulesTests
    {
        [Fact]
        public void NickRules()
        {
            // The accepted shape is two parts joined by one underscore; a too-short first part, a
            // third part or an overlong first part are all rejected.
            Assert.True(Nick.IsRp("Juan_Perez"));
            Assert.False(Nick.IsRp("Jo_Perez"));
            Assert.False(Nick.IsRp("Juan_Perez_Gomez"));
            Assert.False(Nick.IsRp("Juanceeeeeeeeeeeee_Perez"));
            Assert.True(Nick.IsShort("Juan99"));
            Assert.False(Nick.IsShort("Juan_Perez"));
            Assert.Contains("Nombre_Apellido (ej", Nick.Explain(" "));
            Assert.Contains("espacios", Nick.Explain("Juan Perez"));
            // 24 letters with no underscore still gets the length message.
            Assert.Contains("muy largo", Nick.Explain(new string('a', 24)));
            Assert.Contains("solo letras", Nick.Explain("Juan_P3rez"));
        }

        [Fact]
        public void FolderChecks()
        {
            Assert.Contains("Elegí la carpeta", Gta.ValidateFolder(""));
            Assert.Equal("Esa carpeta no existe.", Gta.ValidateFolder(Path.Combine(Temp.Dir(), "nada")));
            Assert.Contains("falta gta_sa.exe y samp.exe", Gta.ValidateFolder(Temp.Dir()));
            // With only samp.exe present, the message opens with the missing gta_sa.exe.
            Assert.StartsWith("Falta gta_sa.exe", Gta.ValidateFolder(Temp.Dir(samp: true)));
            string noSamp = Temp.Dir(gta: true);
            Assert.Contains("falta samp.exe", Gta.ValidateFolder(noSamp));
            Assert.True(Gta.MissingSamp(noSamp));
            Assert.False(Gta.MissingGta(noSamp));
            Assert.True(Gta.MissingGta(Temp.Dir()));
            Assert.Null(Gta.ValidateFolder(Temp.Dir(gta: true, samp: true)));
        }

        [Fact]
        public void ConfigRoundTripAndBadFile()
        {
            // The variable is process-wide, which is why Temp.cs turns off parallel test runs.
            Environment.SetEnvironmentVariable("BEDROCK_LAUNCHER_DIR", Temp.Dir());
            new LauncherConfig { gtaPath = @"C:\Juegos\GTA", nick = "Juan_Perez", closeOnPlay = false }.Save();
            LauncherConfig back = LauncherConfig.Load();
            Assert.Equal(@"C:\Juegos\GTA", back.gtaPath);
            Assert.Equal("Juan_Perez", back.nick);
            Assert.False(back.ShouldCloseOnPlay());

            // Unparseable JSON makes Load fall back to defaults: no gtaPath, and closing on play
            // is on.
            File.WriteAllText(LauncherConfig.FilePath, "{ esto no es json");
            LauncherConfig bad = LauncherConfig.Load();
            Assert.Null(bad.gtaPath);
            Assert.True(bad.ShouldCloseOnPlay());
        }

        [Fact]
        public void EmbeddedNewsAndSlides()
        {
            Assert.NotEmpty(News.Embedded());
            // Three slides are expected, each with a non-null Image.
            Assert.All(Slides.Load(), s => Assert.NotNull(s.Image));
            Assert.Equal(3, Slides.Load().Count);
            // Sin ninguna entrada con título, el feed no sirve.
            Assert.Null(News.Parse("{\"items\":[{\"title\":\" \"}]}"));
        }
    }
}
