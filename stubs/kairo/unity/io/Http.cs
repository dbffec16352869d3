// Stand-in for the maker's framework, written from its callers: kairo.unity.io.Http.
// Synchronous HTTP with System.Net.Http. Connect returns the body of a 2xx reply and throws
// otherwise; the outcome stays readable afterwards, from any thread:
//   GetErrorCode()  0 after a success, -1 when the server could not be reached (or did not answer
//                   in time), else the HTTP status of the last failure;
//   PopErrorText()  the body of the last error reply (the server's message), once; null when that
//                   failure had no body or it was taken already.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace kairo.unity.io
{
	public static class Http
	{
		/// <summary>How long one request may take before it counts as unreachable.</summary>
		private static readonly TimeSpan TIMEOUT = TimeSpan.FromSeconds(20);

		/// <summary>Talks to the server directly: the server stand-in is on this machine.</summary>
		private static readonly HttpClient client_ = new HttpClient(new SocketsHttpHandler() { UseProxy = false }) { Timeout = TIMEOUT };

		private static readonly object lock_ = new object();

		private static int errorCode_;

		private static string errorText_;

		/// <summary>
		/// Requests <paramref name="url"/> and returns the reply's body. With
		/// <paramref name="post"/> the request is a POST carrying <paramref name="data"/> (none when
		/// null, as application/octet-stream); without it a GET, and <paramref name="data"/> is not
		/// sent. A failure (unreachable, timeout, a status outside 2xx) throws an IOException.
		/// </summary>
		public static byte[] Connect(string url, byte[] data, bool post)
		{
			HttpResponseMessage response;
			byte[] body;
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, url);
				if (post)
				{
					ByteArrayContent content = new ByteArrayContent(data ?? new byte[0]);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
					request.Content = content;
				}
				response = client_.Send(request);
				using (Stream s = response.Content.ReadAsStream())
				{
					MemoryStream all = new MemoryStream();
					s.CopyTo(all);
					body = all.ToArray();
				}
			}
			catch (Exception e)
			{
				// No reply at all: refused, unknown host, a bad address, or no answer in time.
				Fail(-1, null);
				throw new IOException("could not reach " + url + ": " + e.Message, e);
			}
			int status = (int)response.StatusCode;
			if (!response.IsSuccessStatusCode)
			{
				Fail(status, body.Length == 0 ? null : Encoding.UTF8.GetString(body));
				throw new IOException("HTTP " + status + " from " + url);
			}
			lock (lock_)
			{
				errorCode_ = 0;
			}
			return body;
		}

		/// <summary>0 after a success, -1 when the server could not be reached, else the last failure's HTTP status.</summary>
		public static int GetErrorCode()
		{
			lock (lock_)
			{
				return errorCode_;
			}
		}

		/// <summary>The server's text of the last failed call, cleared by this call; null when there is none.</summary>
		public static string PopErrorText()
		{
			lock (lock_)
			{
				string text = errorText_;
				errorText_ = null;
				return text;
			}
		}

		private static void Fail(int code, string text)
		{
			lock (lock_)
			{
				errorCode_ = code;
				errorText_ = text;
			}
		}
	}
}
