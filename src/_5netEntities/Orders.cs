/*
 * Order entities: an order header with ticket, customer and shop fields, its article lines, and
 * its cover codes, with the child rows linked back by ord_ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace _5netEntities
{
    public class Orders
    {
        public int ord_ID { get; set; }
        public int shop_ID { get; set; }
        public int ord_Status { get; set; }
        public int ord_BonStatus { get; set; }
        public int? ord_TicketSerie { get; set; }
        public int? ord_TicketNumber { get; set; }
        public int? ord_IdCliente { get; set; }
        public string ord_QRCode { get; set; }
        public string ord_CustomerName { get; set; }
        public string ord_CustomerPhone { get; set; }
        public string ord_ShopAddress { get; set; }
        public string ord_Notes { get; set; }
        public DateTime ord_CreatedDate { get; set; }

        /// <summary>
        /// Left out of data-contract serialization; both collections start as empty lists, not
        /// null, so code can add to them without a null check.
        /// </summary>
        [IgnoreDataMember]
        public ICollection<OrdersDetails> OrdersDetails { get; set; } = new List<OrdersDetails>();

        [IgnoreDataMember]
        public ICollection<Orders_Covers> Orders_Covers { get; set; } = new List<Orders_Covers>();
    }

    public class OrdersDetails
    {
        public int odt_ID { get; set; }
        /// <summary>
        /// Links the line to its Orders row by ord_ID; orderfactory carries such lines beside the
        /// order because the navigation collections are not serialized.
        /// </summary>
        public int ord_ID { get; set; }
        public int odt_ArticleID { get; set; }
        public int odt_ServiceID { get; set; }
        public int odt_Quantity { get; set; }
        public decimal odt_Price { get; set; }
    }

    public class Orders_Covers
    {
        public int oco_ID { get; set; }
        public int ord_ID { get; set; }
        public string oco_Code { get; set; }
    }
}
