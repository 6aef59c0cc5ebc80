/// <summary>
/// Carries the platform app names into CustomAnalyticsWorker, whose constructor reads only
/// AndroidAppId and IosAppId.
/// </summary>
public class CustomWorkerAnalyticsInitData
{
    public string SingleUrl;
    public string PackageUrl;
    public int MaxPackageSize;
    public int SessionDuration;
    public string AndroidAppId;
    public string IosAppId;
}
