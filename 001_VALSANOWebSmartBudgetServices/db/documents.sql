-- Documents on the web service (DocumentService): the headers of documents (their lines are doc_br),
-- primary documents (files attached to documents), the description of document types that GetSchema
-- gives (tables, card fields, grids, list columns), budget classification fields, analytic signs; the
-- procedures of DocumentService; the seed: the headers of the seeded budget schedules, their signs and
-- a primary file. Loaded by load.sh after seed.sql (it copies the seeded primary file, db/primary/, into
-- the service's primary folder web/uploads).
--
-- Documents. A document is a doc_head row (one number space with every other link) and its lines in
-- doc_br; doc_br keeps the header values of each line (num, date, account2, baccount, corr2) as the
-- views and procedures of seed.sql read them. The values of a document travel as tables (see
-- doc_tables): "alias" (the document: link and type), "hdr" (the header), "lines" (the lines); a primary
-- document has "alias" and "hdr". A primary document is its rem1_app row (object URL_PRIMARY_IMAGE:
-- link_up = the document it is attached to, value = the file's path below the primary folder) with its
-- description in doc_primary; its "levels" are the signatures on it (a signed one is not changed).
--
-- Properties of a document type (set_val on the type's code): CLOSE_CODE (the list column that holds
-- the document link), SELECT_RECORDS_METHOD_SQL (the SQL that selects its records), REMOVE_OBJECT_
-- METHOD_SQL (the SQL that DeleteDocuments runs as given, after filling #DELETE_LINKS (link, object)).

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- Objects
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('DOCUMENTS_PRIMARY', 'Первичные документы', 'DOCUMENTS_CLASS', 10),
    ('DOCUMENTS_EXTRA_ATTR_EDIT', 'Дополнительные реквизиты', 'DOCUMENTS_CLASS', 11),
    ('NASTR_EDS_USE', 'Использование ЭЦП', 'NASTR_CLASS', 40),
    ('SELECT_RECORDS_METHOD_SQL', 'Запрос выборки записей', 'PROPERTY_CLASS', 100),
    ('REMOVE_OBJECT_METHOD_SQL', 'Запрос удаления записей', 'PROPERTY_CLASS', 101)
) v(code, name, class, orders)
on conflict (code) do nothing;

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------

-- Headers of documents: link_class is the document this one was made from (a copy in relation).
create table doc_head (
    link        integer primary key default nextval('link_seq'),
    object      integer not null,
    num         varchar(50),
    date        timestamp not null,
    account2    integer,
    corr2       integer,
    note        varchar(1000),
    link_class  integer,
    users       integer,
    changed     timestamp not null default localtimestamp,
    baccount    varchar(50),
    bcorr       integer
);
create index doc_head_object on doc_head (object);

-- The operation of a line (oper with its debit and credit accounts; FormOperationTree).
alter table doc_br add column oper varchar(100), add column cdebit varchar(50), add column ccredit varchar(50);

-- Bases of a document (the table "basis"): the documents a budget schedule is made on.
create table doc_basis (
    link   integer not null references doc_head (link) on delete cascade,
    line   integer not null,
    num    varchar(50),
    date   timestamp,
    name   varchar(254),
    summa  numeric(19,2),
    primary key (link, line)
);

-- Descriptions of primary documents (link = the rem1_app row of the file).
create table doc_primary (
    link      integer primary key,
    filename  varchar(254),
    note      varchar(1000),
    date      timestamp,
    users     integer
);

-- Tables of a document type, in the order its values travel: alias = the number the client's
-- aliases use ("1.NUM" = column NUM of table 1), levels 0 = one row per document, 1 = many.
create table doc_tables (
    object      integer not null,
    alias       varchar(10) not null,
    table_name  varchar(50) not null,
    levels      smallint not null default 0,
    key_field   varchar(50) not null default 'link',
    primary key (object, alias)
);

-- Controls and list columns of a document type. class_name: FIELD_CLASS = a field of the card (or a
-- column of a grid: parent = the grid), GRID_CLASS and TAB_CLASS = containers, LIST_CLASS = a column of
-- the document list. asp_type: the control (textbox, webdatechooser, numeric, gc_textbox = a grid
-- column, image, button). alias: the table of field_data (and field_key, the field of the chosen
-- record's key); attributes: the control's place (<Attr><Ctrl>, <Lbl>); dictionary: the dictionary
-- of the field (for an image column its pictures: "picture#value@..."); control_dict_method: the
-- choice from the dictionary (the <Functions> call); control_source_edit: the field a list column is
-- taken from when field_data is not a field of the document.
create table doc_fields (
    link                 integer primary key default nextval('link_seq'),
    object               integer not null,
    code                 varchar(100) not null,
    class_name           varchar(30) not null,
    asp_type             varchar(30),
    alias                varchar(50),
    field_data           varchar(100),
    field_key            varchar(100),
    title                varchar(254),
    attributes           text,
    dictionary           text,
    control_dict_method  text,
    control_source_edit  varchar(100),
    readonly             smallint not null default 0,
    required             smallint not null default 0,
    parent               varchar(100),
    orders               integer not null default 0
);
create index doc_fields_object on doc_fields (object, class_name);

-- Fields of the budget classification (КБК) of lines: field = the column of doc_br, len = digits.
create table bk_fields (
    code    varchar(30) primary key,
    name    varchar(254) not null,
    field   varchar(30) not null,
    len     integer not null,
    orders  integer not null default 0
);

-- Analytic signs of a document type (object); auto = set by the automatic setting, in orders. The
-- signs of documents are rem1_sign rows (link_up = the document, stat = the sign).
create table analitic_signs (
    link    integer primary key default nextval('link_seq'),
    object  integer not null,
    code    varchar(50) not null,
    name    varchar(254) not null,
    orders  integer not null default 0,
    auto    smallint not null default 0,
    unique (object, code)
);

-- ---------------------------------------------------------------------------------------------
-- Functions
-- ---------------------------------------------------------------------------------------------

-- Names of the analytic signs of a document, in the order they were set ("Принят, Проверен").
create function doc_signs_text(nlink integer) returns varchar
language sql stable as $$
    select string_agg(s.name, ', ' order by r.link)::varchar
    from dbo.rem1_sign r join dbo.analitic_signs s on s.link = r.stat
    where r.link_up = $1
$$;

-- Links of a comma-separated list that are not documents of the type (the first of them, or null).
create function doc_missing_link(cobjcode varchar, clinks varchar) returns integer
language sql stable as $$
    select l from unnest(dbo.link_list($2)) l
    where l > 0
      and case when $1 = 'DOCUMENTS_PRIMARY'
               then not exists (select 1 from dbo.rem1_app r where r.link = l and r.object = dbo.obj_id('URL_PRIMARY_IMAGE'))
               else not exists (select 1 from dbo.doc_head h where h.link = l and h.object = dbo.obj_id($1)) end
    limit 1
$$;

-- Place of a control: the <Attr> of its control and label.
create function doc_ctrl_attr(nleft integer, ntop integer, nwidth integer, nheight integer, nlblleft integer default null)
returns text
language sql immutable as $$
    select '<?xml version="1.0" encoding="windows-1251" ?><Attr><Ctrl><prop name="LEFT">' || $1
        || '</prop><prop name="TOP">' || $2 || '</prop><prop name="Width">' || $3
        || '</prop><prop name="Height">' || $4 || '</prop></Ctrl>'
        || coalesce('<Lbl><prop name="LEFT">' || $5 || '</prop><prop name="TOP">' || $2 || '</prop></Lbl>', '')
        || '</Attr>'
$$;

-- =============================================================================================
-- Procedures of DocumentService
-- =============================================================================================

-- web_get_schema @cObjCode: the description of an object: the object (LINK, CODE, NAME, CLASS_CODE),
-- its properties (CODE, VALUE, the connected user's own value first), its card fields, its
-- containers (grids, tabs), its list columns and the order of the list's columns.
create function web_get_schema(cobjcode varchar)
returns setof refcursor
language plpgsql as $$
declare
    nobj integer := dbo.obj_id(cobjcode);
    nholder integer := dbo.obj_var_id(cobjcode);
    c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor; c5 refcursor;
begin
    if nobj is null then
        raise exception 'Объект % не найден', cobjcode;
    end if;
    open c0 for
        select o.link as "LINK", o.code as "CODE", o.name as "NAME", c.code as "CLASS_CODE"
        from dbo.s_objects o left join dbo.s_objects c on c.link = o.link_class
        where o.link = nobj;
    return next c0;
    open c1 for
        select p.code as "CODE", dbo.get_val(cobjcode, p.code, 0)::text as "VALUE"
        from dbo.s_objects p
        where p.link in (select v.property from dbo.object_var_values v where v.link_up = nholder)
        order by p.code;
    return next c1;
    open c2 for
        select f.code as "OBJ_CODE", f.class_name as "CLASS_NAME", f.asp_type as "ASP_TYPE", f.alias as "ALIAS",
               f.field_data as "FIELD_DATA", f.field_key as "FIELD_KEY", f.title as "TITLE",
               f.attributes as "ATTRIBUTES", f.dictionary as "DICTIONARY",
               f.control_dict_method as "CONTROL_DICT_METHOD", f.control_source_edit as "CONTROL_SOURCE_EDIT",
               f.readonly as "READONLY", f.required as "REQUIRED", f.parent as "PARENT", f.orders as "ORDERS"
        from dbo.doc_fields f where f.object = nobj and f.class_name = 'FIELD_CLASS'
        order by f.orders, f.link;
    return next c2;
    open c3 for
        select f.code as "OBJ_CODE", f.class_name as "CLASS_NAME", f.attributes as "ATTRIBUTES", f.alias as "ALIAS",
               f.title as "TITLE", f.parent as "PARENT", f.orders as "ORDERS"
        from dbo.doc_fields f where f.object = nobj and f.class_name in ('GRID_CLASS', 'TAB_CLASS')
        order by f.orders, f.link;
    return next c3;
    open c4 for
        select f.code as "OBJ_CODE", f.asp_type as "ASP_TYPE", f.alias as "ALIAS", f.field_data as "FIELD_DATA",
               f.control_source_edit as "CONTROL_SOURCE_EDIT", f.title as "TITLE", f.dictionary as "DICTIONARY",
               f.orders as "ORDERS"
        from dbo.doc_fields f where f.object = nobj and f.class_name = 'LIST_CLASS'
        order by f.orders, f.link;
    return next c4;
    open c5 for
        select f.field_data as "COLUMN", row_number() over (order by f.orders, f.link)::integer as "ORDERS"
        from dbo.doc_fields f where f.object = nobj and f.class_name = 'LIST_CLASS'
        order by f.orders, f.link;
    return next c5;
end
$$;

-- web_get_doc_values @cObjCode, @cLinks: the values of documents (comma-separated links; none = the
-- empty tables of a new document): first the tables of the type (ALIAS, TABLE_NAME, LEVELS,
-- KEY_FIELD), then one result set per table in that order. A type without tables gives the first only.
create function web_get_doc_values(cobjcode varchar, clinks varchar default null)
returns setof refcursor
language plpgsql as $$
declare
    nobj integer := dbo.obj_id(cobjcode);
    links integer[] := dbo.link_list(clinks);
    nmissing integer := dbo.doc_missing_link(cobjcode, clinks);
    c0 refcursor; c1 refcursor; c2 refcursor; c3 refcursor; c4 refcursor;
begin
    if nobj is null then
        raise exception 'Объект % не найден', cobjcode;
    end if;
    open c0 for
        select t.alias as "ALIAS", t.table_name as "TABLE_NAME", t.levels as "LEVELS", t.key_field as "KEY_FIELD"
        from dbo.doc_tables t where t.object = nobj order by t.alias;
    return next c0;
    if not exists (select 1 from dbo.doc_tables t where t.object = nobj) then
        return;
    end if;
    if nmissing is not null then
        raise exception 'Документ % не найден', nmissing;
    end if;
    if cobjcode = 'DOCUMENTS_PRIMARY' then
        open c1 for
            select r.link, cobjcode::varchar as obj_code
            from dbo.rem1_app r where r.link = any(links) order by r.link;
        return next c1;
        open c2 for
            select r.link, r.link_up as linkdoc, p.filename, r.value::varchar(1000) as path, p.note, p.date,
                   (select count(*) from dbo.rem1_app s
                    where s.link_up = r.link and s.object = dbo.obj_id('DIGITAL_SIGNATURE'))::integer as levels
            from dbo.rem1_app r left join dbo.doc_primary p on p.link = r.link
            where r.link = any(links) order by r.link;
        return next c2;
        return;
    end if;
    open c1 for
        select h.link, cobjcode::varchar as obj_code
        from dbo.doc_head h where h.link = any(links) order by h.link;
    return next c1;
    if cobjcode in ('DOCUMENTS_BO', 'DOCUMENTS_T0401002') then
        -- obligations and payment orders (bo.sql)
        open c2 for select * from dbo.v_doc_bo v where v.link = any(links) order by v.link;
        return next c2;
        open c3 for select * from dbo.v_doc_bo_br l where l.link = any(links) order by l.link, l.line;
        return next c3;
        return;
    end if;
    open c2 for
        select h.link, h.num, h.date, h.account2, a.account as caccount, h.corr2, c.name as corr_n,
               coalesce((select sum(d.summa) from dbo.doc_br d where d.link = h.link), 0)::numeric(19,2) as summa,
               h.note, h.link_class, h.baccount, h.bcorr
        from dbo.doc_head h
        left join dbo.s_account a on a.link = h.account2
        left join dbo.s_corr c on c.link = h.corr2
        where h.link = any(links) order by h.link;
    return next c2;
    open c3 for
        select d.link, d.line, d.dep, d.div, d.tgt, d.exp, d.item, d.add_bk, d.lcl, d.summa,
               d.kv_1, d.kv_2, d.kv_3, d.kv_4, d.oper, d.cdebit, d.ccredit
        from dbo.doc_br d where d.link = any(links) order by d.link, d.line;
    return next c3;
    if exists (select 1 from dbo.doc_tables t where t.object = nobj and t.table_name = 'basis') then
        open c4 for
            select b.link, b.line, b.num, b.date, b.name, b.summa
            from dbo.doc_basis b where b.link = any(links) order by b.link, b.line;
        return next c4;
    end if;
end
$$;

-- web_get_doc_list @cObjCode[, @cLinks][, @cOwners]: the document list of a type (the user's period, or
-- those of @cLinks; primary documents: those attached to @cOwners). Columns: link (the CLOSE_CODE
-- column), the list columns, LINK_CLASS (the related document: the base of a copy, or the document a
-- primary file is attached to), canalitic (the analytic signs); primary documents add linkdoc,
-- numberdoc (the document's number) and levels (signatures on the file).
create function web_get_doc_list(cobjcode varchar, clinks varchar default null, cowners varchar default null)
returns setof refcursor
language plpgsql as $$
declare
    nobj integer := dbo.obj_id(cobjcode);
    c0 refcursor;
begin
    if nobj is null then
        raise exception 'Объект % не найден', cobjcode;
    end if;
    if cobjcode = 'DOCUMENTS_PRIMARY' then
        open c0 for
            select r.link, r.link_up as linkdoc, h.num as numberdoc, p.filename, p.note, p.date,
                   r.value::varchar(1000) as path,
                   (select count(*) from dbo.rem1_app s
                    where s.link_up = r.link and s.object = dbo.obj_id('DIGITAL_SIGNATURE'))::integer as levels,
                   r.link_up as "LINK_CLASS"
            from dbo.rem1_app r
            left join dbo.doc_primary p on p.link = r.link
            left join dbo.doc_head h on h.link = r.link_up
            where r.object = dbo.obj_id('URL_PRIMARY_IMAGE')
              and (clinks is null or r.link = any(dbo.link_list(clinks)))
              and (cowners is null or r.link_up = any(dbo.link_list(cowners)))
            order by r.link_up, r.link;
        return next c0;
        return;
    end if;
    if cobjcode in ('DOCUMENTS_BO', 'DOCUMENTS_T0401002') then
        -- obligations and payment orders (bo.sql), of the user's period
        open c0 for
            select v.link, v.num, v.date, v.caccount1, v.corr1_n, v.caccount2, v.corr2_n, v.summa, v.note, v.link_bo,
                   v.xcaccount2, v.bic2, v.bank_n2, v.link_class as "LINK_CLASS"
            from dbo.v_doc_bo v
            where v.object = nobj and (clinks is null or v.link = any(dbo.link_list(clinks)))
              and (clinks is not null or v.date::date between dbo.get_val('NASTR_BEGIN_DATE', 'DATE_VALUE', 0)::date
                                                          and dbo.get_val('NASTR_END_DATE', 'DATE_VALUE', 0)::date)
            order by v.date, v.num, v.link;
        return next c0;
        return;
    end if;
    open c0 for
        select h.link, h.num, h.date, a.account as caccount,
               coalesce((select sum(d.summa) from dbo.doc_br d where d.link = h.link), 0)::numeric(19,2) as summa,
               h.note, h.link_class as "LINK_CLASS", dbo.doc_signs_text(h.link) as canalitic
        from dbo.doc_head h
        left join dbo.s_account a on a.link = h.account2
        where h.object = nobj and (clinks is null or h.link = any(dbo.link_list(clinks)))
          -- the user's period, as GDt gives it (NASTR_BEGIN_DATE, NASTR_END_DATE)
          and (clinks is not null or h.date::date between dbo.get_val('NASTR_BEGIN_DATE', 'DATE_VALUE', 0)::date
                                                      and dbo.get_val('NASTR_END_DATE', 'DATE_VALUE', 0)::date)
        order by h.date, h.num, h.link;
    return next c0;
end
$$;

-- web_control_document @cObjCode, @xmlDoc: the check of a document before it is saved (@xmlDoc: its
-- tables as DataSet XML). Stage 1: the required fields of the card; stage 2: each line's quarters add
-- up to its sum. One row per error (stage, line, msg); none = the document passed.
create function web_control_document(cobjcode varchar, xmldoc text)
returns table (stage integer, line integer, msg varchar)
language plpgsql stable as $$
#variable_conflict use_column
declare
    x xml := xmlparse(document xmldoc);
    f record;
    cvalue text;
begin
    for f in
        select d.field_data, d.title from dbo.doc_fields d
        where d.object = dbo.obj_id(cobjcode) and d.class_name = 'FIELD_CLASS' and d.required = 1 and d.alias = 'hdr'
        order by d.orders
    loop
        cvalue := (xpath('/*/hdr[1]/' || f.field_data || '/text()', x))[1]::text;
        if coalesce(trim(cvalue), '') = '' then
            stage := 1; line := null; msg := 'Не заполнено поле «' || f.title || '»';
            return next;
        end if;
    end loop;
    if cobjcode = 'DOCUMENTS_PRIMARY' then
        return;
    end if;
    return query
        select 2, l.n::integer, ('Строка ' || l.n || ': сумма по кварталам ' || to_char(l.q, 'FM999999999990.00')
                                 || ' не равна сумме строки ' || to_char(l.summa, 'FM999999999990.00'))::varchar
        from (select t.n, coalesce(t.summa, 0) as summa,
                     coalesce(t.kv_1, 0) + coalesce(t.kv_2, 0) + coalesce(t.kv_3, 0) + coalesce(t.kv_4, 0) as q
              from xmltable('/*/lines' passing x columns n for ordinality, summa numeric path 'summa',
                            kv_1 numeric path 'kv_1', kv_2 numeric path 'kv_2', kv_3 numeric path 'kv_3',
                            kv_4 numeric path 'kv_4') t) l
        where l.q <> l.summa
        order by l.n;
end
$$;

-- web_save_document @cObjCode, @nLink, @cLinks, @xmlDoc, @nNew: saves a document from its tables
-- (DataSet XML: hdr, lines). @nNew = 1 or @nLink <= 0: a new document, else the document @nLink is
-- rewritten. @cLinks: the related document (a new copy's base, or the document a primary file is
-- attached to). Result: link, num, msg.
create function web_save_document(cobjcode varchar, nlink integer, clinks varchar, xmldoc text, nnew integer default 0)
returns table (link integer, num varchar, msg varchar)
language plpgsql as $$
#variable_conflict use_column
declare
    nobj integer := dbo.obj_id(cobjcode);
    nfile integer := dbo.obj_id('URL_PRIMARY_IMAGE');
    x xml := xmlparse(document xmldoc);
    h record;
    nrelated integer := (dbo.link_list(clinks))[1];
    nsaved integer;
    bnew boolean := coalesce(nnew, 0) = 1 or coalesce(nlink, 0) <= 0;
begin
    if nobj is null then
        raise exception 'Объект % не найден', cobjcode;
    end if;
    if cobjcode = 'DOCUMENTS_PRIMARY' then
        select * into h from xmltable('/*/hdr' passing x columns linkdoc integer path 'linkdoc',
            filename varchar path 'filename', path varchar path 'path', note varchar path 'note',
            date timestamp path 'date');
        h.linkdoc := coalesce(h.linkdoc, nrelated);
        if h.linkdoc is null or not exists (select 1 from dbo.doc_head d where d.link = h.linkdoc) then
            raise exception 'Документ % первичного документа не найден', coalesce(h.linkdoc::text, '');
        end if;
        if coalesce(trim(h.path), '') = '' then
            raise exception 'Файл первичного документа не передан на сервер';
        end if;
        if bnew then
            insert into dbo.rem1_app (link_up, object, value, orders)
            values (h.linkdoc, nfile, h.path,
                    coalesce((select max(r.orders) from dbo.rem1_app r where r.link_up = h.linkdoc and r.object = nfile), 0) + 1)
            returning rem1_app.link into nsaved;
            insert into dbo.doc_primary (link, filename, note, date, users)
            values (nsaved, h.filename, h.note, coalesce(h.date, localtimestamp), dbo.user_id());
        else
            if not exists (select 1 from dbo.rem1_app r where r.link = nlink and r.object = nfile) then
                raise exception 'Документ % не найден', nlink;
            end if;
            if exists (select 1 from dbo.rem1_app s where s.link_up = nlink and s.object = dbo.obj_id('DIGITAL_SIGNATURE')) then
                raise exception 'Первичный документ % подписан, изменять его нельзя', nlink;
            end if;
            update dbo.rem1_app r set link_up = h.linkdoc, value = h.path where r.link = nlink;
            delete from dbo.doc_primary p where p.link = nlink;
            insert into dbo.doc_primary (link, filename, note, date, users)
            values (nlink, h.filename, h.note, coalesce(h.date, localtimestamp), dbo.user_id());
            nsaved := nlink;
        end if;
        return query select nsaved, null::varchar,
            (case when bnew then 'Первичный документ добавлен' else 'Первичный документ сохранен' end)::varchar;
        return;
    end if;

    select * into h from xmltable('/*/hdr' passing x columns num varchar path 'num', date timestamp path 'date',
        account2 integer path 'account2', caccount varchar path 'caccount', corr2 integer path 'corr2',
        note varchar path 'note', link_class integer path 'link_class', baccount varchar path 'baccount',
        bcorr integer path 'bcorr');
    if h.date is null then
        raise exception 'Не заполнена дата документа';
    end if;
    if h.account2 is null and coalesce(trim(h.caccount), '') <> '' then
        h.account2 := (select a.link from dbo.s_account a
                       where a.account = trim(h.caccount) and a.object = dbo.obj_id('DICTIONARY_PERSONAL_ACCOUNT'));
        if h.account2 is null then
            raise exception 'Лицевой счет % не найден', trim(h.caccount);
        end if;
    end if;
    h.corr2 := coalesce(h.corr2, (select a.corr from dbo.s_account a where a.link = h.account2));
    h.baccount := nullif(trim(h.baccount), '');
    if h.baccount is not null and not exists (select 1 from dbo.s_account b
                                              where b.account = h.baccount and b.object = dbo.obj_id('DICTIONARY_BACCOUNT')) then
        raise exception 'Счет бюджета % не найден', h.baccount;
    end if;
    if bnew then
        insert into dbo.doc_head (object, num, date, account2, corr2, note, link_class, users, baccount, bcorr)
        values (nobj, h.num, h.date, h.account2, h.corr2, h.note, coalesce(h.link_class, nrelated), dbo.user_id(),
                h.baccount, h.bcorr)
        returning doc_head.link into nsaved;
    else
        update dbo.doc_head d set num = h.num, date = h.date, account2 = h.account2, corr2 = h.corr2, note = h.note,
               baccount = h.baccount, bcorr = h.bcorr, users = dbo.user_id(), changed = localtimestamp
        where d.link = nlink and d.object = nobj;
        if not found then
            raise exception 'Документ % не найден', nlink;
        end if;
        nsaved := nlink;
        delete from dbo.doc_br d where d.link = nsaved;
        delete from dbo.doc_basis b where b.link = nsaved;
    end if;
    insert into dbo.doc_br (link, line, object, num, date, account2, baccount, corr2, dep, div, tgt, exp, item,
                            add_bk, lcl, summa, kv_1, kv_2, kv_3, kv_4, oper, cdebit, ccredit)
    select nsaved, t.n, nobj, h.num, h.date, h.account2,
           coalesce((select b.link from dbo.s_account b where b.account = h.baccount and b.object = dbo.obj_id('DICTIONARY_BACCOUNT')),
                    (select b.baccount from dbo.acc_bacc b where b.account = h.account2 limit 1)), h.corr2,
           t.dep, t.div, t.tgt, t.exp, t.item, t.add_bk, t.lcl, coalesce(t.summa, 0),
           coalesce(t.kv_1, 0), coalesce(t.kv_2, 0), coalesce(t.kv_3, 0), coalesce(t.kv_4, 0),
           nullif(trim(t.oper), ''), nullif(trim(t.cdebit), ''), nullif(trim(t.ccredit), '')
    from xmltable('/*/lines' passing x columns n for ordinality, dep integer path 'dep', div integer path 'div',
                  tgt integer path 'tgt', exp integer path 'exp', item integer path 'item', add_bk integer path 'add_bk',
                  lcl integer path 'lcl', summa numeric path 'summa', kv_1 numeric path 'kv_1', kv_2 numeric path 'kv_2',
                  kv_3 numeric path 'kv_3', kv_4 numeric path 'kv_4', oper varchar path 'oper',
                  cdebit varchar path 'cdebit', ccredit varchar path 'ccredit') t;
    insert into dbo.doc_basis (link, line, num, date, name, summa)
    select nsaved, row_number() over (order by t.n), t.num, t.date, t.name, t.summa
    from xmltable('/*/basis' passing x columns n for ordinality, num varchar path 'num', date timestamp path 'date',
                  name varchar path 'name', summa numeric path 'summa') t
    where coalesce(trim(t.num), '') <> '' or t.date is not null or coalesce(trim(t.name), '') <> '' or t.summa is not null;
    return query select nsaved, h.num::varchar,
        (case when bnew then 'Документ создан' else 'Документ сохранен' end)::varchar;
end
$$;

-- web_delete_documents @cTable = '#DELETE_LINKS': deletes the documents listed in the caller's table
-- (link, object: the documents of another type are left) with their lines, signs, signatures and
-- primary documents, and gives the protocol (link, num, msg).
create function web_delete_documents(ctable varchar default '#DELETE_LINKS')
returns table (link integer, num varchar, msg varchar)
language plpgsql as $$
#variable_conflict use_column
declare
    r record;
begin
    for r in execute format('select t.link, t.object, h.num, h.object as type from %I t '
                            'left join dbo.doc_head h on h.link = t.link order by t.link', lower(ctable))
    loop
        link := r.link; num := r.num;
        if r.type is null then
            msg := 'Документ не найден';
        elsif r.type is distinct from r.object then
            msg := 'Документ другого типа, не удален';
        else
            delete from dbo.doc_primary p
            where p.link in (select a.link from dbo.rem1_app a where a.link_up = r.link);
            delete from dbo.rem1_app a
            where a.link_up in (select b.link from dbo.rem1_app b where b.link_up = r.link);
            delete from dbo.rem1_app a where a.link_up = r.link;
            delete from dbo.rem1_sign s where s.link_up = r.link;
            delete from dbo.doc_br d where d.link = r.link;
            delete from dbo.doc_head d where d.link = r.link;
            msg := 'Документ удален';
        end if;
        return next;
    end loop;
end
$$;

-- web_remove_primary_documents @nObject, @cLinks: removes primary documents (not the signed ones)
-- and gives per document its file path and whether any other primary document keeps that file.
create function web_remove_primary_documents(nobject integer, clinks varchar)
returns table (link integer, path varchar, removed smallint, used smallint, msg varchar)
language plpgsql as $$
#variable_conflict use_column
declare
    nfile integer := dbo.obj_id('URL_PRIMARY_IMAGE');
    l integer;
    cpath varchar;
begin
    if nobject is distinct from dbo.obj_id('DOCUMENTS_PRIMARY') then
        raise exception 'Объект % не является первичным документом', nobject;
    end if;
    foreach l in array dbo.link_list(clinks) loop
        link := l; removed := 0; used := 0;
        select r.value into cpath from dbo.rem1_app r where r.link = l and r.object = nfile;
        path := cpath;
        if not found then
            msg := 'Первичный документ не найден';
        elsif exists (select 1 from dbo.rem1_app s where s.link_up = l and s.object = dbo.obj_id('DIGITAL_SIGNATURE')) then
            msg := 'Первичный документ подписан, не удален';
        else
            delete from dbo.doc_primary p where p.link = l;
            delete from dbo.rem1_app r where r.link = l;
            removed := 1;
            used := (exists (select 1 from dbo.rem1_app r where r.object = nfile and r.value = cpath))::integer;
            msg := 'Первичный документ удален';
        end if;
        return next;
    end loop;
end
$$;

-- web_get_object_flags @cObjCode, @nLink: whether the document may be changed on the server
-- (can_modify = 0 with the reason in msg): not when it is dated before the working period
-- (NASTR_BEGIN_DATE), whose documents are closed.
create function web_get_object_flags(cobjcode varchar, nlink integer)
returns table (link integer, can_modify smallint, msg varchar)
language plpgsql stable as $$
#variable_conflict use_column
declare
    ddate timestamp;
    dbegin timestamp := nullif(dbo.get_val('NASTR_BEGIN_DATE', 'DATE_VALUE', 0), '')::timestamp;
begin
    if dbo.doc_missing_link(cobjcode, nlink::varchar) is not null or coalesce(nlink, 0) <= 0 then
        raise exception 'Документ % не найден', nlink;
    end if;
    ddate := case when cobjcode = 'DOCUMENTS_PRIMARY'
                  then (select h.date from dbo.rem1_app r join dbo.doc_head h on h.link = r.link_up where r.link = nlink)
                  else (select h.date from dbo.doc_head h where h.link = nlink) end;
    link := nlink;
    if dbegin is not null and ddate < dbegin then
        can_modify := 0;
        msg := 'Документ от ' || to_char(ddate, 'DD.MM.YYYY') || ' относится к закрытому периоду (до '
               || to_char(dbegin, 'DD.MM.YYYY') || ')';
    else
        can_modify := 1;
        msg := null;
    end if;
    return next;
end
$$;

-- web_get_bk_fields: the fields of the budget classification.
create function web_get_bk_fields()
returns table (code varchar, name varchar, field varchar, len integer, orders integer)
language sql stable as $$
    select b.code, b.name, b.field, b.len, b.orders from dbo.bk_fields b order by b.orders, b.code
$$;

-- web_get_search_settings @cSearchObj, @cObjCode: the columns of the document list of @cObjCode a
-- search goes by (caption, field); the column @cSearchObj (its code or field) first.
create function web_get_search_settings(csearchobj varchar, cobjcode varchar)
returns table (caption varchar, field varchar, asp_type varchar, orders integer)
language sql stable as $$
    select f.title, f.field_data, f.asp_type, f.orders
    from dbo.doc_fields f
    where f.object = dbo.obj_id($2) and f.class_name = 'LIST_CLASS' and coalesce(f.title, '') <> ''
    order by (case when upper(f.code) = upper(coalesce($1, '')) or upper(f.field_data) = upper(coalesce($1, ''))
                   then 0 else 1 end), f.orders, f.link
$$;

-- web_set_add_attr @nLink: sets the additional attributes of a document (the fields of
-- DOCUMENTS_EXTRA_ATTR_EDIT) from its base document (link_class) where it has none of its own, and
-- gives them (prop = the title, value).
create function web_set_add_attr(nlink integer)
returns table (prop varchar, value varchar)
language plpgsql as $$
#variable_conflict use_column
declare
    f record;
    cvalue varchar;
begin
    if not exists (select 1 from dbo.doc_head h where h.link = nlink) then
        raise exception 'Документ % не найден', nlink;
    end if;
    for f in
        select d.field_data, d.title from dbo.doc_fields d
        join information_schema.columns c on c.table_schema = 'dbo' and c.table_name = 'doc_head'
                                          and c.column_name = lower(d.field_data)
        where d.object = dbo.obj_id('DOCUMENTS_EXTRA_ATTR_EDIT') and d.class_name = 'FIELD_CLASS'
        order by d.orders
    loop
        execute format('update dbo.doc_head d set %1$I = b.%1$I from dbo.doc_head b '
                       'where d.link = $1 and b.link = d.link_class and coalesce(d.%1$I::text, '''') = ''''',
                       lower(f.field_data)) using nlink;
        execute format('select %I::varchar from dbo.doc_head where link = $1', lower(f.field_data))
            into cvalue using nlink;
        prop := f.title; value := cvalue;
        return next;
    end loop;
end
$$;

-- web_get_docs_signs @cObjCode, @cLinks: the analytic signs of the type with the count of the given
-- documents that have each (checked: '1' all, '0' none, '2' some), and the signs of each document.
create function web_get_docs_signs(cobjcode varchar, clinks varchar)
returns setof refcursor
language plpgsql as $$
declare
    links integer[] := dbo.link_list(clinks);
    nmissing integer := dbo.doc_missing_link(cobjcode, clinks);
    c0 refcursor; c1 refcursor;
begin
    if nmissing is not null then
        raise exception 'Документ % не найден', nmissing;
    end if;
    open c0 for
        select s.link, s.code, s.name, s.auto, count(r.link_up)::integer as cnt,
               (case when count(r.link_up) = 0 then '0'
                     when count(r.link_up) >= cardinality(links) then '1' else '2' end)::varchar as checked
        from dbo.analitic_signs s
        left join (select distinct r.link_up, r.stat from dbo.rem1_sign r where r.link_up = any(links)) r on r.stat = s.link
        where s.object = dbo.obj_id(cobjcode)
        group by s.link, s.code, s.name, s.auto, s.orders
        order by s.orders, s.link;
    return next c0;
    open c1 for
        select r.link_up as link, s.code, s.name, r.date, u.name as users
        from dbo.rem1_sign r
        join dbo.analitic_signs s on s.link = r.stat
        left join dbo.s_users u on u.uid = r.users
        where r.link_up = any(links)
        order by r.link_up, r.link;
    return next c1;
end
$$;

-- web_set_docs_sign @cObjCode, @cLinks, @cSign, @nValue: sets (1) or takes off (0) an analytic sign
-- (its code) on the documents.
create function web_set_docs_sign(cobjcode varchar, clinks varchar, csign varchar, nvalue integer)
returns void
language plpgsql as $$
declare
    nsign integer := (select s.link from dbo.analitic_signs s where s.object = dbo.obj_id(cobjcode) and s.code = csign);
    nmissing integer := dbo.doc_missing_link(cobjcode, clinks);
begin
    if nsign is null then
        raise exception 'Аналитический признак % не найден', csign;
    end if;
    if nmissing is not null then
        raise exception 'Документ % не найден', nmissing;
    end if;
    if nvalue = 1 then
        insert into dbo.rem1_sign (link_up, stat, users)
        select l, nsign, dbo.user_id() from unnest(dbo.link_list(clinks)) l
        where not exists (select 1 from dbo.rem1_sign r where r.link_up = l and r.stat = nsign);
    else
        delete from dbo.rem1_sign r where r.stat = nsign and r.link_up = any(dbo.link_list(clinks));
    end if;
end
$$;

-- web_auto_set_docs_signs @cLinks, @nUndo: sets on each document the next automatic sign of its type
-- it has not got yet (@nUndo = 1: takes off the sign set last). Protocol: link, num, msg.
create function web_auto_set_docs_signs(clinks varchar, nundo integer default 0)
returns table (link integer, num varchar, msg varchar)
language plpgsql as $$
#variable_conflict use_column
declare
    d record;
    nsign integer;
    nmark integer;
begin
    for d in
        select l, h.num, h.object from unnest(dbo.link_list(clinks)) with ordinality u(l, n)
        left join dbo.doc_head h on h.link = u.l order by u.n
    loop
        link := d.l; num := d.num;
        if d.object is null then
            msg := 'Документ не найден';
        elsif coalesce(nundo, 0) = 1 then
            select r.link, s.name into nmark, msg from dbo.rem1_sign r join dbo.analitic_signs s on s.link = r.stat
            where r.link_up = d.l order by r.link desc limit 1;
            if nmark is null then
                msg := 'Аналитических признаков нет';
            else
                delete from dbo.rem1_sign r where r.link = nmark;
                msg := 'Отменен признак «' || msg || '»';
            end if;
        else
            select s.link, s.name into nsign, msg from dbo.analitic_signs s
            where s.object = d.object and s.auto = 1
              and not exists (select 1 from dbo.rem1_sign r where r.link_up = d.l and r.stat = s.link)
            order by s.orders, s.link limit 1;
            if nsign is null then
                msg := 'Все признаки уже проставлены';
            else
                insert into dbo.rem1_sign (link_up, stat, users) values (d.l, nsign, dbo.user_id());
                msg := 'Проставлен признак «' || msg || '»';
            end if;
        end if;
        return next;
        nsign := null; nmark := null;
    end loop;
end
$$;

-- web_reset_docs_signs @cLinks: takes off all analytic signs of the documents. Protocol: link, num, msg.
create function web_reset_docs_signs(clinks varchar)
returns table (link integer, num varchar, msg varchar)
language plpgsql as $$
#variable_conflict use_column
declare
    d record;
    ncount integer;
begin
    for d in
        select l, h.num from unnest(dbo.link_list(clinks)) with ordinality u(l, n)
        left join dbo.doc_head h on h.link = u.l order by u.n
    loop
        delete from dbo.rem1_sign r
        where r.link_up = d.l and r.stat in (select s.link from dbo.analitic_signs s);
        get diagnostics ncount = row_count;
        link := d.l; num := d.num;
        msg := case when ncount = 0 then 'Аналитических признаков нет' else 'Признаки сброшены: ' || ncount end;
        return next;
    end loop;
end
$$;

-- ---------------------------------------------------------------------------------------------
-- The document types: tables, card, list, properties
-- ---------------------------------------------------------------------------------------------

-- the holders of the types' properties (object_var rows of the types)
insert into object_var (object, name, code, orders)
select o.link, o.name, o.code, 0 from s_objects o
where o.code in ('DOCUMENTS_7700022', 'DOCUMENTS_PRIMARY', 'DOCUMENTS_EXTRA_ATTR_EDIT')
  and not exists (select 1 from object_var v where v.object = o.link and v.link_self is null and v.users is null);

select set_val(v.obj, v.prop, null, v.value)
from (values
    ('DOCUMENTS_7700022', 'CLOSE_CODE', 'link'),
    ('DOCUMENTS_7700022', 'SELECT_RECORDS_METHOD_SQL', 'exec dbo.web_get_doc_list @cObjCode = ''DOCUMENTS_7700022'''),
    ('DOCUMENTS_7700022', 'REMOVE_OBJECT_METHOD_SQL', 'exec dbo.web_delete_documents @cTable = ''#DELETE_LINKS'''),
    ('DOCUMENTS_PRIMARY', 'CLOSE_CODE', 'link'),
    ('DOCUMENTS_PRIMARY', 'SELECT_RECORDS_METHOD_SQL', 'exec dbo.web_get_doc_list @cObjCode = ''DOCUMENTS_PRIMARY'''),
    ('DOCUMENTS_EXTRA_ATTR_EDIT', 'CLOSE_CODE', 'link'),
    ('NASTR_EDS_USE', 'BIT_VALUE', '1')
) v(obj, prop, value);

insert into doc_tables (object, alias, table_name, levels)
select obj_id(v.obj), v.alias, v.tbl, v.levels
from (values
    ('DOCUMENTS_7700022', '0', 'alias', 0),
    ('DOCUMENTS_7700022', '1', 'hdr', 0),
    ('DOCUMENTS_7700022', '2', 'lines', 1),
    ('DOCUMENTS_PRIMARY', '0', 'alias', 0),
    ('DOCUMENTS_PRIMARY', '1', 'hdr', 0)
) v(obj, alias, tbl, levels);

insert into doc_fields (object, code, class_name, asp_type, alias, field_data, field_key, title, attributes,
                        dictionary, control_dict_method, readonly, required, parent, orders)
select obj_id(v.obj), v.code, v.class, v.asp, v.alias, v.fdata, v.fkey, v.title, v.attr, v.dict, v.method,
       v.ro, v.req, v.parent, v.orders
from (values
    -- Бюджетная роспись расходов: the card
    ('DOCUMENTS_7700022', 'COLUMN_7700022_NUM', 'FIELD_CLASS', 'textbox', 'hdr', 'num', null::varchar, 'Номер',
     doc_ctrl_attr(120, 10, 100, 20, 10), null::text, null::text, 0, 1, null::varchar, 1),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_DATE', 'FIELD_CLASS', 'webdatechooser', 'hdr', 'date', null, 'Дата',
     doc_ctrl_attr(300, 10, 110, 20, 250), null, null, 0, 1, null, 2),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_ACCOUNT', 'FIELD_CLASS', 'textbox', 'hdr', 'caccount', 'account2', 'Лицевой счет',
     doc_ctrl_attr(120, 35, 170, 20, 10), 'DICTIONARY_PERSONAL_ACCOUNT',
     '<?xml version="1.0" encoding="windows-1251"?><Functions><Function Name="getOtbor"><Param Name="cDict" Type="string"><Value>DICTIONARY_PERSONAL_ACCOUNT</Value><Rel></Rel></Param><Param Name="cDictFields" Type="string"><Value>CACCOUNT,ACCOUNT,CORR_NAME,CORR</Value><Rel></Rel></Param><Param Name="cColFields" Type="string"><Value>1.CACCOUNT,1.ACCOUNT2,1.CORR_N,1.CORR2</Value><Rel></Rel></Param><Param Name="cConditionCl" Type="string"><Value>[OWN] = 1</Value><Rel></Rel></Param><Param Name="bUseRefNastr" Type="int"><Value>0</Value><Rel></Rel></Param></Function></Functions>',
     0, 1, null, 3),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_CORR', 'FIELD_CLASS', 'textbox', 'hdr', 'corr_n', 'corr2', 'Организация',
     doc_ctrl_attr(300, 35, 330, 20), null, null, 1, 0, null, 4),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_SUMMA', 'FIELD_CLASS', 'numeric', 'hdr', 'summa', null, 'Сумма',
     doc_ctrl_attr(120, 60, 120, 20, 10), null, null, 1, 0, null, 5),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_NOTE', 'FIELD_CLASS', 'textbox', 'hdr', 'note', null, 'Примечание',
     doc_ctrl_attr(120, 85, 510, 20, 10), null, null, 0, 0, null, 6),
    ('DOCUMENTS_7700022', 'GRID_7700022_LINES', 'GRID_CLASS', null, 'lines', null, null, 'Строки',
     '<?xml version="1.0" encoding="windows-1251" ?><Attr><Ctrl><prop name="LEFT">10</prop><prop name="TOP">115</prop><prop name="width">620</prop><prop name="height">200</prop><prop name="extendtoright">true</prop><prop name="extendtobottom">true</prop></Ctrl></Attr>',
     null, null, 0, 0, null, 10),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_DEP', 'FIELD_CLASS', 'gc_textbox', 'lines', 'dep', null, 'Ведомство', null, null, null, 0, 1, 'GRID_7700022_LINES', 11),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_DIV', 'FIELD_CLASS', 'gc_textbox', 'lines', 'div', null, 'Раздел', null, null, null, 0, 0, 'GRID_7700022_LINES', 12),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_TGT', 'FIELD_CLASS', 'gc_textbox', 'lines', 'tgt', null, 'Целевая статья', null, null, null, 0, 0, 'GRID_7700022_LINES', 13),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_EXP', 'FIELD_CLASS', 'gc_textbox', 'lines', 'exp', null, 'Вид расходов', null, null, null, 0, 0, 'GRID_7700022_LINES', 14),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_ITEM', 'FIELD_CLASS', 'gc_textbox', 'lines', 'item', null, 'КОСГУ', null, null, null, 0, 0, 'GRID_7700022_LINES', 15),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_LINE_SUMMA', 'FIELD_CLASS', 'gc_textbox', 'lines', 'summa', null, 'Сумма', null, null, null, 0, 0, 'GRID_7700022_LINES', 16),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_KV_1', 'FIELD_CLASS', 'gc_textbox', 'lines', 'kv_1', null, 'I квартал', null, null, null, 0, 0, 'GRID_7700022_LINES', 17),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_KV_2', 'FIELD_CLASS', 'gc_textbox', 'lines', 'kv_2', null, 'II квартал', null, null, null, 0, 0, 'GRID_7700022_LINES', 18),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_KV_3', 'FIELD_CLASS', 'gc_textbox', 'lines', 'kv_3', null, 'III квартал', null, null, null, 0, 0, 'GRID_7700022_LINES', 19),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_KV_4', 'FIELD_CLASS', 'gc_textbox', 'lines', 'kv_4', null, 'IV квартал', null, null, null, 0, 0, 'GRID_7700022_LINES', 20),
    -- its list
    ('DOCUMENTS_7700022', 'LIST_7700022_NUM', 'LIST_CLASS', 'textbox', 'hdr', 'num', null, 'Номер', null, null, null, 0, 0, null, 1),
    ('DOCUMENTS_7700022', 'LIST_7700022_DATE', 'LIST_CLASS', 'webdatechooser', 'hdr', 'date', null, 'Дата', null, null, null, 0, 0, null, 2),
    ('DOCUMENTS_7700022', 'LIST_7700022_ACCOUNT', 'LIST_CLASS', 'textbox', 'hdr', 'caccount', null, 'Лицевой счет', null, null, null, 0, 0, null, 3),
    ('DOCUMENTS_7700022', 'LIST_7700022_SUMMA', 'LIST_CLASS', 'numeric', 'hdr', 'summa', null, 'Сумма', null, null, null, 0, 0, null, 4),
    ('DOCUMENTS_7700022', 'LIST_7700022_NOTE', 'LIST_CLASS', 'textbox', 'hdr', 'note', null, 'Примечание', null, null, null, 0, 0, null, 5),
    ('DOCUMENTS_7700022', 'LIST_7700022_SIGNS', 'LIST_CLASS', 'textbox', null, 'canalitic', null, 'Признаки', null, null, null, 0, 0, null, 6),
    -- primary documents: the card and the list
    ('DOCUMENTS_PRIMARY', 'COLUMN_PRIMARY_FILENAME', 'FIELD_CLASS', 'textbox', 'hdr', 'filename', null, 'Файл',
     doc_ctrl_attr(120, 10, 400, 20, 10), null, null, 1, 1, null, 1),
    ('DOCUMENTS_PRIMARY', 'COLUMN_PRIMARY_DATE', 'FIELD_CLASS', 'webdatechooser', 'hdr', 'date', null, 'Дата',
     doc_ctrl_attr(120, 35, 110, 20, 10), null, null, 0, 0, null, 2),
    ('DOCUMENTS_PRIMARY', 'COLUMN_PRIMARY_NOTE', 'FIELD_CLASS', 'textbox', 'hdr', 'note', null, 'Примечание',
     doc_ctrl_attr(120, 60, 400, 20, 10), null, null, 0, 0, null, 3),
    ('DOCUMENTS_PRIMARY', 'LIST_PRIMARY_FILENAME', 'LIST_CLASS', 'textbox', 'hdr', 'filename', null, 'Файл', null, null, null, 0, 0, null, 1),
    ('DOCUMENTS_PRIMARY', 'LIST_PRIMARY_DATE', 'LIST_CLASS', 'webdatechooser', 'hdr', 'date', null, 'Дата', null, null, null, 0, 0, null, 2),
    ('DOCUMENTS_PRIMARY', 'LIST_PRIMARY_NOTE', 'LIST_CLASS', 'textbox', 'hdr', 'note', null, 'Примечание', null, null, null, 0, 0, null, 3),
    ('DOCUMENTS_PRIMARY', 'LIST_PRIMARY_LEVELS', 'LIST_CLASS', 'textbox', 'hdr', 'levels', null, 'Подписи', null, null, null, 0, 0, null, 4),
    -- additional attributes of a document: its fields, and the columns of the form's grid
    ('DOCUMENTS_EXTRA_ATTR_EDIT', 'COLUMN_EXTRA_NOTE', 'FIELD_CLASS', 'textbox', 'hdr', 'note', null, 'Примечание', null, null, null, 0, 0, null, 1),
    ('DOCUMENTS_EXTRA_ATTR_EDIT', 'LIST_EXTRA_PROP', 'LIST_CLASS', 'textbox', null, 'prop', null, 'Реквизит', null, null, null, 1, 0, null, 1),
    ('DOCUMENTS_EXTRA_ATTR_EDIT', 'LIST_EXTRA_VALUE', 'LIST_CLASS', 'textbox', null, 'value', null, 'Значение', null, null, null, 0, 0, null, 2)
) v(obj, code, class, asp, alias, fdata, fkey, title, attr, dict, method, ro, req, parent, orders);

insert into bk_fields (code, name, field, len, orders) values
    ('DEP', 'Ведомство', 'dep', 3, 1),
    ('DIV', 'Раздел, подраздел', 'div', 4, 2),
    ('TGT', 'Целевая статья', 'tgt', 10, 3),
    ('EXP', 'Вид расходов', 'exp', 3, 4),
    ('ITEM', 'КОСГУ', 'item', 3, 5),
    ('ADD_BK', 'Дополнительный код', 'add_bk', 3, 6),
    ('LCL', 'Местный код', 'lcl', 3, 7);

insert into analitic_signs (object, code, name, orders, auto)
select obj_id('DOCUMENTS_7700022'), v.code, v.name, v.orders, v.auto
from (values
    ('ACCEPTED', 'Принят', 1, 1),
    ('CHECKED', 'Проверен', 2, 1),
    ('REJECTED', 'Забракован', 3, 0)
) v(code, name, orders, auto);

-- ---------------------------------------------------------------------------------------------
-- The seeded budget schedules: their headers, a sign, a primary file (db/primary/, copied by load.sh)
-- ---------------------------------------------------------------------------------------------
insert into doc_head (link, object, num, date, account2, corr2, note, users)
select d.link, d.object, max(d.num), max(d.date), max(d.account2), max(a.corr),
       case d.link when 5001 then 'Роспись на год' else 'Роспись фонда оплаты труда' end, 5
from doc_br d left join s_account a on a.link = d.account2
where d.link in (5001, 5002)
group by d.link, d.object;

update doc_br d set corr2 = h.corr2 from doc_head h where h.link = d.link and d.corr2 is null;

insert into rem1_sign (link_up, stat, users)
select 5001, s.link, 5 from analitic_signs s where s.code = 'ACCEPTED';

insert into rem1_app (link, link_up, object, value, orders)
values (5101, 5001, obj_id('URL_PRIMARY_IMAGE'), 'smartbudget/20260115/poyasnitelnaya_5001.txt', 1);
insert into doc_primary (link, filename, note, date, users)
values (5101, 'poyasnitelnaya_5001.txt', 'Пояснительная записка к росписи', '2026-01-15', 5);

-- ---------------------------------------------------------------------------------------------
-- Rights
-- ---------------------------------------------------------------------------------------------
grant all on doc_head, doc_primary, doc_tables, doc_fields, bk_fields, analitic_signs to sb_admins;
grant select on doc_head, doc_primary, doc_tables, doc_fields, bk_fields, analitic_signs to sb_users;
grant insert, update, delete on doc_head, doc_primary to sb_users;
