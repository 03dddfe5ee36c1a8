using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invisible graphic that only exists to catch pointer events: it draws nothing but accepts every
/// raycast.
/// </summary>
public class RectGraphic : Graphic
{
	/// <summary>
	/// Always reports a hit, so the whole rect blocks clicks regardless of alpha or mesh.
	/// </summary>
	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		return true;
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		//No need to populate the vertex buffer, we are only using the raycast target.
		vh.Clear();
	}
}
