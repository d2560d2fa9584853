using UnityEngine;
using System.Collections;

/// <summary>
/// Takes the pending WWW request and yields while it is handled, as a coroutine.
/// </summary>
public delegate IEnumerator reawardsRequestHandler(WWW www);       // a variable to store the http request made with the reawards reporting service
