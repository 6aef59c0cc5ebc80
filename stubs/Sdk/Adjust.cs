// Stand-in for the Adjust attribution SDK (com.adjust.sdk): accepts the launch call and does nothing.
namespace com.adjust.sdk
{
    public static class AdjustUtil
    {
        public enum AdjustEnvironment { Sandbox, Production }
        public enum LogLevel { Verbose, Info }
    }

    public static class Adjust
    {
        public static void appDidLaunch(string appToken, AdjustUtil.AdjustEnvironment environment, AdjustUtil.LogLevel logLevel, bool eventBuffering) { }
    }
}
