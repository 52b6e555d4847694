/*
 * Production of an article-service pair: on site or by a subcontractor, with weight kept as text.
 */
namespace _5netEntitiesAPI5net
{
    public class productiontype
    {
        public int idarticle { get; set; }
        public int idservice { get; set; }
        public bool isonsiteproduction { get; set; }
        public int subcontractorid { get; set; }
        public string subcontractorname { get; set; }
        public string weight { get; set; }
    }
}
