/*
 * Keeps one floating tutorial pointer (a hand or an arrow) for each owner object and decides which
 * pointers are displayed. Spawns maps owners to elements, and Visibility holds per-owner
 * visibility overrides, which default to visible. Shown groups elements by target transform so
 * that, for each target, only the first element that is both active and visible is enabled.
 * SetActive focuses one element and deactivates the rest, except that a focused hand is not
 * displaced by a non-hand element; the parameterless overload clears focus and reactivates
 * everything. HandBegin and ArrowShow always hide an owner's previous element first, so each owner
 * has at most one entry.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using UnityEngine;

/// <summary>
///     Generates hand cursor / arrow in UI with icon, params
///     icon will show at screenposition of parent. and follow it
///     you can add several UI items to execute list
///     this GUI item takes position of them
/// </summary>
public class FloatingGUI : MonoBehaviour {
    public static FloatingGUI instance; //to access this object in other scripts

    private static readonly Dictionary<object, FloatingElement> Spawns = new Dictionary<object, FloatingElement>();
    private static readonly Dictionary<object, bool> Visibility = new Dictionary<object, bool>();
    private static readonly Dictionary<Transform, Anchor> Shown = new Dictionary<Transform, Anchor>();
    /// <summary>
    /// This is the focused element. Null means nothing is focused and every element is marked
    /// active.
    /// </summary>
    private static FloatingElement active;

    private void OnDestroy() {
        instance = null;
    }

    public static void SetActive(object _owner) {
        FloatingElement floatingElement = Spawns.GetOrDefault(_owner, null);
        if (floatingElement != null) {
            SetActive(floatingElement);
        }
    }

    /// <summary>
    /// While a hand is focused, a new non-hand element is only marked inactive, and focus stays on
    /// the hand.
    /// </summary>
    private static void SetActive(FloatingElement _elem) {
        if (active == _elem) {
            return;
        }

        if (active is TutorialHand && !(_elem is TutorialHand)) {
            _elem.IsActive = false;
            foreach (Anchor anchor in Shown.Values) {
                anchor.Refresh();
            }

            return;
        }

        foreach (FloatingElement floatingElement in Spawns.Values) {
            floatingElement.IsActive = false;
        }

        _elem.IsActive = true;

        foreach (Anchor anchor in Shown.Values) {
            anchor.Refresh();
        }

        active = _elem;
    }

    public static void SetActive() {
        active = null;
        foreach (FloatingElement floatingElement in Spawns.Values) {
            floatingElement.IsActive = true;
        }

        foreach (Anchor anchor in Shown.Values) {
            anchor.Refresh();
        }
    }

    /// <summary>
    /// A null owner falls back to GameCamera.instance. The hand is taken from the "gui" pool and
    /// registered through Show. HandAppend then finds that element and calls its Add with the same
    /// target, easing and offset.
    /// </summary>
    public static void HandBegin(object _owner, Transform _target, Easing.EaseFunction _easer = null,
        Vector3 _offset = default(Vector3)) {
        if (_owner == null) {
            _owner = GameCamera.instance;
        }

        Hide(_owner);
        if (_target == null) {
            return;
        }

        FloatingElement floatingElement = PoolManager.Pools["gui"].Spawn("FT2Arrow").GetComponent<TutorialHand>();
        floatingElement.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        floatingElement.Show();
        floatingElement.Set(_target, _offset, _easer);
        Show(_owner, _target, floatingElement);
        HandAppend(_owner, _target, _easer, _offset);
    }

    /// <summary>
    /// Adds another target to the owner's existing hand, or starts a new hand if the owner has
    /// none. A null target with an existing hand does nothing.
    /// </summary>
    public static void HandAppend(object _owner, Transform _target, Easing.EaseFunction _easer = null,
        Vector3 _offset = default(Vector3)) {
        if (_owner == null) {
            _owner = GameCamera.instance;
        }

        FloatingElement floatingElement = Get(_owner);
        if (floatingElement != null) {
            if (_target != null) {
                floatingElement.Add(_target, _offset, _easer);
            }
        } else {
            HandBegin(_owner, _target, _easer, _offset);
        }
    }

    public static void ArrowShow(object _owner, Transform _target, Vector3 _offset = default(Vector3),
        float _rotation = 0f) {
        if (_owner == null) {
            _owner = GameCamera.instance;
        }

        Hide(_owner);
        if (_target == null) {
            return;
        }

        TutorialArrow arrow = PoolManager.Pools["gui"].Spawn("TutorialArrow").GetComponent<TutorialArrow>();
        arrow.Show();
        arrow.Set(_target, _offset, null);
        // The rotation is in degrees about Z and is applied after Set.
        arrow.transform.Rotate(0f, 0f, _rotation);
        Show(_owner, _target, arrow);
    }

    private static FloatingElement Get(object _owner) {
        return Spawns.GetOrDefault(_owner, null);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate owner, which is why both callers hide the owner first.
    /// </summary>
    private static void Show(object _owner, Transform _parent, FloatingElement _arrow) {
        Spawns.Add(_owner, _arrow);
        _arrow.IsVisible = IsVisible(_owner);
        if (_parent != null) {
            if (!Shown.TryGetValue(_parent, out var anchor)) {
                anchor = new Anchor();
                Shown.Add(_parent, anchor);
            }

            anchor.Add(_arrow);
        }

        SetActive(_arrow);
    }

    public static void Hide(object _owner) {
        var element = Get(_owner);
        // Uses a plain reference comparison rather than Unity's overloaded == operator.
        if (!ReferenceEquals(element, null)) {
            Hide(_owner, element.Target, element);
        }
    }

    /// <summary>
    /// Removing the focused element clears focus through SetActive(), which marks every remaining
    /// element active again.
    /// </summary>
    private static void Hide(object _owner, Transform _parent, FloatingElement _arrow) {
        Spawns.Remove(_owner);
        if (_parent != null && Shown.TryGetValue(_parent, out var anchor)) {
            anchor.Remove(_arrow);
            if (anchor.Count == 0) {
                Shown.Remove(_parent);
            }
        }

        _arrow.Hide();
        if (active == _arrow) {
            SetActive();
        }
    }

    /// <summary>
    /// The override is stored even when the owner has no element yet, so a later Show picks it up
    /// through IsVisible.
    /// </summary>
    public static void SetVisible(object _owner, bool _isVisible) {
        Visibility.Replace(_owner, _isVisible);
        var element = Spawns.GetOrDefault(_owner, null);
        if (!ReferenceEquals(element, null)) {
            element.IsVisible = _isVisible;
        }

        foreach (Anchor anchor in Shown.Values) {
            anchor.Refresh();
        }
    }

    /// <summary>
    /// After this call IsVisible falls back to true, but an existing element's IsVisible flag is
    /// left as it is.
    /// </summary>
    public static void ClearVisible(object _owner) {
        Visibility.Remove(_owner);
    }

    public static bool DoesExists(object _owner) {
        return Spawns.ContainsKey(_owner);
    }

    public static Transform GetTarget(object _owner) {
        var element = Spawns.GetOrDefault(_owner, null);
        return !ReferenceEquals(element, null) ? element.Target : null;
    }

    public static bool IsVisible(object _owner) {
        return Visibility.GetOrDefault(_owner, true);
    }

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// Holds the elements that share one target, in the order they were added, and that order
    /// decides which one is displayed.
    /// </summary>
    private class Anchor {
        private readonly List<FloatingElement> Items = new List<FloatingElement>();

        public void Add(FloatingElement _element) {
            Items.Add(_element);
            Refresh();
        }

        public void Remove(FloatingElement _element) {
            Items.Remove(_element);
            Refresh();
        }

        public int Count => Items.Count;

        /// <summary>
        /// Enables only the first element that is both active and visible and disables all the
        /// others. For example, with [hidden A, visible B, visible C], only B is enabled.
        /// </summary>
        public void Refresh() {
            if (Items.Count == 0) {
                return;
            }

            var isFirstShown = true;
            for (var i = 0; i < Items.Count; i++) {
                if (Items[i].IsActive && Items[i].IsVisible) {
                    Items[i].gameObject.SetActive(isFirstShown);
                    isFirstShown = false;
                } else {
                    Items[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
