using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

public class DropContainer : MonoBehaviour {
    public static DropContainer Instance;
    private RectTransform r;
    private Camera c;
    private float time;
    private System.Action<Player, bool> onAfterLoaded, onBeforeLoad;

    private void OnItemUpdate(int id, int count, GameObject _object, DisplayType _type, bool _isFirst) {
        if (count < 0) {
            Use(id, count, null);
            return;
        }

        if ((GameCamera.GetRestrictions() & GameCamera.Restriction.TapOnly) > 0 || Payment.DidPaid) {
            Drop(id, count);
        } else {
            var data = ItemDatabase.instance[id];
            if (data.Category == ItemCategory.Tool) {
                _type = DisplayType.Popup;
            }

            switch (_type) {
                case DisplayType.Normal:
                    Drop(id, count);
                    break;
                case DisplayType.Popup:
                    ItemDropInterface.instance.Show(id, count, true);
                    break;
            }
        }
    }

    private void Drop(int id, int count, GameObject _object = null) {
        Vector3 vector3;
        if (_object != null) {
            vector3 = RectTransformUtility.WorldToScreenPoint(c, _object.transform.position);
        } else {
            vector3 = Input.mousePosition;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(r, vector3, c, out vector3);
        var count2 = Player.Current.Items.ItemCount(id);
        vector3.x += id == Player.Current.Items.Coins.id ? -1 : id == Player.Current.Items.Experience.id ? 1 : 0;
        HUD.instance.SetupResourceParticles(id, vector3, count, count2);
    }

    public void Use(int id, int count, GameObject _object) {
        Vector3 vector;
        if (_object != null) {
            vector = RectTransformUtility.WorldToScreenPoint(c, _object.transform.position);
        } else {
            vector = Input.mousePosition;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(r, vector, c, out vector);
        HUD.instance.SetupResourceParticles(id, vector, -count);
    }

    public void Awake() {
        Player.OnAfterLoaded += onAfterLoaded = delegate {
            Init();
        };
        Player.OnBeforeLoad += onBeforeLoad = delegate {
            Population.OnValuesUP -= Population_OnValuesUP;
            Population.OnLimitUP -= PopulationOnOnLimitUp;
            Population.OnValuesDown -= PopulationOnOnValuesDown;
        };
        r = GetComponent<RectTransform>();
        c = transform.parent.GetComponentInChildren<Camera>();
        Player.Current.Items.ItemUpdatedEventEnd += OnItemUpdate;
        Player.OnActiveChanged += PlayerOnOnActiveChanged;
        Instance = this;
    }

    private void OnDestroy() {
        Player.OnAfterLoaded -= onAfterLoaded;
        Player.OnBeforeLoad -= onBeforeLoad;
        Player.Current.Items.ItemUpdatedEventEnd -= OnItemUpdate;
        Player.OnActiveChanged -= PlayerOnOnActiveChanged;
        Population.OnValuesUP -= Population_OnValuesUP;
        Population.OnLimitUP -= PopulationOnOnLimitUp;
        Population.OnValuesDown -= PopulationOnOnValuesDown;
    }

    private void PlayerOnOnActiveChanged(Player player) {
        time = Time.time;
    }

    private bool Check() {
        return Time.time - time < 2f;
    }

    private void Init() {
        Population.OnValuesUP += Population_OnValuesUP;
        Population.OnLimitUP += PopulationOnOnLimitUp;
        Population.OnValuesDown += PopulationOnOnValuesDown;
    }

    private void PopulationOnOnValuesDown(int i) {
        if (!Player.Active.IsCurrent() || Check()) {
            return;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(r, Input.mousePosition, c, out var vector);
        HUD.instance.SetupResourceParticles(vector, i);
    }

    private void PopulationOnOnLimitUp(int i) {
        if (!Player.Active.IsCurrent() || Check()) {
            return;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(r, Input.mousePosition, c, out var vector);
        HUD.instance.SetupPeopleResourceParticles(vector);
    }

    private void Population_OnValuesUP(int count) {
        if (!Player.Active.IsCurrent() || Check()) {
            return;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(r, Input.mousePosition, c, out var vector);
        HUD.instance.SetupPeopleResourceParticles(vector, count);
    }
}
