-- Maestro database: the WS logins and the country database that each one serves
create table ws_login (
    login    text primary key,
    server   text not null,
    port     int  not null default 5432,
    database text not null
);
