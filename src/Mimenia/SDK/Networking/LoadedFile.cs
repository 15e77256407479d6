/*
 * Describes one cached file: a name, a folder, and a dictionary of string parameters keyed by
 * FileParam that also serves as its saved form. Content is held as a texture or a string. It is
 * read lazily from disk and written back whenever it is set, and each disk path is first checked
 * to stay inside the folder. Serialize and Deserialize convert the entry to and from a JsonObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mimenia.SDK.Tools;
using Prime31;
using UnityEngine;

namespace Mimenia.SDK.Networking;

[Serializable]
public class LoadedFile : ISerializable<JsonObject>
{
	public string name;

	private UnityEngine.Texture2D _texture;

	private string _string;

	public bool fileActual = true;

	private string basePath;

	private string _fname;

	private Dictionary<FileParam, string> _params = new Dictionary<FileParam, string>();

	/// <summary>
	/// The disk file is named after check, not name: folder ".../Loaded/icons" with check "abc"
	/// gives ".../Loaded/icons/abc", and fullPath adds ".png" or ".txt".
	/// </summary>
	public string resourcePath => basePath + "/" + check;

	public string fullPath => resourcePath + ((type == FileType.PICTURE) ? ".png" : ".txt");

	public FileType type
	{
		get
		{
			return (FileType)GetIntValue(FileParam.FILETYPE);
		}
		set
		{
			SetValue(FileParam.FILETYPE, (int)value);
		}
	}

	public string fileName
	{
		get
		{
			if (!string.IsNullOrEmpty(_fname))
			{
				return _fname;
			}
			// An explicit fileName wins; otherwise name plus the type's extension is used, and
			// FileLoader builds the download URL from it when url is empty.
			return name + ((type == FileType.PICTURE) ? ".png" : ".txt");
		}
		set
		{
			_fname = value;
		}
	}

	public string check
	{
		get
		{
			return GetValue(FileParam.CHECK);
		}
		set
		{
			SetValue(FileParam.CHECK, value);
		}
	}

	public string link
	{
		get
		{
			return GetValue(FileParam.LINK);
		}
		set
		{
			SetValue(FileParam.LINK, value);
		}
	}

	public string url
	{
		get
		{
			return GetValue(FileParam.URL);
		}
		set
		{
			SetValue(FileParam.URL, value);
		}
	}

	public int width
	{
		get
		{
			return GetIntValue(FileParam.WIDTH);
		}
		set
		{
			SetValue(FileParam.WIDTH, value);
		}
	}

	public int height
	{
		get
		{
			return GetIntValue(FileParam.HEIGHT);
		}
		set
		{
			SetValue(FileParam.HEIGHT, value);
		}
	}

	public UnityEngine.Texture2D asTexture
	{
		get
		{
			if (_texture == null && IsInsideBase(fullPath) && File.Exists(fullPath))
			{
				// Starts as a 2x2 placeholder; LoadImage resizes it to the stored image.
				_texture = new UnityEngine.Texture2D(2, 2, UnityEngine.TextureFormat.ARGB32, mipChain: false);
				_texture.LoadImage(File.ReadAllBytes(fullPath));
			}
			return _texture;
		}
		set
		{
			_texture = value;
			if (_texture != null)
			{
				// Size goes into the parameters, so it is saved with the entry.
				width = _texture.width;
				height = _texture.height;
			}
			else
			{
				width = 0;
				height = 0;
			}
			try
			{
				if (!Directory.Exists(basePath))
				{
					Directory.CreateDirectory(basePath);
				}
				if (_texture != null && IsInsideBase(fullPath))
				{
					_texture.Apply();
					File.WriteAllBytes(fullPath, _texture.EncodeToPNG());
				}
			}
			catch (IOException ex)
			{
				UnityEngine.Debug.LogError("Error writing data! " + ex);
			}
			catch (Exception ex2)
			{
				UnityEngine.Debug.LogError("Error: " + ex2);
			}
		}
	}

	public string asString
	{
		get
		{
			if (string.IsNullOrEmpty(_string) && IsInsideBase(fullPath) && File.Exists(fullPath))
			{
				if (!Directory.Exists(basePath))
				{
					Directory.CreateDirectory(basePath);
				}
				_string = File.ReadAllText(fullPath);
			}
			return _string;
		}
		set
		{
			_string = value;
			if (!Directory.Exists(basePath))
			{
				Directory.CreateDirectory(basePath);
			}
			// Empty strings are not written, so clearing the content leaves the disk copy alone;
			// Clear deletes that file itself.
			if (!string.IsNullOrEmpty(_string) && IsInsideBase(fullPath))
			{
				File.WriteAllText(fullPath, _string);
			}
		}
	}

	/// <summary>
	/// Reads through the getters, so content cached on disk by an earlier session counts as loaded
	/// without a download.
	/// </summary>
	public bool loaded => asTexture != null || !string.IsNullOrEmpty(asString);

	public LoadedFile(string pName, string pFolder, FileType pType)
	{
		name = pName;
		basePath = pFolder;
		type = pType;
	}

	/// <summary>
	/// Resolves both paths to absolute form and requires pPath to start with basePath plus a
	/// separator. A check such as "../x" that leaves the folder is therefore refused, and any path
	/// exception also yields false.
	/// </summary>
	private bool IsInsideBase(string pPath)
	{
		try
		{
			string root = Path.GetFullPath(basePath + "/").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(pPath).StartsWith(root, StringComparison.Ordinal);
		}
		catch (Exception)
		{
			return false;
		}
	}

	public string GetValue(FileParam pParamType)
	{
		if (_params.ContainsKey(pParamType))
		{
			return _params[pParamType];
		}
		return string.Empty;
	}

	public int GetIntValue(FileParam pParamType)
	{
		if (_params.ContainsKey(pParamType))
		{
			// Text that does not parse yields 0.
			int.TryParse(_params[pParamType], out var result);
			return result;
		}
		return 0;
	}

	public void SetValue(FileParam pParamType, string pValue)
	{
		// An empty value removes an existing key; an empty value for a key that is absent is
		// stored as given.
		if (string.IsNullOrEmpty(pValue) && _params.ContainsKey(pParamType))
		{
			_params.Remove(pParamType);
		}
		else
		{
			_params[pParamType] = pValue;
		}
	}

	public void SetValue(FileParam pParamType, int pValue)
	{
		SetValue(pParamType, pValue.ToString());
	}

	public void Deserialize(JsonObject _data)
	{
		// Accepts single-letter keys as well as the "p"+number keys that Serialize writes; the "p"
		// keys are read last and override the others.
		if (_data.ContainsKey("n"))
		{
			name = _data["n"].ToString();
		}
		if (_data.ContainsKey("t"))
		{
			int.TryParse(_data["t"].ToString(), out var result);
			// Narrowed through byte, so "258" becomes type 2.
			type = (FileType)(byte)result;
		}
		if (_data.ContainsKey("w"))
		{
			SetValue(FileParam.WIDTH, _data["w"].ToString());
		}
		else
		{
			// A missing size is reset to 0, not kept from before.
			width = 0;
		}
		if (_data.ContainsKey("h"))
		{
			SetValue(FileParam.HEIGHT, _data["h"].ToString());
		}
		else
		{
			height = 0;
		}
		if (_data.ContainsKey("l"))
		{
			link = _data["l"].ToString();
		}
		if (_data.ContainsKey("u"))
		{
			url = _data["u"].ToString();
		}
		if (_data.ContainsKey("c"))
		{
			check = _data["c"].ToString();
		}
		FileParam[] fileParams = (FileParam[])Enum.GetValues(typeof(FileParam));
		foreach (FileParam fileParam in fileParams)
		{
			string key = "p" + (byte)fileParam;
			if (_data.ContainsKey(key))
			{
				SetValue(fileParam, _data[key].ToString());
			}
		}
	}

	public JsonObject Serialize()
	{
		JsonObject jsonObject = new JsonObject();
		if (!string.IsNullOrEmpty(name))
		{
			jsonObject.Add("n", name);
		}
		foreach (KeyValuePair<FileParam, string> item in _params)
		{
			// The key is "p" followed by the parameter's numeric value, for example "p3" for value
			// 3.
			string key = "p" + (byte)item.Key;
			jsonObject.Add(key, item.Value);
		}
		return jsonObject;
	}

	public void Clear()
	{
		if (IsInsideBase(fullPath) && File.Exists(fullPath))
		{
			File.Delete(fullPath);
		}
		// The disk file is deleted before the setters clear memory; setting asTexture to null also
		// sets width and height to 0.
		asString = string.Empty;
		asTexture = null;
	}
}
