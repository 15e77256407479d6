/*
 * Animates reward icons flying from a source object to a target, reusing icon objects from a pool.
 * The first instance becomes the static Instance and fills the pool with inactive icons.
 * DelayedDrop spreads a count over time at a fixed rate, taking an icon from the pool for each new
 * unit and starting DropAnimation on it. DropAnimation moves and spins the icon, returns it to the
 * pool by deactivating it, then fires the target's drop trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
    public class ResourceDropController : MonoBehaviour
    {
        const byte MAX_DROP_COUNT = 50; // maximum count of UI element in pool. After this value pool will be increased on demand
        const byte DROP_SPEED = 25; // count of dropping resources per sec

        const float POSITION_DISPERSION = 50; //+- px
        const float ROTATION_DISPERSION = 720; //+- degrees

        const float DROP_ANIMATION_DURATION = 1.5f; //1.5 sec

        public DropResource dropResourcePrefab;
        public DropText dropTextPrefab;
        public AnimationCurve trajectoryCurve;

        private List<DropResource> dropPool;
        public static ResourceDropController Instance {get; private set;}

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                dropPool = new List<DropResource>();
                for (int i = 0; i < MAX_DROP_COUNT; i++)
                {
                    AddNewToPool(false);
                }
            }
        }

        public void Drop(int itemId, int count, GameObject gameObject, IDropTarget dropTarget)
        {
        }

        private void AddNewToPool(bool setActive)
        {
            DropResource dr = Instantiate(dropResourcePrefab);
            dr.gameObject.SetActive(setActive);
            dr.gameObject.transform.SetParent(transform, false);

            dropPool.Add(dr);
        }

        private DropResource GetDropFromPool()
        {
            // An icon is free when inactive; the first free one is reactivated and handed out.
            for (int i = 0; i < dropPool.Count; i++)
            {
                if (!dropPool[i].gameObject.activeSelf)
                {
                    dropPool[i].gameObject.SetActive(true);
                    return dropPool[i];
                }
            }
            // When every icon is busy, the pool grows by one active icon, which is its last entry.
            AddNewToPool(true);
            return dropPool[dropPool.Count - 1];
        }

        private void ShowDropText(int dropCount, GameObject go)
        {
            DropText dropText = DropText.Instantiate(dropTextPrefab);
            // Layer 5 is Unity's built-in UI layer; text for UI sources is parented beside the
            // source, and other text goes under this controller.
            dropText.transform.SetParent(go.layer == 5 ? go.transform.parent : transform);
            dropText.Initialize(string.Format("+{0}", dropCount.ToString()), go);
        }

        private IEnumerator DelayedDrop(int dropCount, GameObject go, Vector3 endPosition, Sprite sprite, IDropTarget dropTarget)
        {
            Vector3 worldPosition = go.transform.position;
            bool isUIObject = go.layer == 5;

            float dropProgress = 0;
            // At 25 per second, 50 units take 2 seconds; a count of zero gives zero duration, so
            // progress jumps past 1 and the loop ends after one frame with nothing spawned.
            float duration = dropCount / (float)DROP_SPEED;
            int lastDropCount = 0;

            while (dropProgress <= 1)
            {
                dropProgress += Time.deltaTime / duration;
                // Lerp clamps progress, so the total never exceeds dropCount; only the increase
                // since the last frame is spawned, so reaching 12 after 7 spawns 5 icons.
                int needToDropTotalAtCurrent = (int)Mathf.Lerp(0, dropCount, dropProgress);

                for (int i = 0; i < needToDropTotalAtCurrent - lastDropCount; i++)
                {
                    // Sources outside the UI are projected to screen space, so icons start where
                    // the object appears on screen.
                    Vector3 startPosition = isUIObject ? worldPosition : Camera.main.WorldToScreenPoint(worldPosition);

                    DropResource dr = GetDropFromPool();
                    dr.image.sprite = sprite;
                    dr.image.SetNativeSize();
                    StartCoroutine(DropAnimation(dr, startPosition, endPosition, dropTarget));
                }

                yield return new WaitForEndOfFrame();

                lastDropCount = needToDropTotalAtCurrent;
            }
        }

        private IEnumerator DropAnimation(DropResource drop, Vector3 startPos, Vector3 targetPos, IDropTarget dropTarget)
        {
            float progress = 0;

            // Each icon gets its own random sideways offset and spin rate.
            float dispersMult = Random.Range(-POSITION_DISPERSION, POSITION_DISPERSION);
            float rotationDirection = Random.Range(-ROTATION_DISPERSION, ROTATION_DISPERSION);

            while (progress <= 1)
            {
                progress += Time.deltaTime / DROP_ANIMATION_DURATION;

                //Update position
                float dispersion = trajectoryCurve.Evaluate(progress) * dispersMult;
                // The curve scales the offset along the path and adds it equally to x and y,
                // bending each icon off the straight line.
                drop.transform.position = Vector3.Lerp(startPos, targetPos, progress) + new Vector3(dispersion, dispersion, 0);

                drop.transform.Rotate(Vector3.forward, Time.deltaTime * rotationDirection);

                yield return new WaitForEndOfFrame();
            }

            // Deactivating the icon returns it to the pool.
            drop.gameObject.SetActive(false);

            Animator targetAnimator = dropTarget.GetAnimator();

            if (targetAnimator != null)
            {
                targetAnimator.SetTrigger(dropTarget.GetAnimatorDropTriggerName());
            }
        }
    }
}
