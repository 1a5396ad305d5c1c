using UnityEngine;

/// <summary>
/// Pulses its object's scale between 1 and scale while enabled.
/// </summary>
public class AnimateScaleUpAndDown : MonoBehaviour
{
	public float scale = 1.2f;
	public float period = 0.6f;

	void Update()
	{
		float t = Mathf.Sin(Time.time * Mathf.PI * 2f / period) * 0.5f + 0.5f;
		transform.localScale = Vector3.one * (1f + (scale - 1f) * t);
	}
}
