/// <summary>
/// The two states an NPC can be in: the ordinary one and danger.
/// </summary>
public enum NPCState
{
    Classic,
    Danger
}
