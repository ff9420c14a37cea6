// Stand-in for the casino's web service API: a small HTTP server on 127.0.0.1 answering each path from the host's table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ApiServer
{
    public class Server : IDisposable
    {
        readonly TcpListener listener;
        readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        // Port 0 takes a free port; Port tells which.
        public Server(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public int Port { get; }

        public string BaseUrl => "http://127.0.0.1:" + Port;

        // Sets the answer (JSON or the plain text some calls expect) for a path, matched without its query string.
        public void Answer(string path, string body)
        {
            lock (answers) answers[PathOf(path)] = body;
        }

        public void Clear()
        {
            lock (answers) answers.Clear();
        }

        public void Dispose() => listener.Stop();

        static string PathOf(string target)
        {
            int q = target.IndexOf('?');
            return q < 0 ? target : target.Substring(0, q);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                if (request.Length < 2) return;
                int length = 0;
                for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        int.TryParse(line.Substring(15).Trim(), out length);
                char[] body = new char[length];
                for (int read = 0, n; read < length && (n = reader.Read(body, read, length - read)) > 0; read += n) { }
                Console.WriteLine(">> http " + request[0] + " " + request[1] + (length > 0 ? " " + new string(body) : ""));

                string answer;
                bool found;
                lock (answers) found = answers.TryGetValue(PathOf(request[1]), out answer);
                if (!found) answer = "{\"errCode\":404,\"message\":\"no answer for " + PathOf(request[1]) + "\"}";
                byte[] data = Encoding.UTF8.GetBytes(answer);
                byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                    + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
