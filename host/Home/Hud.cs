// The HUD stands active in the Home scene, as the scene file has it.
using System.Linq;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeHud()
        {
            var panels = sleeping.Select(g => g.GetComponent<PanelManager>()).First(p => p != null);
            var hud = panels.GetComponentInChildren<HUDPanel>(true).gameObject;
            if (!sleeping.Contains(hud)) sleeping.Add(hud);
        }
    }
}
