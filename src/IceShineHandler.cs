/// <summary>
/// Pooled shine over an ice bubble; the bubble places it and gives it back when it thaws.
/// </summary>
public class IceShineHandler : BMRecycler
{
}
