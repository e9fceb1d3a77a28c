/*
 * Checks player nicks: IsRp wants letters, one underscore, at least three letters on each side and
 * 7 to 23 characters, while IsShort wants 3 to 20 letters or digits. Explain picks a message by
 * the first rule broken.
 */
using System;
using System.Text.RegularExpressions;

namespace Bedrock
{
    // Validación del nick: Nombre_Apellido — sin espacios ni una letra sola =)
    public static class Nick
    {
        static readonly Regex Rp    = new Regex("^[A-Za-z]{3,}_[A-Za-z]{3,}$");          // accepted
        static readonly Regex Short = new Regex("^[A-Za-z0-9]{3,20}$");

        /// <summary>
        /// The regex already forces at least 7 characters (3+1+3), so only the 23-character cap
        /// adds a limit; "Juan_Perez" is 10 and passes.
        /// </summary>
        public static bool IsRp(string n)    { return n != null && n.Length >= 7 && n.Length <= 23 && Rp.IsMatch(n); }
        public static bool IsShort(string n) { return n != null && Short.IsMatch(n); }

        // mensaje amigable según por qué falla
        public static string Explain(string n)
        {
            if (string.IsNullOrWhiteSpace(n))  return "Poné tu nick con el formato Nombre_Apellido (ej: Juan_Perez).";
            if (n.Contains(" "))               return "El nick no puede tener espacios. Usá un guion bajo: Nombre_Apellido.";
            if (n.Length > 23)                 return "El nick es muy largo (máximo 23 caracteres).";
            // Also covers digits, extra underscores and sides shorter than three letters.
            return "El nick tiene que ser Nombre_Apellido: solo letras, un guion bajo y al menos 3 letras de cada lado (ej: Juan_Perez).";
        }
    }
}
