/*
 * Resolves MX and IPv4 address records by building raw DNS queries, sending them over UDP to port
 * 53 of each server in DnsServers in turn, and decoding the first usable reply. GetMX and
 * GetAddresses call Query, which calls BuildQuery and Parse, and Parse reads names through
 * ReadName, which follows compression pointers. Failures surface as DnsException: NameError is set
 * when a server says the name does not exist, and unset when no server gave a usable reply.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Engine.DNS
{
	/// <summary>
	/// NameError: the domain does not exist; NoAnswer: no DNS server answered.
	/// </summary>
	public class DnsException : Exception
	{
		public bool NameError;

		public DnsException(string message, bool nameError) : base(message)
		{
			NameError = nameError;
		}
	}

	/// <summary>
	/// Looks up MX and address records over UDP, asking DnsServers in turn.
	/// </summary>
	public class DnsResolver
	{
		/// <summary>
		/// Static and shared by every resolver and thread; the settings dialog replaces it when OK
		/// is pressed.
		/// </summary>
		public static string[] DnsServers = GetSystemDnsServers();
		/// <summary>
		/// The receive wait per server, in milliseconds.
		/// </summary>
		public static int Timeout = 3000;
		private static Random random = new Random();

		/// <summary>
		/// Gathers the IPv4 DNS addresses of every network interface without duplicates. If
		/// enumeration throws, whatever was gathered so far is returned.
		/// </summary>
		public static string[] GetSystemDnsServers()
		{
			ArrayList servers = new ArrayList();
			try
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
					foreach (IPAddress address in ni.GetIPProperties().DnsAddresses)
						if (address.AddressFamily == AddressFamily.InterNetwork && !servers.Contains(address.ToString()))
							servers.Add(address.ToString());
			}
			catch {}
			return (string[])servers.ToArray(typeof(string));
		}

		/// <summary>
		/// The mail servers of a domain by preference; a domain without MX records is its own.
		/// </summary>
		public string[] GetMX(string domain)
		{
			// Query type 15 asks for MX records. The insertion keeps prefs sorted, and equal
			// preferences stay in arrival order because the scan passes over equal values. For
			// example, answers (10,a), (5,b), (10,c) give b, a, c.
			ArrayList prefs = new ArrayList(), hosts = new ArrayList();
			foreach (object[] record in Query(domain, 15))
			{
				int i = 0;
				while (i < prefs.Count && (int)prefs[i] <= (int)record[0]) i++;
				prefs.Insert(i, record[0]);
				hosts.Insert(i, record[1]);
			}
			// With no MX records the domain is used as its own mail host. A failed lookup throws
			// from Query and never reaches this point.
			if (hosts.Count == 0)
				hosts.Add(domain);
			return (string[])hosts.ToArray(typeof(string));
		}

		public IPAddress[] GetAddresses(string host)
		{
			IPAddress address;
			// A literal IP address is returned as it is, with no query.
			if (IPAddress.TryParse(host, out address))
				return new IPAddress[] { address };
			ArrayList list = new ArrayList();
			// Type 1 asks for A records; a name with none gives an empty array.
			foreach (object[] record in Query(host, 1))
				list.Add(record[0]);
			return (IPAddress[])list.ToArray(typeof(IPAddress));
		}

		private ArrayList Query(string name, int type)
		{
			byte[] query = BuildQuery(name, type);
			foreach (string server in DnsServers)
			{
				// Blank entries are skipped, such as an empty secondary server typed in the
				// settings dialog.
				if (server == null || server.Length == 0) continue;
				try
				{
					using (UdpClient udp = new UdpClient())
					{
						udp.Client.ReceiveTimeout = Timeout;
						udp.Connect(IPAddress.Parse(server), 53);
						udp.Send(query, query.Length);
						IPEndPoint from = null;
						byte[] reply = udp.Receive(ref from);
						// A reply shorter than the 12-byte header, or with an ID that differs from
						// the query's, is ignored and the next server is asked.
						if (reply.Length < 12 || reply[0] != query[0] || reply[1] != query[1]) continue;
						// The low four bits of byte 3 are the response code: 0 means success and 3
						// means the name does not exist.
						int rcode = reply[3] & 0x0F;
						// A name error is final. DnsException is not among the caught types, so no
						// other server is asked.
						if (rcode == 3)
							throw new DnsException("Domain " + name + " does not exist", true);
						// Any other error code moves on to the next server.
						if (rcode != 0) continue;
						return Parse(reply, type);
					}
				}
				catch (SocketException) {}
				catch (FormatException) {}
			}
			// Reached when every server timed out, sent an unusable reply, failed to parse, or
			// gave an error other than name error.
			throw new DnsException("No DNS server answered for " + name, false);
		}

		private static byte[] BuildQuery(string name, int type)
		{
			ArrayList bytes = new ArrayList();
			int id = random.Next(65536);
			// The header carries the two ID bytes, flags 0x01 0x00 to ask for recursion, and a
			// count of one question, with all other counts zero.
			bytes.AddRange(new byte[] { (byte)(id >> 8), (byte)id, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0 });
			// Each label is written as its length followed by its bytes, and a trailing dot is
			// dropped first. For example, "mx.example.org" becomes 2 m x 7 example 3 org.
			foreach (string label in name.TrimEnd('.').Split('.'))
			{
				bytes.Add((byte)label.Length);
				bytes.AddRange(Encoding.ASCII.GetBytes(label));
			}
			// The zero byte ends the name, then two bytes of type (only values below 256 fit here)
			// and class 1, which is IN.
			bytes.AddRange(new byte[] { 0, 0, (byte)type, 0, 1 });
			return (byte[])bytes.ToArray(typeof(byte));
		}

		/// <summary>
		/// The answers of the given type: {preference, host} for MX, {address} for A.
		/// </summary>
		private static ArrayList Parse(byte[] data, int type)
		{
			ArrayList records = new ArrayList();
			// Data starts right after the 12-byte header; the question and answer counts are the
			// big-endian words at bytes 4 and 6.
			int pos = 12;
			int questions = data[4] << 8 | data[5], answers = data[6] << 8 | data[7];
			for (int i = 0; i < questions; i++)
			{
				ReadName(data, ref pos);
				// Each question is its name plus four bytes of type and class.
				pos += 4;
			}
			for (int i = 0; i < answers; i++)
			{
				ReadName(data, ref pos);
				// After the owner name come type (2 bytes), class (2), TTL (4) and data length
				// (2), which is why length is read at pos+8 and pos moves by 10.
				int rtype = data[pos] << 8 | data[pos + 1];
				int length = data[pos + 8] << 8 | data[pos + 9];
				pos += 10;
				// For MX the target name starts after the 2-byte preference. It is read through a
				// copy of the index, so pos is not moved by ReadName.
				int rdata = pos + 2;
				if (rtype == 15 && type == 15)
					records.Add(new object[] { data[pos] << 8 | data[pos + 1], ReadName(data, ref rdata) });
				else if (rtype == 1 && type == 1 && length == 4)
					records.Add(new object[] { new IPAddress(new byte[] { data[pos], data[pos + 1], data[pos + 2], data[pos + 3] }) });
				// Moves past the record data whatever its type, so records of other types, such as
				// CNAME, are skipped cleanly.
				pos += length;
			}
			return records;
		}

		/// <summary>
		/// Builds the dotted name from length-prefixed labels and leaves pos just after the name as
		/// stored at its start.
		/// </summary>
		private static string ReadName(byte[] data, ref int pos)
		{
			StringBuilder name = new StringBuilder();
			int p = pos, jumps = 0;
			bool jumped = false;
			while (data[p] != 0)
			{
				// A byte with its top two bits set starts a 2-byte pointer whose low 14 bits give
				// an offset elsewhere in the message.
				if ((data[p] & 0xC0) == 0xC0)
				{
					// Only the first pointer decides where the caller resumes, namely two bytes
					// after it.
					if (!jumped) pos = p + 2;
					jumped = true;
					// More than 20 jumps is taken as a pointer loop and ends as a FormatException,
					// which Query catches before asking the next server.
					if (++jumps > 20) throw new FormatException("Bad DNS name");
					p = (data[p] & 0x3F) << 8 | data[p + 1];
					continue;
				}
				if (name.Length > 0) name.Append('.');
				name.Append(Encoding.ASCII.GetString(data, p + 1, data[p]));
				p += data[p] + 1;
			}
			// Without a pointer, the name ends at its zero byte, so the caller resumes one byte
			// after it.
			if (!jumped) pos = p + 1;
			return name.ToString();
		}
	}
}
