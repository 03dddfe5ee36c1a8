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
            Set(ended, "candyConversion", conversion.transform);
        }
    }
}
