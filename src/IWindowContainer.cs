/// <summary>
/// Window を束ねる側（WindowCluster / WindowSingular / ResultInfo）の目印
/// </summary>
public interface IWindowContainer
{
}
