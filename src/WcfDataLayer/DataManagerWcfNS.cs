/*
 * Runs the API's SQL reads and writes against one PostgreSQL country database through Dapper.
 * SetConnectionString must be called first; after that every query opens its own short-lived
 * connection through Query or Execute, so no two statements share a transaction. Customer and
 * order reads go through two private loaders: each runs a main select, then fetches the child rows
 * (subscriptions, or details and covers) for all the found ids in one extra query each and
 * attaches them to their parents. Three select prefixes map plain, B2B and employee customers onto
 * the same customerprofil fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _5NetUtil;
using _5netEntities;
using _5netEntitiesAPI5net;
using Dapper;
using FT.ApiSubcription.Model;
using Npgsql;
using WcfDataLayer.WebModels;

namespace WcfDataLayer
{
    public class DataManagerWcfNS
    {
        /// <summary>
        /// Set by SetConnectionString; every connection in this class is built from it, so it must
        /// be set before the first query.
        /// </summary>
        string connectionString;

        /// <summary>
        /// The aliases rename the columns to the customerprofil field names. The left join keeps
        /// customers without a shop, with empty shop fields. Callers append a where clause to this
        /// text.
        /// </summary>
        const string CustomerSelect = @"select c.idcliente as id, c.firstname, c.lastname, c.shop_id as shopId, s.name as shopName,
            c.appb2c_code as appB2C_code, c.card, c.updatebasedate as updatebasedate_date
            from customer c left join shop s on s.shop_id = c.shop_id ";

        /// <summary>
        /// The id is cast to text and the name is returned as lastname, so that B2B rows fill the
        /// same customerprofil fields as CustomerSelect. The shop is matched by shop_code here, not
        /// by shop_id.
        /// </summary>
        const string B2BCustomerSelect = @"select b.id::text as id, b.name as lastname, s.shop_id as shopId, s.name as shopName, b.card
            from b2b_customer b left join shop s on s.shop_code = b.shop_code ";

        /// <summary>
        /// The inner join drops employees whose B2B customer row is missing. The shop shown is the
        /// employer's shop.
        /// </summary>
        const string EmployeeSelect = @"select e.id::text as id, e.firstname, e.lastname, s.shop_id as shopId, s.name as shopName, e.card
            from b2b_employee e join b2b_customer b on b.id = e.b2b_customer_id left join shop s on s.shop_code = b.shop_code ";

        public void SetConnectionString(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Returns a new, unopened connection. Dapper opens and closes it around each command.
        /// </summary>
        NpgsqlConnection Connection()
        {
            return new NpgsqlConnection(connectionString);
        }

        /// <summary>
        /// ToList materialises the rows before the using block disposes the connection.
        /// </summary>
        List<T> Query<T>(string sql, object param = null)
        {
            using (var cn = Connection())
                return cn.Query<T>(sql, param).ToList();
        }

        /// <summary>
        /// Returns the number of rows affected. The update methods compare this number with 0.
        /// </summary>
        int Execute(string sql, object param)
        {
            using (var cn = Connection())
                return cn.Execute(sql, param);
        }

        // shops

        public pWS_GetShop_By_IDResult GetShop_By_ID(int shopId)
        {
            // Returns null when the shop is unknown, inactive or closed, and callers cannot tell
            // these cases apart.
            return Query<pWS_GetShop_By_IDResult>("select * from shop where shop_id = @shopId and active and not closed", new { shopId }).FirstOrDefault();
        }

        public Loja GetShopByShopCodeExterne(string codeExterne)
        {
            // Unlike GetShop_By_ID, this lookup has no active or closed filter.
            return Query<Loja>("select * from shop where code_externe = @codeExterne", new { codeExterne }).FirstOrDefault();
        }

        public List<pricelist> getTabelaPrecoServicoByID(int id)
        {
            var rows = Query<pricelist>("select * from price_list where id = @id order by article, service", new { id });
            // An empty price list comes back as null, not as an empty list.
            return rows.Count > 0 ? rows : null;
        }

        // customers

        List<customerprofil> Customers(string where, object param)
        {
            // The where text is spliced in as it is, so callers pass fixed text and bind values as
            // parameters. The newest records come first, so FirstOrDefault picks the latest
            // update.
            var customers = Query<customerprofil>(CustomerSelect + where + " order by c.updatebasedate desc", param);
            // Distinct is needed because one idcliente can have several customer records.
            var ids = customers.Select(c => c.id).Distinct().ToArray();
            // One query fetches the subscriptions of all the customers. An empty ids array makes
            // any(@ids) match nothing. The lookup groups the rows by customer.
            var subcriptions = Query<Subcription>(@"select idcliente, name, start_date as startDate, end_date as endDate
                from subscription where idcliente = any(@ids) order by start_date", new { ids }).ToLookup(s => s.idcliente);
            // A lookup returns an empty sequence for a missing key, so each customer gets a
            // non-null list. Records that share an id get the same subscriptions.
            foreach (var c in customers)
                c.subcriptions = subcriptions[c.id].ToList();
            return customers;
        }

        public customerprofil GetCustomerByNumClientForAPI(string card, int idshop, NTLog log)
        {
            log.Debug("search card " + card);
            // Matches on the card alone; among records with the same card, the most recently
            // updated one is returned.
            return Customers("where c.card = @card", new { card }).FirstOrDefault();
        }

        public customerprofil GetCustomerByCodeCliAndCodeShopForAPI(int codeCli, int codeShop, int idshop)
        {
            // The customer code and the shop code must both match. Because the condition is on s,
            // customers without a shop are never found.
            return Customers("where c.codcli = @codeCli and s.shop_code = @codeShop", new { codeCli, codeShop }).FirstOrDefault();
        }

        // name: the last name; phone: the number, leading zeros left aside
        public List<customerprofil> GetCustomerByNameOrPhoneClientForAPI(string name, string phone, int idshop, NTLog log)
        {
            // An empty string turns its branch off, so with both empty nothing matches. Names
            // compare case-insensitively. The phone comparison strips leading zeros on both sides,
            // so "0612345678" and "612345678" both become "612345678" and match.
            var list = Customers(@"where (@name <> '' and upper(c.lastname) = upper(@name))
                or (@phone <> '' and ltrim(c.phone, '0') = ltrim(@phone, '0'))", new { name, phone });
            log.Debug("customers found " + list.Count);
            return list;
        }

        public List<customerprofil> GetCustomersByIdCliente(string idcliente, int idshop, NTLog log)
        {
            var list = Customers("where c.idcliente = @idcliente", new { idcliente });
            log.Debug("records found " + list.Count);
            // Returns null, not an empty list, when there are no records.
            return list.Count > 0 ? list : null;
        }

        // privilege cards

        public List<BonsPrivilege> GetVouchers(string cardNumber)
        {
            // The aliases map the columns onto the bpr_ fields of BonsPrivilege, and the rows come
            // in key order.
            return Query<BonsPrivilege>(@"select bpr_key as bpr_Key, card as bpr_Card, amount as bpr_Amount, value_date as bpr_ValueDate,
                created_date as bpr_CreatedDate, used_date as bpr_UsedDate, shop_code as bpr_ShopCode, ticket_number as bpr_TicketNumber,
                ticket_serie as bpr_TicketSerie, idcliente as bpr_IdCliente
                from bons_privilege where card = @cardNumber order by bpr_key", new { cardNumber });
        }

        public void AddVouchers(string cardNumber, int shopCode, int ticketNumber, int ticketSerie, string idCliente)
        {
            // Only the card's vouchers that are not yet used take the shop, ticket and customer.
            Execute(@"update bons_privilege set shop_code = @shopCode, ticket_number = @ticketNumber, ticket_serie = @ticketSerie,
                idcliente = @idCliente where card = @cardNumber and used_date is null", new { cardNumber, shopCode, ticketNumber, ticketSerie, idCliente });
        }

        public void ConsumeVoucher(long voucherKey, int shopCode, int ticketNumber, int ticketSerie, DateTime date)
        {
            // The used_date is null guard makes a second consume of the same voucher, or an
            // unknown key, change nothing.
            Execute(@"update bons_privilege set used_date = @date, shop_code = @shopCode, ticket_number = @ticketNumber,
                ticket_serie = @ticketSerie where bpr_key = @voucherKey and used_date is null", new { voucherKey, shopCode, ticketNumber, ticketSerie, date });
        }

        public int? GetClientRFM(int clientCode, int shopCode)
        {
            // Returns null both when no customer matches and when the matching row has no rfm.
            return Query<int?>("select c.rfm from customer c join shop s on s.shop_id = c.shop_id where c.codcli = @clientCode and s.shop_code = @shopCode",
                new { clientCode, shopCode }).FirstOrDefault();
        }

        public int? GetClientRFMFromPrivCard(string cardNumber)
        {
            // Takes the rfm of the most recently updated record with that card.
            return Query<int?>("select rfm from customer where card = @cardNumber order by updatebasedate desc", new { cardNumber }).FirstOrDefault();
        }

        public string GetTrialCardNumber(int shopCode)
        {
            // Hands out the lowest free trial-card number of the shop and stamps handed_out in one
            // statement. With for update skip locked, concurrent callers skip a row another call
            // has locked, so they get different numbers. Returns null when the shop has none left.
            return Query<string>(@"update trial_card set handed_out = now() where number =
                (select number from trial_card where shop_code = @shopCode and handed_out is null order by number limit 1 for update skip locked)
                returning number", new { shopCode }).FirstOrDefault();
        }

        // orders

        List<Orders> Orders(string where, object param)
        {
            // The where text is spliced in, and the orders come in ord_id order.
            var orders = Query<Orders>("select * from orders " + where + " order by ord_id", param);
            var ids = orders.Select(o => o.ord_ID).ToArray();
            // Details and covers for all the orders are loaded in one query each, ordered by their
            // own ids.
            var details = Query<OrdersDetails>("select * from orders_details where ord_id = any(@ids) order by odt_id", new { ids });
            var covers = Query<Orders_Covers>("select * from orders_covers where ord_id = any(@ids) order by oco_id", new { ids });
            foreach (var o in orders)
            {
                // Filtering the full lists for each order keeps the rows in id order.
                o.OrdersDetails = details.Where(d => d.ord_ID == o.ord_ID).ToList();
                o.Orders_Covers = covers.Where(c => c.ord_ID == o.ord_ID).ToList();
            }
            return orders;
        }

        // null when the query cannot run
        public List<Orders> GetOrdersStatus1ByShop(int shopId)
        {
            // Any exception, not only database errors, ends as null. The other readers let
            // exceptions propagate.
            try
            {
                // Only orders in status 1 are returned.
                return Orders("where shop_id = @shopId and ord_status = 1", new { shopId });
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<Orders_Covers> GetOrderCoversByOrderID(int orderId)
        {
            return Query<Orders_Covers>("select * from orders_covers where ord_id = @orderId order by oco_id", new { orderId });
        }

        public Orders GetOrderById(int orderId)
        {
            // Returns null for an unknown order.
            return Orders("where ord_id = @orderId", new { orderId }).FirstOrDefault();
        }

        // critere: the customer's QR code, or the code of one of the order's covers
        public List<Orders> SearchOrdersByShop(int shopId, string critere)
        {
            // Matches the QR code or any cover code of the order. The in subquery lists an order
            // once even when several of its covers match.
            return Orders(@"where shop_id = @shopId and (ord_qrcode = @critere
                or ord_id in (select ord_id from orders_covers where oco_code = @critere))", new { shopId, critere });
        }

        public bool UpdateOrdersStatus(int orderId, int state)
        {
            // Returns false when no order has that id.
            return Execute("update orders set ord_status = @state where ord_id = @orderId", new { orderId, state }) > 0;
        }

        public bool UpdateOrderTicket(int orderId, int serie, int ticket)
        {
            // Returns false when no order has that id.
            return Execute("update orders set ord_ticketserie = @serie, ord_ticketnumber = @ticket where ord_id = @orderId", new { orderId, serie, ticket }) > 0;
        }

        public void AddNewOrderCons(string notes, string customerName, string customerPhone, string shopAddress, int shopId, int idCliente, int ordStatus, int ordBonStatus)
        {
            // The values are bound by name from the anonymous object, so the order of the
            // arguments does not matter.
            Execute(@"insert into orders (shop_id, ord_status, ord_bonstatus, ord_idcliente, ord_customername, ord_customerphone, ord_shopaddress, ord_notes)
                values (@shopId, @ordStatus, @ordBonStatus, @idCliente, @customerName, @customerPhone, @shopAddress, @notes)",
                new { notes, customerName, customerPhone, shopAddress, shopId, idCliente, ordStatus, ordBonStatus });
        }

        // B2B: companies that are customers, their employees, the employees' uniform items and the companies' tags

        public customerprofil GetEmployeeB2BByCardNumberAllStateForAPI(string card, bool allState)
        {
            // Returns the first employee with that card, with its employer's shop.
            return Query<customerprofil>(EmployeeSelect + "where e.card = @card", new { card }).FirstOrDefault();
        }

        // uniform: the code of a uniform item, or its mini tag
        public customerprofil GetEmployeeB2BByUniformeAllStateForAPI(string uniform, bool allState)
        {
            // The value may match either the uniform item's code or its minitag.
            return Query<customerprofil>(EmployeeSelect + "where e.id in (select employee_id from b2b_uniform where code = @uniform or minitag = @uniform)",
                new { uniform }).FirstOrDefault();
        }

        public customerprofil GetCustomerProfileByUniforme(string miniTag, int employeeId, int articleId, bool allState)
        {
            // The employee must own a uniform item with both this minitag and this article.
            return Query<customerprofil>(EmployeeSelect + @"where e.id = @employeeId and e.id in
                (select employee_id from b2b_uniform where minitag = @miniTag and article_id = @articleId)", new { miniTag, employeeId, articleId }).FirstOrDefault();
        }

        public List<EmployeeSearch> GetEmployeeProxiList(int idCliente)
        {
            // Sorted by last name, then first name.
            return Query<EmployeeSearch>("select id, firstname, lastname, card from b2b_employee where b2b_customer_id = @idCliente order by lastname, firstname", new { idCliente });
        }

        public customerprofil GetCustomerB2BByCardNumberAllStateForAPI(string card, int idshop, bool allState)
        {
            // Returns the first B2B customer with that card.
            return Query<customerprofil>(B2BCustomerSelect + "where b.card = @card", new { card }).FirstOrDefault();
        }

        public List<customerprofil> GetCustomerB2BByNameAllStateForAPI(string name, int codigoShop, bool allState)
        {
            // ilike with % on both sides makes a case-insensitive substring match, so "acme" finds
            // every name that contains it. An empty name matches all customers.
            return Query<customerprofil>(B2BCustomerSelect + "where b.name ilike '%' || @name || '%' order by b.name", new { name });
        }

        public List<customerprofil> GetCustomerB2BByCodigoAllStateForAPI(int codigo, int codigoShop, bool allState)
        {
            return Query<customerprofil>(B2BCustomerSelect + "where b.codigo = @codigo order by b.name", new { codigo });
        }

        public List<customerprofil> GetCustomerB2BByTicketNumber(string ticketNumber, string country, bool allState)
        {
            // Compares the ticket number as text and returns the customers that ord_idcliente
            // points at.
            return Query<customerprofil>(B2BCustomerSelect + "where b.id in (select ord_idcliente from orders where ord_ticketnumber::text = @ticketNumber) order by b.name",
                new { ticketNumber });
        }

        public p_WSB2B_GetTagB2BResult GetTag(string tag, int customerB2B)
        {
            // The tag must belong to this B2B customer. The same code under another customer gives
            // null.
            return Query<p_WSB2B_GetTagB2BResult>("select * from b2b_tag where code = @tag and b2b_customer_id = @customerB2B", new { tag, customerB2B }).FirstOrDefault();
        }

        // 5asec services ids

        public int GetArticle5netIDById5asecServices(int id)
        {
            // Returns 0 when the id has no mapping, because FirstOrDefault of an int yields 0.
            return Query<int>("select id_5net from article_5asec_services where id_5asec = @id", new { id }).FirstOrDefault();
        }

        public int GetService5netIDById5asecServices(int id)
        {
            // Returns 0 when the id has no mapping.
            return Query<int>("select id_5net from service_5asec_services where id_5asec = @id", new { id }).FirstOrDefault();
        }
    }
}
