/*
 * Shows progress by setting a fill rectangle's horizontal scale to the stored value.
 */
using UnityEngine;

namespace Mimenia.SDK.GUI
{
    public class ProgressSlider : MonoBehaviour
    {
        public RectTransform fillRect;
        public float maxWidth = 100;

        private float width;
        public float value
        {
            get { return width; }
            set
            {
                // Clamps to 0..1, so 1.4 becomes 1 and -0.2 becomes 0; the other axes keep their
                // scale.
                width = value <= 0 ? 0 : value > 1 ? 1 : value;
                fillRect.localScale = new Vector3(width, fillRect.transform.localScale.y, fillRect.transform.localScale.z);
            }
        }
    }
}
