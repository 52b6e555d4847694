/*
 * Defines the JSON body types for the newordercons and b2bfactory2 POST operations. NewOrderCons
 * nests a customer, a payment reference, a location with its slot, order notes and a list of
 * services, while SearchMdl carries one search string. None of these types has DataContract
 * attributes, so their public properties are serialized under their names exactly as written, and
 * lowercase names such as first_name become the JSON keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;

namespace API5net.Models
{
    public class NewOrderCons
    {
        public Customer customer { get; set; }
        public Stripe stripe { get; set; }
        public Location location { get; set; }
        public OrderInfo order { get; set; }
        public List<Service> services { get; set; }

        /// <summary>
        /// Json.NET turns the whole nested object into JSON text. Unset nested members appear as
        /// null.
        /// </summary>
        public override string ToString() => JsonConvert.SerializeObject(this);

    }

    public class Customer
    {
        public string first_name { get; set; }

        public string last_name { get; set; }

        public string email { get; set; }

        public string phone_number { get; set; }
    }

    public class Location
    {
        public int id { get; set; }

        public string name { get; set; }

        public string address { get; set; }

        /// <summary>
        /// Latitude and longitude are JSON numbers, and a missing value leaves 0.
        /// </summary>
        public double latitude { get; set; }

        public double longitude { get; set; }

        public string type { get; set; }

        public Slot slot { get; set; }
    }

    public class OrderInfo
    {
        public string origin { get; set; }

        public string notes { get; set; }
    }

    public class Service
    {
        public string comment { get; set; }

        public int id { get; set; }

        public string name { get; set; }
    }

    public class Slot
    {
        public int id { get; set; }

        public string name { get; set; }

        public string qrcode { get; set; }

    }

    public class Stripe
    {
        public string payment_intent_id { get; set; }

        public string customer_id { get; set; }
    }

    public class SearchMdl
    {
        /// <summary>
        /// The backing field exposed through SearchString, which is the JSON key a caller sends.
        /// </summary>
        private string _SearchString;

        public string SearchString
        {
            get { return _SearchString; }
            set { _SearchString = value; }
        }
    }
}
