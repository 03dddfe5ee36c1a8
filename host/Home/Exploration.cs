// The Home scene's special event objects.
using System.Linq;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeExploration()
        {
            // The event-ended panel's candy conversion.
            var ended = sleeping.Select(g => g.GetComponentInChildren<EventEndedPanel>(true)).First(p => p != null);
            var conversion = new GameObject("CandyConversion");
            conversion.SetActive(false);
            conversion.transform.SetParent(ended.transform);
            conversion.AddComponent<CandyConversion>();
            // Its clip shows the candy, then turns it into coins, within the panel's wait of 2.5 s.
            var clip = conversion.AddComponent<Animator>();
            clip.AddEvent(0.5f, "UpdateCandyAmount");
            clip.AddEvent(1.5f, "UpdateCoinAmount");
            Set(ended, "candyConversion", conversion.transform);
        }
    }
}
