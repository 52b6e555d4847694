/*
 * Looks up a tag of an order by its code at the Digital Factory API; GetJson also returns error
 * bodies, so an HTTP error still yields a TagByCodeRes.
 */
using System;
using API5net.Properties;
using Api5Net.ApiCalls.DigitalFactory.Models;
using Newtonsoft.Json;

namespace Api5Net.ApiCalls.DigitalFactory.WebClients
{
    public class DigiFactoryTagByCodeWC
    {
        public TagByCodeRes GetTagByCode(int orderId, string code)
        {
            string uri = Settings.Default.URLApi5asecServices + "/v1/factory/orders/tag-by-code?orderId=" + orderId + "&code=" + Uri.EscapeDataString(code);
            return JsonConvert.DeserializeObject<TagByCodeRes>(new WebClientWithTimeout().GetJson(uri));
        }
    }
}
