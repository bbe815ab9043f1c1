/*
 * Sends HTTP requests and returns the response body as text, or reports success or failure through
 * an HTTP status code. The two body-returning methods build a fresh HttpClient per call, copy
 * every public property of a header object into request headers, and add a fixed set of "mc-"
 * identification headers when an identification object is also given. Both block on each async
 * call with .Result, so they run synchronously. Failures are logged and returned as a string that
 * starts with "[ERRO] - ", never thrown. The status-code method uses HttpWebRequest and lets its
 * exceptions reach the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using SyveTix.Classes;

namespace SyveTix
{
    public class ApiRequest
    {
        public static String RequestStatusCodeHeader(string urlbase, Object header, string metodo, bool blnEnviaPost = false, string sCorpo = "", IdentificacaoSyveTix idSyveTix = null)
        {
            try
            {
                // This is a static, process-wide setting, so each call sets TLS 1.2 for every
                // later request in the process.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(urlbase);

                    if (header != null)
                    {
                        // Each property value is cast to string, so a non-string property throws
                        // InvalidCastException. That lands in the catch and comes back as an
                        // "[ERRO]" string.
                        foreach (var prop in header.GetType().GetProperties())
                            client.DefaultRequestHeaders.Add(prop.Name, Util.CabecalhoAscii((string)GetPropValue(header, prop.Name)));

                        // The identification headers are added only inside the header null check,
                        // so idSyveTix is ignored when header is null.
                        if (idSyveTix != null)
                        {
                            client.DefaultRequestHeaders.Add("mc-aplicacao", "syvetix");
                            client.DefaultRequestHeaders.Add("mc-versao", idSyveTix.Versao);
                            client.DefaultRequestHeaders.Add("mc-ip", idSyveTix.Ip);
                            client.DefaultRequestHeaders.Add("mc-cnpj", idSyveTix.Cnpj);
                            client.DefaultRequestHeaders.Add("mc-numero_empresa", idSyveTix.NumeroEmpresa);
                            client.DefaultRequestHeaders.Add("mc-host", idSyveTix.Host);
                            client.DefaultRequestHeaders.Add("mc-pdv", idSyveTix.Pdv);
                            client.DefaultRequestHeaders.Add("mc-isdll", idSyveTix.IsDll.ToString());
                            client.DefaultRequestHeaders.Add("mc-pinpad", idSyveTix.InfoPinPad);
                        }
                    }

                    HttpResponseMessage result = null;
                    if (!blnEnviaPost)
                        result = client.GetAsync(metodo).Result;
                    else
                    {
                        StringContent stringContent = null;
                        // With an empty or whitespace body, stringContent stays null and the POST
                        // goes out with no body. Otherwise StringContent uses its default
                        // text/plain UTF-8 content type.
                        if (!string.IsNullOrWhiteSpace(sCorpo))
                        {
                            //conteúdo JSON
                            stringContent = new StringContent(sCorpo);
                        }
                        result = client.PostAsync(metodo, stringContent).Result;
                    }

                    String conteudo;
                    // Disposing the content after it is read as a string frees the response stream
                    // before the client is disposed.
                    using (HttpContent content = result.Content)
                        conteudo = content.ReadAsStringAsync().Result;

                    return conteudo;
                }
            }
            catch (Exception e)
            {
                // The same message is logged twice, differing only in the last flag. The second
                // entry and the following ones use false for it.
                Util.AdicionaLog("ERRO - Nao foi possivel realizar a requisicao http, url: " + urlbase + ", endpoint: " + metodo, null, /*blnMostraLog*/false, /*blnLocal*/ true);
                Util.AdicionaLog("ERRO - Nao foi possivel realizar a requisicao http, url: " + urlbase + ", endpoint: " + metodo, null, false, false);
                Util.AdicionaLog("ERRO - " + e.Message, null, false, false);
                Util.AdicionaLog("ERRO - ", e.StackTrace, false, false);
                // Callers have to check for this prefix, because errors come back as the normal
                // return value.
                return "[ERRO] - " + e.Message;
            }
        }

        /// <summary>
        /// Returns the status code of a GET to url, with the timeout in milliseconds (30 seconds by
        /// default). GetResponse throws WebException for timeouts and error statuses, and nothing
        /// here catches it.
        /// </summary>
        public static HttpStatusCode  RequestStatusCode(string url, int timeout = 30000)
        {
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeout;
            using (var response = request.GetResponse() as HttpWebResponse)
            {
                // The cast with "as" yields null when the response is not an HttpWebResponse, and
                // that case is turned into an exception.
                if (response == null)
                    throw new InvalidOperationException("Erro na requisição");
                else
                    return response.StatusCode;
            }
        }

        /// <summary>
        /// Reads a public property by name through reflection. It returns null when no such
        /// property exists, through the null-conditional call.
        /// </summary>
        private static object GetPropValue(object src, string propName)
        {
            return src.GetType().GetProperty(propName)?.GetValue(src, null);
        }

        /// <summary>
        /// Works like RequestStatusCodeHeader, except that urlbase itself is the full request
        /// address and no relative endpoint is added.
        /// </summary>
        public static String RequestUrl(string urlbase, Object header, bool blnEnviaPost = false, string sCorpo = "", IdentificacaoSyveTix idSyveTix = null)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(urlbase);

                    if (header != null)
                    {
                        foreach (var prop in header.GetType().GetProperties())
                            client.DefaultRequestHeaders.Add(prop.Name, Util.CabecalhoAscii((string)GetPropValue(header, prop.Name)));

                        if (idSyveTix != null)
                        {
                            client.DefaultRequestHeaders.Add("mc-aplicacao", "syvetix");
                            client.DefaultRequestHeaders.Add("mc-versao", idSyveTix.Versao);
                            client.DefaultRequestHeaders.Add("mc-ip", idSyveTix.Ip);
                            client.DefaultRequestHeaders.Add("mc-cnpj", idSyveTix.Cnpj);
                            client.DefaultRequestHeaders.Add("mc-numero_empresa", idSyveTix.NumeroEmpresa);
                            client.DefaultRequestHeaders.Add("mc-host", idSyveTix.Host);
                            client.DefaultRequestHeaders.Add("mc-pdv", idSyveTix.Pdv);
                            client.DefaultRequestHeaders.Add("mc-isdll", idSyveTix.IsDll.ToString());
                            client.DefaultRequestHeaders.Add("mc-pinpad", idSyveTix.InfoPinPad);
                        }
                    }

                    HttpResponseMessage result = null;
                    // BaseAddress is passed as an absolute Uri, so the request goes to urlbase
                    // exactly as given.
                    if (!blnEnviaPost)
                        result = client.GetAsync(client.BaseAddress).Result;
                    else
                    {
                        StringContent stringContent = null;
                        if (!string.IsNullOrWhiteSpace(sCorpo))
                        {
                            //conteúdo JSON
                            stringContent = new StringContent(sCorpo);
                        }
                        result = client.PostAsync(client.BaseAddress, stringContent).Result;
                    }

                    String conteudo;
                    using (HttpContent content = result.Content)
                        conteudo = content.ReadAsStringAsync().Result;

                    return conteudo;
                }
            }
            catch (Exception e)
            {
               // Unlike the other method, the endpoint is not logged, and the message and stack
               // trace go into a single entry.
               Util. AdicionaLog("ERRO - Nao foi possivel realizar a requisicao http, url: " + urlbase, null, false, true);
                Util.AdicionaLog("ERRO - " + e.Message, e.StackTrace, false, false);
                return "[ERRO] - " + e.Message;
            }
        }
    }
}
