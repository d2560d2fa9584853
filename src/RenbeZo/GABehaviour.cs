using System.Collections;
using UnityEngine;

namespace RenbeZo
{
    /// <summary>
    /// The MonoBehaviour side of the analytics SDK: binds GA to a user and its servers, starts
    /// uploads as coroutines, and turns an engage request's reply into one of three handlers.
    /// </summary>
    public class GABehaviour : MonoBehaviour
    {
        protected void InitGA(string userId, string collectUrl, string apiKey, string engageUrl)
        {
            GA.Instance.GAInit(userId, collectUrl, apiKey, engageUrl);
            StartCoroutine(UploadTicker());
        }

        /// <summary>
        /// The SDK's own schedule: an upload (which first negotiates a user id) at once, then one
        /// every GA_REQUEST_DELAY seconds while the game runs.
        /// </summary>
        private IEnumerator UploadTicker()
        {
            while (true)
            {
                yield return StartCoroutine(GA.Instance.UploadData());
                yield return new WaitForSeconds(GA.Instance.GA_REQUEST_DELAY);
            }
        }

        protected void Upload()
        {
            StartCoroutine(GA.Instance.UploadData());
        }

        /// <summary>
        /// Asks the engage server about a scenario and waits, polling, up to GA_ENGAGE_TIMEOUT
        /// seconds for the reply.
        /// </summary>
        protected IEnumerator Engage(string sessionId, string scenario, string language, EngagementValueCollection values)
        {
            WWW www = GA.Instance.Engagement(sessionId, scenario, language, values);
            if (www == null)
            {
                // No user id has been negotiated yet.
                yield break;
            }

            float waited = 0.0f;
            while (!www.isDone && waited < GA.Instance.GA_ENGAGE_TIMEOUT)
            {
                yield return new WaitForSeconds(GA.Instance.GA_ENGAGE_POLLING_FREQUENCY);
                waited += GA.Instance.GA_ENGAGE_POLLING_FREQUENCY;
            }

            EngagementResponse response = GA.Instance.EngageResponse(www);
            if (response.Error)
            {
                HandleEngageResponseError(scenario, response);
            }
            else if (response.Engage)
            {
                HandleEngageResponsePositive(scenario, response);
            }
            else
            {
                HandleEngageResponseNegative(scenario, response);
            }
        }

        protected virtual void HandleEngageResponsePositive(string scenario, EngagementResponse response)
        {
            Debug.Log("[RenbeZo] engage " + scenario + ": offer");
        }

        protected virtual void HandleEngageResponseNegative(string scenario, EngagementResponse response)
        {
            Debug.Log("[RenbeZo] engage " + scenario + ": no offer");
        }

        protected virtual void HandleEngageResponseError(string scenario, EngagementResponse response)
        {
            Debug.Log("[RenbeZo] engage " + scenario + ": error " + response.ErrorMessage);
        }
    }
}
