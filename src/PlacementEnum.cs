/// <summary>
/// Tapjoy placements the game requests; the name is the placement name, and Result_ is the
/// prefix UIResult completes with the chapter and dungeon ("Result_2-3").
/// </summary>
public enum PlacementEnum
{
    Login,
    Shop,
    TutorialFinished,
    QuestFinished,
    ExploreBasic,
    ExploreCapture,
    ExploreBoss,
    ExploreFirstTime,
    ExploreBattleTips,
    Result_,
}
