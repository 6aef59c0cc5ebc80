/*
 * Result contract for group creation, adding the new group's id.
 */
namespace Facebook.Unity {
    public interface IGroupCreateResult : IResult {
        string GroupId {
            get;
        }
    }
}
