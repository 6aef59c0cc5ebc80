/// <summary>
/// Options type with no fields and only an empty constructor.
/// </summary>
public class GetProfileOptions
{
    public GetProfileOptions()
    {
    }
}
