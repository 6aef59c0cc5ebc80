// Stand-ins for the vendor SDKs (billing, Adjust, event tracker, push, device id, JSON): skeleton declarations.
namespace OnePF { public class Inventory { } public class Purchase { } public class SkuDetails { } }
namespace com.adjust.sdk { public static class Adjust { } }
namespace MobileEventTracker { public static class EventTracker { } }
namespace JsonObject { public class JSON { } }
namespace Facebook.Unity
{
    public class AccessToken { }
    public class ResultContainer { }
    public interface IFacebookCallbackHandler { }
    public interface IFacebookResultHandler { }
}
public class DeviceIdBridge { }
