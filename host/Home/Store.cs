// The store's part of Home: the in-app products that PurchaseManager's fields reference (Resources/IAP/<field>.json), and the rewarded-video buttons.
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeStore()
        {
            PurchaseManager purchases = sleeping.Select(o => o.GetComponent<PurchaseManager>()).First(c => c);
            foreach (FieldInfo field in typeof(PurchaseManager).GetFields())
            {
                if (field.FieldType == typeof(IAPItem)) Set(purchases, field.Name, Resources.Load<IAPItem>("IAP/" + field.Name));
            }
            // Each rewarded-video button is a KittyButton that plays the ad.
            PanelManager panels = sleeping.Select(o => o.GetComponent<PanelManager>()).First(c => c);
            foreach (WatchVideoCamera button in panels.GetComponentsInChildren<WatchVideoCamera>(true))
            {
                Set(button, "playButton", button.GetComponent<KittyButton>() ?? button.gameObject.AddComponent<KittyButton>());
            }
        }
    }
}
