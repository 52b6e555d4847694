-- Country database: what the service reads and writes for one country
create table shop (
    shop_id      int primary key,
    shop_code    int not null unique,
    code_externe text unique,
    name         text not null,
    active       boolean not null default true,
    closed       boolean not null default false
);

create table price_list (
    id      int not null,
    article text not null,
    service text not null,
    price   numeric(10,2) not null
);

create table customer (
    idcliente      text not null,
    shop_id        int not null,
    codcli         int not null,
    firstname      text,
    lastname       text not null,
    phone          text,
    card           text,
    appb2c_code    text,
    rfm            int,
    updatebasedate timestamp not null default now(),
    primary key (idcliente, shop_id)
);

create table subscription (
    idcliente  text not null,
    name       text not null,
    start_date date not null,
    end_date   date
);

create table bons_privilege (
    bpr_key       bigserial primary key,
    card          text not null,
    amount        numeric(10,2) not null,
    value_date    timestamp not null,
    created_date  timestamp not null default now(),
    used_date     timestamp,
    shop_code     int,
    ticket_number int,
    ticket_serie  int,
    idcliente     text
);

create table trial_card (
    number     text primary key,
    shop_code  int not null,
    handed_out timestamp
);

create table orders (
    ord_id          serial primary key,
    shop_id         int not null,
    ord_status      int not null,
    ord_bonstatus   int not null default 0,
    ord_ticketserie int,
    ord_ticketnumber int,
    ord_idcliente   int,
    ord_qrcode      text,
    ord_customername text,
    ord_customerphone text,
    ord_shopaddress text,
    ord_notes       text,
    ord_createddate timestamp not null default now()
);

create table orders_details (
    odt_id        serial primary key,
    ord_id        int not null references orders,
    odt_articleid int not null,
    odt_serviceid int not null,
    odt_quantity  int not null default 1,
    odt_price     numeric(10,2) not null default 0
);

create table orders_covers (
    oco_id   serial primary key,
    ord_id   int not null references orders,
    oco_code text not null
);

create table b2b_customer (
    id        int primary key,
    codigo    int not null,
    name      text not null,
    card      text,
    shop_code int
);

create table b2b_employee (
    id              int primary key,
    b2b_customer_id int not null references b2b_customer,
    firstname       text,
    lastname        text not null,
    card            text
);

create table b2b_uniform (
    id          serial primary key,
    employee_id int not null references b2b_employee,
    article_id  int not null,
    code        text not null,
    minitag     text
);

create table b2b_tag (
    code            text not null,
    b2b_customer_id int not null references b2b_customer,
    comment         text,
    idarticle       int not null,
    idbrand         int not null,
    idcolor         int not null,
    idsize          int not null,
    primary key (code, b2b_customer_id)
);

-- the 5net id that an article or service id of the 5asec services stands for
create table article_5asec_services (id_5asec int primary key, id_5net int not null);
create table service_5asec_services (id_5asec int primary key, id_5net int not null);
