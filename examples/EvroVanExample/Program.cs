using System;
using System.Text;

// Connects to the host and port given, sends the text given and prints whether a reply came.
// Usage: EvroVanExample.exe <host> <port> <text>
class Program
{
    static int Main(string[] args)
    {
        using (var client = new EvroVan.TcpClient { Ip = args[0], Port = int.Parse(args[1]) })
        {
            if (!client.Connect())
            {
                Console.WriteLine("could not connect to " + args[0] + ":" + args[1]);
                return 1;
            }
            bool replied = client.SendPacket(Encoding.ASCII.GetBytes(args[2]));
            Console.WriteLine(replied ? "reply came" : "no reply");
            client.Disconnect();
            return replied ? 0 : 2;
        }
    }
}
