/// <summary>
/// Shared per-filter data record that adds nothing to FilterData; a filter that uses it directly
/// gets no global object.
/// </summary>
public class FilterGlobalData : FilterData
{
}
