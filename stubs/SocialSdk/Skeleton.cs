// Stand-in for the social SDK (sign-in, VK adapter, HTTP helper): skeleton declarations.
public static class Integration { }
namespace IntegrationData { public class VKMobileAdapter { }
public static class HttpUtils { public class HttpResponse { } public enum HttpResponseType { Success } } }
