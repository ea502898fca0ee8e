/// <summary>
/// Carries the chosen save slot from the title scene to the game scene; a static outlives the scene
/// change.
/// </summary>
public static class GameSession
{
    public static int saveSlot;
}
