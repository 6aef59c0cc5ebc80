/*
 * HTTP verbs a request can use; GET is zero, so it is the default.
 */
namespace Facebook.Unity {
    public enum HttpMethod { GET, POST, DELETE }
}
