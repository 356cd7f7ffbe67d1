/*
 * Asks the configured endpoint for its published version, playtesting switch and allowed hosts,
 * then reduces that answer and the build's own settings to one CheckResult. PerformGameCheck
 * starts a coroutine that fetches and parses the JSON, Decide picks the result, and the callback
 * receives it along with the build's isPlaytesting flag. No endpoint, a failed request and
 * unreadable JSON all leave the answer null, which Decide handles apart from a received answer.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace MideLix.Shipyard.Security
{
    public enum CheckResult
    {
        OK,
        VersionMismatch,
        PlaytestingDisabled,
        PlaytestingNoEndpoint,
        SiteLocked,
        SiteLockedNoEndpoint
    }

    [Serializable]
    public class GameCheckInfo
    {
        public int gameVersion;
        public bool isPlaytesting;
        public string endpoint;
    }

    /// <summary>
    /// Checks the build against what its endpoint publishes: the current version, whether playtesting is
    /// open, and the hosts that a web build may run on.
    /// </summary>
    public class GameCheck : MonoBehaviour
    {
        public GameCheckInfo gameCheckInfo;

        /// <summary>
        /// Filled from the endpoint's JSON by field name; a key that is absent leaves 0, false or
        /// null.
        /// </summary>
        private class EndpointAnswer
        {
            public int version;
            public bool playtesting;
            public string[] hosts;
        }

        public void PerformGameCheck(Action<CheckResult, bool> callback)
        {
            StartCoroutine(PerformGameCheckIE(callback));
        }

        private IEnumerator PerformGameCheckIE(Action<CheckResult, bool> callback)
        {
            EndpointAnswer answer = null;

            // With no endpoint there is no yield, so the coroutine runs to the end and calls the
            // callback before PerformGameCheck returns.
            if (!string.IsNullOrEmpty(gameCheckInfo.endpoint))
            {
                UnityWebRequest request = UnityWebRequest.Get(gameCheckInfo.endpoint);
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    try
                    {
                        answer = JsonConvert.DeserializeObject<EndpointAnswer>(request.downloadHandler.text);
                    }
                    catch (JsonException exception)
                    {
                        Debug.LogWarning("Game check: unreadable answer: " + exception.Message);
                    }
                }
                else
                {
                    Debug.LogWarning("Game check: no answer: " + request.error);
                }

                request.Dispose();
            }

            callback(Decide(answer), gameCheckInfo.isPlaytesting);
        }

        /// <summary>
        /// The checks go in the order playtesting, host, version, and the first failure wins: a
        /// playtest build whose answer has playtesting false and another version gets
        /// PlaytestingDisabled, not VersionMismatch.
        /// </summary>
        private CheckResult Decide(EndpointAnswer answer)
        {
            bool webBuild = Application.platform == RuntimePlatform.WebGLPlayer;

            if (answer == null)
            {
                if (gameCheckInfo.isPlaytesting)
                {
                    return CheckResult.PlaytestingNoEndpoint;
                }

                // Without an answer a web build cannot check its host, so it is locked; other
                // platforms pass.
                return webBuild ? CheckResult.SiteLockedNoEndpoint : CheckResult.OK;
            }

            if (gameCheckInfo.isPlaytesting && !answer.playtesting)
            {
                return CheckResult.PlaytestingDisabled;
            }

            if (webBuild && !IsAllowedHost(answer.hosts))
            {
                return CheckResult.SiteLocked;
            }

            if (answer.version != gameCheckInfo.gameVersion)
            {
                return CheckResult.VersionMismatch;
            }

            return CheckResult.OK;
        }

        private static bool IsAllowedHost(string[] hosts)
        {
            // A null host list, or an absoluteURL that is not an absolute URI, counts as not
            // allowed.
            if (hosts == null || !Uri.TryCreate(Application.absoluteURL, UriKind.Absolute, out Uri url))
            {
                return false;
            }

            // Only the host name is compared, ignoring case, so the page's scheme, port and path
            // make no difference.
            return Array.Exists(hosts, host => string.Equals(host, url.Host, StringComparison.OrdinalIgnoreCase));
        }
    }
}
