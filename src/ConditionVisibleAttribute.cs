/*
 * Inspector attribute naming a field and the value it must hold for the marked field to be shown.
 */
using UnityEngine;


public class ConditionVisibleAttribute : PropertyAttribute
{
    public string fieldName;
    public string fieldValue;

    public ConditionVisibleAttribute (string _fieldName, string _fieldValue)
    {
        fieldName = _fieldName;
        fieldValue = _fieldValue;
    }
}
