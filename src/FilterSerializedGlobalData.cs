/// <summary>
/// Global record naming the field that FilterSerializedLocalData reads from its target.
/// </summary>
public class FilterSerializedGlobalData : FilterGlobalData
{
  public string FieldName = string.Empty;
}
