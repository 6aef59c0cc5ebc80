/*
 * Payment result contract, adding a numeric error code held as a long.
 */
namespace Facebook.Unity {
    public interface IPayResult : IResult {
        long ErrorCode {
            get;
        }
    }
}
