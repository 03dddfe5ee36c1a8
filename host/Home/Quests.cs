// The quest list stands open over Home, as the HUD's quest cells do; its cell and details prefabs (and the story overview's cell) are assets, not scene objects.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        /// <summary>
        /// Finds the panels by the object name PanelManager; the later Transform.Find calls look
        /// only one level down, so the quest, story and message panels must be direct children.
        /// </summary>
        static void BuildHomeQuests()
        {
            GameObject panels = sleeping.Find(o => o.name == "PanelManager");
            // The Canvas, with a new camera named UICamera as its world camera, is added only when
            // the object has none.
            if (panels.GetComponent<Canvas>() == null) panels.AddComponent<Canvas>().worldCamera = new GameObject("UICamera").AddComponent<Camera>();
            QuestPopupPanel quests = panels.transform.Find("QuestPopupPanel").GetComponent<QuestPopupPanel>();
            quests.gameObject.SetActive(true);
            // The prefabs that the panels' fields already hold are moved under this inactive
            // holder, so they stop being live scene objects.
            var assets = new GameObject("QuestPrefabs");
            assets.SetActive(false);
            // This overload moves the object that the field already references and creates
            // nothing, unlike Prefab called with a name.
            QuestDetailsPopup details = Prefab<QuestDetailsPopup>(quests, "popupPrefab", assets);
            Prefab<QuestPopupCell>(quests, "cellPrefab", assets);
            FindButtons(details);
            StoryOverviewPanel overview = panels.transform.Find("StoryOverviewPanel").GetComponent<StoryOverviewPanel>();
            Prefab<StoryOverviewCell>(overview, "cellPrefab", assets).gameObject.AddComponent<LayoutElement>();
            MessageButtons(panels.transform.Find("CharacterMessagePanel").GetComponent<CharacterMessagePanel>());
            QuestRewardCell reward = Prefab<QuestRewardCell>(details, "questReward", assets);
            // The reward cell gets an Image and a child Amount text, which goes into its amount
            // field.
            reward.gameObject.AddComponent<Image>();
            var amount = new GameObject("Amount").AddComponent<TMPro.TextMeshProUGUI>();
            amount.transform.SetParent(reward.transform, false);
            Set(reward, "amount", amount);
        }

        // The details popup's two find buttons, each a button with its thumbnail.
        static void FindButtons(QuestDetailsPopup details)
        {
            // findButtons must be an array: its element type, found by reflection, fills a
            // two-entry array, each entry made by Activator.CreateInstance and set through its
            // public button and image fields.
            FieldInfo field = typeof(QuestDetailsPopup).GetField("findButtons", BindingFlags.Instance | BindingFlags.NonPublic);
            Type type = field.FieldType.GetElementType();
            var buttons = Array.CreateInstance(type, 2);
            for (int i = 0; i < 2; i++)
            {
                var button = new GameObject("FindButton" + i);
                button.transform.SetParent(details.transform, false);
                object entry = Activator.CreateInstance(type);
                type.GetField("button").SetValue(entry, button.AddComponent<KittyButton>());
                type.GetField("image").SetValue(entry, button.AddComponent<Image>());
                buttons.SetValue(entry, i);
            }
            field.SetValue(details, buttons);
        }

        // The character dialog's no, yes and item buttons: each an object with its label, count and icon.
        static void MessageButtons(CharacterMessagePanel panel)
        {
            foreach (string name in new[] { "noButton", "yesButton", "itemButton" })
            {
                FieldInfo field = typeof(CharacterMessagePanel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                // The entry is read, filled and written back: for a struct, GetValue yields a
                // boxed copy, so the final SetValue stores the changes; for a class, the field
                // must already hold an instance.
                object entry = field.GetValue(panel);
                var button = new GameObject(name);
                button.transform.SetParent(panel.transform, false);
                Type type = field.FieldType;
                type.GetField("gameObject").SetValue(entry, button);
                type.GetField("text").SetValue(entry, button.AddComponent<TMPro.TextMeshProUGUI>());
                // The count text sits on a child object, apart from the label on the button
                // itself.
                var count = new GameObject("Count");
                count.transform.SetParent(button.transform, false);
                type.GetField("count").SetValue(entry, count.AddComponent<TMPro.TextMeshProUGUI>());
                type.GetField("image").SetValue(entry, button.AddComponent<Image>());
                field.SetValue(panel, entry);
            }
        }

        static T Prefab<T>(Component owner, string field, GameObject assets) where T : Component
        {
            // GetField with NonPublic finds only private fields declared on the runtime type; the
            // cast throws when the value is not a T.
            var prefab = (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
            prefab.transform.SetParent(assets.transform, false);
            return prefab;
        }
    }
}
