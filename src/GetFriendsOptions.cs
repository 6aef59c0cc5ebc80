/// <summary>
/// Options holder with one public InApp flag and an empty constructor.
/// </summary>
public class GetFriendsOptions
{
    public bool InApp;
    public GetFriendsOptions()
    {
    }
}
