/*
 * Turns the current player's item and population changes into resource-particle animations on the
 * HUD, placed within this UI's rectangle. Awake subscribes to item updates and active-player
 * changes and registers load hooks. Population handlers are attached by Init only after a player
 * load completes, and are detached before the next load and on destroy. Item gains either fly
 * straight to the HUD as particles or open the drop popup. Losses and population events spawn
 * particles at the mouse or at a given object's position, and population effects are ignored for
 * two seconds after the active player changes.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

public class DropContainer : MonoBehaviour {
    public static DropContainer Instance;
    private RectTransform rect;
    private Camera uiCamera;
    private float activeChangedTime;
    /// <summary>
    /// Kept so OnDestroy can unsubscribe the same anonymous delegates that Awake attached.
    /// </summary>
    private System.Action<Player, bool> onAfterLoaded, onBeforeLoad;

    /// <summary>
    /// A negative count is treated as spending and goes to Use. Other counts fly straight as drops
    /// when the camera is tap-only or Payment.DidPaid is set. Otherwise the display type decides,
    /// with tool items always forced to the popup, and any type other than Normal or Popup does
    /// nothing.
    /// </summary>
    private void OnItemUpdate(int id, int count, GameObject _object, DisplayType _type, bool _isFirst) {
        if (count < 0) {
            Use(id, count, null);
            return;
        }

        // This is a bitwise test: a set TapOnly bit in the restriction mask makes the result
        // positive.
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

    /// <summary>
    /// Converts the source point into a world point on this container's rectangle and passes the
    /// player's current count on, so the HUD can tween its indicator to it. The source is the
    /// object's screen position, or the mouse when no object is given.
    /// </summary>
    private void Drop(int id, int count, GameObject _object = null) {
        Vector3 position;
        if (_object != null) {
            position = RectTransformUtility.WorldToScreenPoint(uiCamera, _object.transform.position);
        } else {
            position = Input.mousePosition;
        }

        // The out argument reuses position: it goes in as a screen point and comes back as a world
        // point on the plane of rect.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, position, uiCamera, out position);
        var currentCount = Player.Current.Items.ItemCount(id);
        // For example, a drop at x = 3 starts at x = 2 for coins, at x = 4 for experience, and
        // stays at 3 for any other item.
        position.x += id == Player.Current.Items.Coins.id ? -1 : id == Player.Current.Items.Experience.id ? 1 : 0;
        HUD.instance.SetupResourceParticles(id, position, count, currentCount);
    }

    /// <summary>
    /// OnItemUpdate calls this with a negative count, so negating it gives a positive removed
    /// amount; for example, -5 becomes 5.
    /// </summary>
    public void Use(int id, int count, GameObject _object) {
        Vector3 position;
        if (_object != null) {
            position = RectTransformUtility.WorldToScreenPoint(uiCamera, _object.transform.position);
        } else {
            position = Input.mousePosition;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, position, uiCamera, out position);
        HUD.instance.SetupResourceParticles(id, position, -count);
    }

    public void Awake() {
        // Population handlers are added for each load through Init and removed in OnBeforeLoad, so
        // repeated loads do not stack duplicate subscriptions.
        Player.OnAfterLoaded += onAfterLoaded = delegate {
            Init();
        };
        Player.OnBeforeLoad += onBeforeLoad = delegate {
            Population.OnValuesUP -= Population_OnValuesUP;
            Population.OnLimitUP -= PopulationOnOnLimitUp;
            Population.OnValuesDown -= PopulationOnOnValuesDown;
        };
        rect = GetComponent<RectTransform>();
        // ScreenPointToWorldPointInRectangle uses this camera, which is looked up under this
        // object's parent.
        uiCamera = transform.parent.GetComponentInChildren<Camera>();
        // Player.Current must already be set when Awake runs.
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
        activeChangedTime = Time.time;
    }

    /// <summary>
    /// This is true for two seconds after the last active-player switch. For example, after a
    /// switch at t = 10, events at t = 11.5 are ignored and events at t = 12 are handled.
    /// </summary>
    private bool ActiveChangedRecently() {
        return Time.time - activeChangedTime < 2f;
    }

    private void Init() {
        Population.OnValuesUP += Population_OnValuesUP;
        Population.OnLimitUP += PopulationOnOnLimitUp;
        Population.OnValuesDown += PopulationOnOnValuesDown;
    }

    /// <summary>
    /// Like the other population handlers, this acts only when the active player is the current one
    /// and no switch has just happened, and it spawns particles from the mouse position.
    /// </summary>
    private void PopulationOnOnValuesDown(int i) {
        if (!Player.Active.IsCurrent() || ActiveChangedRecently()) {
            return;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, Input.mousePosition, uiCamera, out var position);
        HUD.instance.SetupResourceParticles(position, i);
    }

    private void PopulationOnOnLimitUp(int i) {
        if (!Player.Active.IsCurrent() || ActiveChangedRecently()) {
            return;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, Input.mousePosition, uiCamera, out var position);
        HUD.instance.SetupPeopleResourceParticles(position);
    }

    private void Population_OnValuesUP(int count) {
        if (!Player.Active.IsCurrent() || ActiveChangedRecently()) {
            return;
        }

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, Input.mousePosition, uiCamera, out var position);
        HUD.instance.SetupPeopleResourceParticles(position, count);
    }
}
