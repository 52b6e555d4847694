/*
 * A named subscription held under idcliente, from startDate to an optional endDate.
 */
using System;

namespace FT.ApiSubcription.Model
{
    public class Subcription
    {
        public string idcliente { get; set; }
        public string name { get; set; }
        public DateTime startDate { get; set; }
        public DateTime? endDate { get; set; }
    }
}
