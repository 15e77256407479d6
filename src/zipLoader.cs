/*
 * Packs a player's string dictionary into a password-protected zip and unpacks it again, keyed by
 * that player's ID. getZip writes each value as a UTF-8 entry under a password built from a fixed
 * prefix and the ID. save uploads that archive in a Unity WWW form, and saveToPref stores it
 * Base64-encoded in PlayerPrefs. Load fetches an archive from the server and loadFromPref reads
 * one from PlayerPrefs; both pass the bytes to LoadZip, which fills the shared loaded dictionary.
 * The working, doneNorm and errorText fields report progress and outcome to callers polling the
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security;
using System.Text;

using Mimenia;
using Mimenia.SDK.Networking;

using System.IO;
using Pathfinding.Ionic.Zip;
using Pathfinding.Ionic.Zlib;
//
// это файл, заточенный для создания одного zip файла на одного игрока- (его id-facebook)
//

public class zipLoader
{
    #region runtime load

    /// <summary>
    /// Seconds of accumulated frame time that Load waits for an unfinished request.
    /// </summary>
    const float LOADING_TIMEOUT = 10.0f;

    public bool working = false;
    public bool doneNorm = false;
    
    /// <summary>
    /// Entry name (minus ".txt") to decoded text, filled by LoadZip and returned by loadFromPref.
    /// </summary>
    public Dictionary<string, string> loaded = new Dictionary<string, string>();

    public string errorText = string.Empty;

    private static readonly string bp = "\\dev\\test\\";

    /// <summary>
    /// Adds entries to loaded without clearing it first: Load clears beforehand, but a successful
    /// loadFromPref keeps keys from earlier loads. Returns true once all entries are read; zip or
    /// password errors propagate as exceptions to the caller.
    /// </summary>
    bool LoadZip(byte[] pData, string FBID)
    {

        Stream mem_stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(mem_stream);
        writer.Write(pData);
        writer.Flush();

        mem_stream.Position = 0; //Set stream position to 0 so when passed to the ZipInputStream it 
        mem_stream.Seek(0, SeekOrigin.Begin);

        ZipInputStream zipInput = new ZipInputStream(mem_stream);

        // ПАРОЛЬ  *** ///
        zipInput.Password = bp + FBID + ";";

        ZipEntry entry = zipInput.GetNextEntry();

        byte[] buffer = new byte[4096];
        while (entry != null)
        {
            string name = entry.FileName;

            Stream sout = new MemoryStream();

            StreamUtils.Copy(zipInput, sout, buffer);

            sout.Position = 0; //Set stream position to 0
            sout.Seek(0, SeekOrigin.Begin);

            byte[] bytes = new byte[sout.Length];
            sout.Read(bytes, 0, (int)sout.Length);
            string content = Encoding.UTF8.GetString(bytes);

            // Every ".txt" in the name is removed, so "coins.txt" becomes "coins"; the "_fix"
            // entry that getZip appends arrives here as "_fix" holding "fix".
            loaded[name.Replace(".txt", string.Empty)] = content;

            sout.Dispose();
            entry = zipInput.GetNextEntry();
        }

        mem_stream.Dispose();

        return true;
    }

    /// <summary>
    /// Sets doneNorm only on a transfer with no error; on failure errorText holds the WWW error and
    /// doneNorm stays false.
    /// </summary>
    public IEnumerator save(string baseURL, string pUserID, Dictionary<string, string> pData, MessageArgs pParams)
    {
        doneNorm = false;

        byte[] data = getZip(pUserID, pData);
        WWWForm form = ServerDataTransfer.makeRequest(ServerModeName.SAVE, pParams);
        form.AddBinaryData("file", data);

        WWW www = new WWW(baseURL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            errorText = www.error;
        }
        else
        {
            doneNorm = true;
        }

    }

    public IEnumerator Load(string pUrl, string FBID)
    {
        float loadingTime = 0.0f;

        working = true;
        loaded.Clear();
        
        MessageArgs args = new MessageArgs();
        args.Add(StoreParamName.USER_ID, FBID);
        
        WWWForm form = ServerDataTransfer.makeRequest(ServerModeName.LOAD, args);

        WWW www = new WWW(pUrl, form);
        yield return www;

        // Adds each frame's delta time until the request finishes or LOADING_TIMEOUT seconds pass.
        while (!www.isDone && loadingTime < LOADING_TIMEOUT)
        {
            loadingTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        doneNorm = false;

        // A transport error and a server reply of exactly "-" both end with loaded empty, doneNorm
        // false and working false.
        if (!string.IsNullOrEmpty(www.error))
        {
            errorText = www.error;
            loaded.Clear();
            working = false;
        }
        else if (www.text == "-")
        {
            errorText = www.error;
            loaded.Clear();
            working = false;
        }
        else
        {
            // A bad password or corrupt archive is caught here; its message goes to errorText and
            // any partly loaded entries are discarded.
            try
            {
                doneNorm = LoadZip(www.bytes, FBID);
            }
            catch (Exception e)
            {
                errorText = e.Message;
                loaded.Clear();
            }
            working = false;
        }
    }

    #endregion
    #region zip
    public byte[] getZip(string fbID, Dictionary<string, string> pData)
    {
        Stream output = new MemoryStream();

        ZipOutputStream zos = new ZipOutputStream(output);

        zos.CompressionLevel = CompressionLevel.BestSpeed;
        zos.EnableZip64 = Zip64Option.Never;

        // Must match the password LoadZip builds for the same ID, or the entries cannot be read
        // back.
        zos.Password = bp + fbID + ";";

        foreach (var file in pData)
        {
            zos.PutNextEntry(file.Key);

            Stream stream = new MemoryStream();
            // A null value is stored as an empty entry.
            byte[] bdata = Encoding.UTF8.GetBytes(file.Value ?? string.Empty);
            stream.Write(bdata, 0, bdata.Length);//Untransformed content

            stream.Position = 0; //Set stream position to 0
            StreamUtils.Copy(stream, zos, new byte[4096]);
            stream.Close();
        }

        // Appended after the data entries, so even an empty dictionary produces an archive with
        // one entry.
        zos.PutNextEntry("_fix");

        Stream end = new MemoryStream();
        byte[] afix = Encoding.UTF8.GetBytes("fix");
        end.Write(afix, 0, afix.Length);//Untransformed content

        end.Position = 0; //Set stream position to 0
        StreamUtils.Copy(end, zos, new byte[4096]);
        end.Close();

        output.Position = 0;
        BinaryReader reader = new BinaryReader(output);
        // to byte[]
        byte[] dat = reader.ReadBytes((int)output.Length);
        zos.Close();

        output.Close();

        return dat;
    }
    /// <summary>
    /// Each key holds one archive; saving again under the same key replaces it.
    /// </summary>
    public void saveToPref(string fbID, Dictionary<string, string> pData, string _key = "data")
    {
        byte[] dat = getZip(fbID, pData);

        PlayerPrefs.SetString(_key, System.Convert.ToBase64String(dat));
    }

    /// <summary>
    /// Returns the loaded dictionary itself rather than a copy; with no saved key it is cleared and
    /// returned empty.
    /// </summary>
    public Dictionary<string, string> loadFromPref(string fbID, string _key = "data")
    {
        if (PlayerPrefs.HasKey(_key))
        {
            byte[] dat = System.Convert.FromBase64String(PlayerPrefs.GetString(_key));
            doneNorm = LoadZip(dat, fbID);
            working = false;
        }
        else
        {
            loaded.Clear();
            doneNorm = false;
            working = false;
        }

        return loaded;
    }
    #endregion
}
