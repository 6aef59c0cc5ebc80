/*
 * Holds an invite's default message and link, with optional per-network overrides. Callers fill
 * LinkSet or MessageSet and then use GetData to get the text for one network.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteData
{
    public string _defaultLink;
    public string _defaultMessage;
    public string[] UserIds;

    public Dictionary<SocialNetworkType, string> LinkSet;
    public Dictionary<SocialNetworkType, string> MessageSet;

    public InviteData(string message, string link)
    {
        _defaultMessage = message;
        _defaultLink = link;

        LinkSet = new Dictionary<SocialNetworkType, string>();
        MessageSet = new Dictionary<SocialNetworkType, string>();
    }

    /// <summary>
    /// Starts from the defaults and replaces each one only when that network has its own entry. A
    /// stored null is returned as null.
    /// </summary>
    public void GetData(SocialNetworkType type, out string message, out string link)
    {
        message = _defaultMessage;
        link = _defaultLink;

        if (MessageSet.ContainsKey(type))
        {
            message = MessageSet[type];
        }
     
        if (LinkSet.ContainsKey(type))
        {
            link = LinkSet[type];
        }
    }
}
