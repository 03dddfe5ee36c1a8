// The delete-all-data scene: its one object wipes the player's data and loads the splash scene.
namespace Host
{
    public partial class GameHost
    {
        static void BuildDeleteAllData()
        {
            Add<DeleteAllDataScene>();
            Wake();
        }
    }
}
