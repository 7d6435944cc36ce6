// Stand-in for UnityWebRequest and WWWForm. Nothing is sent anywhere: the licence server that
// UIGumroadRedeem asks is not rebuilt, and this stand-in answers every verification as refused.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public int timeout;
        public bool isDone { get; private set; }
        public bool isNetworkError => false;
        public bool isHttpError => false;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest();

        /// <summary>The licence server's stand-in: whatever the key, the verification is refused.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            downloadHandler.text = "{\"success\":false,\"message\":\"That license does not exist for the provided product.\"}";
            isDone = true;
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }
}
