/*
 * Keeps one persistent router that fetches a banner list from a server, downloads the banner
 * pictures and reports show, click and session events. Awake builds the server URL and the file
 * loader. Start restores the cached loader state from PlayerPrefs and queues a FIRST or LOGIN
 * event. Events other than clicks are batched and sent after a 10-second delay, and a long enough
 * reply is parsed as tab-separated config rows into picture entries. As pictures finish loading,
 * CheckChangesWhenLoaded adds them to the banner list, raises Updated and saves the loader state
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Mimenia.SDK.Config;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Tools;
using Prime31;
using UnityEngine;


namespace Mimenia.SDK.BannerRouter {
	public class BannerRouter : MonoBehaviour{
        /// <summary>
        /// The first router is kept across scenes; any later copy destroys its own GameObject in
        /// Awake.
        /// </summary>
        public static BannerRouter instance;

        FileLoader files;
        LoadedFile config;

        static string serverAddress = string.Empty;

        /// <summary>
        /// Invoked with true only when newly loaded pictures have joined the banner list.
        /// </summary>
        public static Action<bool> Updated;

        /// <summary>
        /// Pending events keyed by event type, so at most one value per type waits to be sent.
        /// </summary>
        static Dictionary<RouterEvent, string> _events  = new Dictionary<RouterEvent, string>();
        /// <summary>
        /// Handle of the pending delayed send; SetEvent stops it before it queues anything else.
        /// </summary>
        static Coroutine                       _coroutine;
        static Dictionary<string, int>         re;
        /// <summary>
        /// Loaded pictures in the order they were first seen loaded; this class only adds to it.
        /// </summary>
        List<LoadedFile> _banners = new List<LoadedFile>();

        void Awake() {
            if (instance == null) {
                DontDestroyOnLoad(this.gameObject);
                instance = this;
                // The URL is the configured base, then the platform, "/", the bundle identifier
                // and "/index2.php".
                serverAddress = BannerRouterConfig.serverURL + BundleManager.platform.ToString() + "/" +
                                CurrentBundle.identifier + "/index2.php";
                files = new FileLoader("twist", this, serverAddress);
            }
            else {
                Destroy(gameObject);
            }
        }

        bool isFirstLoad = true;
        void Start() {
            
            // Runs before the config file is fetched and the event chosen, so cached entries are
            // back in place and isFirstLoad is decided from saved data.
            Deserialize();
            config = files.getFile("config", FileType.SETTINGS);

            if (isFirstLoad) {
                SetEvent(RouterEvent.FIRST);
            }
            else {
                SetEvent(RouterEvent.LOGIN);
            }
        }

        void OnDisable() {
            // Sends any queued events at once instead of waiting for the delayed send.
            SetEvent(RouterEvent.NONE);
        }

        /// <summary>
        /// Turns one data row into a picture entry by matching header names, trimmed and
        /// case-insensitive. With header "name checksum link art perc" and a row whose perc cell is
        /// "30", the entry gets that name as its description, a 30 percent weight and the checksum
        /// as its key.
        /// </summary>
        void prepareFile(string[] columns, string[] data) {

            string name = string.Empty, checksum = string.Empty, link = string.Empty,
                art = string.Empty, perc = string.Empty;
            
            if (columns != null && data != null && columns.Length == data.Length) {
                for (int i = 0; i < columns.Length; i++) {
                    switch (columns[i].Trim().ToLower()) {
                        case "name":
                            name = data [i].Trim ();
                            break;
                        case "checksum":
                            checksum = data [i].Trim ();
                            break;
                        case "link":
                            link = data [i].Trim ();
                            break;
                        case "art":
                            art = data [i].Trim ();
                            break;
                        case "perc":
                            perc = data [i].Trim ();
                            break;
                        default:
                            break;
                    }
                    
                }
            }
            else if (data != null && data.Length > 0) {
                string er = string.Empty;
                bool isEr = false;
                foreach (var i in data) {
                    er += i + "|";
                    if (!string.IsNullOrEmpty(i)) {
                        isEr = true;
                    }
                }

                if (isEr) {
                    Debug.LogError("error parcing " + er);
                }
                return;
            }

            

            // A row missing name, checksum, link or art adds nothing; perc alone is optional.
            if (string.IsNullOrEmpty(name)) {

            }
                

            else if (string.IsNullOrEmpty(checksum)) {
                
            }

            else if (string.IsNullOrEmpty(link)) {
                
            }


            else if (string.IsNullOrEmpty(art)) {
                
            }
            

            else {
                
                // Pictures are keyed by checksum; when the stored checksum differs, the entry is
                // cleared and pointed at the art URL so it downloads again, otherwise the cached
                // content is kept.
                LoadedFile w = files.getFile(checksum, FileType.PICTURE);
                if (w.check != checksum) {
                    w.Clear();
                    w.url = art;
                }
                
                w.name = checksum;
                w.link = link;
                w.check = checksum;
                w.SetValue(FileParam.DESCR, name);
                if (!string.IsNullOrEmpty(perc)) {
                    w.SetValue(FileParam.PERCENT, perc);    
                }
                
                // Flags the entry for the DelNonActual pass that follows parsing in
                // WhenConfigFileLoaded.
                w.fileActual = true;
            }
        }

        void WhenConfigFileLoaded() {
            files.Actualize();
            // The first line is the header and each later line a row; a trailing '\r' left by
            // splitting on '\n' alone is removed by the Trim calls in prepareFile.
            string[] strings_in_file = config.asString.Split(new char[]{'\n'}); 

            // empty columns
            string[] columns = null;
            foreach (string my_string in strings_in_file) {
                    string[] data = my_string.Split(new char[]{'\t'});
                    if (columns == null) {
                        columns = data;
                    } else {
                        prepareFile(columns, data);
                    }                    
                }
            files.DelNonActual();

            // The direct call after the loader's callback is registered lists pictures that are
            // already loaded without waiting for downloads.
            files.UpdateFiles(CheckChangesWhenLoaded);
            CheckChangesWhenLoaded(false);
        }

        private void CheckChangesWhenLoaded(bool isFinished) {
            bool hasNew = false;
            // Contains keeps each loaded picture from being added twice.
            foreach (var file in files.files) {
                if (file.type == FileType.PICTURE && file.loaded) {
                    if (!_banners.Contains(file)) {
                        _banners.Add(file);
                        hasNew = true;
                    }
                }
            }

            if (hasNew && Updated != null) {
                Updated(true);
            }        
            
            
            // Saves the loader state on every check, even when nothing new was found.
            Serialize();
        }
		
		void Serialize() {
            JsonObject data = new JsonObject();

            data["list"] = files.Serialize();
            
            PlayerPrefs.SetString("twist", Json.encode(data));
        }


        void Deserialize() {
            // No saved state means a first run, which Start reports as a FIRST event instead of
            // LOGIN.
            string str = PlayerPrefs.HasKey("twist") ? PlayerPrefs.GetString("twist") : string.Empty;
            isFirstLoad = string.IsNullOrEmpty(str);
            if (!string.IsNullOrEmpty(str)) {
                JsonObject pData = (JsonObject)Json.decode(str);


                if (pData != null) {
                    if (pData.ContainsKey("list")) {
                        files.Deserialize(pData["list"].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns null while no router exists; an empty list first triggers a rescan of the loaded
        /// files.
        /// </summary>
        public static List<LoadedFile> banners {
            get {
                if (instance == null) {
                    return null;
                }
                
                if (instance._banners == null || instance._banners.Count < 1) {
                    instance.CheckChangesWhenLoaded(true);
                }
                return instance._banners;
            }
        }

        public static void click(LoadedFile pFile) {
            SetEvent(RouterEvent.CLICK, pFile.check);
            Application.OpenURL(pFile.link);
        }

        /// <summary>
        /// CLICK events are sent at once, NONE flushes anything queued, and every other event is
        /// queued and restarts a 10-second timer, so a burst of events goes out as one request. The
        /// queue is cleared right after an immediate send, whatever the reply.
        /// </summary>
        public static void SetEvent(RouterEvent pEvent, string pValue = "") {

            if (instance == null) {
                return;
            }
            
            if (_coroutine != null) {
                instance.StopCoroutine(_coroutine);
                _coroutine = null;
            }
            
            if (pEvent == RouterEvent.NONE) {
                if (_events.Count > 0) { 
                    makeRequest();
                    _events.Clear();
                }
            }
            else if (pEvent == RouterEvent.CLICK) {
                _events.Replace(pEvent,pValue);
                makeRequest();
                _events.Clear();
            }
            else {
                _events.Replace(pEvent,pValue);

                _coroutine = instance.StartCoroutine(send(10f));
            }
        }

        static string StringEvents {
            get {
                string str = string.Empty;
                foreach (var _event in _events) {
                    // Each event is written as its numeric code, "|", its value and "^"; code 3
                    // with value "ab12" gives "3|ab12^".
                    str += (byte)_event.Key + "|" + _event.Value + "^";
                }
                return str;
            }
        }
        
        static WWW makeRequest() {
            WWWForm form = new WWWForm();

            form.AddField("udid", SystemInfo.deviceUniqueIdentifier); // - id устройства
            form.AddField("event", StringEvents);
            form.AddField("lang", Language.CurrentLanguage.ToString().ToLower()); // - lang устройства
            form.AddField("ver", CurrentBundle.version.ToString());
            // The social id is added only when a player with a non-empty id exists.
            if (SocialManager.player != null && !string.IsNullOrEmpty(SocialManager.player.id)) {
                form.AddField("fbid", SocialManager.player.id);
            }

            return new WWW(serverAddress, form);
        }

        static IEnumerator send(float waitTime) {
            if (waitTime > 0f) {
                yield return new WaitForSeconds(waitTime);
            }

            WWW w = makeRequest();

            yield return w;
            // Extra wait in case the request is neither done nor failed after the first yield.
            while (!w.isDone && string.IsNullOrEmpty(w.error)) {
                yield return null;
            }

            // On error the events stay queued for the next send; on success they are cleared, and
            // a reply longer than 5 characters becomes the new config text and is parsed.
            if (string.IsNullOrEmpty(w.error)) {
                _events.Clear();
                if (!string.IsNullOrEmpty(w.text) && w.text.Length > 5) {
                    instance.config.asString = w.text;
                    instance.WhenConfigFileLoaded();    
                }
            }
            // Clearing the handle tells SetEvent that no delayed send is pending.
            _coroutine = null;
        }

        
    }
}
