/// <summary>
/// Title and body of a local notification; either may hold a {0} placeholder.
/// </summary>
public class NotificationText
{
    public string Title;
    public string Text;
}
