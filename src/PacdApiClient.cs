/*
 * Wraps HTTP calls to a business-card import server: a login, two image uploads and two directory
 * list queries. Each call builds a fresh HttpClientHandler and HttpClient and disposes both when
 * it ends. Every request URL is the caller's host name plus a path constant from AppConstants.
 * Handlers take their proxy settings either from an explicit ProxySettingDate or from the stored
 * proxy file, which ProxyInfoLoad reads again on each call, and each handler build also sets the
 * process-wide Expect100Continue flag. Exceptions raised while sending are caught: login turns
 * them into an ERROR response object, and the other calls return the exception type name in place
 * of the response body.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Windows;
using WindowsFormsApplication3.Proxy;

namespace WindowsFormsApplication3
{
    /// <summary>
    /// Has no fields; each method creates and disposes its own handler and client.
    /// </summary>
    public class PacdApiClient
    {
        //パパッと！名刺取りこみくんログイン処理ラッパー
        public async Task<PacdLoginResponse> LoginAsync(string hostname, string userid, string password, ProxySettingDate proxyinfo = null)
        {
            // ログイン
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // Only empty strings trigger the fallback, not null. If any one of the three is empty,
            // all three are replaced from the stored general settings, so a passed host is never
            // combined with a stored password.
            if (hostname == "" || userid == "" || password == "")
            {
                PACASettings settings = LoadSetting();
                hostname = settings.Hostname;
                userid = settings.UserID;
                password = settings.Password;
            }

            // A null proxyinfo selects the overload that reads the stored proxy file. The handler
            // is built outside the try, so a failure here, such as a non-numeric proxy port in
            // int.Parse, reaches the caller as an exception instead of an ERROR response.
            using (var handler = (proxyinfo == null ? GetHttpClientHandlers() : GetHttpClientHandlers(proxyinfo)))
            {
                using (var client = GetHttpClient(handler))
                {

                    // Login is sent as a URL-encoded form body with the two fields loginId and
                    // password.
                    var form = new Dictionary<string, string>()
                    {
                        { "loginId", userid },
                        { "password", password },
                    };

                    try
                    {
                        string uri = hostname + AppConstants.ScanLoginURL;

                        var response = await client.PostAsync(uri, new FormUrlEncodedContent(form));
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // The body is read whatever the HTTP status and mapped onto
                        // PacdLoginResponse, whose Result is OK, NG or ERROR. An empty body yields
                        // null, which Program handles with null-conditional checks.
                        return JsonConvert.DeserializeObject<PacdLoginResponse>(responseContent);
                    }
                    catch (HttpRequestException error)
                    {
                        Logs.debug("### HttpRequestException ###");
                        Logs.debug(error.Message);
                        // For transport failures the inner exception's message becomes Reason.
                        // Program passes Reason to AppCommon.IsErrorProxy to choose between proxy
                        // and general settings in its error message.
                        return new PacdLoginResponse() { Result = "ERROR", Reason = error.InnerException.Message };
                    }
                    catch (Exception error)
                    {
                        Logs.debug($"### Exception: {error.GetType().Name} ###");
                        Logs.debug(error.Message);
                        // Any other failure here, including the TaskCanceledException raised on
                        // timeout, is also folded into an ERROR response rather than thrown.
                        return new PacdLoginResponse() { Result = "ERROR", Reason = error.Message };
                    }
                }
            }
        }

        //パパッと！名刺取りこみくんに画像の登録処理ラッパー
        public async Task<string> SendBizCardAsync(string hostname, MultipartFormDataContent content)
        {
            // Unlike LoginAsync, this always uses the stored proxy file; the multipart content is
            // built by the caller.
            using (var handler = GetHttpClientHandlers())
            {
                using (var client = GetHttpClient(handler))
                {
                    try
                    {
                        //パパッと！名刺取りこみくん SendBizCard API URI
                        string uri = hostname + AppConstants.ScanAddDirectoryURL;

                        var response = await client.PostAsync(uri, content);

                        //リクエストログ表示
                        Logs.debug("### 名刺画像のみ送信 ###");
                        Logs.debug($"{response}");
                        Logs.debug($"{response.Content}");
                        Logs.debug($"{await response.Content.ReadAsStringAsync()}");
                        Logs.debug($"##############################");

                        // Returns the raw response body; the caller decides success by passing it
                        // to AppCommon.IsResultOK.
                        return await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception error)
                    {
                        Logs.debug("###Error 名刺画像のみ送信 ###");
                        Logs.debug(error.GetType().Name);
                        Logs.debug(error.Message);
                        Logs.debug($"##############################");
                        // Callers count only an answer whose result is OK as success, so an
                        // exception type name is a failure.
                        return error.GetType().Name;

                    }
                }
            }
        }

        //パパッと！名刺取りこみくんに画像＋名刺情報の登録処理ラッパー
        public async Task<string> SendBizCardDataAsync(string hostname, MultipartFormDataContent content)
        {
            // Same URL and error handling as SendBizCardAsync; the two differ in the fields the
            // caller puts in the content and in what is logged.
            using (var handler = GetHttpClientHandlers())
            {
                using (var client = GetHttpClient(handler))
                {

                    try
                    {
                        //パパッと！名刺取りこみくん SendBizCard API URI
                        string uri = hostname + AppConstants.ScanAddDirectoryURL;
                        var response = await client.PostAsync(uri, content);
                        Logs.debug("### 名刺画像と名刺情報の送信 ###");
                        Logs.debug($"{await response.Content.ReadAsStringAsync()}");
                        Logs.debug($"##############################");
                        return await response.Content.ReadAsStringAsync(); 
                    }
                    catch (Exception error)
                    {
                        Logs.debug("###Error 名刺画像と名刺情報の送信 ###");
                        Logs.debug(error.GetType().Name);
                        Logs.debug(error.Message);
                        Logs.debug($"##############################");
                        return error.GetType().Name;
                    }
                }
            }
        }

        //パパッと！名刺取りこみくんの検索可能な共有電話帳一覧リストを取得
        public async Task<string> ListCommonDirectoryAsync(string hostname, string userid, string password)
        {
            using (var handler = GetHttpClientHandlers())
            {
                using (var client = GetHttpClient(handler))
                {
                    var form = new Dictionary<string, string>()
                    {
                        { "loginId", userid },
                        { "password", password },
                        {"limit", "0"}
                    };
                    var content = new FormUrlEncodedContent(form);

                    try
                    {

                        //パパッと！名刺取りこみくん 共有電話帳の取得 API URI
                        string uri = hostname + AppConstants.ScanCommonSearchDirectoryURL;

                        // Credentials are sent with every call rather than relying on a session
                        // from LoginAsync.
                        var response = await client.PostAsync(uri, content);

                        Logs.debug("### 登録可能共有電話帳一覧 ###");
                        Logs.debug($"{await response.Content.ReadAsStringAsync()}");
                        Logs.debug($"##############################");

                        return await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception error)
                    {

                        Logs.debug("###Error 登録可能共有電話帳一覧 ###");
                        Logs.debug(error.GetType().Name);
                        Logs.debug(error.Message);
                        Logs.debug($"##############################");

                        return error.GetType().Name;


                    }

                }
            }
        }

        //パパッと！名刺取りこみくんの個人別電話帳一覧リストを取得
        public async Task<string> ListPersonalDirectoryAsync(string hostname, string userid, string password)
        {
            // Same request as ListCommonDirectoryAsync apart from the URL constant, and it logs
            // nothing on success.
            using (var handler = GetHttpClientHandlers())
            {
                using (var client = GetHttpClient(handler))
                {
                    var form = new Dictionary<string, string>()
                    {
                        { "loginId", userid },
                        { "password", password },
                        {"limit", "0"}
                    };
                    var content = new FormUrlEncodedContent(form);

                    try
                    {
                        //パパッと！名刺取りこみくん 個人別電話帳の取得 API URI
                        string uri = hostname + AppConstants.ScanPersonalSearchDirectoryURL;

                        var response = await client.PostAsync(uri, content);
                        return await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception error)
                    {
                        Logs.debug(error.GetType().Name);
                        Logs.debug(error.Message);
                        return error.GetType().Name;
                    }

                }
            }
        }

        /// <summary>
        /// HttpClientオブジェクトを生成する。
        /// </summary>
        /// <param name="handler">HttpMessageHandlerオブジェクト</param>
        /// <param name="disposeHandler">HttpMessageHandlerを開放するかどうか</param>
        /// <returns>HttpClientオブジェクト</returns>
        static HttpClient GetHttpClient(HttpMessageHandler handler = null, bool disposeHandler = true)
        {
            // With a handler and disposeHandler true, disposing the client also disposes the
            // handler. With no handler, the client gets none of this class's proxy settings.
            var client = (handler == null) ? new HttpClient() : new HttpClient(handler, disposeHandler);
            client.DefaultRequestHeaders.Add("User-Agent", "PACA");
            // HttpClient's default timeout is 100 seconds, so each request here may run for up to
            // 160 seconds.
            client.Timeout = client.Timeout.Add(TimeSpan.FromMinutes(1));
            return client;
        }

        private static HttpClientHandler GetHttpClientHandlers()
        {
            // ServicePointManager.Expect100Continue is process-wide, so this choice also affects
            // requests made elsewhere in the process. When a proxy is used, requests are sent
            // without the Expect: 100-continue header.
            System.Net.ServicePointManager.Expect100Continue = !ProxyInfoLoad().IsProxy;

            var httpClientHandler = new HttpClientHandler();
            if (ProxyInfoLoad().IsProxy)
            {
                httpClientHandler.UseProxy = ProxyInfoLoad().IsProxy;
                // ProxyProtID holds the port as text. int.Parse throws if it is empty or not a
                // number, so IsProxy true needs a numeric port.
                httpClientHandler.Proxy = new WebProxy(ProxyInfoLoad().ProxyHostName, int.Parse(ProxyInfoLoad().ProxyProtID));
                if (ProxyInfoLoad().IsProxyUser)
                {
                    // Credentials are attached only when IsProxyUser is set; otherwise the proxy
                    // is used without authentication.
                    httpClientHandler.Proxy.Credentials = new NetworkCredential(ProxyInfoLoad().ProxyUser, ProxyInfoLoad().ProxyPW);
                }
            }
            else
            {
                httpClientHandler.UseProxy = ProxyInfoLoad().IsProxy;
            }

            return httpClientHandler;
        }

        /// <summary>
        /// Follows the same rules as the parameterless overload, but with the settings passed in by
        /// LoginAsync instead of the stored file.
        /// </summary>
        private static HttpClientHandler GetHttpClientHandlers(ProxySettingDate proxyinfo)
        {
            System.Net.ServicePointManager.Expect100Continue = !proxyinfo.IsProxy;

            var httpClientHandler = new HttpClientHandler();
            if (proxyinfo.IsProxy)
            {
                httpClientHandler.UseProxy = proxyinfo.IsProxy;
                httpClientHandler.Proxy = new WebProxy(proxyinfo.ProxyHostName, int.Parse(proxyinfo.ProxyProtID));
                if (proxyinfo.IsProxyUser)
                {
                    httpClientHandler.Proxy.Credentials = new NetworkCredential(proxyinfo.ProxyUser, proxyinfo.ProxyPW);
                }
            }
            else
            {
                httpClientHandler.UseProxy = proxyinfo.IsProxy;
            }

            return httpClientHandler;
        }

        /// <summary>
        /// Attaches the given cookie container, so cookies persist across requests made through
        /// handlers that share it. It sets no proxy credentials.
        /// </summary>
        private static HttpClientHandler GetHttpClientHandlers(System.Net.CookieContainer cookie)
        {
            System.Net.ServicePointManager.Expect100Continue = !ProxyInfoLoad().IsProxy;

            if (ProxyInfoLoad().IsProxy)
            {
                return new HttpClientHandler()
                {
                    CookieContainer = cookie,
                    Proxy = new WebProxy(ProxyInfoLoad().ProxyHostName, int.Parse(ProxyInfoLoad().ProxyProtID)),
                    UseProxy= ProxyInfoLoad().IsProxy
                };
            }

            return new HttpClientHandler()
            {
                CookieContainer = cookie,
                UseProxy = ProxyInfoLoad().IsProxy
            };


        }

        private static ProxySettingDate ProxyInfoLoad()
        {
            // The stored proxy settings are read as JSON text. A null or empty result means
            // nothing is stored and yields an all-off default, and with IsProxy false the callers
            // never reach int.Parse on its empty port.
            string proxyJson = ProxySetting.LoadFromBinaryFile();
            if (string.IsNullOrEmpty(proxyJson))
            {
                return new ProxySettingDate()
                {
                    IsProxy = false,
                    ProxyHostName = "",
                    ProxyProtID = "",
                    IsProxyUser = false,
                    ProxyUser = "",
                    ProxyPW = ""
                };
            }
            else
            {
                return ProxySetting.JsonDeserialize(proxyJson);
            }
        }


        //一般設定一式読み込み
        private PACASettings LoadSetting()
        {
            // Supplies the stored host, user and password for LoginAsync's fallback.
            return AppCommon.LoadFromBinaryFile();
        }
    }
}
