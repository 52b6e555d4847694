#!/usr/bin/env bash
# Creates the roles and databases of API5net on the local PostgreSQL and loads the schema (run as root or postgres).
# Drops and makes anew what it made before. The passwords match src/App.config (CSMaestro, PasswordWS_FT).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
export PGOPTIONS="-c client_min_messages=warning"
pg() { if [ "$(id -un)" = postgres ]; then psql -v ON_ERROR_STOP=1 -q "$@"; else runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; fi; }

pg -d postgres <<SQL
drop database if exists api5net_maestro with (force);
drop database if exists api5net_ft with (force);
drop role if exists api5net_maestro;
drop role if exists "FT_WS";
create role api5net_maestro login password 'maestro_password';
create role "FT_WS" login password 'ft_ws_password';
create database api5net_maestro owner api5net_maestro;
create database api5net_ft owner "FT_WS";
SQL

pg -d api5net_maestro <<SQL
set role api5net_maestro;
$(cat "$here/maestro.sql")
insert into ws_login (login, server, database) values ('FT_WS', 'localhost', 'api5net_ft');
SQL

pg -d api5net_ft <<SQL
set role "FT_WS";
$(cat "$here/country.sql")
SQL
echo "API5net databases ready: api5net_maestro, api5net_ft"
