// Stand-in for UnityEngine.WWW: reads a file:// or http:// address, done when it is yielded.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            (text, error) = Networking.UnityWebRequest.Fetch(url);
        }

        public string text { get; }

        public string error { get; }

        public bool isDone => true;

        public override bool keepWaiting => false;

        public void Dispose() { }
    }
}
