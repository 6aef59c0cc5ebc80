// Stand-in for the social SDK's VK adapter: group joins are kept in memory, and each answer is an
// HttpUtils response whose www reads {"response": 1} (member) or {"response": 0} from a small file.
using System;
using System.Collections.Generic;
using System.IO;
using IntegrationData;
using UnityEngine;

public class VKMobileAdapter
{
    private static readonly HashSet<string> _joinedGroups = new HashSet<string>();

    public void PerformIsMember(string groupId, Action<HttpUtils.HttpResponse> callback)
    {
        callback(MakeResponse(_joinedGroups.Contains(groupId) ? 1 : 0));
    }

    public void PerformJoinGroup(string groupId, Action<HttpUtils.HttpResponse> callback)
    {
        _joinedGroups.Add(groupId);
        callback(MakeResponse(1));
    }

    public void StartRequestHelpQuery(Action<bool> callback, List<string> userIds)
    {
        callback(userIds.Count > 0);
    }

    private static HttpUtils.HttpResponse MakeResponse(int value)
    {
        string path = Path.Combine(Application.persistentDataPath, "vk_response_" + value + ".json");
        File.WriteAllText(path, "{\"response\":" + value + "}");
        HttpUtils.HttpResponse response = new HttpUtils.HttpResponse();
        response.Type = HttpUtils.HttpResponseType.Success;
        response.www = new WWW(new Uri(path).AbsoluteUri);
        return response;
    }
}
