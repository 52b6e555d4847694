/*
 * Wrapper of an employee search: succes and errorCode give the outcome, messageToDisplay the text,
 * and result the matching employees with name and card.
 */
using System.Collections.Generic;

namespace WcfDataLayer.WebModels
{
    public class EmployeeSearchResult
    {
        public bool succes { get; set; }
        public int errorCode { get; set; }
        public string messageToDisplay { get; set; }
        public List<EmployeeSearch> result { get; set; }
    }

    public class EmployeeSearch
    {
        public int id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string card { get; set; }
    }
}
