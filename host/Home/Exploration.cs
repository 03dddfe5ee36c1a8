// The Home scene's exploration and special event objects, each with its scene data from Resources/<Name>.json.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeExploration()
        {
            // Those that the Home managers do not already hold.
            foreach (Type type in new[] { typeof(PlayerLevel), typeof(StoryMomentManager), typeof(SpecialEventManager) })
            {
                if (sleeping.Any(g => g.GetComponent(type) != null)) continue;
                var component = Add(type);
                var data = Resources.Load<TextAsset>(type.Name);
                if (data != null) JsonUtility.FromJsonOverwrite(data.text, component);
            }

            // The event-ended panel's candy conversion.
            var ended = sleeping.Select(g => g.GetComponentInChildren<EventEndedPanel>(true)).First(p => p != null);
            var conversion = new GameObject("CandyConversion");
            conversion.SetActive(false);
            conversion.transform.SetParent(ended.transform);
            conversion.AddComponent<CandyConversion>();
            Set(ended, "candyConversion", conversion.transform);
        }
    }
}
