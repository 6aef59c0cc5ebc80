/// <summary>
/// The result of a social network request. Code 10 is success.
/// </summary>
public class BaseResponse
{
    public int Code;
}
