/*
 * A price for one article and service pair, with its id.
 */
namespace _5netEntitiesAPI5net
{
    public class pricelist
    {
        public int id { get; set; }
        public string article { get; set; }
        public string service { get; set; }
        public decimal price { get; set; }
    }
}
