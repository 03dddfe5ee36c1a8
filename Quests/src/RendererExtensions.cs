using UnityEngine;

public static class RendererExtensions
{
	/// <summary>
	/// Counts how many of the rect's four world corners land inside the screen rectangle, from 0 to
	/// 4.
	/// </summary>
	private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
	{
		// Uses the full screen size, so results are off for cameras with a partial viewport rect.
		Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)
		Vector3[] objectCorners = new Vector3[4];
		rectTransform.GetWorldCorners(objectCorners);
		int visibleCorners = 0;
		Vector3 tempScreenSpaceCorner; // Cached
		for (var i = 0; i < objectCorners.Length; i++) // For each corner in rectTransform
		{
			// Corners behind the camera can still project inside the screen, since only x and y
			// are tested.
			tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]); // Transform world space position of corner to screen space
			if (screenBounds.Contains(tempScreenSpaceCorner)) // If the corner is inside the screen
			{
				visibleCorners++;
			}
		}
		return visibleCorners;
	}

	public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
	{
		// A rect larger than the screen returns false even when it covers the whole view.
		return CountCornersVisibleFrom(rectTransform, camera) == 4; // True if all 4 corners are visible
	}

	public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
	{
		// A rect that crosses the screen with all four corners outside returns false.
		return CountCornersVisibleFrom(rectTransform, camera) > 0; // True if any corners are visible
	}
}
