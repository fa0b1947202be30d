-- The program's database for PostgreSQL 15: tables, system catalog stand-ins and views of schema dbo.
-- The service reaches it through the SQL Server stand-in (stubs/SqlServer), which turns the program's T-SQL
-- into PostgreSQL: names are lower case and unquoted, T-SQL procedures are functions (procedures.sql).
-- Loaded by load.sh, followed by functions.sql, procedures.sql and seed.sql.

create schema dbo;
set search_path = dbo, public;

-- Every "link" of the program is one number space: rows are found again by link alone
-- (object_var_records.link_up points at object_var rows as well as at object_var_values rows).
-- Seed rows with fixed links (seed.sql) use links below 10000.
create sequence link_seq start 10000;

-- ---------------------------------------------------------------------------------------------
-- Users. sysusers stands in for the SQL Server catalog view of the same name: database users and
-- their groups (issqlrole = 1); user_id() and user_id('name') read it. s_users is the program's
-- own user list (full name, login, organisation and the program's administrative rights).
-- ---------------------------------------------------------------------------------------------
create table sysusers (
    uid        integer primary key,
    name       varchar(128) not null unique,
    gid        integer,
    issqlrole  smallint not null default 0
);

create table s_users (
    uid        integer primary key,
    name       varchar(254),
    loginame   varchar(128) not null unique,
    corr       integer,
    adm_sys    smallint not null default 0,
    adm_arm    smallint not null default 0
);

-- ---------------------------------------------------------------------------------------------
-- Metadata. s_objects: every code the program looks up (classes, document types, dictionaries,
-- settings, properties, menus); link_class is the link of the object's class.
-- object_var: instances of objects (settings holders, reports and their parts, filters, variants,
-- menus and tools), a tree by link_self. object_var_values: property values of an instance
-- (users is null for the common value, else the user's own). object_var_records: chosen records
-- of a filter or of a set-valued property. object_var_tree: report groupings and trees.
-- ---------------------------------------------------------------------------------------------
create table s_objects (
    link        integer primary key default nextval('link_seq'),
    code        varchar(100) not null unique,
    name        varchar(254),
    link_class  integer,
    orders      integer default 0
);

create table object_var (
    link        integer primary key default nextval('link_seq'),
    object      integer not null,
    name        varchar(254),
    code        varchar(100),
    orders      integer default 0,
    users       integer,
    link_self   integer,
    link_state  integer
);
create index object_var_object on object_var (object);
create index object_var_link_self on object_var (link_self);
create index object_var_code on object_var (code);

create table object_var_values (
    link      integer primary key default nextval('link_seq'),
    link_up   integer not null,
    property  integer not null,
    value     text,
    users     integer,
    orders    integer default 0
);
create index object_var_values_link_up on object_var_values (link_up, property);

create table object_var_records (
    link     integer primary key default nextval('link_seq'),
    link_up  integer not null,
    record   integer
);
create index object_var_records_link_up on object_var_records (link_up);

create table object_var_tree (
    link       integer primary key default nextval('link_seq'),
    link_up    integer,
    record     integer,
    name       varchar(254),
    orders     integer,
    checked    smallint,
    link_self  integer
);
create index object_var_tree_link_up on object_var_tree (link_up);

-- The navigator: one row per node. The node key is the gate link; object is the node's object
-- (s_objects), object_var its instance (a report); users limits the node to a user or a group.
create table gate (
    link        integer primary key default nextval('link_seq'),
    link_self   integer,
    object      integer,
    object_var  integer,
    name        varchar(254) not null,
    orders      integer default 0,
    users       integer
);

-- ---------------------------------------------------------------------------------------------
-- Dictionaries. s_corr: organisations (correspondents); s_account: accounts (personal accounts,
-- base accounts, account sorts; object is the dictionary); s_note: notes, statuses, operations
-- (link_up for a tree); acc_bacc: base account of an account; t_acc_dict: account sorts;
-- s_corr_app: extra attributes of an organisation.
-- ---------------------------------------------------------------------------------------------
create table s_corr (
    link       integer primary key default nextval('link_seq'),
    object     integer,
    code       varchar(50),
    name       varchar(254),
    full_name  varchar(1000),
    inn        varchar(12),
    kpp        varchar(9),
    code_orfk  varchar(10),
    code_ubp   varchar(10),
    corr_type  varchar(20)
);

create table s_account (
    link      integer primary key default nextval('link_seq'),
    object    integer not null,
    account   varchar(50) not null,
    name      varchar(254),
    corr      integer,
    baccount  integer,
    own       smallint default 0
);

create table s_note (
    link     integer primary key default nextval('link_seq'),
    object   integer,
    code     varchar(100),
    name     varchar(254),
    link_up  integer
);

create table acc_bacc (
    account   integer not null,
    baccount  integer not null
);

create table t_acc_dict (
    link          integer primary key default nextval('link_seq'),
    object        integer,
    account       integer,
    account_dict  integer
);

create table s_corr_app (
    link     integer primary key default nextval('link_seq'),
    link_up  integer not null,
    object   integer not null,
    value    text
);

-- ---------------------------------------------------------------------------------------------
-- Documents. doc_br: the budget lines of documents (one row per line; link is the document),
-- the source of the views below. rem1_app: properties of documents (primary files, signatures,
-- out file names); rem1_sign: status marks of documents.
-- ---------------------------------------------------------------------------------------------
create table doc_br (
    link      integer not null,
    line      integer not null default 1,
    object    integer not null,
    num       varchar(50),
    date      timestamp not null,
    account2  integer,
    baccount  integer,
    corr2     integer,
    dep       integer,
    div       integer,
    tgt       integer,
    exp       integer,
    item      integer,
    add_bk    integer,
    lcl       integer,
    summa     numeric(19,2) not null default 0,
    kv_1      numeric(19,2) default 0,
    kv_2      numeric(19,2) default 0,
    kv_3      numeric(19,2) default 0,
    kv_4      numeric(19,2) default 0,
    primary key (link, line)
);

create table rem1_app (
    link     integer primary key default nextval('link_seq'),
    link_up  integer not null,
    object   integer not null,
    value    text,
    orders   integer default 0
);
create index rem1_app_link_up on rem1_app (link_up, object);

create table rem1_sign (
    link     integer primary key default nextval('link_seq'),
    link_up  integer not null,
    stat     integer,
    date     timestamp default localtimestamp,
    users    integer
);

-- Working sets passed between a batch and a procedure: links under a request id.
create table sys_link (
    rid   uuid not null,
    link  integer not null
);
create index sys_link_rid on sys_link (rid);

create table sys_control_corr_acc (
    rid       uuid not null,
    account   integer,
    baccount  integer,
    corr      integer
);
create index sys_control_corr_acc_rid on sys_control_corr_acc (rid);

-- ---------------------------------------------------------------------------------------------
-- Views of budget lines (indexed views on SQL Server, read with "(noexpand)"): v_docbr and
-- v_doclim hold the lines of documents, v_tdoc those of drafts (types DOCUMENTS_T...). Callers
-- choose the document types themselves (OBJECT IN obj_id_m(...)).
-- ---------------------------------------------------------------------------------------------
create view v_docbr as
    select d.link, d.object, d.date, d.account2, d.baccount, d.corr2, d.dep, d.div, d.tgt, d.exp, d.item,
           d.add_bk, d.lcl, d.summa
    from doc_br d join s_objects o on o.link = d.object
    where o.code not like 'DOCUMENTS\_T%';

create view v_tdoc as
    select d.link, d.object, d.date, d.account2, d.baccount, d.corr2, d.dep, d.div, d.tgt, d.exp, d.item,
           d.add_bk, d.lcl, d.summa
    from doc_br d join s_objects o on o.link = d.object
    where o.code like 'DOCUMENTS\_T%';

create view v_doclim as
    select d.link, d.object, d.date, d.account2, d.baccount, d.corr2, d.dep, d.div, d.tgt, d.exp, d.item,
           d.add_bk, d.lcl, d.summa
    from doc_br d join s_objects o on o.link = d.object
    where o.code not like 'DOCUMENTS\_T%';

-- ---------------------------------------------------------------------------------------------
-- Dictionary views read by GET_DOC_LIST: a dictionary whose code names a relation of dbo is
-- listed from it (the client asks for the columns by name).
-- ---------------------------------------------------------------------------------------------
create view dictionary_personal_account as
    select a.link, a.link as account, a.account as caccount, a.name, a.baccount, b.account as cbaccount,
           a.corr, c.name as corr_name, c.inn as ccorr, a.own
    from s_account a
    join s_objects o on o.link = a.object and o.code = 'DICTIONARY_PERSONAL_ACCOUNT'
    left join s_account b on b.link = a.baccount
    left join s_corr c on c.link = a.corr;

create view dictionary_corr as
    select c.link, c.code, c.name, c.full_name, c.inn, c.kpp, c.code_orfk, c.code_ubp, c.corr_type
    from s_corr c
    join s_objects o on o.link = c.object and o.code = 'DICTIONARY_CORR';
