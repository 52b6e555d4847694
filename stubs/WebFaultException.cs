// Stand-in for System.ServiceModel.Web.WebFaultException: Mono's System.ServiceModel.Web (6.8) lacks the type,
// so code that names it can't run there. Compiled into API5net, it takes the place of the framework's type (warning CS0436).
using System.Net;
using System.ServiceModel;

namespace System.ServiceModel.Web
{
    public class WebFaultException : FaultException
    {
        public WebFaultException(HttpStatusCode statusCode) : base(statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
