/*
 * Shows a loading picture and rescales it so the texture keeps its own aspect ratio inside its
 * rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    public class Preloader : MonoBehaviour
    {
        public RawImage image;
        public void Show()
        {
            this.gameObject.SetActive(true);
            if (image != null && image.texture != null)
            {
                float ratio = (float)image.texture.width / (float)image.texture.height;
                float width = image.rectTransform.rect.size.x / ratio;
                float ratioDif = width / image.rectTransform.rect.size.y;
                // For a 200×100 texture in a 400×100 rect, ratio is 2, width is 200 and ratioDif
                // is 2, so the height is doubled to restore 2:1; a ratioDif below 1 widens the
                // image instead.
                image.transform.localScale = (ratioDif >= 1) ? new Vector3(1, ratioDif, 1) : new Vector3(1 / ratioDif, 1, 1);
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
