-- Test data of the country database (api5net_ft); the Digital Factory stand-in's data (stubs/digifactory.json) matches it
truncate shop, price_list, customer, subscription, bons_privilege, trial_card, orders, orders_details, orders_covers,
    b2b_customer, b2b_employee, b2b_uniform, b2b_tag, article_5asec_services, service_5asec_services restart identity cascade;

insert into shop (shop_id, shop_code, code_externe, name, active, closed) values
    (141, 1307, 'FR1307', 'Paris Bastille', true, false),
    (142, 1308, 'FR1308', 'Lyon Part-Dieu', true, false),
    (150, 1400, 'FR1400', 'Closed shop', true, true),
    (151, 1401, 'FR1401', 'Inactive shop', false, false);

insert into price_list (id, article, service, price) values
    (10, 'Chemise', 'Nettoyage', 4.50),
    (10, 'Pantalon', 'Nettoyage', 8.90);

insert into customer (idcliente, shop_id, codcli, firstname, lastname, phone, card, appb2c_code, rfm, updatebasedate) values
    ('3160', 141, 12345, 'Marie', 'Durand', '0612345678', '/712345601', 'APP-3160', 3, '2026-01-01'),
    ('3160', 142, 555, 'Marie', 'Durand', '0612345678', '/712345601', null, 2, '2026-06-01'),
    ('3161', 141, 12346, 'Paul', 'Martin', '0698765432', '#712345602', null, null, '2026-02-01'),
    ('3162', 141, 12347, null, '#ANONYM#', null, '/712345603', null, null, '2026-03-01');

insert into subscription (idcliente, name, start_date, end_date) values ('3160', 'Pressing illimite', '2026-01-01', null);

insert into bons_privilege (bpr_key, card, amount, value_date, created_date) values
    (1001, '712345601', 5.00, '2026-12-01', '2026-11-01'),
    (1002, '712345601', 10.00, '2026-12-15', '2026-11-15'),
    (2001, '712345602', 7.50, '2026-12-01', '2026-11-01'),
    (2002, '712345602', 2.50, '2026-12-01', '2026-11-02');

insert into trial_card (number, shop_code) values ('T1307000001', 1307), ('T1307000002', 1307);

insert into orders (ord_id, shop_id, ord_status, ord_ticketserie, ord_ticketnumber, ord_idcliente, ord_qrcode, ord_customername) values
    (1, 141, 1, null, null, 3160, '12345678', 'Marie Durand'),
    (2, 141, 1, null, null, 3161, '87654321', 'Paul Martin'),
    (3, 141, 5, null, null, 3161, null, 'Paul Martin'),
    (4, 142, 1, null, null, 3160, null, 'Marie Durand'),
    (5, 141, 2, 1, 4711, 20, null, 'ACME Industries');
select setval('orders_ord_id_seq', 100);

insert into orders_details (ord_id, odt_articleid, odt_serviceid, odt_quantity, odt_price) values
    (1, 2404, 12, 2, 9.00), (1, 2405, 12, 1, 8.90), (2, 2404, 12, 1, 4.50);

insert into orders_covers (ord_id, oco_code) values (1, '1234567'), (1, ']FR1234567'), (2, '7654321');

insert into b2b_customer (id, codigo, name, card, shop_code) values
    (20, 900, 'ACME Industries', '/FR1234567890', 1307),
    (21, 901, 'Acme Logistics', '/FR1234567891', 1307);

insert into b2b_employee (id, b2b_customer_id, firstname, lastname, card) values
    (30, 20, 'Jean', 'Valjean', '[FR123456789E'),
    (31, 20, 'Cosette', 'Fauchelevent', '[FR123456780E');

insert into b2b_uniform (employee_id, article_id, code, minitag) values
    (30, 2404, '#FR01234567', '12345678'),
    (31, 2405, '#FR01234568', '87654321');

insert into b2b_tag (code, b2b_customer_id, comment, idarticle, idbrand, idcolor, idsize) values
    ('TAG001', 20, 'Veste bleue', 2404, 157, 5, 100);

insert into article_5asec_services (id_5asec, id_5net) values (501, 2404);
insert into service_5asec_services (id_5asec, id_5net) values (601, 12);
