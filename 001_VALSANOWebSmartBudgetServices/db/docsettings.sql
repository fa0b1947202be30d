-- Document settings (DocSettingsService, the 004 editors): the settings tree of a document type, the
-- parameters of each setting, references (chosen records), operation automats (operations,
-- functions, conditions, the generated SQL, export and import) and primary formats (FMT_PRIM),
-- with a seeded setting of each kind for the document type DOCUMENTS_7700022.
-- Loaded by load.sh after seed.sql (the objects and rights of the base are in place).
--
-- A setting is a holder object (an s_objects code: the document type itself or a NASTR_* setting);
-- its parameters are properties of that object (s_objects codes), and their values are the rows
-- that get_val/set_val read and write: object_var_values of the holder's object_var row, users
-- null = the common value, a uid = that user's own value. A value row may carry more:
--   REFER types: the value is the dictionary code, the chosen records are object_var_records of
--                the value row (as SET_TFD keeps them), the text shown is in doc_setting_refers;
--   FMT_PRIM:    the value is the text shown (one line per field format), the field formats and
--                their conditions are in fmt_prim;
--   OPERATION:   the value is the text of the automat's operations; the automat itself is common
--                to all users (auto_* tables).
-- The functions follow the contract with stubs/SqlServer (see procedures.sql): parameter names are
-- the T-SQL ones in lower case without "@", RETURNS SETOF refcursor gives one result set per cursor.

set search_path = dbo, public;

-- =============================================================================================
-- Tables
-- =============================================================================================

-- The settings tree of a document type (GDSs): the document's own node (link_self null, code = the
-- document code) and the setting nodes below it. allow_users = 1: values may be set per user.
create table doc_settings (
    link         integer primary key default nextval('link_seq'),
    object       integer not null,
    code         varchar(100) not null,
    name         varchar(254) not null,
    link_self    integer,
    allow_users  smallint not null default 1,
    orders       integer default 0
);
create index doc_settings_object on doc_settings (object);

-- The parameters of a setting (GStsPms), in order. property: the property code (s_objects), for a
-- group row (type NASTR_GROUPS) the group's key. type_code: NUMERIC, DATETIME, DIRPATH, SMALLINT,
-- INT, VARCHAR, BIT, CASE, MCASE (simple values), REFER, SINGLE_REFER, REFER_01, REFER_02, LIMIT
-- (chosen records), OPERATION (an operation automat), FMT_PRIM (a primary format), NASTR_GROUPS.
-- def_value: the value without a stored one (CASE/MCASE: "value#label#label..."). For references:
-- source = the dictionary (a relation of dbo named by its code), source_fields = its columns shown,
-- "column=Заголовок,...".
create table doc_setting_params (
    link           integer primary key default nextval('link_seq'),
    setting        varchar(100) not null,
    property       varchar(100) not null,
    name           varchar(254) not null,
    type_code      varchar(20) not null,
    def_value      text,
    source         varchar(100),
    source_fields  varchar(1000),
    orders         integer default 0
);
create index doc_setting_params_setting on doc_setting_params (setting, property);

-- The text shown for the chosen records of a reference value (object_var_values row).
create table doc_setting_refers (
    link_up  integer primary key references object_var_values (link) on delete cascade,
    display  text
);

-- Operation automats: one per OPERATION parameter (setting, property). code: the automat's key,
-- object: the document type, oper_dict: the dictionary of operations (s_note), allow_sql = 1: its
-- SQL may be generated (function proc_name).
create table auto_automat (
    link       integer primary key default nextval('link_seq'),
    code       varchar(100) not null unique,
    name       varchar(254),
    setting    varchar(100) not null,
    property   varchar(100) not null,
    object     integer not null,
    oper_dict  varchar(100) not null,
    allow_sql  smallint not null default 1,
    proc_name  varchar(100)
);

-- Fields the conditions of an automat test: code = a column of the document lines (doc_br),
-- kind: 'Числовое значение', 'Список значений' (vals: the values, comma-separated; a condition
-- keeps the value's number), 'Справочник' (vals: the dictionary; a condition keeps its records),
-- other kinds compare text.
create table auto_field (
    link     integer primary key default nextval('link_seq'),
    automat  integer not null,
    code     varchar(100) not null,
    name     varchar(254) not null,
    kind     varchar(50) not null,
    vals     varchar(1000),
    orders   integer default 0
);

-- Operations of an automat, numbered in order; oper_code: the operation's code in oper_dict.
create table auto_oper (
    link       integer primary key default nextval('link_seq'),
    automat    integer not null,
    num        integer not null,
    oper_code  varchar(100) not null
);
create index auto_oper_automat on auto_oper (automat);

-- Functions (item_type AUTO_OPERATOR_AND/OR/NOT) and conditions (AUTO_EXPR) of an operation, a
-- tree: link_up is the operation or the function above. A condition: field, func ("=", "<>", "<",
-- "<=", ">", ">=", "= Пусто", "= Не пусто"), value (its text; for a list, the value's number),
-- kind and vals as its field's.
create table auto_item (
    link       integer primary key default nextval('link_seq'),
    automat    integer not null,
    oper       integer not null,
    link_up    integer not null,
    item_type  varchar(30) not null,
    field      varchar(100),
    func       varchar(20),
    value      text,
    kind       varchar(50),
    vals       varchar(1000),
    orders     integer default 0
);
create index auto_item_link_up on auto_item (link_up);
create index auto_item_oper on auto_item (oper);

-- The records chosen for a condition on a dictionary.
create table auto_item_records (
    link     integer primary key default nextval('link_seq'),
    link_up  integer not null,
    record   integer not null
);
create index auto_item_records_link_up on auto_item_records (link_up);

-- The SQL generated for an automat (its function, made each time anew).
create table auto_sql (
    link      integer primary key default nextval('link_seq'),
    automat   integer not null,
    sql_text  text not null,
    created   timestamp not null default localtimestamp,
    users     integer default dbo.user_id()
);

-- A primary format (FMT_PRIM value row): the field formats, "$format$format$", and the condition
-- of each field, "$condition#$condition#$" (see DocSettingsService).
create table fmt_prim (
    link_up     integer primary key references object_var_values (link) on delete cascade,
    fmt_fields  text,
    fmt_conds   text
);

-- What the export of primary formats (ExFmPr) writes: doc_no 1..4 (the documents of the export
-- form, in its order) and item_no 1..4 (its details; 4 = the query the formats are bound to,
-- property null) name a setting and its FMT_PRIM parameter.
create table fmt_prim_export (
    doc_no    smallint not null,
    item_no   smallint not null,
    setting   varchar(100) not null,
    property  varchar(100)
);

-- The dictionary of operations, listed by GET_DOC_LIST.
create view dictionary_oper_prov as
    select n.link, n.code, n.name
    from s_note n
    join s_objects o on o.link = n.object and o.code = 'DICTIONARY_OPER_PROV';

-- =============================================================================================
-- Operation automats
-- =============================================================================================

-- The text of an operation: "N - code name".
create function auto_oper_text(noper integer) returns text
language sql stable as $$
    select o.num || ' - ' || o.oper_code
           || coalesce(' ' || (select n.name from dbo.s_note n
                               where n.object = dbo.obj_id(a.oper_dict) and n.code = o.oper_code
                               order by n.link limit 1), '')
    from dbo.auto_oper o join dbo.auto_automat a on a.link = o.automat
    where o.link = $1
$$;

-- The text of the operations of a parameter's automat, one a line.
create function auto_summary(csetting varchar, cprop varchar) returns text
language sql stable as $$
    select string_agg(dbo.auto_oper_text(o.link) || E'\n', '' order by o.num, o.link)
    from dbo.auto_oper o join dbo.auto_automat a on a.link = o.automat
    where a.setting = $1 and a.property = $2
$$;

-- The text of a function or condition: "И", "ИЛИ", "НЕ"; "field func value" (for a list, the
-- value at the kept number).
create function auto_item_text(nitem integer) returns text
language sql stable as $$
    select case i.item_type
               when 'AUTO_OPERATOR_AND' then 'И'
               when 'AUTO_OPERATOR_OR' then 'ИЛИ'
               when 'AUTO_OPERATOR_NOT' then 'НЕ'
               else coalesce((select f.name from dbo.auto_field f where f.automat = i.automat and f.code = i.field
                              order by f.link limit 1), i.field)
                    || ' ' || coalesce(i.func, '')
                    || coalesce(' ' || nullif(case when i.kind = 'Список значений' and i.value ~ '^[1-9]\d*$'
                                                   then split_part(i.vals, ',', i.value::integer)
                                                   else i.value end, ''), '')
           end
    from dbo.auto_item i
    where i.link = $1
$$;

-- The data of an automat (GOpDt): the automat (code, setting, link, document type link, dictionary
-- of operations, allow_sql, name); its fields (name, code, kind, vals); its tree in pre-order: an
-- operation, then its functions and conditions (link, text, type, the parent's link, kind, vals).
create function auto_oper_data(csetting varchar, cprop varchar)
returns setof refcursor
language plpgsql as $$
declare
    a dbo.auto_automat;
    c0 refcursor;
    c1 refcursor;
    c2 refcursor;
begin
    select * into a from dbo.auto_automat s where s.setting = csetting and s.property = cprop;
    if not found then
        raise exception 'Автомат операций для настройки %.% не задан', csetting, cprop;
    end if;
    open c0 for
        select a.code, a.setting, a.link, a.object, a.oper_dict, a.allow_sql, a.name;
    return next c0;
    open c1 for
        select f.name, f.code, f.kind, coalesce(f.vals, '') as vals
        from dbo.auto_field f where f.automat = a.link order by f.orders, f.link;
    return next c1;
    open c2 for
        with recursive t as (
            select o.link, null::integer as link_up, 'OPERATION'::varchar as item_type, ''::varchar as kind,
                   ''::varchar as vals, array[o.num, o.link] as path
            from dbo.auto_oper o where o.automat = a.link
            union all
            select i.link, i.link_up, i.item_type, coalesce(i.kind, ''), coalesce(i.vals, ''), t.path || i.orders || i.link
            from dbo.auto_item i join t on i.link_up = t.link
        )
        select t.link, case when t.item_type = 'OPERATION' then dbo.auto_oper_text(t.link) else dbo.auto_item_text(t.link) end as text,
               t.item_type, t.link_up, t.kind, t.vals
        from t order by t.path;
    return next c2;
end
$$;

-- The automat and operation of a parent (an operation or a function).
create function auto_parent(nparent integer, out nautomat integer, out noper integer)
language sql stable as $$
    select o.automat, o.link from dbo.auto_oper o where o.link = $1
    union all
    select i.automat, i.oper from dbo.auto_item i where i.link = $1
$$;

-- Puts the functions and conditions below an item into its operation (after a move).
create function auto_fix_oper(nitem integer) returns void
language sql as $$
    with recursive t as (
        select i.link, i.oper from dbo.auto_item i where i.link = $1
        union all
        select i.link, t.oper from dbo.auto_item i join t on i.link_up = t.link
    )
    update dbo.auto_item i set oper = t.oper from t where i.link = t.link and i.oper <> t.oper
$$;

-- Adds an operation (number, code) to an automat; gives its link.
create function auto_oper_insert(nautomat integer, nobject integer, nnum integer, ccode varchar)
returns integer
language plpgsql as $$
declare
    nlink integer;
begin
    if not exists (select 1 from dbo.auto_automat a where a.link = nautomat and a.object = nobject) then
        raise exception 'Автомат операций % документа % не найден', nautomat, nobject;
    end if;
    insert into dbo.auto_oper (automat, num, oper_code) values (nautomat, nnum, ccode) returning link into nlink;
    return nlink;
end
$$;

-- Deletes an operation with its functions and conditions; the operations left are numbered 1..n.
create function auto_oper_delete(cautomat varchar, noper integer)
returns void
language plpgsql as $$
declare
    nautomat integer := (select a.link from dbo.auto_automat a where a.code = cautomat);
begin
    delete from dbo.auto_item_records r where r.link_up in (select i.link from dbo.auto_item i where i.oper = noper);
    delete from dbo.auto_item i where i.oper = noper;
    delete from dbo.auto_oper o where o.link = noper and o.automat = nautomat;
    update dbo.auto_oper o set num = n.rn
    from (select o2.link, row_number() over (order by o2.num, o2.link) as rn from dbo.auto_oper o2 where o2.automat = nautomat) n
    where o.link = n.link and o.num <> n.rn;
end
$$;

-- Deletes a function or condition with everything below it.
create function auto_item_delete(nitem integer)
returns void
language sql as $$
    with recursive t as (
        select i.link from dbo.auto_item i where i.link = $1
        union all
        select i.link from dbo.auto_item i join t on i.link_up = t.link
    ),
    r as (delete from dbo.auto_item_records r where r.link_up in (select t.link from t))
    delete from dbo.auto_item i where i.link in (select t.link from t)
$$;

-- Adds a function (AND, OR, NOT) below a parent and moves the items cchildren (comma-separated
-- links) under it; gives its link.
create function auto_func_insert(ctype varchar, nparent integer, cchildren varchar default null)
returns integer
language plpgsql as $$
declare
    p record;
    nlink integer;
    nchild integer;
begin
    if upper(ctype) not in ('AND', 'OR', 'NOT') then
        raise exception 'Неизвестная функция %', ctype;
    end if;
    select * into p from dbo.auto_parent(nparent);
    if p.nautomat is null then
        raise exception 'Элемент автомата % не найден', nparent;
    end if;
    insert into dbo.auto_item (automat, oper, link_up, item_type)
    values (p.nautomat, p.noper, nparent, 'AUTO_OPERATOR_' || upper(ctype))
    returning link into nlink;
    foreach nchild in array dbo.link_list(cchildren) loop
        update dbo.auto_item set link_up = nlink where link = nchild and automat = p.nautomat;
        perform dbo.auto_fix_oper(nchild);
    end loop;
    return nlink;
end
$$;

-- Changes a function's type and parent.
create function auto_func_update(nitem integer, ctype varchar, nparent integer)
returns void
language plpgsql as $$
begin
    if upper(ctype) not in ('AND', 'OR', 'NOT') then
        raise exception 'Неизвестная функция %', ctype;
    end if;
    update dbo.auto_item i
    set item_type = 'AUTO_OPERATOR_' || upper(ctype), link_up = nparent,
        oper = (select p.noper from dbo.auto_parent(nparent) p)
    where i.link = nitem;
    if not found then
        raise exception 'Функция % не найдена', nitem;
    end if;
    perform dbo.auto_fix_oper(nitem);
end
$$;

-- Adds a condition below a parent (kind, function, values, value, field; records: comma-separated
-- links); gives its link.
create function auto_cond_insert(nparent integer, ckind varchar, cfunc varchar, cvals varchar, cvalue text,
                                 cfield varchar, crecords varchar default null)
returns integer
language plpgsql as $$
declare
    p record;
    nlink integer;
begin
    select * into p from dbo.auto_parent(nparent);
    if p.nautomat is null then
        raise exception 'Элемент автомата % не найден', nparent;
    end if;
    insert into dbo.auto_item (automat, oper, link_up, item_type, field, func, value, kind, vals)
    values (p.nautomat, p.noper, nparent, 'AUTO_EXPR', cfield, cfunc, cvalue, ckind, cvals)
    returning link into nlink;
    insert into dbo.auto_item_records (link_up, record)
    select nlink, r from unnest(dbo.link_list(crecords)) r;
    return nlink;
end
$$;

-- Changes a condition; its records are replaced when nrecords = 1.
create function auto_cond_update(nitem integer, nparent integer, ckind varchar, cfunc varchar, cvals varchar,
                                 cvalue text, cfield varchar, crecords varchar default null, nrecords smallint default 0)
returns void
language plpgsql as $$
begin
    update dbo.auto_item i
    set link_up = nparent, oper = (select p.noper from dbo.auto_parent(nparent) p),
        field = cfield, func = cfunc, value = cvalue, kind = ckind, vals = cvals
    where i.link = nitem and i.item_type = 'AUTO_EXPR';
    if not found then
        raise exception 'Условие % не найдено', nitem;
    end if;
    if nrecords = 1 then
        delete from dbo.auto_item_records r where r.link_up = nitem;
        insert into dbo.auto_item_records (link_up, record)
        select nitem, r from unnest(dbo.link_list(crecords)) r;
    end if;
end
$$;

-- The SQL of a function or condition over a document line d.
create function auto_item_sql(nitem integer) returns text
language plpgsql stable as $$
declare
    i dbo.auto_item;
    cres text;
begin
    select * into i from dbo.auto_item s where s.link = nitem;
    if i.item_type in ('AUTO_OPERATOR_AND', 'AUTO_OPERATOR_OR') then
        select '(' || string_agg(dbo.auto_item_sql(c.link),
                                 case when i.item_type = 'AUTO_OPERATOR_AND' then ' and ' else ' or ' end
                                 order by c.orders, c.link) || ')'
        into cres from dbo.auto_item c where c.link_up = nitem;
    elsif i.item_type = 'AUTO_OPERATOR_NOT' then
        select 'not (' || string_agg(dbo.auto_item_sql(c.link), ' and ' order by c.orders, c.link) || ')'
        into cres from dbo.auto_item c where c.link_up = nitem;
    elsif i.func = '= Пусто' then
        cres := format('d.%I is null', i.field);
    elsif i.func = '= Не пусто' then
        cres := format('d.%I is not null', i.field);
    elsif coalesce(i.func, '') not in ('=', '<>', '<', '<=', '>', '>=') then
        raise exception 'Неизвестная функция условия "%"', i.func;
    elsif i.kind = 'Справочник' then
        cres := format('d.%I %s (%s)', i.field, case when i.func = '<>' then 'not in' else 'in' end,
                       coalesce((select string_agg(r.record::text, ', ' order by r.link)
                                 from dbo.auto_item_records r where r.link_up = nitem), 'null'));
    elsif i.kind in ('Числовое значение', 'Список значений') then
        cres := format('d.%I %s %s', i.field, i.func, i.value::numeric);
    else
        cres := format('d.%I::text %s %L', i.field, i.func, i.value);
    end if;
    return coalesce(cres, 'true');
end
$$;

-- Makes the automat's function anew (proc_name(nlink): the operation of each line of the document
-- nlink, the first operation whose condition holds) and keeps its SQL.
create function auto_generate_sql(cautomat varchar)
returns void
language plpgsql as $$
declare
    a dbo.auto_automat;
    cwhen text;
    csql text;
begin
    select * into a from dbo.auto_automat s where s.code = cautomat;
    if not found then
        raise exception 'Автомат операций % не найден', cautomat;
    end if;
    if a.allow_sql <> 1 or coalesce(a.proc_name, '') = '' then
        raise exception 'Для автомата % SQL не создается', cautomat;
    end if;
    select string_agg(format('        when %s then %L',
                             coalesce((select dbo.auto_item_sql(i.link) from dbo.auto_item i
                                       where i.link_up = o.link order by i.orders, i.link limit 1), 'true'),
                             o.oper_code), E'\n' order by o.num, o.link)
    into cwhen from dbo.auto_oper o where o.automat = a.link;
    csql := format(E'create or replace function dbo.%I(nlink integer)\n'
                   || E'returns table (line integer, oper varchar)\n'
                   || E'language sql stable as $body$\n'
                   || E'    select d.line, %s\n'
                   || E'    from dbo.doc_br d\n'
                   || E'    where d.link = nlink and d.object = %s\n'
                   || E'    order by d.line\n'
                   || E'$body$',
                   a.proc_name,
                   case when cwhen is null then 'null::varchar' else E'case\n' || cwhen || E'\n    end::varchar' end,
                   a.object);
    execute csql;
    insert into dbo.auto_sql (automat, sql_text) values (a.link, csql);
end
$$;

-- A string as an SQL literal ('' inside).
create function auto_literal(ctext text) returns text
language sql immutable as $$
    select case when $1 is null then 'null' else '''' || replace($1, '''', '''''') || '''' end
$$;

-- The export of an automat's operations (all, or those of clinks: comma-separated links): a script
-- of auto_import_row lines, one per operation, function and condition, parents first.
create function auto_export(cautomat varchar, clinks varchar default null)
returns text
language plpgsql stable as $$
declare
    a dbo.auto_automat;
    cres text;
begin
    select * into a from dbo.auto_automat s where s.code = cautomat;
    if not found then
        raise exception 'Автомат операций % не найден', cautomat;
    end if;
    with recursive t as (
        select o.link, null::integer as link_up, array[o.num, o.link] as path
        from dbo.auto_oper o
        where o.automat = a.link and (clinks is null or o.link = any(dbo.link_list(clinks)))
        union all
        select i.link, i.link_up, t.path || i.orders || i.link
        from dbo.auto_item i join t on i.link_up = t.link
    )
    select string_agg(format('select dbo.auto_import_row(%s, %s, %s, %s, %s, %s, %s, %s, %s, %s, %s);',
                             dbo.auto_literal(coalesce(i.item_type, 'OPERATION')), t.link, coalesce(t.link_up::text, 'null'),
                             coalesce(o.num::text, 'null'), dbo.auto_literal(o.oper_code), dbo.auto_literal(i.field),
                             dbo.auto_literal(i.func), dbo.auto_literal(i.value), dbo.auto_literal(i.kind),
                             dbo.auto_literal(i.vals),
                             dbo.auto_literal((select string_agg(r.record::text, ',' order by r.link)
                                               from dbo.auto_item_records r where r.link_up = i.link))),
                      E'\n' order by t.path)
    into cres
    from t
    left join dbo.auto_oper o on o.link = t.link
    left join dbo.auto_item i on i.link = t.link;
    return format(E'-- Автомат операций %s (%s): экспорт операций\n'
                  || E'-- Загружается в автомат кнопкой «Импорт» формы автомата операций.\n', a.code, a.name)
           || coalesce(cres || E'\n', '');
end
$$;

-- Imports an export of auto_export into an automat (nreplace = 1: in place of its operations,
-- else after them); gives the number of operations imported.
create function auto_import(cautomat varchar, ctext text, nreplace smallint default 0)
returns integer
language plpgsql as $$
declare
    nautomat integer := (select a.link from dbo.auto_automat a where a.code = cautomat);
    nbase integer;
    nopers integer := 0;
    cline text;
    cargs text;
    v text[];
    nlink integer;
    nparent integer;
    p record;
    map jsonb := '{}';
begin
    if nautomat is null then
        raise exception 'Автомат операций % не найден', cautomat;
    end if;
    if nreplace = 1 then
        delete from dbo.auto_item_records r where r.link_up in (select i.link from dbo.auto_item i where i.automat = nautomat);
        delete from dbo.auto_item i where i.automat = nautomat;
        delete from dbo.auto_oper o where o.automat = nautomat;
    end if;
    nbase := coalesce((select max(o.num) from dbo.auto_oper o where o.automat = nautomat), 0);
    foreach cline in array regexp_split_to_array(coalesce(ctext, ''), E'\r?\n') loop
        cargs := substring(cline from '^\s*select\s+dbo\.auto_import_row\s*\((.*)\)\s*;\s*$');
        if cargs is null then
            if cline !~ '^\s*(--.*)?$' then
                raise exception 'Ошибка формата строки импорта: %', cline;
            end if;
            continue;
        end if;
        select array_agg(case when m[1] ~* '^null$' then null
                              when m[1] ~ '^''' then replace(substr(m[1], 2, length(m[1]) - 2), '''''', '''')
                              else m[1] end order by n)
        into v
        from regexp_matches(cargs, '(null|-?\d+|''(?:[^'']|'''')*'')', 'gi') with ordinality r(m, n);
        if coalesce(array_length(v, 1), 0) <> 11 then
            raise exception 'Ошибка формата строки импорта: %', cline;
        end if;
        if v[1] = 'OPERATION' then
            nopers := nopers + 1;
            insert into dbo.auto_oper (automat, num, oper_code) values (nautomat, nbase + nopers, v[5])
            returning link into nlink;
        else
            if v[1] not in ('AUTO_OPERATOR_AND', 'AUTO_OPERATOR_OR', 'AUTO_OPERATOR_NOT', 'AUTO_EXPR') then
                raise exception 'Неизвестный элемент автомата: %', v[1];
            end if;
            nparent := (map ->> v[3])::integer;
            select * into p from dbo.auto_parent(nparent);
            if p.nautomat is distinct from nautomat then
                raise exception 'В импорте нет элемента %, родителя элемента %', v[3], v[2];
            end if;
            insert into dbo.auto_item (automat, oper, link_up, item_type, field, func, value, kind, vals)
            values (nautomat, p.noper, nparent, v[1], v[6], v[7], v[8], v[9], v[10])
            returning link into nlink;
            insert into dbo.auto_item_records (link_up, record)
            select nlink, r from unnest(dbo.link_list(v[11])) r;
        end if;
        map := map || jsonb_build_object(v[2], nlink);
    end loop;
    return nopers;
end
$$;

-- =============================================================================================
-- Settings and their values
-- =============================================================================================

-- The settings tree of a document type in pre-order (a node, then its nodes): code, name, the
-- parent's code, allow_users. A document type without a tree gives its own node only.
create function doc_sett_tree(cdoccode varchar)
returns table (code varchar, name varchar, parent_code varchar, allow_users varchar)
language sql stable as $$
    with recursive t as (
        select s.link, s.code, s.name, ''::varchar as parent_code, s.allow_users, array[s.orders, s.link] as path
        from dbo.doc_settings s
        where s.object = dbo.obj_id($1) and s.link_self is null
        union all
        select s.link, s.code, s.name, t.code, s.allow_users, t.path || s.orders || s.link
        from dbo.doc_settings s join t on s.link_self = t.link
    )
    select r.code, r.name, r.parent_code, r.allow_users
    from (
        select t.code, t.name, t.parent_code, t.allow_users::varchar as allow_users, t.path from t
        union all
        select o.code, o.name, ''::varchar, '1'::varchar, array[0, 0] from dbo.s_objects o
        where o.code = $1 and not exists (select 1 from dbo.doc_settings s where s.object = o.link)
    ) r
    order by r.path
$$;

-- The text shown for a reference value: its own text, else the dictionary's caption for none, one
-- or several chosen records (MSG_SEL_*).
create function doc_sett_refer_text(csource varchar, nvalue integer) returns text
language sql stable as $$
    select coalesce(
        (select r.display from dbo.doc_setting_refers r where r.link_up = $2),
        case (select count(*) from dbo.object_var_records r where r.link_up = $2)
            when 0 then dbo.get_val($1, 'MSG_SEL_NONE', null)
            when 1 then dbo.get_val($1, 'MSG_SEL_ONE', null)
            else dbo.get_val($1, 'MSG_SEL_SOME', null) end)
$$;

-- The parameters of a setting for a user (null = the common values): writers = ";uid" for each
-- user of cuids (comma-separated, "NULL" = the common value; null = all) with a value of his own;
-- own = 1: the user has a value of his own; reset_all = '1': some value is stored; value: the
-- user's own value, else the common one (for references the text shown, for an automat without
-- a stored value the text of its operations); def_value and source as defined.
create function doc_sett_params(csetting varchar, nuser integer default null, cuids varchar default null)
returns table (name varchar, code varchar, type_code varchar, writers varchar, own smallint, reset_all varchar,
               value text, def_value text, source varchar)
language sql stable as $$
    select p.name, p.property, p.type_code,
           coalesce((select string_agg(';' || coalesce(v.users::text, 'NULL'), '' order by v.users nulls first)
                     from dbo.object_var_values v
                     where v.link_up = h.holder and v.property = pr.link
                       and ($3 is null or coalesce(v.users::text, 'NULL') = any(string_to_array($3, ',')))), '')::varchar,
           (case when exists (select 1 from dbo.object_var_values v
                              where v.link_up = h.holder and v.property = pr.link and v.users is not distinct from $2)
                 then 1 else 0 end)::smallint,
           (case when exists (select 1 from dbo.object_var_values v where v.link_up = h.holder and v.property = pr.link)
                 then '1' else '0' end)::varchar,
           case
               when p.type_code in ('REFER', 'SINGLE_REFER', 'REFER_01', 'REFER_02', 'LIMIT')
                   then dbo.doc_sett_refer_text(p.source, sv.link)
               when p.type_code = 'OPERATION' then coalesce(sv.value, dbo.auto_summary(p.setting, p.property))
               else sv.value
           end,
           p.def_value, p.source
    from dbo.doc_setting_params p
    cross join (select dbo.obj_var_id($1) as holder) h
    left join dbo.s_objects pr on pr.code = p.property
    left join lateral (
        select v.link, v.value from dbo.object_var_values v
        where v.link_up = h.holder and v.property = pr.link and (v.users is null or v.users = $2)
        order by v.users is null, v.link
        limit 1) sv on true
    where p.setting = $1
    order by p.orders, p.link
$$;

-- Removes a user's own value of a parameter (null = the common value), or every value of it
-- (nall = 1), with what the value rows carry.
create function doc_sett_reset(csetting varchar, cprop varchar, nuser integer default null, nall smallint default 0)
returns void
language plpgsql as $$
begin
    delete from dbo.object_var_records r
    where r.link_up in (select v.link from dbo.object_var_values v
                        where v.link_up = dbo.obj_var_id(csetting) and v.property = dbo.prop_id(cprop)
                          and (nall = 1 or v.users is not distinct from nuser));
    delete from dbo.object_var_values v
    where v.link_up = dbo.obj_var_id(csetting) and v.property = dbo.prop_id(cprop)
      and (nall = 1 or v.users is not distinct from nuser);
end
$$;

-- The data of a reference parameter for a user: the columns shown (field, caption); the records
-- of the dictionary (checked 'True'/'False', the columns, link); the dictionary code and the
-- captions of the choice (MSG_SEL_NONE, _ONE, _SOME, _ALL).
create function doc_sett_refer_data(csetting varchar, cprop varchar, nuser integer default null)
returns setof refcursor
language plpgsql as $$
declare
    p dbo.doc_setting_params;
    nvalue integer;
    cfields text;
    c0 refcursor;
    c1 refcursor;
    c2 refcursor;
begin
    select * into p from dbo.doc_setting_params s where s.setting = csetting and s.property = cprop;
    if not found or coalesce(p.source, '') = '' then
        raise exception 'Справочник настройки %.% не задан', csetting, cprop;
    end if;
    nvalue := dbo.get_val_link(csetting, cprop, nuser);
    open c0 for
        select trim(split_part(f, '=', 1)) as field, trim(split_part(f, '=', 2)) as caption
        from unnest(string_to_array(p.source_fields, ',')) with ordinality u(f, n)
        order by n;
    return next c0;
    select string_agg(format('d.%I::text', trim(split_part(f, '=', 1))), ', ' order by n) into cfields
    from unnest(string_to_array(p.source_fields, ',')) with ordinality u(f, n);
    open c1 for execute format(
        'select case when exists (select 1 from dbo.object_var_records r where r.link_up = $1 and r.record = d.link) '
        'then ''True'' else ''False'' end as checked, %s, d.link::text as link from dbo.%I d order by 2',
        cfields, lower(p.source)) using nvalue;
    return next c1;
    open c2 for
        select p.source as dict,
               dbo.get_val(p.source, 'MSG_SEL_NONE', null) as msg_none,
               dbo.get_val(p.source, 'MSG_SEL_ONE', null) as msg_one,
               dbo.get_val(p.source, 'MSG_SEL_SOME', null) as msg_some,
               dbo.get_val(p.source, 'MSG_SEL_ALL', null) as msg_all;
    return next c2;
end
$$;

-- Saves the chosen records of a reference parameter for a user (null = the common value): the
-- records cadd are added, cdel removed (comma-separated links), the text shown is cdisplay. A user
-- without a value of his own starts from the records he saw (the common ones).
create function doc_sett_save_refer(csetting varchar, cprop varchar, nuser integer, cdict varchar,
                                    cadd varchar, cdel varchar, cdisplay text)
returns void
language plpgsql as $$
declare
    nshown integer := dbo.get_val_link(csetting, cprop, nuser);
    nvalue integer;
begin
    select v.link into nvalue from dbo.object_var_values v
    where v.link_up = dbo.obj_var_id(csetting) and v.property = dbo.prop_id(cprop) and v.users is not distinct from nuser;
    if nvalue is null then
        perform dbo.set_val(csetting, cprop, nuser, cdict);
        select v.link into nvalue from dbo.object_var_values v
        where v.link_up = dbo.obj_var_id(csetting) and v.property = dbo.prop_id(cprop) and v.users is not distinct from nuser;
        insert into dbo.object_var_records (link_up, record)
        select nvalue, r.record from dbo.object_var_records r where r.link_up = nshown order by r.link;
    else
        update dbo.object_var_values set value = cdict where link = nvalue;
    end if;
    delete from dbo.object_var_records r where r.link_up = nvalue and r.record = any(dbo.link_list(cdel));
    insert into dbo.object_var_records (link_up, record)
    select distinct nvalue, a.record from unnest(dbo.link_list(cadd)) a(record)
    where not exists (select 1 from dbo.object_var_records r where r.link_up = nvalue and r.record = a.record);
    insert into dbo.doc_setting_refers (link_up, display) values (nvalue, cdisplay)
    on conflict (link_up) do update set display = excluded.display;
end
$$;

-- =============================================================================================
-- Primary formats (FMT_PRIM)
-- =============================================================================================

-- A primary format for a user (his own, else the common one): text, field formats, conditions;
-- and the query it is bound to (the property FMT_PRIM_QUERY of the setting).
create function fmt_prim_get(csetting varchar, cprop varchar, nuser integer default null)
returns table (fmt_text text, fmt_fields text, fmt_conds text, query varchar)
language sql stable as $$
    select v.value, f.fmt_fields, f.fmt_conds, dbo.get_val($1, 'FMT_PRIM_QUERY', $3)
    from (select 1) one
    left join dbo.object_var_values v on v.link = dbo.get_val_link($1, $2, $3)
    left join dbo.fmt_prim f on f.link_up = v.link
$$;

-- The fields of a format query (an object_var row of SQUERY_USER, code SYS_*): name, code, and
-- the dictionary of the field's values.
create function fmt_prim_fields(cquery varchar)
returns table (name varchar, code varchar, dict varchar)
language sql stable as $$
    select f.name, f.code, coalesce(dbo.ov_val(f.link, 'SQUERY_OTBOR_DICTIONARY'), '')::varchar
    from dbo.object_var q
    join dbo.object_var f on f.link_self = q.link and f.object = dbo.obj_id('SQUERY_FIELD')
    where q.object = dbo.obj_id('SQUERY_USER') and q.code = $1
    order by f.orders, f.link
$$;

-- Saves a primary format for a user (null = the common one).
create function fmt_prim_save(csetting varchar, cprop varchar, nuser integer, ctext text, cfields text, cconds text)
returns void
language plpgsql as $$
declare
    nvalue integer;
begin
    perform dbo.set_val(csetting, cprop, nuser, ctext);
    select v.link into nvalue from dbo.object_var_values v
    where v.link_up = dbo.obj_var_id(csetting) and v.property = dbo.prop_id(cprop) and v.users is not distinct from nuser;
    insert into dbo.fmt_prim (link_up, fmt_fields, fmt_conds) values (nvalue, cfields, cconds)
    on conflict (link_up) do update set fmt_fields = excluded.fmt_fields, fmt_conds = excluded.fmt_conds;
end
$$;

-- The export of primary formats: a script that stores them again (fmt_prim_save, set_val of the
-- query), for the documents cdocs and details citems of the export form (comma-separated numbers).
create function fmt_prim_export_script(cdocs varchar, citems varchar)
returns text
language sql stable as $$
    select E'-- Форматы строк первичных документов: выгрузка настроек\n'
        || coalesce(string_agg(s.line, E'\n' order by s.doc_no, s.item_no, s.users nulls first) || E'\n',
                    E'-- Настройки не заданы\n')
    from (
        select e.doc_no, e.item_no, v.users,
               format('select dbo.fmt_prim_save(%s, %s, %s, %s, %s, %s);', dbo.auto_literal(e.setting),
                      dbo.auto_literal(e.property), coalesce(v.users::text, 'null'), dbo.auto_literal(v.value),
                      dbo.auto_literal(f.fmt_fields), dbo.auto_literal(f.fmt_conds)) as line
        from dbo.fmt_prim_export e
        join dbo.object_var_values v on v.link_up = dbo.obj_var_id(e.setting) and v.property = dbo.prop_id(e.property)
        left join dbo.fmt_prim f on f.link_up = v.link
        where e.property is not null
        union all
        select e.doc_no, e.item_no, v.users,
               format('select dbo.set_val(%s, ''FMT_PRIM_QUERY'', %s, %s);', dbo.auto_literal(e.setting),
                      coalesce(v.users::text, 'null'), dbo.auto_literal(v.value))
        from dbo.fmt_prim_export e
        join dbo.object_var_values v on v.link_up = dbo.obj_var_id(e.setting) and v.property = dbo.prop_id('FMT_PRIM_QUERY')
        where e.property is null
    ) s
    where s.doc_no = any(dbo.link_list($1)) and s.item_no = any(dbo.link_list($2))
$$;

-- =============================================================================================
-- Seed: the settings of the document type DOCUMENTS_7700022
-- =============================================================================================

insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('AUTO_OPERATOR_AND', 'И', 'AUTO_OPERATOR_CLASS', 1),
    ('AUTO_OPERATOR_OR', 'ИЛИ', 'AUTO_OPERATOR_CLASS', 2),
    ('AUTO_OPERATOR_NOT', 'НЕ', 'AUTO_OPERATOR_CLASS', 3),
    ('NASTR_FMT_PRIM_PP', 'Форматы строк платежного поручения', 'NASTR_CLASS', 40),
    ('NASTR_AUTO_OPER', 'Автомат операций', 'PROPERTY_CLASS', 90),
    ('FMT_PRIM_SENDER', 'Отправитель', 'PROPERTY_CLASS', 91),
    ('FMT_PRIM_RECEIVER', 'Получатель', 'PROPERTY_CLASS', 92),
    ('FMT_PRIM_PURPOSE', 'Назначение платежа', 'PROPERTY_CLASS', 93),
    ('FMT_PRIM_QUERY', 'Запрос формата строки', 'PROPERTY_CLASS', 94),
    ('SQUERY_FIELD', 'Поле запроса', 'SQUERY_ELEMENT_CLASS', 16)
) v(code, name, class, orders);

-- The document type's own holder row (its values are the document's settings).
insert into object_var (object, name, code, orders)
values (obj_id('DOCUMENTS_7700022'), 'Бюджетная роспись расходов', 'DOCUMENTS_7700022', 0);

insert into s_note (object, code, name) values
    (obj_id('DICTIONARY_OPER_PROV'), '120', 'Доведение бюджетных ассигнований'),
    (obj_id('DICTIONARY_OPER_PROV'), '130', 'Изменение бюджетных ассигнований'),
    (obj_id('DICTIONARY_OPER_PROV'), '210', 'Доведение лимитов бюджетных обязательств');
-- An operation is chosen from the dictionary by its code (the automat keeps the operation's code).
select set_val('DICTIONARY_OPER_PROV', 'CLOSE_CODE', null, 'code');

-- The tree: the document, the default personal account (a reference), the formats of payment
-- orders (FMT_PRIM).
do $$
declare
    nroot integer;
begin
    insert into dbo.doc_settings (object, code, name, allow_users, orders)
    values (dbo.obj_id('DOCUMENTS_7700022'), 'DOCUMENTS_7700022', 'Бюджетная роспись расходов', 1, 0)
    returning link into nroot;
    insert into dbo.doc_settings (object, code, name, link_self, allow_users, orders) values
        (dbo.obj_id('DOCUMENTS_7700022'), 'NASTR_DEFAULT_PERSONAL_ACCOUNT', 'Лицевой счет по умолчанию', nroot, 1, 1),
        (dbo.obj_id('DOCUMENTS_7700022'), 'NASTR_FMT_PRIM_PP', 'Форматы строк платежного поручения', nroot, 1, 2);
end
$$;

insert into doc_setting_params (setting, property, name, type_code, def_value, source, source_fields, orders) values
    ('DOCUMENTS_7700022', 'GROUP_PRINT', 'Печать', 'NASTR_GROUPS', null, null, null, 1),
    ('DOCUMENTS_7700022', 'NASTR_PRINT_LEVEL_BUDGET', 'Уровень бюджета в печатной форме', 'VARCHAR', 'Местный бюджет', null, null, 2),
    ('DOCUMENTS_7700022', 'NASTR_XL_FOOTER', 'Подвал печатной формы', 'VARCHAR', '', null, null, 3),
    ('DOCUMENTS_7700022', 'PRINT_OBJECT_METHOD', 'Способ печати', 'CASE', '1#Excel#HTML', null, null, 4),
    ('DOCUMENTS_7700022', 'GROUP_OPER', 'Операции', 'NASTR_GROUPS', null, null, null, 5),
    ('DOCUMENTS_7700022', 'NASTR_AUTO_OPER', 'Автомат операций', 'OPERATION', null, null, null, 6),
    ('NASTR_DEFAULT_PERSONAL_ACCOUNT', 'USED_VALUES_02', 'Лицевой счет', 'SINGLE_REFER', null,
     'DICTIONARY_PERSONAL_ACCOUNT', 'caccount=Лицевой счет,name=Наименование,corr_name=Организация', 1),
    ('NASTR_FMT_PRIM_PP', 'FMT_PRIM_SENDER', 'Отправитель', 'FMT_PRIM', null, null, null, 1),
    ('NASTR_FMT_PRIM_PP', 'FMT_PRIM_RECEIVER', 'Получатель', 'FMT_PRIM', null, null, null, 2),
    ('NASTR_FMT_PRIM_PP', 'FMT_PRIM_PURPOSE', 'Назначение платежа', 'FMT_PRIM', null, null, null, 3),
    -- the navigator's settings leaves (seed.sql), read by GDt, FormSettings and FormReport, GRSs
    ('NASTR_RASH_DATE', 'DATE_VALUE', 'Расчетная дата', 'DATETIME', null, null, null, 1),
    ('NASTR_SERVER_REPORT_MODE', 'CASE_VALUE', 'Формат генерируемых отчетов', 'CASE', '4#Excel#OpenOffice#HTML#На клиенте', null, null, 1),
    ('NASTR_REPORT_EDIT_VARIANT', 'BIT_VALUE', 'Редактирование общих вариантов отчетов', 'BIT', '0', null, null, 1);

-- A common value of the document's print level.
select set_val('DOCUMENTS_7700022', 'NASTR_PRINT_LEVEL_BUDGET', null, 'Бюджет муниципального образования');

-- The automat of the document's operations: two operations, by sum and kind of expenses and by
-- personal account.
do $$
declare
    nautomat integer;
    noper integer;
    nand integer;
    ncond integer;
begin
    insert into dbo.auto_automat (code, name, setting, property, object, oper_dict, allow_sql, proc_name)
    values ('AUTO_7700022', 'Автомат операций: Бюджетная роспись расходов', 'DOCUMENTS_7700022', 'NASTR_AUTO_OPER',
            dbo.obj_id('DOCUMENTS_7700022'), 'DICTIONARY_OPER_PROV', 1, 'auto_oper_7700022')
    returning link into nautomat;
    insert into dbo.auto_field (automat, code, name, kind, vals, orders) values
        (nautomat, 'summa', 'Сумма', 'Числовое значение', '', 1),
        (nautomat, 'exp', 'Вид расходов', 'Числовое значение', '', 2),
        (nautomat, 'item', 'КОСГУ', 'Числовое значение', '', 3),
        (nautomat, 'line', 'Строка документа', 'Список значений', '1,2,3', 4),
        (nautomat, 'account2', 'Лицевой счет', 'Справочник', 'DICTIONARY_PERSONAL_ACCOUNT', 5);

    insert into dbo.auto_oper (automat, num, oper_code) values (nautomat, 1, '120') returning link into noper;
    insert into dbo.auto_item (automat, oper, link_up, item_type) values (nautomat, noper, noper, 'AUTO_OPERATOR_AND')
    returning link into nand;
    insert into dbo.auto_item (automat, oper, link_up, item_type, field, func, value, kind, vals) values
        (nautomat, noper, nand, 'AUTO_EXPR', 'summa', '>=', '100000', 'Числовое значение', ''),
        (nautomat, noper, nand, 'AUTO_EXPR', 'exp', '=', '244', 'Числовое значение', '');

    insert into dbo.auto_oper (automat, num, oper_code) values (nautomat, 2, '130') returning link into noper;
    insert into dbo.auto_item (automat, oper, link_up, item_type, field, func, value, kind, vals)
    values (nautomat, noper, noper, 'AUTO_EXPR', 'account2', '=', '03301000010', 'Справочник', 'DICTIONARY_PERSONAL_ACCOUNT')
    returning link into ncond;
    insert into dbo.auto_item_records (link_up, record)
    select ncond, a.link from dbo.s_account a where a.account = '03301000010';
end
$$;

-- The query the formats of payment orders are built from, with its fields, and the common format
-- of the payment's purpose: "Сумма платежа" when the sum is above zero, then "Номер документа".
do $$
declare
    nquery integer;
begin
    insert into dbo.object_var (object, name, code, orders)
    values (dbo.obj_id('SQUERY_USER'), 'Реквизиты платежного поручения', 'SYS_FMT_PP', 0)
    returning link into nquery;
    insert into dbo.object_var_values (link_up, property, value)
    values (nquery, dbo.prop_id('SQUERY_SQL'),
            'select d.link, d.num, d.date, d.summa, d.account2 from dbo.doc_br d where d.link = $1');
    insert into dbo.object_var (object, name, code, orders, link_self) values
        (dbo.obj_id('SQUERY_FIELD'), 'Номер документа', 'num', 1, nquery),
        (dbo.obj_id('SQUERY_FIELD'), 'Дата документа', 'date', 2, nquery),
        (dbo.obj_id('SQUERY_FIELD'), 'Сумма', 'summa', 3, nquery),
        (dbo.obj_id('SQUERY_FIELD'), 'Лицевой счет', 'account2', 4, nquery);
    insert into dbo.object_var_values (link_up, property, value)
    select f.link, dbo.prop_id('SQUERY_OTBOR_DICTIONARY'), 'DICTIONARY_PERSONAL_ACCOUNT'
    from dbo.object_var f where f.link_self = nquery and f.code = 'account2';
end
$$;

select set_val('NASTR_FMT_PRIM_PP', 'FMT_PRIM_QUERY', null, 'SYS_FMT_PP');
select fmt_prim_save('NASTR_FMT_PRIM_PP', 'FMT_PRIM_PURPOSE', null, E'Сумма платежа\r\nНомер документа\r\n',
                     '$#1######2##2###$#1######2##2###$',
                     '$#' || chr(127) || chr(127) || 'summa' || chr(127) || '>' || chr(127) || '0##$#$');

insert into fmt_prim_export (doc_no, item_no, setting, property) values
    (2, 1, 'NASTR_FMT_PRIM_PP', 'FMT_PRIM_SENDER'),
    (2, 2, 'NASTR_FMT_PRIM_PP', 'FMT_PRIM_RECEIVER'),
    (2, 3, 'NASTR_FMT_PRIM_PP', 'FMT_PRIM_PURPOSE'),
    (2, 4, 'NASTR_FMT_PRIM_PP', null);

-- =============================================================================================
-- Rights: everyone reads; users keep their own values of settings (references, formats); the
-- administrators keep the automats and make their functions in dbo.
-- =============================================================================================
grant select on doc_settings, doc_setting_params, doc_setting_refers, auto_automat, auto_field, auto_oper,
      auto_item, auto_item_records, auto_sql, fmt_prim, fmt_prim_export, dictionary_oper_prov to sb_users;
grant all on doc_settings, doc_setting_params, doc_setting_refers, auto_automat, auto_field, auto_oper,
      auto_item, auto_item_records, auto_sql, fmt_prim, fmt_prim_export, dictionary_oper_prov to sb_admins;
grant insert, update, delete on doc_setting_refers, fmt_prim to sb_users;
grant create on schema dbo to sb_admins;
