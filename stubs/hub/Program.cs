// Stand-in for the matchmaking hub (a game's server), not the server.
using System;
using System.Net;

namespace HubStandIn
{
	static class Program
	{
		/// <summary>dotnet run --project stubs/hub [-- port [address]]: 5395 on 127.0.0.1 by default.</summary>
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5395;
			var address = IPAddress.Parse(args.Length > 1 ? args[1] : "127.0.0.1");
			using (var hub = new HubServer(port, address))
			{
				hub.Log = Console.WriteLine;
				Console.WriteLine("Hub listening on " + address + ":" + hub.Port + " (Ctrl+C stops it).");
				hub.Run();
			}
		}
	}
}
