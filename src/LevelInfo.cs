/// <summary>
/// Steps to the neighbouring level in a package, using the level's num as the array index and
/// returning null past either end.
/// </summary>
public class LevelInfo {
    public static Data.Level NextLevel(Data.Package package, Data.Level level)
    {
        int num = level.num;
        return num + 1 >= package.levels.Length ? null : package.levels[num + 1];
    }

    public static Data.Level PrevLevel(Data.Package package, Data.Level level)
    {
        int num = level.num;
        return num - 1 < 0 ? null : package.levels[num - 1];
    }
}
