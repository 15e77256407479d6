/// <summary>
/// Per-use data record that can point at its filter's shared global record through Globals.
/// </summary>
public class FilterLocalData : FilterData
{
  public FilterGlobalData Globals;
}
