// Stand-in for the matchmaking hub (a game's server), not the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace HubStandIn
{
	/// <summary>
	/// A UDP hub speaking the client's reliable framing (171: id, length with a "more" bit, CRC16 of
	/// the header, data, CRC32 of the data; acks 173). It welcomes peers with a uid (180), the
	/// message of the day (183) and player counts (184), lists public games (185 -> 186 + 187 each),
	/// keeps public (190) and private (191) hosts, stops hosting (192), joins private games (193) and
	/// introduces the two peers to each other (194 to the host, 181 punch back to the joiner).
	/// </summary>
	public sealed class HubServer : IDisposable
	{
		sealed class Peer
		{
			public IPEndPoint ep;
			public int uid, idIn, idOut, version;
			public string game = "", alias = "", title, privateName;
			public bool idle = true;
			public List<byte> acc = new List<byte>();
			public string url { get { return ep.Address.ToString(); } }
		}

		readonly Socket socket;
		readonly Dictionary<string, Peer> peers = new Dictionary<string, Peer>();
		int nextUid = 1000;
		Thread thread;
		volatile bool stopped;

		public string Motd = "Welcome to the local hub.";
		public Action<string> Log = s => { };
		public int Port { get { return ((IPEndPoint) socket.LocalEndPoint).Port; } }

		public HubServer(int port, IPAddress address = null)
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.Bind(new IPEndPoint(address ?? IPAddress.Loopback, port));
		}

		/// <summary>Serves on a background thread (for tests that keep the hub in their own process).</summary>
		public HubServer Start()
		{
			thread = new Thread(Run) { IsBackground = true, Name = "hub" };
			thread.Start();
			return this;
		}

		public void Run()
		{
			var buf = new byte[65536];
			while (!stopped)
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int n;
				try { n = socket.ReceiveFrom(buf, ref from); }
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
				{
					if (stopped) break;
					continue;
				}
				lock (peers)
					Receive(buf, n, (IPEndPoint) from);
			}
		}

		public void Dispose()
		{
			stopped = true;
			socket.Close();
			if (thread != null) thread.Join(1000);
		}

		void Receive(byte[] d, int n, IPEndPoint from)
		{
			if (n < 15 || d[0] != 171) return;
			int id = I32(d, 1), len = I32(d, 5) & int.MaxValue;
			bool more = I32(d, 5) < 0;
			if ((Crc16(d, 0, 9) & 0xFFFF) != (d[9] | d[10] << 8) || 11 + len + 4 > n || Crc32(d, 11, len) != I32(d, 11 + len))
				return;
			string key = from.ToString();
			Peer p;
			if (!peers.TryGetValue(key, out p) || (id == 0 && p.idIn > 0))
			{
				if (p != null) Leave(p);
				peers[key] = p = new Peer { ep = from };
			}
			if (id != p.idIn) return;
			p.idIn++;
			p.acc.AddRange(new ArraySegment<byte>(d, 11, len));
			if (more) return;
			byte[] msg = p.acc.ToArray();
			p.acc.Clear();
			var ack = new MemoryStream();
			ack.WriteByte(173);
			ack.Write(BitConverter.GetBytes(p.idIn - 1), 0, 4);
			socket.SendTo(ack.ToArray(), p.ep);
			try { Handle(p, new Reader(msg)); }
			catch (IndexOutOfRangeException) { Log("Short packet " + msg[0] + " from " + key); }
		}

		void Handle(Peer p, Reader r)
		{
			int type = r.Byte();
			switch (type)
			{
				case 240:
					p.game = r.Str(); p.version = r.Int(); r.Str(); p.alias = r.Str();
					p.uid = nextUid++;
					Log("Welcome " + p.alias + " (uid " + p.uid + ") from " + p.ep);
					Send(p, W(180).I(p.uid));
					Send(p, W(183).S(Motd));
					Counts();
					break;
				case 184:
					p.idle = r.Byte() != 0;
					break;
				case 185:
					Send(p, W(186));
					foreach (Peer h in peers.Values.Where(h => h != p && h.title != null && Same(h, p)).ToList())
						Send(p, W(187).I(h.uid).S(h.title).S(h.url).I(h.ep.Port));
					break;
				case 190:
					p.title = r.Str();
					p.privateName = null;
					Log(p.alias + " hosts public game \"" + p.title + "\" at " + p.ep);
					break;
				case 191:
				{
					string name = r.Str();
					bool free = !peers.Values.Any(h => h != p && h.privateName == name && Same(h, p));
					if (free) { p.privateName = name; p.title = null; }
					Send(p, W(191).S(name).B(free));
					break;
				}
				case 192:
					Unhost(p);
					break;
				case 193:
				{
					string name = r.Str();
					Peer h = peers.Values.FirstOrDefault(x => x != p && x.privateName == name && Same(x, p));
					if (h == null)
						Send(p, W(193).S(name).B(false));
					else
					{
						Send(p, W(193).S(name).B(true).I(h.uid).S(h.url).I(h.ep.Port));
						Send(h, W(194).I(p.uid).S(p.url).I(p.ep.Port).S(name));
					}
					break;
				}
				case 194:
				{
					int uid = r.Int();
					Peer j = peers.Values.FirstOrDefault(x => x.uid == uid);
					if (j != null)
						Send(j, W(181).S(p.url).I(p.ep.Port));
					break;
				}
				case 244:
					Log(p.alias + " left.");
					peers.Remove(p.ep.ToString());
					Leave(p);
					break;
				default:
					Log("Unknown hub packet " + type + " from " + p.ep);
					break;
			}
		}

		static bool Same(Peer a, Peer b) { return a.game == b.game && a.version == b.version; }

		void Unhost(Peer p)
		{
			if (p.title == null && p.privateName == null) return;
			p.title = p.privateName = null;
			foreach (Peer o in peers.Values.Where(o => o != p).ToList())
				Send(o, W(192).I(p.uid));
		}

		void Leave(Peer p)
		{
			Unhost(p);
			Counts();
		}

		void Counts()
		{
			int seeking = peers.Values.Count(x => x.idle);
			foreach (Peer o in peers.Values.ToList())
				Send(o, W(184).I(peers.Count).I(seeking));
		}

		void Send(Peer p, Writer w)
		{
			byte[] data = w.ToArray();
			var f = new byte[data.Length + 15];
			f[0] = 171;
			Put(f, 1, p.idOut++);
			Put(f, 5, data.Length);
			int h = Crc16(f, 0, 9);
			f[9] = (byte) h; f[10] = (byte) (h >> 8);
			Array.Copy(data, 0, f, 11, data.Length);
			Put(f, 11 + data.Length, Crc32(data, 0, data.Length));
			socket.SendTo(f, p.ep);
		}

		static Writer W(int type) { return new Writer().Bt(type); }
		static int I32(byte[] b, int i) { return b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24; }
		static void Put(byte[] b, int i, int v) { b[i] = (byte) v; b[i + 1] = (byte) (v >> 8); b[i + 2] = (byte) (v >> 16); b[i + 3] = (byte) (v >> 24); }

		/// <summary>The client's CRC-32 (reflected, 0xEDB88320 on int with arithmetic shifts).</summary>
		static int Crc32(byte[] b, int offset, int length)
		{
			int h = -1, k = -306674912;
			for (int j = offset; j < offset + length; j++)
			{
				int f = (h ^ b[j]) & 255;
				for (int s = 0; s < 8; s++)
					f = (f & 1) == 1 ? (f >> 1) ^ k : f >> 1;
				h = (h >> 8) ^ f;
			}
			return h ^ -1;
		}

		static int Crc16(byte[] b, int offset, int length)
		{
			int v = Crc32(b, offset, length), f = v & 65535;
			return v < 0 ? f ^ ((v >> 16) & 32767 | 32768) : f ^ ((v >> 16) & 65535);
		}

		sealed class Writer
		{
			readonly MemoryStream m = new MemoryStream();
			public Writer Bt(int v) { m.WriteByte((byte) v); return this; }
			public Writer B(bool v) { return Bt(v ? 1 : 0); }
			public Writer I(int v) { m.Write(BitConverter.GetBytes(v), 0, 4); return this; }
			public Writer S(string s) { byte[] b = Encoding.UTF8.GetBytes(s ?? ""); m.Write(b, 0, b.Length); return Bt(0); }
			public byte[] ToArray() { return m.ToArray(); }
		}

		sealed class Reader
		{
			readonly byte[] d;
			int pos;
			public Reader(byte[] d) { this.d = d; }
			public int Byte() { return d[pos++]; }
			public int Int() { int v = I32(d, pos); pos += 4; return v; }
			public string Str()
			{
				int end = Array.IndexOf(d, (byte) 0, pos);
				if (end < 0) throw new IndexOutOfRangeException();
				string s = Encoding.UTF8.GetString(d, pos, end - pos);
				pos = end + 1;
				return s;
			}
		}
	}
}
