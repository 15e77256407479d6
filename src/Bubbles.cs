using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Bubbles above map objects. Each object gets a child node for them; the bubbles shown together
/// form a BubbleGroup under that node, kept by key, so showing a key again replaces its group and
/// hiding a key removes it. The B* methods make single bubbles to show.
/// </summary>
public static class Bubbles
{
	private const string NodeName = "BubbleNode";
	private const string GroupName = "Bubbles ";
	private const string HiddenName = "Bubbles hidden";
	private const float NodeHeight = 2f;
	private const float Spacing = 1f;

	public static Transform GetBubbleNode(Transform _owner)
	{
		if (_owner == null)
			return null;
		var node = _owner.Find(NodeName);
		if (node == null)
		{
			node = new GameObject(NodeName).transform;
			node.SetParent(_owner, false);
			node.localPosition = Vector3.up * NodeHeight;
		}
		return node;
	}

	public static BubbleGroup ShowCustom(Transform _node, Bubble[] _bubbles)
	{
		return ShowCustom(_node, string.Empty, _bubbles);
	}

	/// <summary>
	/// Puts the bubbles side by side in a new group under the node, replacing the key's group.
	/// </summary>
	public static BubbleGroup ShowCustom(Transform _node, string _key, params Bubble[] _bubbles)
	{
		if (_node == null)
			return null;
		Hide(_node, _key, 0f);
		var go = new GameObject(GroupName + _key);
		go.transform.SetParent(_node, false);
		go.AddComponent<Billboard>();
		var group = go.AddComponent<BubbleGroup>();
		group.bubbles = _bubbles;
		for (int i = 0; i < _bubbles.Length; i++)
		{
			if (_bubbles[i] == null)
				continue;
			var trans = _bubbles[i].transform;
			trans.SetParent(go.transform, false);
			trans.localPosition = new Vector3((i - (_bubbles.Length - 1) * 0.5f) * Spacing, 0f, 0f);
			_bubbles[i].gameObject.SetActive(true);
		}
		return group;
	}

	public static void ShowIcon(Transform _node, Sprite _icon, float _time, Action _onClick)
	{
		var group = ShowCustom(_node, string.Empty, BCustom(_icon, _onClick));
		if (_time > 0f)
			Hide(group, _time);
	}

	/// <summary>
	/// Hides the key's group under the node, or under the bubble node of the object given instead.
	/// </summary>
	public static void Hide(Transform _node, string _key = "", float _delay = 0f)
	{
		if (_node == null)
			return;
		var group = _node.Find(GroupName + _key) ?? _node.Find(NodeName + "/" + GroupName + _key);
		if (group != null)
			Hide(group.GetComponent<BubbleGroup>(), _delay);
	}

	/// <summary>
	/// The group leaves its key at once and is destroyed after the delay.
	/// </summary>
	public static void Hide(BubbleGroup _group, float _delay = 0f)
	{
		if (_group == null)
			return;
		_group.name = HiddenName;
		if (_delay <= 0f)
			_group.gameObject.SetActive(false);
		Object.Destroy(_group.gameObject, _delay);
	}

	public static void HideAll(Transform _node)
	{
		if (_node == null)
			return;
		foreach (var group in _node.GetComponentsInChildren<BubbleGroup>(true))
			Hide(group, 0f);
	}

	public static IconBubble BCustom(Sprite _icon, Action _onClick)
	{
		var bubble = new GameObject("IconBubble").AddComponent<IconBubble>();
		bubble.Set(_icon, _onClick);
		return bubble;
	}

	public static IconBubble BIcon(Sprite _icon)
	{
		return BCustom(_icon, null);
	}

	/// <summary>
	/// An icon with the count written under it.
	/// </summary>
	public static IconBubble BItem(int _count, Sprite _icon)
	{
		var bubble = BIcon(_icon);
		var label = new GameObject("Count").AddComponent<TextMesh>();
		label.transform.SetParent(bubble.transform, false);
		label.transform.localPosition = Vector3.down * 0.5f;
		label.text = _count.ToString();
		return bubble;
	}

	public static IconBubble BZzz()
	{
		return BIcon(Icons.zzz.GetSprite());
	}

	public static IconBubble BCoin()
	{
		return BIcon(Icons.coinIcon.GetSprite());
	}

	public static IconBubble BGood()
	{
		return BIcon(Icons.goodsIcon.GetSprite());
	}

	public static IconBubble BSmile()
	{
		return BIcon(Icons.smile.GetSprite());
	}

	public static Bubble BPrefab(GameObject _prefab)
	{
		return Object.Instantiate(_prefab).GetComponent<Bubble>();
	}
}
