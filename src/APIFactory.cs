/*
 * Looks up tags and service-provider records on a remote service, then rewrites the remote article
 * and service ids into local 5net ids through DataManagerWcfNS. Each lookup method follows the
 * same path: force TLS 1.2, fetch, log timings, translate ids, and map failures. A remote 404 is
 * logged and the method returns whatever result was assigned, which is null when the fetch itself
 * failed. A missing local id becomes a NotFound WebFaultException, and any other WebFaultException
 * status becomes InternalServerError. Tags and ServiceProvider are the result shapes these lookups
 * fill.
 */
using System;
using System.Net;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using _5NetUtil;
using Api5Net.ApiCalls.DigitalFactory.Models;
using Api5Net.ApiCalls.DigitalFactory.WebClients;
using Newtonsoft.Json;
using WcfDataLayer;


namespace API5net {
    using System.Runtime.Serialization;

    /// <summary>
    /// Result of SearchServiceProviderIn5asecService, filled by JsonConvert from the response body.
    /// When positive, id_article and id_service arrive as remote ids and are overwritten with local
    /// ids before the object is returned.
    /// </summary>
    public class ServiceProvider
    {
        [DataMember(Order = 1)]
        public int id_article { get; set; }

        [DataMember(Order = 2)]
        public int id_service { get; set; }
        
        [DataMember(Order = 5)]
        public string max_weight { get; set; }

        [DataMember(Order = 6)]
        public bool sur_site { get; set; }

        [DataMember(Order = 7)]
        public string nom_sous_traitant { get; set; }

        [DataMember(Order = 8)]
        public int sous_traitant { get; set; }
    }

    /// <summary>
    /// Tag record returned by both tag lookups. Every field is a string, so numeric ids such as
    /// article_id must be parsed, and article_id is replaced by the local article id in text form.
    /// </summary>
    public class Tags
    {
        [DataMember(Order = 1)]
        public string id { get; set; }

        [DataMember(Order = 2)]
        public string customer_id { get; set; }

        [DataMember(Order = 3)]
        public string order_id { get; set; }

        [DataMember(Order = 4)]
        public string article_id { get; set; }

        [DataMember(Order = 5)]
        public string brand_id { get; set; }

        [DataMember(Order = 6)]
        public string color_id { get; set; }

        [DataMember(Order = 7)]
        public string size_id { get; set; }

        [DataMember(Order = 8)]
        public string comment { get; set; }


    }

    public class APIFactory {
        /// <summary>
        /// Fetches the tag through DigiFactoryTagByCodeWC instead of building a URI. orderid must
        /// be numeric, because int.Parse throws FormatException, which neither catch clause
        /// handles, so it reaches the caller unchanged.
        /// </summary>
        public Tags SearchTagByCodeIn5asecService(string url, string tagCode, string orderid, NTLog log, DataManagerWcfNS dc)
        {
            Tags tag = null;
                        log.TraceMethod();
            TagByCodeRes res = null;
            try
            {
                log.Debug("Prepare the search of " + tagCode + "  in 5asecService tags");
                DateTime now = DateTime.Now;
                // SecurityProtocol is a process-wide setting, so this forces TLS 1.2 for every
                // later connection made through ServicePointManager, not only for this call.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                DigiFactoryTagByCodeWC dg = new DigiFactoryTagByCodeWC();
                res = dg.GetTagByCode(int.Parse(orderid), tagCode);
                tag = res.Tag;
                TimeSpan timeTaken = DateTime.Now - now;
                // TotalSeconds is the whole elapsed time, not the remainder after minutes, and the
                // "0" format rounds minutes. For example, 75 seconds logs as "1m 75.00sec".
                log.Debug("Get response from central in: " + timeTaken.TotalMinutes.ToString("0") + "m " + timeTaken.TotalSeconds.ToString("0.00") + "sec");

                // The null-conditional guard skips the mapping when no tag came back or the tag
                // carries no article id, and the tag is then returned unchanged.
                if (string.IsNullOrEmpty(tag?.article_id) == false)
                {
                    int id_article_5net = dc.GetArticle5netIDById5asecServices(int.Parse(tag.article_id));
                    if (id_article_5net > 0)
                    {
                        log.Debug("ARTICLE 5NET TROUVE");
                        tag.article_id = id_article_5net.ToString();
                    }
                    else
                    {
                        log.Debug("ARTICLE 5NET NON TROUVE");
                        // This throw is caught by the WebFaultException clause of the same try,
                        // which throws a fresh NotFound fault to the caller.
                        throw new WebFaultException(HttpStatusCode.NotFound);
                    }
                }
            }
            catch (WebException ex)
            {
                log.TraceException(ex);
                // Only a 404 is absorbed: it is logged, and the method falls through to return
                // tag, which is still null if the fetch threw. Any other WebException propagates,
                // including one that has no response at all.
                if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
                    log.Debug("TAG NON TROUVE");
                else
                    throw ex;
            }
            catch (WebFaultException fex)
            {
                // Translates WebFaultExceptions raised in the try block. NotFound keeps its
                // status, and any other status is reported as InternalServerError.
                if (fex.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new WebFaultException(HttpStatusCode.NotFound);
                }
                else
                {
                    throw new WebFaultException(HttpStatusCode.InternalServerError);
                }

            }
            return tag;

}


        /// <summary>
        /// Same flow as SearchTagByCodeIn5asecService, but it builds the URI and fetches raw JSON
        /// itself. For orderid "12" and cardBarCode "AB" it requests url +
        /// "/v1/factory/orders/12/tags/AB". The pieces are concatenated without escaping.
        /// </summary>
        public Tags SearchTagIn5asecService(string url, string cardBarCode, string orderid, NTLog log, DataManagerWcfNS dc)
        {
            string uri = url + "/v1/factory/orders/" + orderid + "/tags/" + cardBarCode;

            Tags tag = null;
            log.TraceMethod();
            try {
                log.Debug("Prepare the search of "+ cardBarCode+ "  in 5asecService tags");
                DateTime now = DateTime.Now;
                WebClientWithTimeout wc = new WebClientWithTimeout();
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                wc.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                string response = wc.DownloadString(uri);
                TimeSpan timeTaken = DateTime.Now - now;
                log.Debug("Get response from central in: " + timeTaken.TotalMinutes.ToString("0") + "m " + timeTaken.TotalSeconds.ToString("0.00") + "sec");
                tag = JsonConvert.DeserializeObject<Tags>(response);
                // Subtracting the download time from the total elapsed time isolates
                // deserialization. If 2.0 s have passed and the download took 1.5 s, 0.5 s is
                // logged.
                timeTaken = DateTime.Now - now - timeTaken;
                log.Debug("Deserialize : " + timeTaken.TotalMinutes.ToString("0") + "m " + timeTaken.TotalSeconds.ToString("0.00") + "sec");
                timeTaken = DateTime.Now - now;
                log.Debug("Total : " + timeTaken.TotalMinutes.ToString("0") + "m " + timeTaken.TotalSeconds.ToString("0.00") + "sec");

                // An empty article_id skips the mapping. Otherwise a local id of zero or less
                // means the article is unknown locally, and the call ends as NotFound through the
                // catch below.
                if (string.IsNullOrEmpty(tag.article_id) == false)
                {
                    int id_article_5net = dc.GetArticle5netIDById5asecServices(int.Parse(tag.article_id));
                    if (id_article_5net > 0)
                    {
                        log.Debug("ARTICLE 5NET TROUVE");
                        tag.article_id = id_article_5net.ToString();
                    }
                    else
                    {
                        log.Debug("ARTICLE 5NET NON TROUVE");
                        throw new WebFaultException(HttpStatusCode.NotFound);
                    }
                }
            }
            catch (WebException ex)
            {
                log.TraceException(ex);
                if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
                    log.Debug("TAG NON TROUVE");
                else
                    throw ex;
            }
            catch (WebFaultException fex )
            {
                if (fex.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new WebFaultException(HttpStatusCode.NotFound);
                }
                else
                {
                    throw new WebFaultException(HttpStatusCode.InternalServerError);
                }

            }
            return tag;
        
        }

        /// <summary>
        /// Fetches the service-provider record for one article and service pair from the
        /// "/v1/services/service-provider/articles/{idarticle}/services/{idservice}/weight" path,
        /// then translates both ids to local ids.
        /// </summary>
        public ServiceProvider SearchServiceProviderIn5asecService(string url, string idarticle, string idservice, NTLog log, DataManagerWcfNS dc)
        {
            string uri = url + "/v1/services/service-provider/articles/" + idarticle + "/services/" + idservice + "/weight";


            ServiceProvider serviceProvider = null;
            log.TraceMethod();
            try
            {
                log.Debug("Prepare the search of  " + idarticle +" "+ idservice + " in 5asecService service-provider");
                DateTime now = DateTime.Now;
                WebClientWithTimeout wc = new WebClientWithTimeout();
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                wc.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                string response = wc.DownloadString(uri);
                TimeSpan timeTaken = DateTime.Now - now;
                log.Debug("Get response from central in: " + timeTaken.TotalMinutes.ToString("0") + "m " + timeTaken.TotalSeconds.ToString("0.00") + "sec");
                serviceProvider = JsonConvert.DeserializeObject<ServiceProvider >(response);
                timeTaken = DateTime.Now - now - timeTaken;
                log.Debug("Deserialize : " + timeTaken.TotalMinutes.ToString("0") + "m " + timeTaken.TotalSeconds.ToString("0.00") + "sec");
                timeTaken = DateTime.Now - now;
                log.Debug("Total : " + timeTaken.TotalMinutes.ToString("0") + "m " + timeTaken.TotalSeconds.ToString("0.00") + "sec");

                // The article is mapped before the service, so a missing article ends with
                // NotFound before the service lookup runs. A remote id of zero or less skips its
                // mapping and is returned as received.
                if (serviceProvider.id_article >0)
                {
                    int id_article_5net = dc.GetArticle5netIDById5asecServices(serviceProvider.id_article);
                    if (id_article_5net > 0)
                    {
                        log.Debug("ARTICLE 5NET TROUVE");
                        serviceProvider.id_article = id_article_5net;
                    }
                    else
                    {
                        log.Debug("ARTICLE 5NET NON TROUVE");
                        throw new WebFaultException(HttpStatusCode.NotFound);
                    }
                }
                // The service id goes through its own lookup, GetService5netIDById5asecServices,
                // and follows the same rule: a result of zero or less raises NotFound.
                if (serviceProvider.id_service >0)
                {
                    int id_service_5net = dc.GetService5netIDById5asecServices(serviceProvider.id_service);
                    if (id_service_5net > 0)
                    {
                        log.Debug("SERVICE 5NET TROUVE");
                        serviceProvider.id_service = id_service_5net;
                    }
                    else
                    {
                        log.Debug("SERVICE 5NET NON TROUVE");
                        throw new WebFaultException(HttpStatusCode.NotFound);
                    }
                }
            }
            catch (WebException ex)
            {
                log.TraceException(ex);
                // On a 404 the method returns null, because serviceProvider is assigned only after
                // DownloadString succeeds.
                if (ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
                    log.Debug("PROVIDER NON TROUVE");
                else
                    throw ex;
            }
            catch (WebFaultException fex)
            {
                // The same status mapping as the tag lookups: NotFound passes through, and
                // everything else becomes InternalServerError.
                if (fex.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new WebFaultException(HttpStatusCode.NotFound);
                }
                else
                {
                    throw new WebFaultException(HttpStatusCode.InternalServerError);
                }

            }
            return serviceProvider;

        }
    }
}
