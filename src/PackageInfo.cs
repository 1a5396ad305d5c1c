/// <summary>
/// Steps to the neighbouring package by index, which Director.InitLevelNumber sets to the array
/// position, returning null past either end.
/// </summary>
public class PackageInfo 
{
	public static Data.Package NextPackage(Data.Package package)
	{
		int index = package.index;
		return (index + 1) >= DataContainer<Data.Root>.Data.packages.Length ? null :  DataContainer<Data.Root>.Data.packages[index+1];
	}

	public static Data.Package PrevPackage(Data.Package package)
	{
		int index = package.index;
		return (index - 1) < 0 ?  null :  DataContainer<Data.Root>.Data.packages[index-1];
	}
}
