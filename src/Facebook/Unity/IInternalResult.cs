/*
 * Internal result contract that also carries a callback id string.
 */
namespace Facebook.Unity {
    interface IInternalResult : IResult {
        string CallbackId {
            get;
        }
    }
}
