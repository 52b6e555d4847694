/*
 * Json.NET targets for Digital Factory answers: TagByCodeRes holds a tag or an errorCode,
 * OrderTagRes an orderId or an error, and ApiErrorHelper maps those integer codes, 0 meaning none.
 */
using _5netEntitiesAPI5net;

namespace Api5Net.ApiCalls.DigitalFactory.Models
{
    public class TagDigital : API5net.Tags
    {
        public string code { get; set; }
        public EmployeeTag employee { get; set; }
        public CompanyTag company { get; set; }
    }

    public class TagByCodeRes
    {
        public TagDigital Tag { get; set; }
        public int errorCode { get; set; }
        public string error { get; set; }
        public string tagOwner { get; set; }
    }

    public class OrderTagRes
    {
        public int error { get; set; }
        public int? orderId { get; set; }
        public string errorMessage { get; set; }
    }
}
