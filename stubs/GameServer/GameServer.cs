// Stand-in of the game's profile server: keeps one profile zip per user id (SAVE, LOAD, SOC_LOAD, DROP posted to
// profile), hands the banner router its banners (content/) and takes the remote error log (log), on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public static class GameServer
{
	// Settings: GAME_SERVER_URL (the game's own setting, read by ServerConfig) and GAME_SERVER_DATA (the profiles' folder).
	public static void Main()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8085/";
		string folder = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? "server-data";
		Start(url, folder);
		Console.WriteLine("Game server stand-in on " + url + ", profiles in " + Path.GetFullPath(folder));
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(string url, string folder)
	{
		Uri address = new Uri(url.EndsWith("/") ? url : url + "/");
		Directory.CreateDirectory(folder);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + address.Port + address.AbsolutePath);
		listener.Start();
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					byte[] answer = Answer(context.Request, context.Request.Url.AbsolutePath.Substring(address.AbsolutePath.Length), address.ToString(), folder);
					if (answer == null)
						context.Response.StatusCode = 404;
					else
						context.Response.OutputStream.Write(answer, 0, answer.Length);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		});
		return listener;
	}

	private static byte[] Answer(HttpListenerRequest request, string path, string url, string folder)
	{
		string content = Path.Combine(AppContext.BaseDirectory, "content");
		if (path == "profile" && request.HttpMethod == "POST")
		{
			Dictionary<string, byte[]> form = ReadForm(request);
			string mode = Field(form, "mode");
			// LOAD names the user in USER_ID, SAVE in KeyNotServer, SOC_LOAD and DROP in USERID.
			string id = Field(form, mode == "SAVE" ? "KeyNotServer" : mode == "LOAD" ? "USER_ID" : "USERID");
			Console.WriteLine(mode + " " + id);
			if (!Regex.IsMatch(id, "^[A-Za-z0-9_.-]+$"))
				return Text("-");
			string file = Path.Combine(folder, id + ".zip");
			switch (mode)
			{
				case "SAVE":
					File.WriteAllBytes(file, form["file"]);
					return Text("ok");
				case "LOAD":
					return File.Exists(file) ? File.ReadAllBytes(file) : Text("-");
				case "SOC_LOAD":
					return Text(File.Exists(file) ? url + "profile/" + id : "-");
				case "DROP":
					File.Delete(file);
					return Text("ok");
			}
			return null;
		}
		if (path.StartsWith("profile/"))
		{
			string file = Path.Combine(folder, Path.GetFileName(path) + ".zip");
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
		// The banner router posts its events and gets back its banner list, with the pictures' addresses.
		if (path.StartsWith("content/") && path.EndsWith("/index2.php"))
		{
			Console.WriteLine("banner router events " + Field(ReadForm(request), "event"));
			return Text(File.ReadAllText(Path.Combine(content, "banners.txt")).Replace("{server}", url));
		}
		if (path.StartsWith("content/"))
		{
			string file = Path.Combine(content, Path.GetFileName(path));
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
		if (path == "log")
		{
			string line = request.QueryString["t"] + ": " + request.QueryString["l"];
			Console.WriteLine("remote log " + line);
			File.AppendAllText(Path.Combine(folder, "remote-log.txt"), line + "\n");
			return Text("ok");
		}
		return null;
	}

	private static byte[] Text(string text)
	{
		return Encoding.UTF8.GetBytes(text);
	}

	private static string Field(Dictionary<string, byte[]> form, string name)
	{
		byte[] value;
		return form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : string.Empty;
	}

	// A url-encoded form, or multipart/form-data (the profile upload).
	private static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
	{
		MemoryStream stream = new MemoryStream();
		request.InputStream.CopyTo(stream);
		byte[] body = stream.ToArray();
		Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
		Match boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)");
		if (!boundary.Success)
		{
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = pair.Split('=', 2);
				form[WebUtility.UrlDecode(parts[0])] = Text(parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty);
			}
			return form;
		}
		byte[] separator = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
		for (int start = Find(body, separator, 0); start >= 0;)
		{
			int next = Find(body, separator, start + separator.Length);
			int data = Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
			if (next < 0 || data < 0 || data > next)
				break;
			Match name = Regex.Match(Encoding.UTF8.GetString(body, start, data - start), "[; ]name=\"?([^\";\r\n]+)");
			form[name.Groups[1].Value] = body[(data + 4)..(next - 2)];
			start = next;
		}
		return form;
	}

	private static int Find(byte[] data, byte[] part, int from)
	{
		for (int i = from; i <= data.Length - part.Length; i++)
		{
			int j = 0;
			while (j < part.Length && data[i + j] == part[j])
				j++;
			if (j == part.Length)
				return i;
		}
		return -1;
	}
}
