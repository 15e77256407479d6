/*
 * Marker attributes for hiding a field in the inspector in edit mode or play mode.
 */
using UnityEngine;

public class HideInEditorAttribute : PropertyAttribute
{
    public HideInEditorAttribute()
    {
    }
}

public class HideInPlayAttribute : PropertyAttribute
{
    public HideInPlayAttribute()
    {
    }
}
