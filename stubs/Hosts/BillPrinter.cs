// Stand-in for the restaurant's bill-printing program: answers GET /table/{table} on localhost
// (IPv4 and IPv6) with 200 and writes the table and the headers it was sent to the console.
using System.Net;
using System.Net.Sockets;
using System.Text;

class BillPrinter
{
    static readonly string[] Headers = { "CustomerName", "DiscountPercentage", "DiscountPrice", "discountReason", "WaiterName" };

    public void Start(int port)
    {
        foreach (IPAddress address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
        {
            var listener = new TcpListener(address, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Answer(client));
                }
            });
        }
        Console.WriteLine("Bill-printing program on localhost:" + port);
    }

    static void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
            {
                int colon = line.IndexOf(':');
                headers[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
            }
            string path = request.Length > 1 ? request[1] : "";
            string status = "404 Not Found";
            if (request[0] == "GET" && path.StartsWith("/table/"))
            {
                status = "200 OK";
                Console.WriteLine("[bill] table " + Uri.UnescapeDataString(path.Substring(7)) + ": " +
                    string.Join(", ", Headers.Select(name => name + "=" + (headers.TryGetValue(name, out string value) ? value : ""))));
            }
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            stream.Write(response);
        }
    }
}
