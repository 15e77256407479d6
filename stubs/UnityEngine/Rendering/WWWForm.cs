// Stand-in of the Unity engine: UnityEngine.WWWForm. Sent url-encoded, or as multipart/form-data
// once binary data is added (a binary field is a file "<field>.dat" of type application/octet-stream).
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's WWWForm, which exposes its body as data and headers, this stub hands it out
	/// only as an HttpContent from Content.
	/// </summary>
	public sealed class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		internal HttpContent Content()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields);
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in fields)
				content.Add(new StringContent(field.Value), field.Key);
			foreach (KeyValuePair<string, byte[]> file in files)
			{
				ByteArrayContent part = new ByteArrayContent(file.Value);
				part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				content.Add(part, file.Key, file.Key + ".dat");
			}
			return content;
		}
	}
}
