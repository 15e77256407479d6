using UnityEngine;

/// <summary>
/// Marks a field that selects a database entry.
/// </summary>
public class DatabaseEntryFilter : PropertyAttribute
{
}
