using System;

namespace Bedrock
{
    // Dirección del server de rol. BEDROCK_SERVER=ip:puerto la cambia para probar.
    public static class Server
    {
        public static string Address
        {
            get
            {
                string over = Environment.GetEnvironmentVariable("BEDROCK_SERVER");
                return (!string.IsNullOrEmpty(over)) ? over : "192.0.2.10:7777";
            }
        }

        public static string Ip { get { return Address.Split(':')[0]; } }
        public static int Port { get { return int.Parse(Address.Split(':')[1]); } }
    }
}
