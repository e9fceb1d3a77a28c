using System.IO;
using System.Text;
using System.Reflection;
using System.Drawing;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Bedrock
{
    // Una diapositiva del marketing: imagen 16:9 + título + texto. Las imágenes
    // viajan DENTRO del .exe como recursos.
    public class Slide
    {
        public string file  { get; set; }   // nombre del PNG (Bedrock.slides.X.png)
        public string tag   { get; set; }   // pastilla amarilla de arriba
        public string title { get; set; }
        public string text  { get; set; }
        [ScriptIgnore] public Image Image { get; set; }
    }

    public static class Slides
    {
        // lista ordenada: slides.json + las imágenes embebidas
        public static List<Slide> Load()
        {
            Assembly asm = typeof(Slides).Assembly;
            var result = new List<Slide>();
            try
            {
                using (Stream ms = asm.GetManifestResourceStream("Bedrock.slides.json"))
                using (var sr = new StreamReader(ms, Encoding.UTF8))
                {
                    var raw = new JavaScriptSerializer().Deserialize<List<Slide>>(sr.ReadToEnd());
                    foreach (Slide s in raw)
                    {
                        // A slide whose PNG resource is missing is skipped, so the result keeps
                        // the JSON order minus those slides.
                        Stream im = asm.GetManifestResourceStream("Bedrock.slides." + s.file);
                        if (im != null)
                        {
                            // The stream is not disposed, because Image.FromStream needs it open
                            // for the image's lifetime.
                            s.Image = Image.FromStream(im); // el stream queda abierto mientras viva la imagen
                            result.Add(s);
                        }
                    }
                }
            }
            catch { }
            return result;
        }
    }
}
