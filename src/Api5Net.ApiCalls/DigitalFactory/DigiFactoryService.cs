using System;
using System.Net;
using API5net;
using API5net.Properties;
using Api5Net.ApiCalls.DigitalFactory.Models;
using Api5Net.ApiCalls.DigitalFactory.WebClients;
using Newtonsoft.Json;

namespace Api5Net.ApiCalls.DigitalFactory
{
    // Client of the Digital Factory API (5àsec services) at Settings.URLApi5asecServices
    public static class DigiFactoryService
    {
        public static TagByCodeRes GetTagByCode(int orderId, string code)
        {
            return new DigiFactoryTagByCodeWC().GetTagByCode(orderId, code);
        }

        // The order that a cover or voucher code belongs to
        public static OrderTagRes GetOrderTag(string housse)
        {
            string uri = Settings.Default.URLApi5asecServices + "/v1/factory/covers/" + Uri.EscapeDataString(housse) + "/order";
            return JsonConvert.DeserializeObject<OrderTagRes>(new WebClientWithTimeout().GetJson(uri));
        }

        // null when the API knows no provider for that article and service
        public static ServiceProvider GetDigiServiceProvider(string idarticle, string idservice)
        {
            string uri = Settings.Default.URLApi5asecServices + "/v1/services/service-provider/articles/" + idarticle + "/services/" + idservice + "/weight";
            try
            {
                return JsonConvert.DeserializeObject<ServiceProvider>(new WebClientWithTimeout().DownloadString(uri));
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }
    }
}
