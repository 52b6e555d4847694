/*
 * Declares the reply envelopes the service returns and a few small data holders. responsefactory
 * and response both carry errorCode, messageToDisplay and succes alongside their payload lists,
 * and each operation fills the list that fits its result. DataMember Order fixes the JSON field
 * order, and members without an Order are written first. In response, customer and pricelist
 * therefore come before errorCode.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using WcfDataLayer;

namespace API5net
{
    /// <summary>
    /// Holds values by name as plain strings. exp and iat stay text, so any time comparison needs
    /// parsing first.
    /// </summary>
    public class TokenObjectUser
    {
        public string user { get; set; }
        public string exp { get; set; }
        public string iat { get; set; }
        public string id { get; set; }
        public string pays { get; set; }
    }

    /// <summary>
    /// A DataContract with three string members. Unset members are written as null.
    /// </summary>
    [DataContract]
    public class NewOrderDigiLocker
    {
        [DataMember]
        public string Nom { get; set; }
        [DataMember]
        public string Prenom { get; set; }
       
        [DataMember]
        public string NrCasier { get; set; }

        
    }

    [DataContract]
    public class responsefactory
    {
        /// <summary>
        /// EmitDefaultValue = true is already the default, so a null orderlist is written as null
        /// rather than omitted.
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = true)]
        public List<orderfactory> orderlist { get; set; }

        [DataMember(Order = 2)]
        public int errorCode { get; set; }

        [DataMember(Order = 3)]
        public string messageToDisplay { get; set; }

        [DataMember(Order = 4)]
        public bool succes { get; set; }

        [DataMember(Order = 5)]
        public List<customerprofil> customerlist { get; set; }

        /// <summary>
        /// Carries a single tag object, not a list, for the tag lookups.
        /// </summary>
        [DataMember(Order = 6)]
        public _5netEntitiesAPI5net.tag tag { get; set; }

        [DataMember(Order = 7)]
        public List<_5netEntitiesAPI5net.productiontype> orderproductiontype { get; set; }

        [DataMember(Order = 8)]
        public string owner { get; set; }





    }

    [DataContract]
    public class response
    {
        /// <summary>
        /// EmitDefaultValue = false drops a null customer from the JSON, so clients must treat a
        /// missing key as no customer.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public customerprofil customer { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<_5netEntitiesAPI5net.pricelist> pricelist { get; set; }

        [DataMember(Order = 2)]
        public int errorCode { get; set; }

        [DataMember(Order = 3)]
        public string messageToDisplay { get; set; }

        [DataMember(Order = 4)]
        public bool succes { get; set; }

        [DataMember(Order = 5)]
        public List<customerprofil> customerlist { get; set; }

        [DataMember(Order = 6)]
        public List<CustomerLight> customerlistLight { get; set; }

        [DataMember(Order = 7)]
        public List<BonsPrivilegeInfos> vouchers { get; set; }

        /// <summary>
        /// rfm is nullable. With the default EmitDefaultValue, a missing score is written as null,
        /// unlike customer and pricelist.
        /// </summary>
        [DataMember(Order = 8)]
        public int? rfm { get; set; }

        [DataMember(Order = 9)]
        public string trialcardnumber { get; set; }
    }
}
