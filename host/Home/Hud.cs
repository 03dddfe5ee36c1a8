// The HUD stands active in the Home scene, as the scene file has it, with the components that its objects carry there.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeHud()
        {
            var panels = sleeping.Select(g => g.GetComponent<PanelManager>()).First(p => p != null);
            var hud = panels.GetComponentInChildren<HUDPanel>(true);
            if (!sleeping.Contains(hud.gameObject)) sleeping.Add(hud.gameObject);
            var buttons = (Transform)typeof(HUDPanel).GetField("mainButtonPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hud);
            buttons.gameObject.AddComponent<HorizontalLayoutGroup>();
            // The hardware counter that hardware storms fly to is a button, which pulses as they land.
            Get<Transform>(Scene<ParticleStorms>(), "hardwareTarget").gameObject.AddComponent<KittyButton>();
            foreach (var camera in panels.GetComponentsInChildren<WatchVideoCamera>(true).Where(c => !c.GetComponent<KittyButton>()))
            {
                camera.gameObject.AddComponent<KittyButton>();
                var play = new GameObject("PlayButton").AddComponent<KittyButton>();
                play.transform.SetParent(camera.transform);
                Set(camera, "playButton", play);
            }
        }
    }
}
