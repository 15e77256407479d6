// Stand-in of the Unity engine: UnityEngine.WWW, a real HTTP request made in the background.
// A coroutine that yields it resumes once the response (or the failure) is in; as the host's clock is virtual,
// the frame that checks waits for it (at most Timeout real seconds), so a request takes no game time.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		private static readonly HttpClient client = new HttpClient();
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

		private Task request;

		private volatile bool done;
		private byte[] m_Bytes = new byte[0];
		private string m_Error;

		public WWW(string url)
		{
			Send(url, null);
		}

		public WWW(string url, WWWForm form)
		{
			Send(url, form);
		}

		public bool isDone
		{
			get { return done; }
		}

		public override bool keepWaiting
		{
			get
			{
				request.Wait(Timeout);
				return !done;
			}
		}

		// Null while the request runs and after a success; an HTTP failure reads like "404 Not Found".
		public string error
		{
			get { return done ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return done ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get { return done ? Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF') : string.Empty; }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(bytes);
				return texture;
			}
		}

		// A form is posted (url-encoded, or multipart when it holds binary data); no form is a GET.
		private void Send(string url, WWWForm form)
		{
			request = Task.Run(async () =>
			{
				try
				{
					using (HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url))
					{
						if (form != null)
							request.Content = form.Content();
						using (HttpResponseMessage response = await client.SendAsync(request))
						{
							m_Bytes = await response.Content.ReadAsByteArrayAsync();
							if (!response.IsSuccessStatusCode)
								m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					m_Error = e.Message;
				}
				done = true;
			});
		}
	}
}
