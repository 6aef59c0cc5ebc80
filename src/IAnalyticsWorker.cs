using System.Collections.Generic;

/// <summary>
/// An analytics back end that AnalyticsSender hands each event to.
/// </summary>
public interface IAnalyticsWorker
{
    void SendObject(IAnalycicsObject @object);
}

public interface IAnalycicsObject
{
    Dictionary<string, object> ToDictionary();
    string ToJsonString();
}
