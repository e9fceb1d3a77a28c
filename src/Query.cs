using System;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Bedrock
{
    // Consulta UDP al servidor SA-MP
    // para mostrar si está prendido y cuántos jugadores hay — lo mismo que haría el cliente
    // al refrescar la lista de servidores =)
    public class ServerInfo
    {
        public bool Online;
        public int Players;
        public int MaxPlayers;
        public string Hostname;
        public int PingMs;
    }

    public static class Query
    {
        public static ServerInfo Info(int timeoutMs)
        {
            var si = new ServerInfo();
            try
            {
                IPAddress ip = IPAddress.Parse(Server.Ip);
                // paquete de consulta: "SAMP" + IP (4 bytes) + puerto (2 bytes, little endian) + 'i'
                var pkt = new List<byte>(Encoding.ASCII.GetBytes("SAMP"));
                pkt.AddRange(ip.GetAddressBytes());
                // The port goes in low byte first, so 7777 is sent as 0x61, 0x1E.
                pkt.Add((byte)Server.Port); pkt.Add((byte)(Server.Port >> 8)); // 7777 = 0x1E61
                pkt.Add((byte)'i');

                using (var udp = new UdpClient())
                {
                    // Receive throws on timeout, and the catch turns that into Online = false.
                    udp.Client.ReceiveTimeout = timeoutMs;
                    var remote = new IPEndPoint(ip, Server.Port);
                    var sw = Stopwatch.StartNew();
                    udp.Send(pkt.ToArray(), pkt.Count, remote);
                    var src = new IPEndPoint(IPAddress.Any, 0);
                    byte[] r = udp.Receive(ref src);
                    // The ping covers send and receive together, one round trip measured in
                    // milliseconds.
                    si.PingMs = (int)sw.ElapsedMilliseconds;

                    // respuesta: "SAMP" + IP(4) + puerto(2) + 'i' + password(1) + players(2) + max(2) + len(4) + nombre
                    if (r.Length < 16 || r[10] != 'i') return si;
                    int p = 11 + 1; // saltarse 'i' y el byte de contraseña
                    si.Players = BitConverter.ToUInt16(r, p); p += 2;
                    si.MaxPlayers = BitConverter.ToUInt16(r, p); p += 2;
                    // The hostname is optional: a short or truncated reply still counts as online
                    // with a null Hostname.
                    if (p + 4 <= r.Length)
                    {
                        int n = BitConverter.ToInt32(r, p); p += 4;
                        // A length that is zero, negative or past the buffer is ignored, so no
                        // read ever goes out of range.
                        if (n > 0 && p + n <= r.Length) si.Hostname = Encoding.GetEncoding(1252).GetString(r, p, n);
                    }
                    si.Online = true;
                }
            }
            catch
            {
                si.Online = false;
            }
            return si;
        }
    }
}
