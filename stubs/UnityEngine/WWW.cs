// Stand-in for UnityEngine.WWW: reads a file:// or http:// address, done when it is yielded.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            text = Networking.UnityWebRequest.Fetch(url).text;
        }

        public string text { get; }

        public override bool keepWaiting => false;

        public void Dispose() { }
    }
}
