#!/usr/bin/env bash
# Loads the program's database into PostgreSQL (Debian's postgresql, cluster 15/main, 127.0.0.1:5432):
# installs and starts PostgreSQL where needed, drops and makes the database "smartbudget", makes the
# roles, and loads schema.sql, functions.sql, procedures.sql and seed.sql. Run as root; it can be run
# again at any time (the database is made anew).
#
# Users (PostgreSQL roles; the SQL Server login of the connection string is handed on to them):
#   admin / admin         administrator of the complex (group sb_admins): all rights on dbo,
#                         sees the navigator's "Администрирование" node and admin-only tools
#   operator / operator   an ordinary user (group sb_users): reads everything, writes the working
#                         tables (report settings and filters, documents, signatures)
set -euo pipefail
cd "$(dirname "$0")"

DB=smartbudget

if ! command -v pg_ctlcluster >/dev/null 2>&1 || [ ! -d /usr/lib/postgresql/15 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
if ! pg_lsclusters -h | grep -q '^15 \+main .* online'; then
    pg_ctlcluster 15 main start
fi

psql_admin() {
    su postgres -c "PGOPTIONS=--client-min-messages=warning psql -X -q -v ON_ERROR_STOP=1 $*"
}

psql_admin -d postgres <<SQL
drop database if exists $DB with (force);
do \$\$
begin
    if not exists (select 1 from pg_roles where rolname = 'sb_admins') then create role sb_admins nologin; end if;
    if not exists (select 1 from pg_roles where rolname = 'sb_users') then create role sb_users nologin; end if;
    if not exists (select 1 from pg_roles where rolname = 'admin') then create role admin login; end if;
    if not exists (select 1 from pg_roles where rolname = 'operator') then create role operator login; end if;
end
\$\$;
alter role admin login password 'admin';
alter role operator login password 'operator';
grant sb_admins to admin;
grant sb_users to operator;
create database $DB encoding 'UTF8' template template0;
alter database $DB set search_path = dbo, public;
alter database $DB set datestyle = 'ISO, DMY';
SQL

# The base, then the tables, procedures and seed of each part of the program: documents, document
# settings, electronic reception, signatures, reports, the list's tools, maintenance, account state.
for f in schema.sql functions.sql procedures.sql seed.sql documents.sql docsettings.sql ede.sql crypto.sql reports.sql doclist.sql maintenance.sql state.sql bo.sql; do
    psql_admin -d $DB -f "$PWD/$f" >/dev/null
done
# The seeded primary files (documents.sql) into the service's primary folder.
mkdir -p ../web/uploads
cp -r primary/. ../web/uploads/
# The file of the seeded autonomous document (crypto.sql) into the client's folder of such files.
mkdir -p /tmp/smartbudget/offline
cp -r offline/. /tmp/smartbudget/offline/
echo "Database $DB loaded (users admin/admin, operator/operator)."
