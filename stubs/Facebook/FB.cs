// Stands in for the Facebook SDK for Unity (Facebook.Unity: FB sign-in and Graph API, results, access
// token). Sign-in stand-in: nobody is ever signed in. A login answers cancelled and a Graph call answers
// an error, each on the next frame as the SDK's callbacks come later. Billing stand-in: Canvas.Pay answers
// cancelled (unpaid) unless a test sets another answer.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    public class AccessToken
    {
        readonly List<string> m_Permissions = new List<string>();

        AccessToken()
        {
        }

        // Null while nobody is signed in, which here is always.
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public IEnumerable<string> Permissions
        {
            get { return m_Permissions; }
        }
    }

    public static class FB
    {
        sealed class Result : ILoginResult, IGraphResult, IPayResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public string RawResult { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
        }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static bool IsInitialized
        {
            get { return false; }
        }

        // The user does not sign in: the answer is cancelled.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result r = new Result();
            r.Cancelled = true;
            r.RawResult = "{\"cancelled\":true}";
            r.ResultDictionary = new Dictionary<string, object>();
            r.ResultDictionary["cancelled"] = true;
            if (callback != null)
                EngineHost.Post(() => callback(r));
        }

        // Without a signed-in user the Graph API answers an error.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result r = new Result();
            r.Error = "An active access token must be used to query information about the current user.";
            r.ResultDictionary = new Dictionary<string, object>();
            if (callback != null)
                EngineHost.Post(() => callback(r));
        }

        // Canvas payments (billing stand-in): nothing is ever paid.
        public static class Canvas
        {
            // Only a test may set this: the answer of the next payments (e.g. a completed order).
            // Null, the default, means the user cancels the dialog and nothing is paid.
            public static IDictionary<string, object> TestAnswer;
            // The product of the last dialog opened, as the host sees it.
            public static string LastProduct;

            public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax,
                string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
            {
                LastProduct = product;
                Result r = new Result();
                if (TestAnswer == null)
                {
                    r.Cancelled = true;
                    r.RawResult = "{\"cancelled\":true}";
                    r.ResultDictionary = new Dictionary<string, object>();
                    r.ResultDictionary["cancelled"] = true;
                }
                else
                {
                    r.ResultDictionary = new Dictionary<string, object>(TestAnswer);
                    r.RawResult = System.Text.Json.JsonSerializer.Serialize(r.ResultDictionary);
                }
                if (callback != null)
                    EngineHost.Post(() => callback(r));
            }
        }
    }
}
