// Stand-in for the native device-id bridge: answers a fixed id for this machine.
using System;
using UnityEngine;

public class DeviceIdBridge : MonoBehaviour
{
    private const string DeviceId = "headless-device";

    public void Init() { }

    public string GetAndroidID()
    {
        return DeviceId;
    }

    public void Getidfv_gadid(Action<string> callback)
    {
        callback(DeviceId);
    }
}
