using System.Security.Cryptography;
using System.Text;

namespace Mimenia.SDK.Tools
{
	public static class StringUtils
	{
		/// <summary>
		/// Lower-case hex MD5 of the text followed by the salt.
		/// </summary>
		public static string Md5Sum(string _text, string _salt)
		{
			using (var md5 = MD5.Create())
			{
				var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_text + _salt));
				var result = new StringBuilder(hash.Length * 2);
				foreach (var b in hash)
					result.Append(b.ToString("x2"));
				return result.ToString();
			}
		}
	}
}
