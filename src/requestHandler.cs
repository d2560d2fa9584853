using UnityEngine;
using System.Collections;

/// <summary>
/// This has the same coroutine signature as reawardsRequestHandler, used for the stats service.
/// </summary>
public delegate IEnumerator requestHandler(WWW www);       // a variable to store the http request made with the stats reporting service
