/*
 * Copies one stream into another through the caller's buffer until Read returns zero.
 */
using System.IO;

public static class StreamUtils
{
	public static void Copy(Stream _from, Stream _to, byte[] _buffer)
	{
		int read;
		while ((read = _from.Read(_buffer, 0, _buffer.Length)) > 0)
			_to.Write(_buffer, 0, read);
	}
}
