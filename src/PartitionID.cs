/// <summary>
/// The groups that SceneManager keeps its objects in.
/// </summary>
public enum PartitionID
{
    SceneGroups
}
