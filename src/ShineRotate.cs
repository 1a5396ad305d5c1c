using UnityEngine;

/// <summary>
/// Turns its object about z while enabled.
/// </summary>
public class ShineRotate : MonoBehaviour
{
	public float speed = 90f;

	void Update()
	{
		transform.localEulerAngles += new Vector3(0f, 0f, speed * Time.deltaTime);
	}
}
