// Stand-in for the Unity engine (UnityEngine): a web request; the stand-in has no network, so every request fails at once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly string _url;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			Debug.Log("WWW: " + url + " (no network)");
		}

		public override bool keepWaiting
		{
			get { return false; }
		}

		public bool isDone
		{
			get { return true; }
		}

		public string url
		{
			get { return _url; }
		}

		public string error
		{
			// Every URL gets this same fixed error, whereas the engine gives null when a request
			// succeeds.
			get { return "Cannot resolve destination host"; }
		}

		public string text
		{
			get { return ""; }
		}

		public byte[] bytes
		{
			get { return new byte[0]; }
		}

		public int size
		{
			get { return 0; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get { return null; }
		}

		public void Dispose()
		{
		}
	}
}
