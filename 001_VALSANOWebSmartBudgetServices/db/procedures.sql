-- The program's stored procedures, for PostgreSQL. Loaded after functions.sql.
--
-- Each T-SQL procedure is a function in dbo (see the contract with stubs/SqlServer): its name and
-- parameter names are the T-SQL ones in lower case without "@"; parameters that callers leave out
-- have defaults. What it returns gives the result sets: RETURNS SETOF refcursor = one result set
-- per cursor, in order; RETURNS TABLE = one result set; RETURNS void = none; INOUT parameters are
-- the T-SQL OUTPUT parameters. Temporary tables "#name" made by the caller are passed by name and
-- read as the PostgreSQL temporary tables "#name" (lower case).
-- Request ids (@RID) arrive as text and are compared as uuid.

set search_path = dbo, public;

-- =============================================================================================
-- Settings and users
-- =============================================================================================

-- get_val_1 'object', 'property', user: the value as a one-row result set.
create function get_val_1(cobjcode varchar, cpropcode varchar, nuser integer default null)
returns table (value varchar)
language sql stable as $$
    select dbo.get_val($1, $2, $3)
$$;

-- set_val 'object', 'property', user, 'value': stores the value (user 0 = the connected user,
-- null = the common value). The object's holder row is made when the object has none yet.
create function set_val(cobjcode varchar, cpropcode varchar, nuser integer, cvalue text)
returns void
language plpgsql as $$
declare
    nholder integer := dbo.obj_var_id(cobjcode);
    nprop integer := dbo.prop_id(cpropcode);
    nuid integer := case when nuser = 0 then dbo.user_id() else nuser end;
    nobj integer;
begin
    if nprop is null then
        raise exception 'Свойство % не найдено', cpropcode;
    end if;
    if nholder is null then
        nobj := dbo.obj_id(cobjcode);
        if nobj is null then
            raise exception 'Объект % не найден', cobjcode;
        end if;
        insert into dbo.object_var (object, name, code, orders)
        values (nobj, dbo.obj_name(nobj), cobjcode, 0)
        returning link into nholder;
    end if;
    update dbo.object_var_values v set value = cvalue
    where v.link_up = nholder and v.property = nprop and v.users is not distinct from nuid;
    if not found then
        insert into dbo.object_var_values (link_up, property, value, users)
        values (nholder, nprop, cvalue, nuid);
    end if;
end
$$;

-- g_adm_change_property 'object', 'property', 'value', user: the administrator's form of set_val.
create function g_adm_change_property(cobjcode varchar, cpropcode varchar, cvalue text, nuser integer default 0)
returns void
language sql as $$
    select dbo.set_val($1, $2, $4, $3)
$$;

-- SET_TFD 'object', 'property', 'dictionary', @nUser: changes the records of a set-valued property
-- of the user: adds the records of #TMP_INS_LINKS and removes those of #TMP_DEL_LINKS.
create function set_tfd(cobjcode varchar, cpropcode varchar, cdictcode varchar, nuser integer default 0)
returns void
language plpgsql as $$
declare
    nuid integer := case when nuser = 0 then dbo.user_id() else nuser end;
    nvalue integer;
begin
    -- The user's own value row; its records are the whole value.
    select v.link into nvalue from dbo.object_var_values v
    where v.link_up = dbo.obj_var_id(cobjcode) and v.property = dbo.prop_id(cpropcode)
      and v.users is not distinct from nuid;
    if nvalue is null then
        perform dbo.set_val(cobjcode, cpropcode, nuid, cdictcode);
        nvalue := dbo.get_val_link(cobjcode, cpropcode, nuid);
    end if;
    delete from dbo.object_var_records r
    where r.link_up = nvalue and r.record in (select d.record from "#tmp_del_links" d);
    insert into dbo.object_var_records (link_up, record)
    select distinct nvalue, i.record from "#tmp_ins_links" i
    where i.record is not null
      and not exists (select 1 from dbo.object_var_records r where r.link_up = nvalue and r.record = i.record);
end
$$;

-- admin_users_groups @cMode = 'get_users_list': the database users with their groups and their
-- administrative rights in the program (adm_sys > 0: system administrator; adm_arm = 4:
-- administrator of the complex).
create function admin_users_groups(cmode varchar default 'get_users_list')
returns table (uid integer, name varchar, full_name varchar, gid integer, group_name varchar,
               adm_sys smallint, adm_arm smallint)
language plpgsql stable as $$
#variable_conflict use_column
begin
    if coalesce(lower(cmode), '') <> 'get_users_list' then
        raise exception 'Неизвестный режим %', cmode;
    end if;
    return query
        select s.uid, s.name, u.name, s.gid, g.name, coalesce(u.adm_sys, 0::smallint), coalesce(u.adm_arm, 0::smallint)
        from dbo.sysusers s
        left join dbo.s_users u on u.uid = s.uid
        left join dbo.sysusers g on g.uid = s.gid
        where s.issqlrole = 0
        order by s.name;
end
$$;

-- g_admin_users_groups @nFlagCode = 7: the list of users (name, uid).
create function g_admin_users_groups(nflagcode integer default 7)
returns table (uid integer, name varchar, full_name varchar, gid integer)
language sql stable as $$
    select s.uid, s.name, u.name, s.gid
    from dbo.sysusers s left join dbo.s_users u on u.uid = s.uid
    where s.issqlrole = 0
    order by s.name
$$;

-- WEB_GET_CUSTOMDATES: the user's working period as one string, in the form SetDateTime writes
-- it: current_<date>$begin_<date>$end_<date>$cded_<0|1>$list_<index>.
create function web_get_customdates()
returns table (dates varchar)
language sql stable as $$
    select ('current_' || coalesce(dbo.get_val('NASTR_RASH_DATE', 'DATE_VALUE', 0), '')
         || '$begin_' || coalesce(dbo.get_val('NASTR_BEGIN_DATE', 'DATE_VALUE', 0), '')
         || '$end_' || coalesce(dbo.get_val('NASTR_END_DATE', 'DATE_VALUE', 0), '')
         || '$cded_' || coalesce(dbo.get_val('NASTR_RASH_CHANGE_DATE', 'BIT_VALUE', 0), '0')
         || '$list_' || coalesce(split_part(dbo.get_val('NASTR_SHOW_DOC_SPISOK', 'CASE_VALUE', 0), '#', 1), '0'))::varchar
$$;

-- =============================================================================================
-- Navigator and toolbars
-- =============================================================================================

-- Navigator @nCut: the navigator tree. Per node: link (the node key), link_self (the parent's
-- key), obj_code (the code the client opens: the report instance's code, else the object's),
-- name, parent (1 for a node that holds others), orders. With @nCut = 1 the nodes of other users
-- and groups are cut off, and so are folders left without anything to open.
create function navigator(ncut integer default 0)
returns table (link integer, link_self integer, obj_code varchar, name varchar, parent smallint,
               orders integer, object integer, object_var integer)
language sql stable as $$
    with recursive
    me as (select dbo.user_id() as uid, (select s.gid from dbo.sysusers s where s.uid = dbo.user_id()) as gid),
    visible as (
        select g.* from dbo.gate g, me
        where coalesce($1, 0) = 0 or g.users is null or g.users = me.uid or g.users = me.gid),
    tree as (
        select v.*, 1 as depth from visible v where v.link_self is null
        union all
        select v.*, t.depth + 1 from visible v join tree t on v.link_self = t.link),
    kept as (
        select t.link, t.link_self from tree t
        where coalesce($1, 0) = 0 or t.object is not null or t.object_var is not null
        union
        select t.link, t.link_self from tree t join kept k on k.link_self = t.link),
    nodes as (select t.* from tree t where t.link in (select k.link from kept k))
    select n.link, n.link_self, coalesce(ov.code, o.code)::varchar, n.name,
           (case when exists (select 1 from nodes c where c.link_self = n.link)
                   or (n.object is null and n.object_var is null) then 1 else 0 end)::smallint,
           n.orders, n.object, n.object_var
    from nodes n
    left join dbo.s_objects o on o.link = n.object
    left join dbo.object_var ov on ov.link = n.object_var
    order by n.depth, n.link_self nulls first, n.orders, n.link
$$;

-- GET_DOC_MENU 'code', visibility1, visibility2[, object_var]: the tools of a menu. A menu is an
-- object_var row of object MAIN_MENU with the menu code; its tools are rows below it (object
-- MENU_BAR: a button, MENU_POP: a popup holding tools, MENU_SER: a separator). A code without a
-- menu of its own gets the menu of its class (e.g. a report gets the SQUERY_CLASS menu).
-- Per tool: obj_code (the tool key), obj_parent_code (the popup's key, or the menu code),
-- title, tool_type, plugin (the plugin call string for the tool's Tag), image (image name),
-- mask (tool group bit), orders. Tools whose MENU_VISIBILITY1/2 is set are given only when the
-- caller's visibility1/2 is null or equal; tools limited to a user or group (users) are given
-- only to them.
create function get_doc_menu(ccode varchar, nvisibility1 integer default null, nvisibility2 integer default null,
                             cobjvar varchar default null)
returns table (link integer, link_self integer, obj_code varchar, obj_parent_code varchar, title varchar,
               tool_type varchar, plugin varchar, image varchar, mask integer, orders integer)
language plpgsql stable as $$
#variable_conflict use_column
declare
    nmenu integer := dbo.obj_id('MAIN_MENU');
    nroot integer;
    nuid integer := dbo.user_id();
    ngid integer := (select s.gid from dbo.sysusers s where s.uid = dbo.user_id());
begin
    select ov.link into nroot from dbo.object_var ov
    where ov.object = nmenu and ov.code = ccode order by ov.link limit 1;
    if nroot is null then
        -- the class of the object (by object code, or by the code of an instance)
        select ov.link into nroot from dbo.object_var ov
        where ov.object = nmenu
          and ov.code = (select c.code from dbo.s_objects c
                         where c.link = coalesce((select o.link_class from dbo.s_objects o where o.code = ccode),
                                                 (select o.link_class from dbo.object_var i join dbo.s_objects o on o.link = i.object
                                                  where i.code = ccode order by i.link limit 1)))
        order by ov.link limit 1;
    end if;
    if nroot is null then
        return;
    end if;
    return query
        with recursive tools as (
            select t.*, r.code as parent_code, 1 as depth from dbo.object_var t join dbo.object_var r on r.link = t.link_self
            where t.link_self = nroot
            union all
            select t.*, p.code, p.depth + 1 from dbo.object_var t join tools p on t.link_self = p.link)
        select t.link, case when t.link_self = nroot then null else t.link_self end, t.code, t.parent_code, t.name,
               o.code, dbo.ov_val(t.link, 'MENU_PLUGIN')::varchar, dbo.ov_val(t.link, 'MENU_IMAGE')::varchar,
               coalesce(dbo.ov_val(t.link, 'MENU_MASK')::integer, 1), t.orders
        from tools t join dbo.s_objects o on o.link = t.object
        where (t.users is null or t.users = nuid or t.users = ngid)
          and (nvisibility1 is null or dbo.ov_val(t.link, 'MENU_VISIBILITY1') is null
               or dbo.ov_val(t.link, 'MENU_VISIBILITY1')::integer = nvisibility1)
          and (nvisibility2 is null or dbo.ov_val(t.link, 'MENU_VISIBILITY2') is null
               or dbo.ov_val(t.link, 'MENU_VISIBILITY2')::integer = nvisibility2)
        order by t.depth, t.link_self, t.orders, t.link;
end
$$;

-- EXECUTE_SERVICE_MODES @cDocCode, @cModeCode, @cTable: runs a service mode of a document type
-- over the documents listed in the caller's temporary table (column link) and returns the protocol.
-- The mode is an object_var row of object SERVICE_MODE with the mode code, below the holder of
-- the document type; its property SERVICE_MODE_SQL is run for each document with the link as $1.
create function execute_service_modes(cdoccode varchar, cmodecode varchar, ctable varchar default '#TMP_EXEC_LINKS')
returns table (link integer, num varchar, msg varchar)
language plpgsql as $$
#variable_conflict use_column
declare
    nmode integer;
    cname varchar;
    csql text;
    nlink integer;
begin
    select ov.link, ov.name into nmode, cname from dbo.object_var ov
    where ov.object = dbo.obj_id('SERVICE_MODE') and ov.code = cmodecode
      and ov.link_self = dbo.obj_var_id(cdoccode)
    order by ov.link limit 1;
    csql := dbo.ov_val(nmode, 'SERVICE_MODE_SQL');
    if csql is null then
        raise exception 'Сервисный режим % документа % не настроен', cmodecode, cdoccode;
    end if;
    for nlink in execute format('select distinct t.link from %I t where t.link is not null order by 1', lower(ctable)) loop
        execute csql using nlink;
        return query
            select nlink, (select max(d.num) from dbo.doc_br d where d.link = nlink)::varchar,
                   ('Выполнен режим «' || cname || '»')::varchar;
    end loop;
end
$$;

-- =============================================================================================
-- Reports
-- =============================================================================================

-- The rows of a report (the report row and everything below it) that a user sees: common rows
-- and his own or his group's.
create function squery_rows(nroot integer, nuser integer)
returns table (link integer, name varchar, obj_code varchar, class_code varchar, link_self integer,
               link_state integer, orders integer, users integer, object integer, code varchar)
language sql stable as $$
    with recursive
    g as (select s.gid from dbo.sysusers s where s.uid = $2),
    t as (
        select ov.* from dbo.object_var ov where ov.link = $1
        union all
        select ov.* from dbo.object_var ov join t on ov.link_self = t.link)
    select t.link, t.name, o.code, c.code, t.link_self, t.link_state, coalesce(t.orders, 0), t.users, t.object, t.code
    from t
    join dbo.s_objects o on o.link = t.object
    left join dbo.s_objects c on c.link = o.link_class
    where t.users is null or t.users = $2 or t.users = (select g.gid from g)
    order by t.link_self nulls first, t.orders, t.link
$$;

-- m_get_squery_objects report, user: T0 the report's rows, T1 their property values.
create function m_get_squery_objects(nsquerylink integer, nuser integer default null)
returns setof refcursor
language plpgsql as $$
declare
    c0 refcursor;
    c1 refcursor;
begin
    open c0 for select * from dbo.squery_rows(nsquerylink, nuser);
    return next c0;
    open c1 for
        select v.link_up, p.code as prop_code, v.property, v.value, v.users, v.link, v.orders
        from dbo.object_var_values v
        join dbo.s_objects p on p.link = v.property
        where v.link_up in (select r.link from dbo.squery_rows(nsquerylink, nuser) r)
          and (v.users is null or v.users = nuser)
        order by v.link_up, v.orders, v.link;
    return next c1;
end
$$;

-- M_GET_QUERY_OBJ_PROP report, user: the same for the older reports (QUERY_*).
create function m_get_query_obj_prop(nquerylink integer, nuser integer default null)
returns setof refcursor
language sql as $$
    select dbo.m_get_squery_objects($1, $2)
$$;

-- The rows of a report variant and everything below it (every variant of the report when no
-- variant is given).
create function isv_variant_rows(nsquerylink integer, nvariant integer)
returns table (link integer)
language sql stable as $$
    with recursive t as (
        select ov.link from dbo.object_var ov
        where ($2 is not null and ov.link = $2)
           or ($2 is null and ov.link_self = $1 and ov.object = dbo.obj_id('SQUERY_USER_VARIANT'))
        union all
        select ov.link from dbo.object_var ov join t on ov.link_self = t.link)
    select t.link from t
$$;

-- ISV_get_squery_variants report, ..., variant: T0 the variant (all variants of the report when
-- none is given) with the rows below it; T1 their property values.
create function isv_get_squery_variants(nsquerylink integer, nuser integer default null, nvariant integer default null)
returns setof refcursor
language plpgsql as $$
declare
    c0 refcursor;
    c1 refcursor;
begin
    open c0 for
        select o.code as obj_code, ov.users, ov.link, ov.link_state, ov.name, coalesce(ov.orders, 0) as orders,
               ov.link_self, ov.object
        from dbo.object_var ov join dbo.s_objects o on o.link = ov.object
        where ov.link in (select r.link from dbo.isv_variant_rows(nsquerylink, nvariant) r)
        order by ov.link_self nulls first, ov.orders, ov.link;
    return next c0;
    open c1 for
        select v.link_up, p.code as prop_code, v.users, v.value, v.property, v.link
        from dbo.object_var_values v join dbo.s_objects p on p.link = v.property
        where v.link_up in (select r.link from dbo.isv_variant_rows(nsquerylink, nvariant) r)
        order by v.link_up, v.orders, v.link;
    return next c1;
end
$$;

-- IsvSqueryCreateVariant mode, report, user, ..., @res OUTPUT: makes a variant of the report for
-- the user, makes it the user's variant of the report, and gives its link.
create function isvsquerycreatevariant(nmode integer, nsquerylink integer, nuser integer,
                                       cname varchar default null, nsource integer default null,
                                       inout nresult integer default null)
language plpgsql as $$
declare
    nvariant integer := dbo.obj_id('SQUERY_USER_VARIANT');
begin
    insert into dbo.object_var (object, name, orders, users, link_self)
    values (nvariant,
            coalesce(cname, 'Вариант ' || coalesce((select u.name from dbo.s_users u where u.uid = nuser), '')),
            coalesce((select max(ov.orders) from dbo.object_var ov
                      where ov.link_self = nsquerylink and ov.object = nvariant), 0) + 1,
            nuser, nsquerylink)
    returning link into nresult;
    update dbo.object_var_values v set value = nresult::text
    where v.link_up = nsquerylink and v.property = nvariant and v.users = nuser;
    if not found then
        insert into dbo.object_var_values (link_up, property, value, users)
        values (nsquerylink, nvariant, nresult::text, nuser);
    end if;
end
$$;

-- M_DEL_STEP 'table', 'column', '#temp': deletes the rows whose column is in the temporary table
-- (its column of the same name). Rows of object_var go with everything below them, their
-- values, records and trees.
create function m_del_step(ctable varchar, ccolumn varchar, ctemp varchar)
returns void
language plpgsql as $$
declare
    links integer[];
begin
    execute format('select array_agg(t.%I) from %I t', lower(ccolumn), lower(ctemp)) into links;
    if links is null then
        return;
    end if;
    if lower(ctable) = 'object_var' and lower(ccolumn) = 'link' then
        with recursive t as (
            select ov.link from dbo.object_var ov where ov.link = any(links)
            union
            select ov.link from dbo.object_var ov join t on ov.link_self = t.link)
        select array_agg(t.link) into links from t;
        delete from dbo.object_var_records r
        where r.link_up = any(links)
           or r.link_up in (select v.link from dbo.object_var_values v where v.link_up = any(links));
        delete from dbo.object_var_values v where v.link_up = any(links);
        delete from dbo.object_var_tree t where t.link_up = any(links);
        delete from dbo.object_var ov where ov.link = any(links);
    else
        execute format('delete from dbo.%I where %I = any($1)', lower(ctable), lower(ccolumn)) using links;
    end if;
end
$$;

-- DEL_STEP: the same.
create function del_step(ctable varchar, ccolumn varchar, ctemp varchar)
returns void
language sql as $$
    select dbo.m_del_step($1, $2, $3)
$$;

-- m_get_print_nastr: the print settings of the connected user (the NASTR_REPORT_* settings that
-- have a text value), name and value.
create function m_get_print_nastr()
returns table (name varchar, value varchar)
language sql stable as $$
    select o.code, coalesce(dbo.get_val(o.code, 'CHAR_VALUE', 0), '')
    from dbo.s_objects o
    where o.code like 'NASTR\_REPORT\_%'
      and exists (select 1 from dbo.object_var_values v
                  where v.link_up = dbo.obj_var_id(o.code) and v.property = dbo.prop_id('CHAR_VALUE'))
    order by o.code
$$;

-- M_EXEC_SQUERY report, 'params', '', '', 'filters', 'trees': the report's data. The report's
-- query is its property SQUERY_SQL (PostgreSQL), run with $1 = params, $2 = the links of the
-- user's filters (comma-separated), $3 = the tree links.
create function m_exec_squery(nsquerylink integer, cparams varchar default '', ctableinto varchar default '',
                              creplserver varchar default '', cotborlinks varchar default '', ctreelinks varchar default '')
returns setof refcursor
language plpgsql as $$
declare
    csql text := dbo.ov_val(nsquerylink, 'SQUERY_SQL');
    c0 refcursor;
begin
    if csql is null then
        raise exception 'У отчета % не задан запрос', nsquerylink;
    end if;
    open c0 for execute csql using coalesce(cparams, ''), coalesce(cotborlinks, ''), coalesce(ctreelinks, '');
    return next c0;
end
$$;

-- m_exec_query report, 'params', '', '', filter: the data of an older report (QUERY_*).
create function m_exec_query(nquerylink integer, cparams varchar default '', ctableinto varchar default '',
                             creplserver varchar default '', notbor integer default 0)
returns setof refcursor
language sql as $$
    select dbo.m_exec_squery($1, $2, $3, $4, coalesce($5, 0)::varchar, '')
$$;

-- m_get_shabl_prop 'template': properties of an Excel template (object XL_REPORT with the
-- template's name); no result set when the template is not described.
create function m_get_shabl_prop(ctemplate varchar)
returns setof refcursor
language plpgsql as $$
declare
    ntempl integer;
    c0 refcursor;
begin
    select ov.link into ntempl from dbo.object_var ov
    where ov.object = dbo.obj_id('XL_REPORT') and ov.name = ctemplate
    order by ov.link limit 1;
    if ntempl is null then
        return;
    end if;
    open c0 for
        select p.code as prop_code, v.property, v.value, v.orders
        from dbo.object_var_values v join dbo.s_objects p on p.link = v.property
        where v.link_up = ntempl
        order by v.property, v.orders;
    return next c0;
end
$$;

-- G_EOD_PREPARE_TABLES mode, param: the requisites of the connected user's organisation.
create function g_eod_prepare_tables(nmode integer default 6, nparam integer default 0)
returns table (name varchar, inn varchar, code_orfk varchar, code varchar, kpp varchar, full_name varchar)
language sql stable as $$
    select c.name, c.inn, c.code_orfk, c.code_ubp, c.kpp, c.full_name::varchar
    from dbo.s_users u join dbo.s_corr c on c.link = u.corr
    where u.uid = dbo.user_id()
$$;

-- web_eod_save_sample_2_repxml @cTableLink: a register of the documents listed in the caller's
-- temporary table, as XML (one row, one column).
create function web_eod_save_sample_2_repxml(ctablelink varchar default '#tmpLinks')
returns table (xml text)
language plpgsql as $$
#variable_conflict use_column
begin
    return query execute format(
        'select xmlelement(name "Reestr",
                xmlagg(xmlelement(name "Doc", xmlattributes(d.link as "link", d.num as "num", to_char(d.date, ''DD.MM.YYYY'') as "date",
                                                              d.summa as "summa", o.name as "type"))
                       order by d.date, d.num))::text
         from (select b.link, max(b.num) as num, max(b.date) as date, sum(b.summa) as summa, max(b.object) as object
               from dbo.doc_br b where b.link in (select t.link from %I t) group by b.link) d
         join dbo.s_objects o on o.link = d.object', lower(ctablelink));
end
$$;

-- SELECT_DOC_7700022 mode, document, ..., 'document type': the lines of a budget schedule.
create function select_doc_7700022(nmode integer, nlink integer, c3 varchar default '', c4 varchar default '',
                                   c5 varchar default '', c6 varchar default '', c7 varchar default '',
                                   cdoccode varchar default '')
returns table (link integer, line integer, num varchar, date timestamp, caccount varchar, dep integer, div integer,
               tgt integer, exp integer, item integer, add_bk integer, summa numeric, kv_1 numeric, kv_2 numeric,
               kv_3 numeric, kv_4 numeric)
language sql stable as $$
    select d.link, d.line, d.num, d.date, a.account, d.dep, d.div, d.tgt, d.exp, d.item, d.add_bk,
           d.summa, d.kv_1, d.kv_2, d.kv_3, d.kv_4
    from dbo.doc_br d left join dbo.s_account a on a.link = d.account2
    where d.link = $2
    order by d.line
$$;

-- =============================================================================================
-- Dictionaries
-- =============================================================================================

-- GET_DOC_LIST @cObjCode[, @cFields][, @cFrom][, @cWhere][, @cDocRefCode]: the records of a
-- dictionary. A dictionary whose code names a relation of dbo is listed from it (alias a), any
-- other from its instances in object_var. @cFields: the columns wanted (link always comes first),
-- @cFrom: more of the FROM part, @cWhere: a condition.
create function get_doc_list(cobjcode varchar, cfields varchar default null, cfrom varchar default null,
                             cwhere varchar default null, cdocrefcode varchar default null)
returns setof refcursor
language plpgsql as $$
declare
    csource text;
    cselect text;
    c0 refcursor;
begin
    if to_regclass('dbo.' || quote_ident(lower(cobjcode))) is not null then
        csource := 'dbo.' || quote_ident(lower(cobjcode)) || ' a';
    else
        csource := format('(select ov.link, ov.code, ov.name, ov.orders from dbo.object_var ov '
                          'where ov.object = %s and ov.link_self is null) a', coalesce(dbo.obj_id(cobjcode), -1));
    end if;
    cselect := case
        when coalesce(trim(cfields), '') = '' then 'a.*'
        when dbo.sql_fragment(cfields) ~* '(^|,)\s*(a\.)?link\s*(,|$)' then dbo.sql_fragment(cfields)
        else 'a.link, ' || dbo.sql_fragment(cfields) end;
    open c0 for execute 'select ' || cselect || ' from ' || csource
        || coalesce(' ' || dbo.sql_fragment(nullif(trim(cfrom), '')), '')
        || coalesce(' where ' || dbo.sql_fragment(nullif(trim(cwhere), '')), '')
        || ' order by 1';
    return next c0;
end
$$;

-- select_dict_baccount ..., 'condition': base accounts (alias a).
create function select_dict_baccount(n1 integer default 0, n2 integer default 0, c3 varchar default '',
                                     c4 varchar default '', c5 varchar default '', c6 varchar default '',
                                     cwhere varchar default '')
returns table (link integer, account varchar, name varchar)
language plpgsql stable as $$
#variable_conflict use_column
begin
    return query execute
        'select a.link, a.account, a.name from dbo.s_account a where a.object = dbo.obj_id(''DICTIONARY_BACCOUNT'')'
        || coalesce(' and (' || dbo.sql_fragment(nullif(trim(cwhere), '')) || ')', '')
        || ' order by a.account';
end
$$;

-- SELECT_DICT_ATE: the territories (notes of DICTIONARY_ATE).
create function select_dict_ate(n1 integer default 0, n2 integer default 0, n3 integer default null,
                                c4 varchar default '', c5 varchar default '', c6 varchar default '',
                                c7 varchar default '', c8 varchar default '')
returns table (link integer, code varchar, name varchar)
language sql stable as $$
    select n.link, n.code, n.name from dbo.s_note n
    where n.object = dbo.obj_id('DICTIONARY_ATE')
    order by n.code
$$;

-- SELECT_DICT_CORR ..., 'extra field', ..., 'types': organisations (alias c), of the listed types
-- when a list is given ('''IMNS'''), with an extra field written as name=expression.
create function select_dict_corr(n1 integer default 0, n2 integer default 0, n3 integer default null,
                                 c4 varchar default '', cfield varchar default '', c6 varchar default '',
                                 c7 varchar default '', c8 varchar default '', ctypes varchar default '')
returns setof refcursor
language plpgsql as $$
declare
    cextra text := '';
    c0 refcursor;
    m text[];
begin
    m := regexp_match(coalesce(cfield, ''), '^\s*(\w+)\s*=(.*)$', 's');
    if m is not null then
        cextra := ', ' || dbo.sql_fragment(m[2]) || ' as ' || quote_ident(lower(m[1]));
    end if;
    open c0 for execute
        'select c.link, c.code, c.name, c.inn, c.kpp' || cextra || ' from dbo.s_corr c where c.object = dbo.obj_id(''DICTIONARY_CORR'')'
        || case when coalesce(trim(ctypes), '') = '' then '' else ' and c.corr_type in (' || ctypes || ')' end
        || ' order by c.name';
    return next c0;
end
$$;

-- SELECT_OPER_RELATION 'operation', mode: the tree of operations from the given one. LEVELS is
-- the depth (1 = the operation), link_self the 1-based row number of the parent in this result
-- (0 for the root), image_id 4 for the linked operations.
create function select_oper_relation(coper varchar, nmode integer default 0)
returns table (levels integer, link_self integer, link integer, code varchar, image_id integer, name varchar)
language sql stable as $$
    with recursive t as (
        select n.link, n.link_up, n.code, n.name, 1 as lvl from dbo.s_note n
        where n.code = $1 and n.object = dbo.obj_id('DICTIONARY_OPER_PROV')
        union all
        select n.link, n.link_up, n.code, n.name, t.lvl + 1 from dbo.s_note n join t on n.link_up = t.link
        where t.lvl < 20),
    numbered as (select t.*, row_number() over (order by t.lvl, t.link) as rn from t)
    select x.lvl, coalesce((select p.rn from numbered p where p.link = x.link_up and p.lvl = x.lvl - 1), 0)::integer,
           x.link, x.code, case when x.lvl = 1 then 0 else 4 end, x.name
    from numbered x
    order by x.rn
$$;

-- g_adm_sys_events mode, status, ..., object: the journal of a status (the documents of the object
-- marked with it, newest first).
create function g_adm_sys_events(nmode integer default 9, nnum integer default null, p3 varchar default null,
                                 nobject integer default null)
returns table (link integer, num varchar, date timestamp, status varchar, mark_date timestamp, user_name varchar)
language sql stable as $$
    select s.link_up, d.num, d.date, n.name, s.date, u.name
    from dbo.rem1_sign s
    join dbo.s_note n on n.link = s.stat
    left join (select b.link, max(b.num) as num, max(b.date) as date, max(b.object) as object
               from dbo.doc_br b group by b.link) d on d.link = s.link_up
    left join dbo.s_users u on u.uid = s.users
    where ($2 is null or s.stat = $2) and ($4 is null or d.object = $4)
    order by s.date desc, s.link desc
$$;

-- =============================================================================================
-- Documents: information, state of accounts, signatures, exchange
-- =============================================================================================

-- DOCS_INFO: without arguments the number of documents of each type (msg, count, mode, param);
-- with @cModeCode = 'DOC_TYPE', @cParam1 = type code the documents of that type.
create function docs_info(cmodecode varchar default null, cparam1 varchar default null)
returns setof refcursor
language plpgsql as $$
declare
    c0 refcursor;
begin
    if cmodecode is null then
        open c0 for
            select o.name as msg, count(distinct d.link)::integer as count, 'DOC_TYPE'::varchar as mode, o.code as param
            from dbo.doc_br d join dbo.s_objects o on o.link = d.object
            group by o.name, o.code
            order by o.name;
    elsif cmodecode = 'DOC_TYPE' then
        open c0 for
            select d.link, max(d.num) as num, max(d.date) as date, sum(d.summa) as summa
            from dbo.doc_br d
            where d.object = dbo.obj_id(cparam1)
            group by d.link
            order by max(d.date), max(d.num);
    else
        raise exception 'Неизвестный режим %', cmodecode;
    end if;
    return next c0;
end
$$;

-- DocBR_GetAcc @cObjCode, @cCorrAcc = '#table', @cEndDate, @nExclLink, @nPeriod: the sums of
-- documents of the type up to the date on each account of the caller's table (CORR2, ACCOUNT2,
-- BACCOUNT), leaving out one document.
create function docbr_getacc(cobjcode varchar, ccorracc varchar default '#temp_links', cenddate varchar default null,
                             nexcllink integer default 0, nperiod integer default 0)
returns table (corr2 numeric, account2 numeric, baccount numeric, summa numeric)
language plpgsql stable as $$
#variable_conflict use_column
begin
    return query execute format(
        'select t.corr2::numeric, t.account2::numeric, t.baccount::numeric, coalesce(sum(v.summa), 0)
         from %I t left join dbo.v_docbr v
           on v.account2 = t.account2 and (t.corr2 is null or v.corr2 = t.corr2)
          and v.object = dbo.obj_id($1) and ($2 is null or v.date <= $2::timestamp) and v.link <> coalesce($3, 0)
         group by t.corr2, t.account2, t.baccount', lower(ccorracc))
        using cobjcode, nullif(trim(cenddate), ''), nexcllink;
end
$$;

-- The budget lines of the accounts listed under a request id, up to a date.
create function acc_state_lines(crid varchar, cenddate varchar)
returns setof dbo.doc_br
language sql stable as $$
    select d.* from dbo.doc_br d
    where exists (select 1 from dbo.sys_control_corr_acc s
                  where s.rid = $1::uuid
                    and (s.account is null or s.account = d.account2)
                    and (s.baccount is null or s.baccount = d.baccount)
                    and (s.corr is null or s.corr = d.corr2))
      and (nullif(trim($2), '') is null or d.date <= $2::timestamp)
$$;

-- AccStateShow @nLink[, @cEndDate, @RID]: the state of personal accounts. Without @RID: the grid
-- layout (field_data, title, tooltip, order_number), the rows below the state @nLink, an instance
-- of DOCUMENTS_ACCSTATE (for any other link: below the object's own instance). With @RID: the
-- sums by budget classification of the accounts listed in Sys_Control_Corr_Acc under it, up to
-- @cEndDate.
create function accstateshow(nlink integer default null, cenddate varchar default null, rid varchar default null)
returns setof refcursor
language plpgsql as $$
declare
    nstate integer;
    c0 refcursor;
begin
    if accstateshow.rid is null then
        select ov.link into nstate from dbo.object_var ov
        where ov.link = nlink and ov.object = dbo.obj_id('DOCUMENTS_ACCSTATE');
        nstate := coalesce(nstate, dbo.obj_var_id('DOCUMENTS_ACCSTATE'));
        open c0 for
            select ov.code as field_data, ov.name as title, coalesce(dbo.ov_val(ov.link, 'TOOLTIP'), ov.name) as tooltip,
                   coalesce(ov.orders, 0) as order_number
            from dbo.object_var ov
            where ov.link_self = nstate and ov.object = dbo.obj_id('STATE_COLUMN')
            order by ov.orders, ov.link;
    else
        open c0 for
            -- an empty code is 0, as the movements (StateService.GetSumMoving) compare it
            select coalesce(d.dep, 0) as dep, coalesce(d.div, 0) as div, coalesce(d.tgt, 0) as tgt,
                   coalesce(d.exp, 0) as exp, coalesce(d.item, 0) as item, coalesce(d.add_bk, 0) as add_bk,
                   coalesce(d.lcl, 0) as lcl, sum(d.summa) as summa,
                   sum(d.kv_1) as kv_1, sum(d.kv_2) as kv_2, sum(d.kv_3) as kv_3, sum(d.kv_4) as kv_4
            from dbo.acc_state_lines(accstateshow.rid, cenddate) d
            group by 1, 2, 3, 4, 5, 6, 7
            order by 1, 2, 3, 4, 5, 6, 7;
    end if;
    return next c0;
end
$$;

-- AccStateBOEx @RID, @nLink, @cEndDate: the execution of budget obligations, in the same two forms.
create function accstateboex(rid varchar default null, nlink integer default null, cenddate varchar default null)
returns setof refcursor
language sql as $$
    select dbo.accstateshow($2, $3, $1)
$$;

-- AccStateMove @RID, @nLink, @cWhere[, @cEndDate]: the documents that moved the sums of the listed
-- accounts on the budget classification given by @cWhere.
create function accstatemove(rid varchar, nlink integer default null, cwhere varchar default null,
                             cenddate varchar default null)
returns setof refcursor
language plpgsql as $$
declare
    c0 refcursor;
begin
    open c0 for execute
        'select d.link, o.name as doc_type, d.num, d.date, d.summa, d.dep, d.div, d.tgt, d.exp, d.item, d.add_bk, d.lcl
         from dbo.acc_state_lines($1, $2) d join dbo.s_objects o on o.link = d.object'
        || coalesce(' where ' || dbo.sql_fragment(nullif(trim(cwhere), '')), '')
        || ' order by d.date, d.num, d.line'
        using accstatemove.rid, cenddate;
    return next c0;
end
$$;

-- SYS_LINK_DELETE @RID: forgets the links of a request.
create function sys_link_delete(rid varchar)
returns void
language sql as $$
    delete from dbo.sys_link s where s.rid = $1::uuid
$$;

-- SIGNGETTEXT and web_temp_collection: in crypto.sql (they read the primary documents of documents.sql).

-- web_sign_DocsSign @cDocCode, @xmlLinks, @out OUTPUT: stores the signatures given as
-- <Links><Link Link=".." Signature=".."/></Links> and returns the protocol (result set
-- protocol); @out says how many documents were signed.
create function web_sign_docssign(cdoccode varchar, xmllinks text, inout "out" varchar default null,
                                  out protocol refcursor)
language plpgsql as $$
declare
    x xml := xmlparse(document regexp_replace(xmllinks, '^\s*<\?xml[^>]*\?>', ''));
    nsign integer := dbo.obj_id('DIGITAL_SIGNATURE');
    nlink integer;
    csign text;
    signed integer[] := '{}';
begin
    for nlink, csign in
        select (xpath('/Link/@Link', l))[1]::text::integer, (xpath('/Link/@Signature', l))[1]::text
        from unnest(xpath('/Links/Link', x)) l
    loop
        insert into dbo.rem1_app (link_up, object, value, orders)
        values (nlink, nsign, csign,
                coalesce((select max(r.orders) from dbo.rem1_app r where r.link_up = nlink and r.object = nsign), 0) + 1);
        signed := signed || nlink;
    end loop;
    "out" := cardinality(signed)::varchar;
    open protocol for
        select s.link, (select max(d.num) from dbo.doc_br d where d.link = s.link) as num,
               'Подпись установлена'::varchar as msg
        from unnest(signed) with ordinality s(link, n)
        order by s.n;
end
$$;

-- DOC_SIGN_DELETE @RID, @ObjCode: removes the signatures of the documents of the request and
-- returns the protocol.
create function doc_sign_delete(rid varchar, objcode varchar default null)
returns table (link integer, num varchar, msg varchar)
language plpgsql as $$
#variable_conflict use_column
begin
    return query
        with deleted as (
            delete from dbo.rem1_app r
            where r.object = dbo.obj_id('DIGITAL_SIGNATURE')
              and r.link_up in (select s.link from dbo.sys_link s where s.rid = doc_sign_delete.rid::uuid)
            returning r.link_up)
        select s.link, (select max(d.num) from dbo.doc_br d where d.link = s.link)::varchar,
               (case when exists (select 1 from deleted x where x.link_up = s.link)
                     then 'Подписи удалены' else 'Подписей нет' end)::varchar
        from (select distinct s.link from dbo.sys_link s where s.rid = doc_sign_delete.rid::uuid) s
        order by s.link;
end
$$;

-- SET_GET_PRIMARY_IMAGE @cMode, @nLink: the primary files of a document (of all documents when
-- @nLink is null): link, document, path.
create function set_get_primary_image(cmode varchar default null, nlink integer default null)
returns table (link integer, link_up integer, path text)
language sql stable as $$
    select r.link, r.link_up, r.value from dbo.rem1_app r
    where r.object = dbo.obj_id('URL_PRIMARY_IMAGE') and ($2 is null or r.link_up = $2)
    order by r.link_up, r.orders, r.link
$$;

-- SIMPLEEOD_GETTABLES @FileName, @HeaderLine: the description of an exchange file format: the
-- format is an object_var row of object SIMPLEEOD_FORMAT whose EOD_FILE_MASK (with * and ?)
-- matches the file name; its rows below are the markers.
create function simpleeod_gettables(filename varchar, headerline varchar default null)
returns table (marker varchar, prevmarker varchar, nastrchartranslate varchar, "create" text, "insert" text,
               additional text)
language sql stable as $$
    select m.code, dbo.ov_val(m.link, 'EOD_PREVMARKER')::varchar, dbo.ov_val(f.link, 'EOD_CHAR_TRANSLATE')::varchar,
           coalesce(dbo.ov_val(m.link, 'EOD_CREATE'), ''), coalesce(dbo.ov_val(m.link, 'EOD_INSERT'), ''),
           coalesce(dbo.ov_val(m.link, 'EOD_ADDITIONAL'), '')
    from dbo.object_var f
    join dbo.object_var m on m.link_self = f.link
    where f.object = dbo.obj_id('SIMPLEEOD_FORMAT')
      and upper($1) like upper(replace(replace(dbo.ov_val(f.link, 'EOD_FILE_MASK'), '*', '%'), '?', '_'))
    order by m.orders, m.link
$$;

-- V_EOD_FO2FNS kind, 'begin', 'end', 'l2', 'l3', 'l4', 'l1', 'today', flag: the tax-office export
-- files of the given kind, cNameFile and cText. l1..l4 are the user's filters (object_var links whose
-- object_var_records are the chosen records; '0' or none chosen: all): l1 budget accounts, l2 tax
-- offices, l3 territories, l4 income codes (the lines carry none). Kind 1: the lines of the documents
-- dated in the range on the chosen budget accounts; kind 5: the chosen territories. One file per chosen
-- tax office, named T0<kind><its 4-digit code, 0000 without one><last digit of today's year>.<day of
-- the year> as FormExport28n names it (T01MMMML.nnn, T05MMMML.nnn); an empty file only without the flag.
create function v_eod_fo2fns(ndoctype integer, cbegin varchar, cend varchar, cl2 varchar default '',
                             cl3 varchar default '', cl4 varchar default '', cl1 varchar default '',
                             ctoday varchar default '', nflag integer default 0)
returns table (cnamefile varchar, ctext text)
language sql stable as $$
    select ('T0' || $1 || f.sono || to_char(t.today, 'Y.DDD'))::varchar, coalesce(x.ctext, '')
    from (select coalesce(nullif(trim($8), '')::date, current_date) as today) t
    cross join (select distinct coalesce((select left(trim(v.value), 4) from dbo.s_corr_app v
                                          where v.link_up = c.link and v.object = dbo.obj_id('COLUMN_DICT_IMNS_SONO')
                                          order by v.link limit 1), '0000') as sono
                from dbo.s_corr c
                where c.object = dbo.obj_id('DICTIONARY_CORR') and c.corr_type = 'IMNS'
                  and (not exists (select 1 from dbo.object_var_records r where r.link_up = any(dbo.link_list($4)))
                       or c.link in (select r.record from dbo.object_var_records r where r.link_up = any(dbo.link_list($4))))) f
    cross join (select case $1
        when 1 then (select string_agg(concat_ws('|', d.num, to_char(d.date, 'DD.MM.YYYY'), a.account, d.summa::text),
                                       E'\r\n' order by d.date, d.num, d.line)
                     from dbo.doc_br d
                     left join dbo.s_account a on a.link = d.account2
                     where d.date >= $2::timestamp and d.date <= $3::timestamp
                       and (not exists (select 1 from dbo.object_var_records r where r.link_up = any(dbo.link_list($7)))
                            or d.baccount in (select r.record from dbo.object_var_records r where r.link_up = any(dbo.link_list($7)))))
        when 5 then (select string_agg(concat_ws('|', n.code, n.name), E'\r\n' order by n.code)
                     from dbo.s_note n
                     where n.object = dbo.obj_id('DICTIONARY_ATE')
                       and (not exists (select 1 from dbo.object_var_records r where r.link_up = any(dbo.link_list($5)))
                            or n.link in (select r.record from dbo.object_var_records r where r.link_up = any(dbo.link_list($5)))))
        end as ctext) x
    where x.ctext is not null or $9 = 0
$$;

-- Note on procedures that give both OUTPUT parameters and result sets (web_temp_collection,
-- web_sign_DocsSign): the OUTPUT parameters are INOUT, and each result set is an OUT parameter
-- of type refcursor, in order.
