using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GiftDeviceInfo;
using LitJson;
using UnityEngine.StandIn;

namespace GiftUnityNetwork
{
    public delegate void RequestSuccess<T>(T output);

    public delegate void RequestFail(NetworkError error);

    public class NetworkError
    {
        /// <summary>No server named (GIFT_SERVER_URL unset).</summary>
        public const int NoServer = -1;
        /// <summary>The server could not be reached or did not answer in time.</summary>
        public const int ConnectionFailed = -2;
        /// <summary>The answer was not the JSON the operation expects.</summary>
        public const int BadAnswer = -3;

        /// <summary>One of the codes above, or the HTTP status of a non-2xx answer.</summary>
        public int code;
        /// <summary>
        /// For an HTTP error, the answer's body; otherwise the exception's text or a short reason.
        /// </summary>
        public string message;

        public NetworkError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public override string ToString()
        {
            return string.Format("NetworkError {0}: {1}", code, message);
        }
    }

    public class GiftAPIBaseInfo
    {
        public string gift_domain_development;
        public string gift_domain_production;
        public string gift_client_name;
    }

    public static class GiftAPIBaseHelper
    {
        /// <summary>
        /// The environment variable naming the server every request goes to, e.g. http://127.0.0.1:5123.
        /// The domains of GiftAPIBaseInfo are never called.
        /// </summary>
        public const string ServerUrlVariable = "GIFT_SERVER_URL";

        private static GiftAPIBaseInfo s_BaseInfo;

        public static void ConfigAPIBaseInfo(GiftAPIBaseInfo baseInfo)
        {
            s_BaseInfo = baseInfo;
        }

        public static string ServerUrl()
        {
            string url = Environment.GetEnvironmentVariable(ServerUrlVariable);
            return string.IsNullOrEmpty(url) ? null : url.TrimEnd('/');
        }

        public static string ClientName()
        {
            return s_BaseInfo == null ? null : s_BaseInfo.gift_client_name;
        }
    }

    /// <summary>
    /// An operation names the path of its request on the server.
    /// </summary>
    public class GiftAPIOperation
    {
        public string Path { get; protected set; }
    }

    public class GiftAPI<TOp, TIn>
        where TOp : GiftAPIOperation, new()
        where TIn : new()
    {
        public TOp operation = new TOp();
        public TIn input = new TIn();
    }

    /// <summary>
    /// Posts API.input as JSON to the server's operation path, reads the answer as TOut and calls back
    /// on the frame loop's thread: success with the answer, or fail with a NetworkError for every failure.
    /// </summary>
    public class GiftClientRequest<TOp, TIn, TOut>
        where TOp : GiftAPIOperation, new()
        where TIn : new()
        where TOut : class
    {
        public GiftAPI<TOp, TIn> API = new GiftAPI<TOp, TIn>();

        public void Request(RequestSuccess<TOut> success, RequestFail fail)
        {
            string server = GiftAPIBaseHelper.ServerUrl();
            if (server == null)
            {
                NetworkError error = new NetworkError(NetworkError.NoServer, GiftAPIBaseHelper.ServerUrlVariable + " is not set");
                // The failure is posted like a network answer rather than called here, so callers
                // get every result the same way.
                Player.Post(() => Deliver(null, error, success, fail));
                return;
            }
            // The URL, body, device id and client name are all taken here, before Task.Run, so
            // Send reads no shared or engine state off the frame loop's thread.
            string url = server + API.operation.Path;
            string body = JsonMapper.ToJson(API.input);
            string deviceId = GiftDeviceCommonInfoFetcher.DeviceId();
            string clientName = GiftAPIBaseHelper.ClientName();
            // The task is not awaited; the result comes back only through Deliver.
            Task.Run(() => Send(url, body, deviceId, clientName, success, fail));
        }

        private static async Task Send(string url, string body, string deviceId, string clientName,
                                       RequestSuccess<TOut> success, RequestFail fail)
        {
            TOut output = null;
            NetworkError error = null;
            try
            {
                using (HttpClient http = new HttpClient())
                using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    // A request over 15 seconds throws and ends up as ConnectionFailed in the
                    // outer catch.
                    http.Timeout = TimeSpan.FromSeconds(15);
                    message.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    message.Headers.Add("X-Device-Id", deviceId);
                    // The client name header is sent only when GiftAPIBaseInfo gave one.
                    if (!string.IsNullOrEmpty(clientName))
                    {
                        message.Headers.Add("X-Client-Name", clientName);
                    }
                    using (HttpResponseMessage response = await http.SendAsync(message))
                    {
                        // The body is read before the status check, so a non-2xx answer carries
                        // the server's text as its message.
                        string text = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            error = new NetworkError((int)response.StatusCode, text);
                        }
                        else
                        {
                            try
                            {
                                output = JsonMapper.ToObject<TOut>(text);
                                // Success never receives null: a null mapping is reported as
                                // BadAnswer.
                                if (output == null)
                                {
                                    error = new NetworkError(NetworkError.BadAnswer, "empty answer");
                                }
                            }
                            catch (Exception e)
                            {
                                // Caught here, so a parse error is reported as BadAnswer and not
                                // as ConnectionFailed.
                                error = new NetworkError(NetworkError.BadAnswer, e.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any other exception, the timeout included, becomes ConnectionFailed.
                error = new NetworkError(NetworkError.ConnectionFailed, e.Message);
            }
            Player.Post(() => Deliver(output, error, success, fail));
        }

        private static void Deliver(TOut output, NetworkError error, RequestSuccess<TOut> success, RequestFail fail)
        {
            // A null callback is allowed; its result is then dropped.
            if (error != null)
            {
                if (fail != null)
                {
                    fail(error);
                }
            }
            else if (success != null)
            {
                success(output);
            }
        }
    }
}
