/*
 * Checks for internet access by pinging a fixed address and reporting whether a reply came within
 * five seconds. CheckInternetConnection must itself run as a coroutine. It waits for the nested
 * Ping coroutine, started on the given MonoBehaviour, before invoking its callback.
 */
using System;
using System.Collections;
using UnityEngine;

public static class NetworkConnectionChecker
{
    private const string _masterServer = "8.8.8.8";

    public static IEnumerator CheckInternetConnection(MonoBehaviour coroutineExecutor, Action<bool> callback)
    {
        var hasConnection = false;

        yield return coroutineExecutor.StartCoroutine(Ping(result => { hasConnection = result; }));

        if (callback != null)
            callback(hasConnection);
    }

    private static IEnumerator Ping(Action<bool> callback)
    {
        var pingMasterServer = new Ping(_masterServer);
        var startTime = Time.time;

        // Polls every 0.1 seconds; the limit uses Time.time, so it follows scaled game time.
        while (!pingMasterServer.isDone && Time.time < (startTime + 5.0f))
        {
            yield return new WaitForSeconds(0.1f);
        }

        // A completed ping with a valid time counts as connected; a timeout or failure reports
        // false.
        if (pingMasterServer.isDone && pingMasterServer.time >= 0)
        {
            if (callback != null) callback(true);
        }
        else
        {
            if (callback != null) callback(false);
        }
    }
}
