using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Bedrock.Tests
{
    // Pares en 127.0.0.1 que arrancan las pruebas, y cómo manejar una ventana desde otro hilo.
    static class Peers
    {
        // Server UDP que contesta cada paquete con lo que diga reply.
        public static UdpClient Udp(Func<byte[], byte[]> reply)
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] answer = reply(udp.Receive(ref from));
                        udp.Send(answer, answer.Length, from);
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("BEDROCK_SERVER", "127.0.0.1:" + ((IPEndPoint)udp.Client.LocalEndPoint).Port);
            return udp;
        }

        // Server HTTP: handle contesta cada pedido. Devuelve la URL base, con barra final.
        public static HttpListener Http(Action<HttpListenerContext> handle, out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = http.GetContext();
                        try { handle(c); c.Response.Close(); } catch { }
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            return http;
        }

        public static void Send(HttpListenerContext c, int status, byte[] body)
        {
            c.Response.StatusCode = status;
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
        }

        // Abre la ventana con su propio bucle de mensajes, en un hilo STA, y espera a que se vea.
        public static Thread Show(Func<Form> make, out Form form)
        {
            Form made = null;
            var shown = new ManualResetEvent(false);
            var t = new Thread(() =>
            {
                made = make();
                made.Shown += delegate { shown.Set(); };
                Application.Run(made);
            }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(shown.WaitOne(30000));
            form = made;
            return t;
        }

        // Clic como el del jugador: pasa por los manejadores de Click del control.
        public static void Click(Control c)
        {
            MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            c.BeginInvoke((MethodInvoker)delegate { onClick.Invoke(c, new object[] { EventArgs.Empty }); });
        }

        // Lee el estado de la ventana desde su propio hilo.
        public static T On<T>(Control c, Func<T> read)
        {
            return (T)c.Invoke(read);
        }

        public static void Until(Func<bool> done, int ms = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "no pasó a tiempo");
                Thread.Sleep(100);
            }
        }
    }
}
