/*
 * Fence entity view that switches the first child SpriteRenderer between a door sprite and a fence
 * sprite when the matching sprite is assigned.
 */
using UnityEngine;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.Fences
{
    public class FenceView : MonoBehaviour, IEntityView
    {
        [SerializeField]
        private Sprite Door;
        [SerializeField]
        private Sprite Fence;

        /// <summary>
        /// Required by IEntityView; nothing needs setting up.
        /// </summary>
        public void Init(EntityBase _base, EntityData _data)
        {
        }

        /// <summary>
        /// Returns false and leaves the sprite unchanged when no door sprite is assigned.
        /// </summary>
        public bool SetDoor()
        {
            if (Door != null)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = Door;
                return true;
            }

            return false;
        }

        public void SetFence()
        {
            if (Fence != null)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = Fence;
            }
        }

    }
}
