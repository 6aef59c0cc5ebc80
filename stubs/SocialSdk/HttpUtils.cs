// Stand-in for the social SDK's HTTP helper types: a response is its outcome and the WWW that
// holds the answer.
using UnityEngine;

namespace IntegrationData
{
    public static class HttpUtils
    {
        public enum HttpResponseType { Success }

        public class HttpResponse
        {
            public HttpResponseType Type;
            public WWW www;
        }
    }
}
