/*
 * Swaps an Image between two sprites to show an on or off state; the settings window uses it for
 * its sound, music and social login toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteToggle : MonoBehaviour
{
    [SerializeField]
    private Sprite activeSprite;
    [SerializeField]
    private Sprite passiveSprite;
    [SerializeField]
    private Image image;

    private bool _isActive = true;

    public bool Active
    {
        get
        {
            return _isActive;
        }

        set
        {
            _isActive = value;
            image.sprite = value ? activeSprite : passiveSprite;
        }
    }
}
