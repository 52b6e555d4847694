/*
 * A garment tag with article, brand, color, size and order ids, plus the employee and company it
 * is linked to; TagDigital reuses EmployeeTag and CompanyTag.
 */
namespace _5netEntitiesAPI5net
{
    public class tag
    {
        public string id { get; set; }
        public string code { get; set; }
        public string comment { get; set; }
        public int idarticle { get; set; }
        public int idbrand { get; set; }
        public int idcolor { get; set; }
        public int idsize { get; set; }
        public int orderid { get; set; }
        /// <summary>
        /// Both are reference types, left null when the JSON has no such object.
        /// </summary>
        public EmployeeTag employee { get; set; }
        public CompanyTag company { get; set; }
    }

    public class EmployeeTag
    {
        public string id { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
    }

    public class CompanyTag
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
