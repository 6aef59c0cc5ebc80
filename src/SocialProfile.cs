/// <summary>
/// A social network user. Sex: 0 unknown, 1 female, 2 male.
/// </summary>
public class SocialProfile
{
    public string Uid;
    public string Name;
    public string FirstName;
    public string LastName;
    public string PictureUrl;
    public string City;
    public string Country;
    public int Age;
    public int Sex;
}
