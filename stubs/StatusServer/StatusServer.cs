// Stand-in for the server that MainPage asks for GetStatus. It listens on 127.0.0.1 and answers
// GET /API/WPApp/GetStatus/Default.aspx with 200 for an appID it was started with, 404 otherwise.
// The app's WebClient reaches it as its proxy (http_proxy=http://127.0.0.1:PORT), so requests come
// with the whole URL in the request line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace StatusServer
{
    public class StatusServer
    {
        private TcpListener listener;
        private List<string> appIds;

        // StatusServer <port> <appID>...
        public static void Main(string[] args)
        {
            StatusServer server = new StatusServer(int.Parse(args[0]), new List<string>(args).GetRange(1, args.Length - 1));
            Console.WriteLine("StatusServer on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public StatusServer(int port, List<string> appIds)
        {
            this.appIds = appIds;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accepting = new Thread(new ThreadStart(Accept));
            accepting.IsBackground = true;
            accepting.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        Answer(client.GetStream());
                    }
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
            catch (InvalidOperationException)
            {
                // Stopped before the next accept.
            }
        }

        private void Answer(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            bool known = false;
            if (request.Length == 3 && request[0] == "GET")
            {
                Uri url = new Uri(new Uri("http://localhost"), request[1]);
                known = url.AbsolutePath.Equals("/API/WPApp/GetStatus/Default.aspx", StringComparison.OrdinalIgnoreCase)
                    && appIds.Contains(HttpUtility.ParseQueryString(url.Query)["appID"] ?? "");
            }
            string body = known ? "OK" : "Not Found";
            byte[] response = Encoding.ASCII.GetBytes((known ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                + "\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
            stream.Write(response, 0, response.Length);
        }
    }
}
