/// <summary>
/// Display definition the UI is built for. Invalid means not worked out yet.
/// </summary>
public enum UIDefinition
{
    Invalid,
    SD,
    HD,
}
