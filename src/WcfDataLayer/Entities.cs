/*
 * Plain data shapes of WcfDataLayer: shops, customer profiles with their subscriptions, privilege
 * vouchers, B2B tag data, and a factory order bundled with its details and covers.
 */
using System;
using System.Collections.Generic;
using _5netEntities;
using FT.ApiSubcription.Model;

namespace WcfDataLayer
{
    public class Loja
    {
        public int shop_id { get; set; }
        public int shop_code { get; set; }
        public string code_externe { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Adds nothing to Loja; it only gives the shop result its own type name.
    /// </summary>
    public class pWS_GetShop_By_IDResult : Loja
    {
    }

    public class customerprofil
    {
        public string id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public int shopId { get; set; }
        public string shopName { get; set; }
        public string appB2C_code { get; set; }
        public string card { get; set; }
        public DateTime updatebasedate_date { get; set; }
        /// <summary>
        /// Starts as an empty list, so a profile built without subscriptions has an empty list, not
        /// null, and callers can add to it directly.
        /// </summary>
        public List<Subcription> subcriptions { get; set; } = new List<Subcription>();
    }

    public class CustomerLight
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string ShopName { get; set; }
        public int ShopId { get; set; }
        public string CustomerId { get; set; }
    }

    /// <summary>
    /// Row shape in which every column but bpr_Key is nullable; BonsPrivilegeInfos has values of
    /// the same kinds, but only UsedDate is nullable there.
    /// </summary>
    public class BonsPrivilege
    {
        public long bpr_Key { get; set; }
        public string bpr_Card { get; set; }
        public decimal? bpr_Amount { get; set; }
        public DateTime? bpr_ValueDate { get; set; }
        public DateTime? bpr_CreatedDate { get; set; }
        public DateTime? bpr_UsedDate { get; set; }
        public int? bpr_ShopCode { get; set; }
        public int? bpr_TicketNumber { get; set; }
        public int? bpr_TicketSerie { get; set; }
        public string bpr_IdCliente { get; set; }
    }

    public class BonsPrivilegeInfos
    {
        public decimal Amount { get; set; }
        public DateTime ValueDate { get; set; }
        public long VoucherKey { get; set; }
        public DateTime? UsedDate { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class p_WSB2B_GetTagB2BResult
    {
        public string Comment { get; set; }
        public int idarticle { get; set; }
        public int idbrand { get; set; }
        public int idcolor { get; set; }
        public int idsize { get; set; }
    }

    /// <summary>
    /// Carries one order with its detail lines and cover codes as separate lists; Orders' own
    /// collections are excluded from data-contract serialization.
    /// </summary>
    public class orderfactory
    {
        public Orders order { get; set; }
        public List<OrdersDetails> orderdetail { get; set; }
        public List<Orders_Covers> ordercover { get; set; }
    }
}
