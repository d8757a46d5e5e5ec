// Stand-in for the local core-engine service, not the real service: the console program.
//   CoreService [--data <folder>] [--port <tcp port>] [--http <port>] [--gw <V2v port>]
// defaults ./coreservice-data, 4525, 19293, the data file's v2vPort (4518); runs until stdin closes or reads "quit";
// "offer <peer> <file> [<user>]" makes a peer offer one of its files (peers/<peer>/<file>) to the user.
// "online <id> on|off" and "alias <id> <alias>" change a member's online state and alias (AccountNotices.cs).
using System;

namespace CoreService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "coreservice-data";
            int port = 4525, http = 19293, gw = -1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--http": http = int.Parse(args[i + 1]); break;
                    case "--gw": gw = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("usage: CoreService [--data <folder>] [--port <tcp port>] [--http <port>] [--gw <V2v port>]"); return 2;
                }
            }
            if (args.Length % 2 != 0) { Console.Error.WriteLine("usage: CoreService [--data <folder>] [--port <tcp port>] [--http <port>] [--gw <V2v port>]"); return 2; }

            Server server = new Server { Output = Console.Out };
            server.Start(data, port, http, gw);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // offer <peer> <file in peers/<peer>/> [<user>]: a peer offers a file to this machine's user(s).
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length >= 3 && words[0] == "offer") Console.WriteLine(server.V2v.Offer(words[1], words[2], words.Length > 3 ? words[3] : null));
                else if (words.Length > 0) server.Command(line);
            }
            server.Stop();
            return 0;
        }
    }
}
