// Stand-in for the Unity engine's WWW, WWWForm and Ping (the engine is not available here): there is no
// network, so a WWW request is done at once with the error "no network"; a Ping is answered by this
// machine for a loopback address and never finishes for any other.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal Dictionary<string, string> m_fields = new Dictionary<string, string>();

		public void AddField(string fieldName, string value) { m_fields[fieldName] = value; }
		public void AddField(string fieldName, int i) { m_fields[fieldName] = i.ToString(); }
	}

	public sealed class WWW
	{
		public WWW(string url) { this.url = url; }
		public WWW(string url, WWWForm form) { this.url = url; }
		public WWW(string url, byte[] postData) { this.url = url; }

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return "no network"; } }
		public string text { get { return string.Empty; } }
		public Texture2D texture { get { return null; } }

		public void LoadImageIntoTexture(Texture2D tex) { }
	}

	public sealed class Ping
	{
		Task<System.Net.NetworkInformation.PingReply> m_reply;

		public Ping(string address)
		{
			IPAddress parsed;
			if (IPAddress.TryParse(address, out parsed) && IPAddress.IsLoopback(parsed))
				m_reply = new System.Net.NetworkInformation.Ping().SendPingAsync(parsed, 1000);
		}

		public bool isDone { get { return m_reply != null && m_reply.IsCompleted; } }

		/// <summary>The round trip in milliseconds; -1 while not done or when it failed.</summary>
		public int time
		{
			get
			{
				if (!isDone || m_reply.IsFaulted || m_reply.IsCanceled || m_reply.Result.Status != System.Net.NetworkInformation.IPStatus.Success) return -1;
				return (int)m_reply.Result.RoundtripTime;
			}
		}
	}
}
