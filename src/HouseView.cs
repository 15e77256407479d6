/*
 * Puts an entity's icon on a sprite renderer and mirrors it horizontally on request.
 */
using UnityEngine;
using Mimenia.SDK.Entities;

public class HouseView : MonoBehaviour, IEntityView
{
	#region Variables
	
	[SerializeField]
	private SpriteRenderer TargetImage;
	#endregion
	
	#region Public methods
	
	public void SetImage(Sprite _sprite)
	{
		if (TargetImage != null)
		{
			TargetImage.sprite = _sprite;
		}
	}

	public void SetFlip(bool _isFlipped)
	{
		if (TargetImage != null)
		{
			TargetImage.transform.localScale = _isFlipped ? new Vector3(-1, 1, 1) : Vector3.one;
		}
	}

	public void Init(EntityBase _base, EntityData _data)
	{
		// Builder entities show the icon of the entity being built instead of their own data icon.
		if (!(_base is EntityBuilder)) SetImage(_data.icon);
        else SetImage(((EntityBuilder)_base).Entity.icon);
	}

	#endregion
}
