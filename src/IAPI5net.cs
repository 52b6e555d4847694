/*
 * Declares the HTTP/JSON service contract for the API and the enum of customer search kinds. Each
 * operation maps a URI template and HTTP verb to a method. Path segments in braces bind by name to
 * the method's string parameters, and two POST operations read a JSON body object. Replies come
 * back as response, responsefactory, EmployeeSearchResult or a plain string, all serialized as
 * JSON. ECustomerSearchType is the result of WsExtensions.GetSearchType, which classifies a raw
 * search string by its pattern.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using _5netEntities;
using _5netEntitiesAPI5net;
using WcfDataLayer;
using API5net.Models;
using System.ComponentModel;
using WcfDataLayer.WebModels;
namespace API5net
{
    /// <summary>
    /// GetSearchType returns None for blank input and B2BNom when no pattern matches. The other
    /// members are picked by regex, so "12345678" (eight digits) gives MiniTag and "#FR12345678"
    /// gives B2Bepi.
    /// </summary>
    public enum ECustomerSearchType
    {
        None =0,
        B2BNom=1,
        MiniTag =2,
        _5sce =3,
        B2BCarteClient=4,
        B2BCarteEmployee=5,
        B2Bepi=6,
    }



    /// <summary>
    /// SessionMode.Allowed lets the contract run on both sessionful and sessionless bindings.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IAPI5net
    {
        /// <summary>
        /// Mapped to HTTP HEAD. By HTTP rules a HEAD reply carries headers only, so a caller reads
        /// the status code rather than the response fields.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "HEAD", BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "healthcheck")]
        [Description("Description for HEAD /healthcheck")]
        response healthcheck();


        /// <summary>
        /// The first path segment binds to customer by name. A GET has no body, so the URI is the
        /// only input.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
           UriTemplate = "/{customer}/profile")]
        [Description("Description for Get /profile")]
        response customer_profile(string customer);

        /// <summary>
        /// This shares the {customer} segment with the profile route, and only the trailing literal
        /// segment tells the two apart.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
           UriTemplate = "/{customer}/getcustomer")]
        [Description("Description for Get /profile")]
        response customer_getcustomer(string customer);

        /// <summary>
        /// idcliente arrives as text from the path, and any numeric conversion happens in the
        /// implementation.
        /// </summary>
        [OperationContract]

        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
           UriTemplate = "/{idcliente}/getcustomerbyidcliente")]
        [Description("Description for Get /getcustomerbyidcliente")]
        response customer_getcustomerbyidcliente(string idcliente);



        /// <summary>
        /// A '/' inside the phone number would split it into two segments and the template would no
        /// longer match, so callers must URL-encode such characters.
        /// </summary>
        [OperationContract]
           [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
           ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
           UriTemplate = "/{phonenumber}/search")]
        [Description("Description for Get /searchPhoneNumber")]
        response phonenumber_search(string phonenumber);

        //privilege
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{cardNumber}/{shopCode}/getvouchers")]
        [Description("Description for Get /privilegeMaxima_getVouchers")]
        response privilegeMaxima_getVouchers(string cardNumber, string shopCode);

        //addvoucher on cust ticket
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{cardNumber}/{shopCode}/{ticketNumber}/{ticketSerie}/{idCliente}/addvouchers")]
        [Description("Description for Get /privilegeMaxima_addVouchers")]
        response privilegeMaxima_addVouchers(string cardNumber, string shopCode, string ticketNumber, string ticketSerie, string idCliente);

        //comsume voucher on cust ticket
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{voucherKey}/{shopCode}/{ticketNumber}/{ticketSerie}/comsumevoucher")]
        [Description("Description for Get /privilegeMaxima_comsumeVoucher")]
        response privilegeMaxima_comsumeVoucher(string voucherKey, string shopCode, string ticketNumber, string ticketSerie);

        //rfm
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{clientCode}/{shopCode}/getclientrfm")]
        [Description("Description for Get /getclientrfm")]
        response getclientrfm(string clientCode, string shopCode);

        /// <summary>
        /// UriTemplate compares literal segments case-insensitively, so the mixed-case
        /// "getclientrfmFromPrivCard" also matches a lowercase request.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{cardCode}/getclientrfmFromPrivCard")]
        [Description("Description for Get /getclientrfmfromprivcard")]
        response getclientrfmfromprivcard(string cardCode);

        //trialcardnumber
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{shopCode}/gettrialcardnumber")]
        [Description("Description for Get /gettrialcardnumber")]
        response gettrialcardnumber(string shopCode);

        /// <summary>
        /// The list goes back in response.pricelist, which is left out of the JSON entirely when
        /// null.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{id}/pricelist")]
        [Description("Description for Get /pricelist")]
        response pricelist(string id);


        /// <summary>
        /// This takes no parameters, and the reply's order data travels in
        /// responsefactory.orderlist.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/orderfactory")]
        [Description("Description for Get /orderfactory")]
        responsefactory OrdersFactory();

        /// <summary>
        /// critere is one path segment of free text, so it must be URL-encoded if it contains '/',
        /// '?' or '#'.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
           ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
           UriTemplate = "/{critere}/SearchOrderFactory")]
        [Description("Description for Get /SearchOrderFactory")]
        responsefactory SearchOrdersFactory(string critere);

        //return employee
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
           ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
           UriTemplate = "/{customer}/GetEmployeesProxi")]
        [Description("Description for Get /{customer}/GetEmployeesProxi")]
        EmployeeSearchResult GetEmployeesSearchResult(string customer);

        /// <summary>
        /// Same role as B2BFactory2, but the customer string travels in the path rather than in a
        /// JSON body.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{customer}/b2bfactory")]
        [Description("Description for Get /{customer}/b2bfactory")]
        responsefactory B2BFactory(string customer);

        /// <summary>
        /// WebInvoke with Method "GET" behaves like WebGet here. All three segments are required,
        /// because a missing one leaves the template unmatched.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{MiniTag}/{EmployeeId}/{ArticleId}/getminitag")]
        [Description("Description for GET /{MiniTag}/{EmployeeId}/{ArticleId}/getminitag")]
        responsefactory GetMiniTag(string MiniTag, string EmployeeId, string ArticleId);

        /// <summary>
        /// The single path segment is passed through as the Housse string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{Housse}/gethousse")]
        [Description("Description for GET /{Housse}/gethousse")]
        responsefactory GetHousse(string Housse);


        /// <summary>
        /// With Bare body style the JSON body maps directly onto SearchMdl with no wrapper, for
        /// example {"SearchString":"/FR1234567890"}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/b2bfactory2")]
        [Description("Description for POST /b2bfactory2")]
        responsefactory B2BFactory2(SearchMdl Search);

        /// <summary>
        /// Three path segments, in the order tag, customerb2b, orderid, bind to the three
        /// parameters.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{tag}/{customerb2b}/{orderid}/tags")]
        [Description("Description for Get /{tag}/tags")]
        responsefactory Tags(string tag, string customerb2b, string orderid);

        /// <summary>
        /// The b2bcodigo segment is passed through unchanged as the lookup key.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
          ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
          UriTemplate = "/{b2bcodigo}/b2b_bycodigo")]
        [Description("Description for Get /{b2bcodigo}/b2b_bycodigo")]
        responsefactory B2BGetByCodigo(string b2bcodigo);

        /// <summary>
        /// NrTicket stays a string, so leading zeros in a ticket number survive.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
          ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
          UriTemplate = "/{NrTicket}/b2b_byticketnr")]
        [Description("Description for Get /{NrTicket}/b2b_byticketnr")]
        responsefactory b2b_byticketnr(string NrTicket);

        /// <summary>
        /// The tag and order id both come from the path.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
          ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
          UriTemplate = "/{tag}/{orderid}/tagbycode")]
        [Description("Description for Get /{tag}/{orderid}/tagbycode")]
        responsefactory TagByCode(string tag,string orderid);

        /// <summary>
        /// The housse segment is the only input, and the result comes back as a responsefactory.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{housse}/ordertag")]
        [Description("Get an order by the vo er associated Get /{housse}/ordertag")]
        responsefactory OrderTag(string housse);

        /// <summary>
        /// Three identifiers from the path select the production types, which are returned in
        /// responsefactory.orderproductiontype.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/{idcommande}/{idarticle}/{idservice}/orderproductiontype")]
        [Description("Description for Get /{idcommande}/{idarticle}/{idservice}/orderproductiontype")]
        responsefactory OrderProductionType(string idcommande, string idarticle, string idservice);


        /// <summary>
        /// id comes from the path, and state is not in the template, so it is read from the Bare
        /// body. The body must therefore be a JSON string literal such as "done", including the
        /// quotes.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare,
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "/order/{id}/state")]
        [Description("Description for POST /order/{id}/state")]
        responsefactory order_update_state(string id, string state);

        /// <summary>
        /// The Bare body deserializes straight into NewOrderCons. The string result is written as a
        /// quoted JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare,
            UriTemplate = "/newordercons")]
        [Description("Description for POST /newordercons")]
        string newordercons(NewOrderCons nod);

        /// <summary>
        /// All three values come from the path, so this POST has no parameter bound to its body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare,
           ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
           UriTemplate = "/order/{id}/{serie}/{ticket}/ticket")]
        [Description("Description for POST /order/{id}/{serie}/{ticket}/ticket")]
        responsefactory order_update_ticket(string id, string serie, string ticket);
    }
}
