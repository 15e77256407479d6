/*
 * Holds the player's persistent state as a set of PlayerStored components, each on its own child
 * object, with the component types found by reflection in the static constructor. Awake makes the
 * first instance Current and Active, makes sure every required component exists, starts autosaving
 * and loads the local profile. doLoad reads cached strings by key, restores the level, time,
 * version and last save date, deserializes every component and then raises OnBeforeLoad, OnLoaded,
 * OnAfterLoaded and OnVersionChanged in that order. Save serializes components into the shared
 * static param dictionary and writes it to slot data_0. Separately, a list of building ids marked
 * as new is grown on level-up and shrunk as the UI shows them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Networking;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using Candlelight;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;

namespace Mimenia.SDK {
  
  /// <summary>
  /// Контейнер и обработчик информации об игроке
  /// Скрипт для хранения соединительного объекта
  /// Способен загружать данные в начале игры и сохранять их при выходе
  /// </summary>
  [ExecuteInEditMode]
  public class Player : MonoBehaviour {
    /// <summary>
    /// Seconds between saves in the Autosave loop, so 180 means a save every three minutes while
    /// Current is running and not paused.
    /// </summary>
    private const float AutosaveInterval = 180;
    /// <summary>
    /// Cache key for the local profile: doLoad uses it when no user id is given, and Save always
    /// writes under it.
    /// </summary>
    private const string Sole = "CityBuilderFile";

    /// <summary>
    /// Every handler gets the same ref flag, so any single handler that sets it to false blocks a
    /// non-forced Save.
    /// </summary>
    public delegate void CanSaveDelegate(ref bool _canSave);
    public static event CanSaveDelegate CanSave;
    public static event Action<Player, bool> OnBeforeLoad;
    /// <summary>
    /// Состояние игрока было загружено с сервера или из памяти. Перед тем как скрывать экран загрузки.
    /// </summary>
    public static event Action<Player, bool> OnLoaded;
    /// <summary>
    /// Состояние игрока было загружено с сервера или из памяти. По завершении.
    /// </summary>
    public static event Action<Player, bool> OnAfterLoaded;
    /// <summary>
    /// Raised after OnAfterLoaded, and only when the loaded data is older than the running version;
    /// the argument is the loaded version.
    /// </summary>
    public static event Action<Player, GameVersion> OnVersionChanged;

    public static event Action<Player> OnSaved;
    public static event Action<Player> OnLevelUp;
    public static event Action<Player> OnLevelUpAnimation;
    public static event Action<Player> OnActiveChanged;
    public static event Action NewBuildingListUpdate;

    /// <summary>
    /// Awake assigns this field directly, not through the setter, so the first instance becomes
    /// Active without raising OnActiveChanged.
    /// </summary>
    private static Player _active;
    /// <summary>
    /// Признак того, что игрок загружен из PlayerPrefs
    /// </summary>
    public static Player Current { get; private set; }
    /// <summary>
    /// Текущий используемый инстанс. Может быть записанным из памяти или факеном для просмотра.
    /// </summary>
    public static Player Active {
      get {
        return _active;
      }
      set {
        if(_active == value) {
          return;
        }
        _active = value;
        // The field is set before the event is raised, so handlers that read Active see the new
        // instance.
        OnActiveChanged.Execute(_active);
      }
    }
    /// <summary>
    /// Set by doLoad when at least one 05:00 day boundary has passed since the stored save time.
    /// </summary>
    [NonSerialized]
    public bool IsDateChanged;
    [NonSerialized]
    public bool IsDaily;

    /// <summary>
    /// Инстанс загружен. Может и не совпадать с Active.
    /// </summary>
    public bool Loaded { get; private set; }
    /// <summary>
    /// LastSave comes from the stored "last" key; LastSaveUpdated is set to now on load and after
    /// each successful Save, and IsDateChangedNow measures from it.
    /// </summary>
    public DateTime LastSave;
    public DateTime LastSaveUpdated;
    [NotNull]
    [HideInInspector]
    public Transform Transform;
    [HideInInspector]
    [NotNull]
    public EntitiesController Entities;
    [HideInInspector]
    [NotNull]
    public PlayerItems Items;
    [NotNull]
    [HideInInspector]
    public QuestManagerCitizen CitizenQuests;
    [HideInInspector]
    [NotNull]
    public AchievementManager Achievements;
    [NotNull]
    [HideInInspector]
    public Population Population;
    [HideInInspector]
    [NotNull]
    public ClickerSavedata Clickers;
    [NotNull]
    [HideInInspector]
    public CBQuestManager Quests;
    #region LEVEL
    /// <summary>
    /// doLoad writes this field directly instead of using the level setter, so loading never raises
    /// OnLevelUp.
    /// </summary>
    [HideInEditor]
    [SerializeField]
    private int _level = 1;
    /// <summary>
    /// Для дебага. Начальный уровень игрока
    /// </summary>
    [Tooltip("Для дебага. Начальный уровень игрока")]
    [HideInPlay]
    public int LevelDefault = 1;

    /// <summary>
    /// While this handle is non-null, OnCanSave blocks non-forced saves; OnLoad stops the coroutine
    /// and clears the handle.
    /// </summary>
    private static Coroutine saveTimeout;
    /// <summary>
    /// Ids of entities to show as new, serialized by Unity and filled by UpdateNewsList.
    /// </summary>
    [SerializeField, Id(typeof(EntityDatabase))]
    private List<int> NewBuildingList = new List<int>();

    public static GameVersion VersionCurrent {
      get {
        return GameVersion.Current;
      }
    }
    public GameVersion VersionLoaded { get; private set; }
    /// <summary>
    /// Saves with no "ver" key load as version 1.0, so for them this is true whenever the running
    /// version is newer than 1.0.
    /// </summary>
    public bool IsVersionChanged {
      get {
        return VersionCurrent > VersionLoaded;
      }
    }
    #endregion

    #region PlayerLevel
    public bool IsDateChangedNow {
      get {
        try {
          // Days roll over at 05:00: the last update is mapped to the latest 05:00 at or before
          // it. Example: an update at 03:00 on the 10th maps to 05:00 on the 9th, so at 06:00 on
          // the 10th the delta is about 1.04 days and the result is true.
          TimeSpan delta = DateTime.Now - new DateTime(LastSaveUpdated.Year, LastSaveUpdated.Month, LastSaveUpdated.Day, 5, 0, 0).AddDays(LastSaveUpdated.Hour >= 5 ? 0 : -1);
          float dalt = (float)delta.TotalDays;
          return dalt >= 1; // день
        } catch(Exception e) {
          Debug.LogError("IsDateChangedNow Error! " + e);
          return true;
        }
      }
    }

    public int level {
      get {
        return _level;
      }
      set {
        // Only a rise fires OnLevelUp; removing the handler before adding it keeps a single
        // subscription when several level-ups happen before the animation ends.
        if(value > _level) {
          _level = value;
          UIItemCountSlider.OnAnimationEnd -= WaitForLvlUp;
          UIItemCountSlider.OnAnimationEnd += WaitForLvlUp;
          OnLevelUp.Execute(this);
        } else {
          _level = value;
        }
      }
    }


    /// <summary>
    /// Runs on PlayerExperience.LevelUpEvent, which Awake subscribes only for Current. Adds ids
    /// with increased capacity and newly available entities for the current level, skipping any
    /// already in the list, then notifies listeners.
    /// </summary>
    private void UpdateNewsList() {
      EntityDatabase.NewsReport report = EntityDatabase.GetNews(level);

      foreach(var i in report.IncreasedCapacity) {
        if(!NewBuildingList.Contains(i.Entity.id)) {
          NewBuildingList.Add(i.Entity.id);
        }
      }
      foreach(var i in report.NewEntities) {
        if(!NewBuildingList.Contains(i.id)) {
          NewBuildingList.Add(i.id);
        }
      }
      if(NewBuildingListUpdate != null) {
        NewBuildingListUpdate();
      }
    }

    /// <summary>
    /// Removes every listed id, then notifies listeners so badges can refresh.
    /// </summary>
    public void RemoveFromNews(List<int> shown) {
      NewBuildingList.RemoveAll(i => shown.Contains(i));
      if(NewBuildingListUpdate != null) {
        NewBuildingListUpdate();
      }
    }

    /// <summary>
    /// A duplicate id in tabContent is counted once per occurrence.
    /// </summary>
    public int NewsInList(List<int> tabContent) {
      int count = 0;
      foreach(var news in tabContent) {
        if(NewBuildingList.Contains(news)) { count += 1; }
      }
      return count;
    }

    public bool IsNewBuilding(int id) {
      return NewBuildingList.Contains(id);
    }
    #endregion

    /// <summary>
    /// Without a user id from a server load, the device identifier is used.
    /// </summary>
    public string UserId {
      get {
        return userID == null ? SystemInfo.deviceUniqueIdentifier : userID;
      }
    }


    /// <summary>
    /// The PlayerStored subtypes minus those assignable to PlayerStoredOptional; CheckComponents
    /// adds every one of them to each player.
    /// </summary>
    private static readonly List<Type> SerializersForced;

    private static readonly List<Type> Serializers;
    /// <summary>
    /// Static and shared by all instances: doLoad fills it only for Current, Save updates it and
    /// writes all of it, and ToByte zips it.
    /// </summary>
    private static Dictionary<string, string> param;
    private readonly List<PlayerStored> Components = new List<PlayerStored>();
    private readonly Dictionary<string, Transform> folders = new Dictionary<string, Transform>();

    /// <summary>
    /// Runs once per type and hooks OnCanSave and OnLoad into the static events, so each Save
    /// checks saveTimeout and each load clears it.
    /// </summary>
    static Player() {
      param = new Dictionary<string, string>();
      Serializers = ScriptInfo.Get(typeof(PlayerStored)).Subtypes;
      SerializersForced = new List<Type>(Serializers);
      // Walks backwards so RemoveAt does not skip the entry that shifts into the removed slot.
      for(int i = SerializersForced.Count - 1; i >= 0; i--) {
        if(typeof(PlayerStoredOptional).IsAssignableFrom(SerializersForced[i])) {
          SerializersForced.RemoveAt(i);
        }
      }
      CanSave += OnCanSave;
      OnLoaded += OnLoad;
    }

    public bool IsCurrent() {
      return ReferenceEquals(this, Current);
    }

    private static void OnLoad(Player _player, bool _b) {
      if(saveTimeout != null) {
        Current.StopCoroutine(saveTimeout);
        saveTimeout = null;
      }
    }

    private static void OnSave(Player _player) {
      saveTimeout = Current.CallTimeout(() => saveTimeout = null, 0.1f);
    }

    private static void OnCanSave(ref bool _canSave) {
      _canSave &= saveTimeout == null;
    }

    /// <summary>
    /// Handler for the end of a slider animation; it fires OnLevelUpAnimation and unsubscribes only
    /// for the experience item, and ignores other items.
    /// </summary>
    void WaitForLvlUp(Item _item) {
      if(_item.id == Current.Items.Experience.id) {
        OnLevelUpAnimation.Execute(this);
        UIItemCountSlider.OnAnimationEnd -= WaitForLvlUp;
      }
    }

    /// <summary>
    /// Drops components whose type is no longer a known PlayerStored subtype (the index steps back
    /// because removal shifts the list), then makes sure every non-optional subtype is present.
    /// </summary>
    private void CheckComponents() {
      for(int i = 0; i < Components.Count; i++) {
        var type = Components[i].GetType();
        if(!Serializers.Contains(type)) {
          RemoveComponent(type);
          --i;
          continue;
        }
      }

      foreach(var type in SerializersForced) {
        AddComponent(type);
      }
    }

    /// <summary>
    /// Возвращает компонент
    /// </summary>
    public T GetComponent<T>() {
      // Returns the first component that is a T, converted by the Cast helper with default(T) as
      // fallback.
      return Components
          .Find(_t => _t is T)
          .Cast(default(T));
    }

    /// <summary>
    /// Возвращает компонент
    /// </summary>
    public PlayerStored GetComponent(Type _type) {
      // Matches the exact type only, so a subclass is not returned; gives null if the type is
      // absent.
      return Components
          .Find(_t => _t.GetType() == _type);
    }

    /// <summary>
    /// Добавляет компонент, если его еще нет и возвращает
    /// </summary>
    private TComponent AddComponent<TComponent>() where TComponent : PlayerStored {
      return (TComponent)AddComponent(typeof(TComponent));
    }

    /// <summary>
    /// Добавляет компонент, если его еще нет и возвращает
    /// </summary>
    private PlayerStored AddComponent(Type _type) {
      // A null or abstract type cannot be added as a component, so null is returned.
      if(_type == null || _type.IsAbstract) {
        return null;
      }
      // The folder is named from the type's static NameFull field; if the folder already has this
      // component, it is reused instead of being added again.
      var name = _type.GetStaticFieldValue<string>("NameFull");
      var folder = GetFolder(name);
      var component = (PlayerStored)(folder.gameObject.GetComponent(_type) ?? folder.gameObject.AddComponent(_type));
      if(component == null) {
        return null;
      }
      // The back-reference is set on every call, including for reused components.
      component.Player = this;
      if(!Components.Contains(component)) {
        Components.Add(component);
      }
      return component;
    }

    /// <summary>
    /// Removes the component from the list and destroys the child object named after the type's
    /// Name.
    /// </summary>
    private void RemoveComponent(Type _type) {
      var component = GetComponent(_type);
      Components.Remove(component);
      RemoveFolder(_type.Name);
    }

    /// <summary>
    /// Clones Current's PlayerPrefab when both exist, otherwise builds a bare object, and places it
    /// under the same Group parent as the first player.
    /// </summary>
    public static Player Create() {
      Player player;
      if(Current == null || Current.PlayerPrefab == null) {
        player = new GameObject().AddComponent<Player>();
      } else {
        player = (Instantiate(Current.PlayerPrefab) as GameObject).GetComponent<Player>();
      }
      player.Transform.SetParent(Group);
      return player;
    }

    /// <summary>
    /// The first instance to wake becomes Current and Active, and its parent becomes Group.
    /// OnValidate runs before Load so the components exist when doLoad walks them; only Current
    /// autosaves, loads local data and tracks news on level-up.
    /// </summary>
    private void Awake() {
      if(Current == null) {
        Current = this;
      }
      if(_active == null) {
        _active = this;
      }
      Transform = gameObject.transform;
      if(Group == null) {
        Group = Transform.parent;
      }
      OnValidate();
      DontDestroyOnLoad(this);
      gameObject.transform.SetParent(Group, false);
      if(IsCurrent()) {
        AutosaveBegin();
        Load(null);
        PlayerExperience.LevelUpEvent += UpdateNewsList;
      }
    }

    /// <summary>
    /// With ExecuteInEditMode Unity also calls this in the editor, so components and the typed
    /// references are kept in place outside play mode too.
    /// </summary>
    private void OnValidate() {
      Transform = gameObject.transform;
      CheckComponents();
      Entities = AddComponent<EntitiesController>();
      Items = AddComponent<PlayerItems>();
      Achievements = AddComponent<AchievementManager>();
      Clickers = AddComponent<ClickerSavedata>();
      Quests = AddComponent<CBQuestManager>();
      Population = AddComponent<Population>();
      CitizenQuests = AddComponent<QuestManagerCitizen>();
      AddComponent<QuestManagerBoard>();
      AddComponent<QuestManagerBoat>();
    }

    /// <summary>
    /// Each component's activation or deactivation hook runs before its enabled flag is changed.
    /// </summary>
    public void SetEnabled(bool _isEnabled) {
      foreach(var component in Components) {
        if(_isEnabled) {
          component.OnActivated();
        } else {
          component.OnDeactivated();
        }
        component.enabled = _isEnabled;
      }
    }

    #region FOLDER
    /// <summary>
    /// Looks in the cache first, then for an existing child with that name, and only then creates a
    /// new object; it is parented under this player without keeping its world position.
    /// </summary>
    public Transform GetFolder(string _name) {
      Transform folder;
      if(!folders.TryGetValue(_name, out folder)) {
        folder = Transform.Find(_name);
        if(folder == null) {
          folder = new GameObject(_name).transform;
        }
        folder.SetParent(Transform, false);
        folders.Add(_name, folder);
      }
      return folder;
    }

    /// <summary>
    /// GetFolder creates the folder if it is missing, so an unknown name is created and then
    /// destroyed at once.
    /// </summary>
    private void RemoveFolder(string _name) {
      var folder = GetFolder(_name);
      DestroyImmediate(folder.gameObject);
      folders.Remove(_name);
    }
    #endregion

    private void OnApplicationQuit() {
      Save();
    }

    /// <summary>
    /// Saves both on pause and on resume; starting and stopping autosave applies only to Current.
    /// </summary>
    void OnApplicationPause(bool _isPaused) {
      Save();
      if(!IsCurrent()) {
        return;
      }
      if(_isPaused) {
        AutosaveStop();
      } else {
        AutosaveBegin();
      }
    }

    private string userID;
    private static Transform Group;

    public GameObject PlayerPrefab;

    #region Autosave
    private void AutosaveBegin() {
      if(!IsCurrent()) {
        return;
      }
      // Stopping first keeps at most one Autosave loop running.
      StopCoroutine("Autosave");
      StartCoroutine("Autosave");
    }

    private void AutosaveStop() {
      if(!IsCurrent()) {
        return;
      }
      StopCoroutine("Autosave");
    }

    private IEnumerator Autosave() {
      while(true) {
        yield return new WaitForSeconds(AutosaveInterval);
        Save();
      }
    }
    #endregion

    #region Load
    public Coroutine Load(string _userID = null) {
      return StartCoroutine(doLoad(_userID));
    }

    /// <summary>
    /// Packs the shared param dictionary with zipLoader under the given id.
    /// </summary>
    public byte[] ToByte(string pID) {
      zipLoader loaderC = new zipLoader();
      return loaderC.getZip(pID, param);
    }

    /// <summary>
    /// Loads either a server profile (_userID set) or the local slots, then applies every cached
    /// key to this instance.
    /// </summary>
    IEnumerator doLoad(string _userID = null, bool _loadDefaultOnError = false) {
      userID = _userID;
      var sole = _userID ?? Sole;
      // first is true only for the initial local load of this instance, and it gates the slot
      // rotation at the end.
      var first = !Loaded && _userID == null;
      Loaded = false;
      VersionLoaded = VersionCurrent;
      bool anyKey = false;
      // On a server load with no uid returned and _loadDefaultOnError false, the coroutine ends
      // with Loaded false and Active unchanged.
      if(_userID != null) {
        yield return StartCoroutine(ServerDataTransfer.getDataFromServer(_userID));
        anyKey = !string.IsNullOrEmpty(ServerDataTransfer.lastUID);
        if(!anyKey && !_loadDefaultOnError) {
          yield break;
        }
      }
      Active = this;
      OnBeforeLoad.Execute(this, first);

      // Waits one frame after OnBeforeLoad before any data is applied.
      yield return null;
      if(_userID == null) {
        // Tries data_0 to data_2 in order and stops at the first that loads, so an older slot is
        // used only if newer ones fail.
        for(int i = 0; i < SavesCount; ++i) {
          if(PlayerPrefs.HasKey("data_" + i)) {
            anyKey = true;
            break;
          }
        }
        if(anyKey) {
          for(int i = 0; i < SavesCount; ++i) {
            bool loaded;
            try {
              loaded = ServerDataTransfer.getDataFromPref(Sole, "data_" + i);
            } catch(Exception e) {
              loaded = false;
              Debug.LogError("Err " + e.Message);
            }

            if(loaded) { break; }
            Debug.LogError("Failed to load Profile #" + i);
          }
        }
      }
      string value;

      #region level
      value = ServerDataTransfer.getCachedString(sole, "lvl");
      // A missing level falls back to LevelDefault; int.Parse throws on a non-numeric value.
      _level = !string.IsNullOrEmpty(value) ? int.Parse(value) : LevelDefault;

      value = ServerDataTransfer.getCachedString(sole, "time");//Clocks.totalTimeInGame

      if(!string.IsNullOrEmpty(value)) {
        Clocks.totalTimeInGame = long.Parse(value);
      }
      value = ServerDataTransfer.getCachedString(sole, "ver");

      if(!string.IsNullOrEmpty(value)) {
        VersionLoaded = new GameVersion(value);
      } else {
        // Saved data without "ver" counts as 1.0, while a brand-new profile takes the current
        // version and reports no change.
        VersionLoaded = anyKey ? new GameVersion(1, 0) : VersionCurrent;
      }
      #endregion
      value = ServerDataTransfer.getCachedString(sole, "last");
      LastSaveUpdated = DateTime.Now;
      if(!string.IsNullOrEmpty(value)) {
        LastSave = DateTime.FromBinary(value.Cast(DateTime.Now.ToBinary()));

        float dalt=0;
        try {
          // Uses the same 05:00 rule as IsDateChangedNow. Example: a save at 23:00 on the 1st maps
          // to 05:00 on the 1st; loading at 06:00 on the 3rd gives about 2.04 days, so
          // IsDateChanged is true and IsDaily is false.
          TimeSpan delta = LastSaveUpdated - new DateTime(LastSave.Year, LastSave.Month, LastSave.Day, 5, 0, 0).AddDays(LastSave.Hour >= 5 ? 0 : -1);
          dalt = (float)delta.TotalDays;
        } catch(Exception e) {
          Debug.LogError("Date Parse Error! "+e);
          // A failure counts as 1.1 days, so the date is treated as changed and the day as
          // consecutive.
          dalt = 1.1f;//более суток
        }
        IsDateChanged = dalt >= 1f;// день
        IsDaily = dalt < 2;
        // A negative delta means the device clock is earlier than the stored save time; it is only
        // logged.
        if(dalt < 0) {
          if (SocialManager.player == null)
          {
            Debug.LogError("Clock is going backward. Probably a cheater: " + UserId);
          }
          else
          {
            Debug.LogError("Clock is going backward. Probably a cheater: " + SocialManager.player.name + ", " + SocialManager.player.email);
          }

        }
      } else {
        LastSave = DateTime.Now;
        IsDateChanged = true;
        IsDaily = false;
      }

      // Every component gets BeforeDeserialize before any of them receives data.
      foreach(var component in Components) {
        component.BeforeDeserialize();
      }
      foreach(var component in Components) {
        JsonObject jRoot = null;
        var key = component.GetNameShort();
        value = ServerDataTransfer.getCachedString(sole, key);
        // A missing or empty key passes null to Deserialize, and the component sets its own
        // defaults.
        if(!string.IsNullOrEmpty(value)) {
          jRoot = (JsonObject)Json.decode(value);
        }
        component.Deserialize(jRoot);
        // Only Current writes into the shared param, so loading a player just for viewing does not
        // change what Save writes.
        if(IsCurrent()) {
          param[key] = value;
        }
      }
      // Loaded becomes true only after all components are deserialized; Save refuses to run before
      // that.
      yield return null;
      Loaded = true;
      OnLoaded.Execute(this, first);
      yield return null;
      OnAfterLoaded.Execute(this, first);
      if(IsVersionChanged) {
        OnVersionChanged.Execute(this, VersionLoaded);
      }

      yield return null;
      // Backup rotation: data_1 moves to data_2, then data_0 moves to data_1. Going downward moves
      // each value before it is overwritten, and the next Save refreshes data_0.
      if(first) {
        for(int i = SavesCount - 2; i >= 0; i--) {
          if(PlayerPrefs.HasKey("data_" + i)) {
            PlayerPrefs.SetString("data_" + (i + 1), PlayerPrefs.GetString("data_" + i));
          }
        }
        PlayerPrefs.Save();
        if(SocialManager.player != null && !String.IsNullOrEmpty(SocialManager.player.id))
        {
          // A copy of param is sent, so Saves during the upload do not change the data in flight.
          StartCoroutine(ServerDataTransfer.SaveDataOnServer(ServerDataTransfer.UIDatServer, new Dictionary<string, string>(param),new MessageArgs().Add(StoreParamName.KeyNotServer, ServerDataTransfer.UIDatServer)));
        }
      }
    }
    #endregion

    #region Save
    /// <summary>
    /// Only Current can save, and only once loaded; a non-forced save can be vetoed through
    /// CanSave.
    /// </summary>
    public void Save(bool _forced = false, bool _toServer=false) {
      if(!IsCurrent()) {
        return;
      }
      if(!Loaded) {
        Debug.LogError("Can't save - not loaded yet.");
        return;
      }
      if(!_forced && CanSave != null) {
        var canSave = true;
        CanSave(ref canSave);
        if(!canSave) {
          Debug.LogWarning("Saving was blocked. Not really an error.");
          return;
        }
      }
      // Each component is serialized on its own; a skip or a failure leaves that key's earlier
      // string in param.
      foreach(var component in Components) {
        if(!component.CanSave()) {
          continue;
        }
        try {
          var data = component.Serialize();
          // A component that returns null data is stored as an empty string.
          var serialized = data != null ? Json.encode(data) : string.Empty;
          if(serialized == null) {
            Debug.LogError("Json Serialization error for component " + component.GetNameFull());
            continue;
          }
          param[component.GetNameShort()] = serialized;

        } catch(Exception e) {
          Debug.LogError("Attention! Serialization error in " + component.GetNameFull() + " " + e.Message);
          continue;
        }
      }
      // If the entities ("en") or items ("it") string is shorter than two characters, for example
      // empty, nothing is written to data_0 and OnSaved is not raised.
      if(!param.ContainsKey("en") || param["en"].Length < 2) { Debug.LogError("Warning! Empty Entities!"); return; }
      if(!param.ContainsKey("it") || param["it"].Length < 2) { Debug.LogError("Warning! Empty Items!"); return; }

      // These metadata keys are the ones doLoad reads back: lvl, time, last and ver.
      param["lvl"] = level.ToString();
      param["time"] = Clocks.totalTimeInGame.ToString();
      param["last"] = DateTime.Now.ToBinary().ToString();
      param["ver"] = CurrentBundle.version;
      // Always writes the newest slot; older copies live only in the slots made by the rotation at
      // load.
      ServerDataTransfer.SaveDataOnPref(Sole, param, "data_0");

      PlayerPrefs.Save();
      LastSaveUpdated = DateTime.Now;
      OnSaved.Execute(this);
    }
    #endregion

    /// <summary>
    /// Blanks every slot instead of deleting it, so HasKey stays true and doLoad still tries to
    /// load from them.
    /// </summary>
    public void Delete() {
      for(int i = SavesCount - 1; i >= 0; --i) {
        PlayerPrefs.SetString("data_" + i, String.Empty);
      }
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, not only the save slots.
    /// </summary>
    public void DeleteFull() {
      PlayerPrefs.DeleteAll();
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the top-level lvl key and the component keys, not the data_ slots that Save writes.
    /// </summary>
    public void Print() {
      Debug.Log("Level:" + (PlayerPrefs.HasKey("lvl") ? PlayerPrefs.GetInt("lvl") : LevelDefault));
      foreach(var component in Components) {
        if(PlayerPrefs.HasKey(component.GetNameShort()))
          Debug.Log(component.GetNameShort() + " : " + PlayerPrefs.GetString(component.GetNameShort(), "null"));
      }
    }

    /// <summary>
    /// Number of rotating slots, data_0 to data_2.
    /// </summary>
    public const int SavesCount = 3;
  }
}
