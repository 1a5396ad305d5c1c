using UnityEngine;

/// <summary>
/// The pooled level icon on the map: number, stars and lock; a tap opens the level through the map.
/// </summary>
public class LevelHandler : BMRecycler
{
	public TMPro.TextMeshPro number;
	public tk2dSprite star;
	public tk2dSprite lockIcon;

	Data.Package package;
	Data.Level level;

	public void SetData(Data.Package package, Data.Level level)
	{
		this.package = package;
		this.level = level;

		// named by its 1-based level, as pooled icons are otherwise alike
		name = "Level" + (level.levelNumber + 1);
		number.text = (level.levelNumber + 1).ToString();
		star.spriteName = "star_" + level.record.starCount;
		lockIcon.gameObject.SetActive(level.record.locked);
	}

	void OnClick()
	{
		FindObjectOfType<LevelSceneHandler>().OnClickLevel(package, level);
	}
}
