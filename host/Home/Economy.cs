// The economy's scene data: the level table that the PlayerManager object's PlayerLevel holds in the scene.
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeEconomy()
        {
            foreach (GameObject gameObject in sleeping)
            {
                var level = gameObject.GetComponent<PlayerLevel>();
                if (level) JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("PlayerLevel").text, level);
            }
        }
    }
}
