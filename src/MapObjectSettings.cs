/*
 * Applies the Inspector Draggable flag to a MapObject on the same GameObject at Start, then
 * removes itself.
 */
using UnityEngine;

public class MapObjectSettings : MonoBehaviour
{
    MapObject target;

    public bool Draggable = true;

    void Start()
    {
        target = GetComponent<MapObject>();
        if (target == null)
        {
            Debug.LogError("MapObject not found. Too bad");
            Destroy(this);
            return;
        }

        target.Draggable = Draggable;
        Destroy(this);
    }
}
