// Stand-in for the game's leaderboard web service: run it, then point the game at it with LEADERBOARD_URL.
//   dotnet run --project stubs/LeaderboardServer [port]     (port defaults to 5080)
using System;
using System.Threading;

namespace LeaderboardServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            LeaderboardService service = new LeaderboardService();
            service.Start(port);
            Console.WriteLine($"Leaderboard service on http://127.0.0.1:{port}/ (Ctrl+C stops it)");

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            service.Stop();
        }
    }
}
