/*
 * Holds an id, title, icon and splash string as serialized asset fields, with no accessors or
 * behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New ThemePack.asset", menuName="KittyKeeper/ThemePacks/ThemePack")]
public class ThemePack : ScriptableObject {

	[SerializeField] private string id;
	[SerializeField] private string title;
	[SerializeField] private Sprite icon;
	[SerializeField] private string splash;
}
