// Stand-in for the values that only Unity's scene and prefab files hold: the short table of DESIGN.md,
// an entry a line, each naming the code line that needs it.
using UnityEngine;

public static class SceneValues
{
	public static void Apply(Component c)
	{
		switch (c)
		{
		}
	}
}
