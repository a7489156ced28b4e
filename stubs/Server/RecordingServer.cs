// Stand-in for the game's survey and metrics servers (not the real ones): a small HTTP server on the
// loopback address that answers every request "OK" and records it. The game's hosts reach it through the
// standard HTTP proxy setting (HttpClient.DefaultProxy or http_proxy pointing at Address), so each
// request arrives with its absolute URL, host and query as the game built them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class RecordingServer : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly List<Uri> requests = new List<Uri>();

    public RecordingServer()
    {
        listener.Start();
        Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
        Task.Run(Serve);
    }

    /// <summary>Where the proxy setting points: this machine's loopback address and the port given to the server.</summary>
    public Uri Address { get; private set; }

    /// <summary>The absolute URL of every GET received, in order.</summary>
    public List<Uri> Requests
    {
        get
        {
            lock (requests)
                return new List<Uri>(requests);
        }
    }

    /// <summary>The last request received for the host, or null.</summary>
    public Uri LastTo(string host)
    {
        return Requests.FindLast(u => u.Host == host);
    }

    /// <summary>The decoded query of a request: name -> value.</summary>
    public static Dictionary<string, string> Query(Uri url)
    {
        var fields = new Dictionary<string, string>();
        foreach (string pair in url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string name = eq < 0 ? pair : pair.Substring(0, eq);
            fields[Uri.UnescapeDataString(name)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
        return fields;
    }

    private async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Answer(client));
        }
    }

    private void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string line = reader.ReadLine();
            string host = null;
            for (string header = reader.ReadLine(); !string.IsNullOrEmpty(header); header = reader.ReadLine())
                if (header.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                    host = header.Substring(5).Trim();
            string[] parts = (line ?? "").Split(' ');
            if (parts.Length >= 2)
            {
                // Through a proxy the target is absolute; sent straight here it is a path on Host.
                Uri url;
                if (Uri.TryCreate(parts[1], UriKind.Absolute, out url) || Uri.TryCreate("http://" + host + parts[1], UriKind.Absolute, out url))
                    lock (requests)
                        requests.Add(url);
            }
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
            stream.Write(answer, 0, answer.Length);
        }
    }

    public void Dispose()
    {
        listener.Stop();
    }
}
