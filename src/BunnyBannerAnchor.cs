using UnityEngine;

/// <summary>
/// Lays the screen out around the banner ad at the bottom of the screen (world units).
/// </summary>
public static class BunnyBannerAnchor
{
	// Height of the banner ad: 100 of 1136 pixels.
	const float bannerHeight = 1f;

	/// <summary>
	/// The screen's width and height in world units, as the main camera sees them.
	/// </summary>
	public static Vector2 GetScreenSize()
	{
		Camera camera = Camera.main;
		float height = camera != null ? camera.orthographicSize * 2f : Screen.height / 100f;
		return new Vector2(height * Screen.width / Screen.height, height);
	}

	/// <summary>
	/// Puts the bottom bar right above the banner.
	/// </summary>
	public static void SetBottomPosition(GameObject bottom)
	{
		Vector3 position = bottom.transform.position;
		position.y = -GetScreenSize().y / 2f + bannerHeight;
		bottom.transform.position = position;
	}
}
