// The level-up panel's rating levels: closing it at one of these asks the rating panel to show.
namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeRateUs()
        {
            Set(Scene<PanelManager>().GetComponentInChildren<LevelUpPanel>(true), "rateLevels", new[] { 2, 7, 8 });
        }
    }
}
