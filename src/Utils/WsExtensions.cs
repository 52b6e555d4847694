/*
 * Classifies a search string by its format. A static list of patterns is built once in the static
 * constructor and scanned in insertion order. The first SearchTypeItem whose regex, and optional
 * extra check, accepts the string decides the ECustomerSearchType. Blank input gives None, and
 * input that matches no pattern falls back to B2BNom.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace API5net.Utils
{
    public static class WsExtensions
    {

        /// <summary>
        /// This list is filled only in the static constructor, and its order is the order in which
        /// matches are tried.
        /// </summary>
        private static List<SearchTypeItem> SearchItems;
        static WsExtensions()
        {
            SearchItems = new List<SearchTypeItem>();
            SearchItems.Add(new SearchTypeItem(ECustomerSearchType.MiniTag,"8 chiffres", "^[0-9]{8}$"));
            // The middle argument is a human-readable hint. Only the regex decides a match.
            SearchItems.Add(new SearchTypeItem(ECustomerSearchType._5sce, "]ppnnnnnnc c=nnnnnn mod 9", "^\\][a-zA-Z]{2}[0-9]{7}$"));
            // Example: "/FR1234567890" is '/', two letters and ten digits, so it yields
            // B2BCarteClient.
            SearchItems.Add(new SearchTypeItem(ECustomerSearchType.B2BCarteClient, "/FR1234567890", "^\\/[a-zA-Z]{2}[0-9]{10}$"));
            SearchItems.Add(new SearchTypeItem(ECustomerSearchType.B2BCarteEmployee, "[FR123456789E", "^\\[[a-zA-Z]{2}[0-9]{9}E$"));
            SearchItems.Add(new SearchTypeItem(ECustomerSearchType.B2Bepi, "#FR123454678", "^\\#[a-zA-Z]{2}[0-9]{8}$"));
        }

        public static ECustomerSearchType GetSearchType(this string SearchString, string PaisISO)
        {
            var result = ECustomerSearchType.None;

            // Null, empty or whitespace-only input never reaches the patterns.
            if (string.IsNullOrWhiteSpace(SearchString)) return ECustomerSearchType.None;

            result = ECustomerSearchType.B2BNom;
            foreach (var item in SearchItems)
            {
                if (item.IsMatch(SearchString))
                    return item.SearchType;
            }

            return result;
        }

    }

    public class SearchTypeItem
    {
        /// <summary>
        /// Optional extra predicate. When it is null, the regex alone decides.
        /// </summary>
        readonly System.Func<string, bool> Check;
        /// <summary>
        /// This leaves Regex null, so a Regex must be assigned before IsMatch is called.
        /// </summary>
        public SearchTypeItem()
        {

        }
        public SearchTypeItem(ECustomerSearchType searchType, string description, string regex, System.Func<string, bool> FCheck = null)
        {
            SearchType = searchType;
            Description = description;
            Regex = regex;
            Check = FCheck;
        }

        public ECustomerSearchType SearchType { get; set; }
        public string Description { get; set; }
        public string Regex { get; set; }
 


        /// <summary>
        /// Every pattern is anchored with ^ and $, so the whole string must match. "[FR123456789E"
        /// passes the B2BCarteEmployee pattern (two letters, nine digits, trailing E), and Check
        /// runs only after the regex succeeds.
        /// </summary>
        public bool IsMatch(string param)
        {
            Regex rx = new Regex(Regex);
            if (rx.Match(param).Success)
                return (Check != null ? Check(param) : true );

            return false;
        }
    }
}
