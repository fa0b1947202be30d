-- The program's user functions (scalar and table-valued) and the SQL Server built-ins the code calls
-- (user_id, suser_sname), for PostgreSQL. Loaded after schema.sql.
--
-- Settings and properties: get_val(object, property, user) reads the value of a property (an
-- s_objects code) on the object's holder row in object_var (the object's own instance: object =
-- the object, no parent, no user). The user argument: 0 = the connected user, a uid = that user,
-- null = the common value only; a user without a value of his own gets the common one.

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- SQL Server built-ins
-- ---------------------------------------------------------------------------------------------

-- Login of the connection (the SQL Server login is the PostgreSQL role).
create function suser_sname() returns varchar
language sql stable as $$
    select session_user::varchar
$$;

-- Database user id of the connected user.
create function user_id() returns integer
language sql stable as $$
    select s.uid from dbo.sysusers s where lower(s.name) = lower(session_user::text)
$$;

-- Database user id of a user by name.
create function user_id(cname text) returns integer
language sql stable as $$
    select s.uid from dbo.sysusers s where lower(s.name) = lower($1)
$$;

-- ---------------------------------------------------------------------------------------------
-- Objects
-- ---------------------------------------------------------------------------------------------

-- Link of an object by code.
create function obj_id(ccode varchar) returns integer
language sql stable as $$
    select o.link from dbo.s_objects o where o.code = $1
$$;

-- Link of a property by code (properties are objects too).
create function prop_id(ccode varchar) returns integer
language sql stable as $$
    select o.link from dbo.s_objects o where o.code = $1
$$;

-- Name of an object by link.
create function obj_name(nlink integer) returns varchar
language sql stable as $$
    select o.name from dbo.s_objects o where o.link = $1
$$;

-- Links of the objects named in a comma-separated list of codes.
create function obj_id_m(ccodes varchar) returns table (link integer)
language sql stable as $$
    select o.link from dbo.s_objects o
    where o.code in (select trim(c) from unnest(string_to_array($1, ',')) c)
$$;

-- Objects of a class.
create function obj_class_id_m(cclass varchar) returns table (link integer, code varchar)
language sql stable as $$
    select o.link, o.code from dbo.s_objects o
    where o.link_class = dbo.obj_id($1)
    order by o.orders, o.code
$$;

-- Holder of an object's properties: its own instance in object_var (by object code, or failing
-- that by the instance's code).
create function obj_var_id(cobjcode varchar) returns integer
language sql stable as $$
    select coalesce(
        (select ov.link from dbo.object_var ov
         where ov.object = dbo.obj_id($1) and ov.link_self is null and ov.users is null
         order by ov.link limit 1),
        (select ov.link from dbo.object_var ov
         where ov.code = $1 and ov.link_self is null and ov.users is null
         order by ov.link limit 1))
$$;

-- Comma-separated links as an array; blanks are skipped ("1,2," gives {1,2}).
create function link_list(clinks text) returns integer[]
language sql immutable as $$
    select coalesce(array_agg(trim(x)::integer), '{}')
    from unnest(string_to_array(coalesce($1, ''), ',')) x
    where trim(x) <> ''
$$;

-- Common value of a property on an object_var row.
create function ov_val(nlink integer, cpropcode varchar) returns text
language sql stable as $$
    select v.value from dbo.object_var_values v
    where v.link_up = $1 and v.property = dbo.prop_id($2) and v.users is null
    order by v.orders, v.link limit 1
$$;

-- ---------------------------------------------------------------------------------------------
-- Settings
-- ---------------------------------------------------------------------------------------------

-- The object_var_values row that holds a property value for a user (see the top of the file).
create function get_val_link(cobjcode varchar, cpropcode varchar, nuser integer) returns integer
language sql stable as $$
    select v.link from dbo.object_var_values v
    where v.link_up = dbo.obj_var_id($1)
      and v.property = dbo.prop_id($2)
      and (v.users is null or v.users = case when $3 = 0 then dbo.user_id() else $3 end)
    order by v.users is null, v.orders, v.link
    limit 1
$$;

-- Value of a property of an object for a user.
create function get_val(cobjcode varchar, cpropcode varchar, nuser integer) returns varchar
language sql stable as $$
    select v.value::varchar from dbo.object_var_values v where v.link = dbo.get_val_link($1, $2, $3)
$$;

-- Records of a set-valued property (common value).
create function get_val_rec(cobjcode varchar, cpropcode varchar) returns table (record integer)
language sql stable as $$
    select r.record from dbo.object_var_records r
    where r.link_up = dbo.get_val_link($1, $2, null)
    order by r.link
$$;

-- Records of a set-valued property for a user.
create function get_val_rec_user(cobjcode varchar, cpropcode varchar, nuser integer)
returns table (record integer)
language sql stable as $$
    select r.record from dbo.object_var_records r
    where r.link_up = dbo.get_val_link($1, $2, $3)
    order by r.link
$$;

-- ---------------------------------------------------------------------------------------------
-- Users and their accounts
-- ---------------------------------------------------------------------------------------------

-- Personal accounts of the connected user's organisation.
create function corr_user_data()
returns table (account integer, caccount varchar, baccount integer, corr integer, corr_n varchar, ccorr varchar)
language sql stable as $$
    select a.link, a.account, a.baccount, c.link, c.name, c.inn
    from dbo.s_users u
    join dbo.s_corr c on c.link = u.corr
    join dbo.s_account a on a.corr = c.link and a.object = dbo.obj_id('DICTIONARY_PERSONAL_ACCOUNT')
    where u.uid = dbo.user_id()
    order by a.account
$$;

-- ---------------------------------------------------------------------------------------------
-- SQL fragments that callers pass to procedures as text (field lists, FROM and WHERE parts) are
-- written for SQL Server; the forms they use are rewritten here before the procedure builds its
-- query: [name] -> name, IsNull( -> coalesce(, convert(type, x) -> cast(x as type),
-- (select top n ...) -> (select ... limit n), "select.dbo." -> "select dbo.".
-- ---------------------------------------------------------------------------------------------
create function sql_fragment(ctext text) returns text
language plpgsql immutable as $$
declare
    -- a parenthesised group nested up to three levels deep
    p1 constant text := '\((?:[^()])*\)';
    p2 constant text := '\((?:[^()]|' || p1 || ')*\)';
    p3 constant text := '\((?:[^()]|' || p2 || ')*\)';
    body constant text := '((?:[^()]|' || p3 || ')*?)';
    r text := ctext;
begin
    r := regexp_replace(r, '\[([^]]*)\]', '\1', 'g');
    r := regexp_replace(r, '\mselect\.dbo\.', 'select dbo.', 'gi');
    r := regexp_replace(r, '\misnull\s*\(', 'coalesce(', 'gi');
    r := regexp_replace(r, '\mconvert\s*\(\s*(\w+(?:\s*\(\s*\d+(?:\s*,\s*\d+)?\s*\))?)\s*,' || body || '\)',
                        'cast(\2 as \1)', 'gi');
    r := regexp_replace(r, '\(\s*select\s+top\s+(\d+)\s' || body || '\)', '(select \2 limit \1)', 'gi');
    return r;
end
$$;
