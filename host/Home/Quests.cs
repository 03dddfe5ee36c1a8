// The quest list stands open over Home, as the HUD's quest cells do; its cell and details prefabs are assets, not scene objects.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeQuests()
        {
            GameObject panels = sleeping.Find(o => o.name == "PanelManager");
            if (panels.GetComponent<Canvas>() == null) panels.AddComponent<Canvas>().worldCamera = new GameObject("UICamera").AddComponent<Camera>();
            QuestPopupPanel quests = panels.transform.Find("QuestPopupPanel").GetComponent<QuestPopupPanel>();
            quests.gameObject.SetActive(true);
            var assets = new GameObject("QuestPrefabs");
            assets.SetActive(false);
            QuestDetailsPopup details = Prefab<QuestDetailsPopup>(quests, "popupPrefab", assets);
            Prefab<QuestPopupCell>(quests, "cellPrefab", assets);
            QuestRewardCell reward = Prefab<QuestRewardCell>(details, "questReward", assets);
            reward.gameObject.AddComponent<Image>();
            var amount = new GameObject("Amount").AddComponent<TMPro.TextMeshProUGUI>();
            amount.transform.SetParent(reward.transform, false);
            Set(reward, "amount", amount);
        }

        static T Prefab<T>(Component owner, string field, GameObject assets) where T : Component
        {
            var prefab = (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
            prefab.transform.SetParent(assets.transform, false);
            return prefab;
        }
    }
}
