namespace Zaltanix.Server.Engine
{
    /// <summary>
    /// The server error codes the web call engine tells apart, with the numbers ErrorCodesInverse
    /// lists.
    /// </summary>
    public enum ECallServerError
    {
        None = 99,
        BuildingsNone = 200,
        ItemsNone = 300,
        SkillsNone = 355,
        InventoryNone = 500,
        CharacterNone = 600,
        CombatLogNone = 1600,
        ClanNone = 1700,
        ZombiesRoomNone = 20000,
        ZombiesImprovementNone = 20100,
        ZombiesBattleNone = 20200,
        ZombiesSquadNone = 20300,
        ZombiesPveNone = 20400,
        KillshowCardsNone = 30100
    }
}
