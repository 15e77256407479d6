/*
 * Keeps a list of remote files cached under the app's persistent data folder and downloads them
 * through coroutines on the owner MonoBehaviour. It also saves the list itself as a JSON array.
 * getFile finds or registers an entry, and UpdateFiles queues every entry without cached content;
 * WhenLoaded then drains that queue one download at a time. Actualize and DelNonActual prune
 * entries that were not marked current, and Serialize reuses its last output until the list
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

namespace Mimenia.SDK.Networking;

public class FileLoader : ISerializable<string>
{
	private readonly string baseFolder = "/Loaded/";

	public List<LoadedFile> files = new List<LoadedFile>();

	private string folder = string.Empty;

	private MonoBehaviour owner;

	private string serverURL = string.Empty;

	private bool changed = true;

	private string serialized = string.Empty;

	private List<LoadedFile> needUpdate;

	private Action<bool> _isDone;

	/// <summary>
	/// For example, folder "icons" gives persistentDataPath + "/Loaded/icons".
	/// </summary>
	public string basePath => Application.persistentDataPath + baseFolder + folder;

	public FileLoader(string pFolder, MonoBehaviour pOwner, string pServerURL)
	{
		owner = pOwner;
		if (!string.IsNullOrEmpty(pFolder))
		{
			folder = pFolder;
		}
		serverURL = pServerURL;
	}

	public LoadedFile getFile(string pName, FileType pType = FileType.PICTURE)
	{
		foreach (LoadedFile file in files)
		{
			if (file.type == pType && file.name == pName)
			{
				return file;
			}
		}
		// An unknown name and type pair is registered as a new entry, so lookups also grow the
		// list that Serialize writes.
		LoadedFile loadedFile = new LoadedFile(pName, basePath, pType);
		files.Add(loadedFile);
		changed = true;
		return loadedFile;
	}

	private void addFile(JsonObject data)
	{
		LoadedFile loadedFile = new LoadedFile(string.Empty, basePath, FileType.NONE);
		loadedFile.Deserialize(data);
		files.Add(loadedFile);
		changed = true;
	}

	public void DownloadFile(LoadedFile pFile, Action<bool> loaded = null)
	{
		owner.StartCoroutine(loader(pFile, loaded));
	}

	public void UpdateFiles(Action<bool> pIsDone = null)
	{
		if (pIsDone != null)
		{
			// Stored so that later calls from WhenLoaded, which pass no callback, still report to
			// it.
			_isDone = pIsDone;
		}
		foreach (LoadedFile file in files)
		{
			if (!file.loaded)
			{
				if (needUpdate == null)
				{
					needUpdate = new List<LoadedFile>();
				}
				needUpdate.Add(file);
			}
		}
		if (needUpdate != null && needUpdate.Count > 0)
		{
			WhenLoaded();
		}
		// Reports true only when nothing is queued at this moment.
		_isDone?.Invoke(needUpdate == null || needUpdate.Count < 1);
	}

	private void WhenLoaded(bool isLoaded = true)
	{
		if (needUpdate.Count > 0)
		{
			// Takes the oldest queued entry and starts its download with WhenLoaded as the
			// callback, which chains the next one.
			LoadedFile loadedFile = needUpdate[0];
			needUpdate.Remove(loadedFile);
			if (isLoaded)
			{
				owner.StartCoroutine(loader(loadedFile, WhenLoaded, 1f));
			}
			else
			{
				owner.StartCoroutine(loader(loadedFile, WhenLoaded, ServerConfig.REPEAT_TIMEOUT));
			}
		}
		else
		{
			// Once the queue is drained this rescans the list, so any file still without content
			// is queued again and the cycle repeats.
			UpdateFiles();
		}
	}

	private IEnumerator loader(LoadedFile pFile, Action<bool> loaded = null, float waitTime = 0f)
	{
		float loadingTime = 0f;
		string url = pFile.url;
		if (string.IsNullOrEmpty(url))
		{
			// With no url, the entry's fileName is appended to the server URL; a url without
			// "http" is treated as relative to it.
			url = serverURL + pFile.fileName;
		}
		else if (!url.Contains("http"))
		{
			url = serverURL + url;
		}
		// Appends a tick count so each request URL differs; "a.png" becomes "a.png?rand=…" and
		// "a.png?v=2" becomes "a.png?v=2&rand=…".
		url = ((!url.Contains("?")) ? (url + "?rand=" + DateTime.Now.Ticks) : (url + "&rand=" + DateTime.Now.Ticks));
		UnityEngine.WWW www = new UnityEngine.WWW(url);
		yield return www;
		while (!www.isDone && loadingTime < ServerConfig.LOADING_TIMEOUT && string.IsNullOrEmpty(www.error))
		{
			loadingTime += 0.5f;
			yield return new WaitForSeconds(0.5f);
		}
		if (!string.IsNullOrEmpty(www.error))
		{
			UnityEngine.Debug.LogError(www.error);
			yield return new WaitForSeconds(5f);
			loaded?.Invoke(obj: false);
			yield break;
		}
		if (pFile.type == FileType.PICTURE)
		{
			// These setters also write the content to disk, so a finished download is cached at
			// the entry's fullPath.
			pFile.asTexture = www.texture;
		}
		else
		{
			pFile.asString = www.text;
		}
		loaded?.Invoke(obj: true);
	}

	public void Actualize(bool pActual = false)
	{
		foreach (LoadedFile file in files)
		{
			file.fileActual = pActual;
		}
	}

	/// <summary>
	/// After Actualize(false) and re-marking the entries to keep, this deletes the rest along with
	/// their disk copies.
	/// </summary>
	public void DelNonActual()
	{
		List<LoadedFile> nonActual = new List<LoadedFile>();
		foreach (LoadedFile file in files)
		{
			if (!file.fileActual)
			{
				file.Clear();
				nonActual.Add(file);
			}
		}
		foreach (LoadedFile item in nonActual)
		{
			files.Remove(item);
			changed = true;
		}
	}

	public string Serialize()
	{
		// fileActual is not part of an entry's serialized form, which is why Actualize does not
		// set changed.
		if (changed || string.IsNullOrEmpty(serialized))
		{
			JsonArray jsonArray = new JsonArray();
			foreach (LoadedFile file in files)
			{
				jsonArray.Add(file.Serialize());
			}
			serialized = Prime31.Json.encode(jsonArray);
			changed = false;
		}
		return serialized;
	}

	public void Deserialize(string _data)
	{
		if (string.IsNullOrEmpty(_data))
		{
			return;
		}
		JsonArray jsonArray = Prime31.Json.decode(_data) as JsonArray;
		// Entries are appended to the existing list, not merged with it.
		foreach (JsonObject item in jsonArray)
		{
			if (item != null)
			{
				addFile(item);
			}
		}
	}
}
