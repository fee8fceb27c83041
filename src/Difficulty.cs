/// <summary>
/// Kind of a level: the tutorial and the four classic tiers, the two arcade packs, the daily
/// challenge circuit and the endless run.
/// </summary>
public enum Difficulty
{
    TUTORIAL,
    EASY,
    MEDIUM,
    HARD,
    BONUS,
    PORTALS,
    MAGNETS,
    CHALLENGE,
    ENDLESS
}
