/// <summary>
/// Element that holds a level's pair of Portal objects as children.
/// </summary>
public class PortalController : Element
{
}
