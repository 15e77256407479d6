/// <summary>
/// Entity with no behaviour beyond the EntityBase it extends.
/// </summary>
public class EntityDefault : Mimenia.SDK.Entities.EntityBase
{
}
