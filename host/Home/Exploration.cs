// The Home scene's exploration and special event objects, each with its scene data from Resources/<Name>.json.
using System;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeExploration()
        {
            foreach (Type type in new[] { typeof(SpecialEventManager) })
            {
                var component = Add(type);
                var data = Resources.Load<TextAsset>(type.Name);
                if (data != null) JsonUtility.FromJsonOverwrite(data.text, component);
            }
        }
    }
}
