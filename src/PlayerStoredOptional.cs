/// <summary>
/// Saved player component that is not created for every player automatically.
/// </summary>
public abstract class PlayerStoredOptional : PlayerStored
{
}
