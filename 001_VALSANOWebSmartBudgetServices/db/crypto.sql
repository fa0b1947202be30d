-- Digital signatures (ЭЦП) on the web service (CryptoService): the settings of signing, the text of
-- documents and primary files to sign, the signatures of documents with their signers' certificates;
-- autonomous documents: files unloaded for offline budgeting that the client signs as ".p7s" files
-- (OfflineDocPlugins), with their list, toolbar and navigator node; the seed: one autonomous document
-- (its file, db/offline/, load.sh copies into /tmp/smartbudget/offline). Loaded by load.sh after
-- ede.sql.
--
-- Settings (get_val): NASTR_EDS_KEYID / CHAR_VALUE - the certificate of the user (thumbprint, subject
-- or CN of a certificate in the user's store; the seed names the test certificate that
-- stubs/KSCrypto/make-test-cert.sh makes); NASTR_ALGO_CRYPT / CASE_VALUE - "provider#choices", the
-- provider being the hash algorithm of signatures; NASTR_EDS_CHK_REVOCATION_LIST / CASE_VALUE -
-- "level#choices", the check of an autonomous file's signature (0 = the signature only, 1 = also the
-- signer's certificate: validity, chain of trust, revocation); NASTR_ECP_LEVELS / LEVELn_USERS - the
-- users (records = uids) who may put the n-th signature on an autonomous document; the report a file
-- was unloaded from says how many signatures the file needs (SQUERY_UNION_EDS_REQ_LEVEL).
--
-- A signature of a document or primary file is its rem1_app row of DIGITAL_SIGNATURE (value = the
-- base64 PKCS#7 the client made, orders = its number). An autonomous document is a doc_head row with
-- its doc_autonom row, one rem1_app row of DIGITAL_SIGNATURE (orders = how many signatures its file
-- has, value = the certificates, comma-separated), one of REFERENCE_OUT_FILE_NAME (the file on the
-- client) and its statuses in rem1_sign (SYS_STAT_EODDOCSTATUS).

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- Objects
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('DOCUMENTS_AUTONOM', 'Автономные документы', 'DOCUMENTS_CLASS', 12),
    ('NASTR_EDS_KEYID', 'Сертификат ЭЦП', 'NASTR_CLASS', 41),
    ('NASTR_ALGO_CRYPT', 'Алгоритм подписывания', 'NASTR_CLASS', 42),
    ('NASTR_EDS_CHK_REVOCATION_LIST', 'Проверка подписи автономных документов', 'NASTR_CLASS', 43),
    ('NASTR_ECP_LEVELS', 'Уровни ЭЦП', 'NASTR_CLASS', 44),
    ('LEVEL1_USERS', 'Пользователи первого уровня ЭЦП', 'PROPERTY_CLASS', 110),
    ('LEVEL2_USERS', 'Пользователи второго уровня ЭЦП', 'PROPERTY_CLASS', 111),
    ('SQUERY_UNION_EDS_REQ_LEVEL', 'Число подписей выгрузки', 'PROPERTY_CLASS', 112)
) v(code, name, class, orders)
on conflict (code) do nothing;

insert into s_note (object, code, name) values
    (obj_id('SYS_STAT_EODDOCSTATUS'), 'unloaded', 'Выгружен');

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------

-- Autonomous documents (link = the doc_head row): the report (s_objects) the file was unloaded from
-- and when.
create table doc_autonom (
    link           integer primary key,
    squery_object  integer not null,
    date_exec      timestamp not null
);

-- ---------------------------------------------------------------------------------------------
-- Functions
-- ---------------------------------------------------------------------------------------------

-- The DER item at a place of a byte string (from 0): its tag, the length of its header and of its
-- contents.
create function der_item(b bytea, pos integer, out tag integer, out hdr integer, out len integer)
language plpgsql immutable as $$
declare
    n integer;
begin
    tag := get_byte(b, pos);
    len := get_byte(b, pos + 1);
    hdr := 2;
    if len >= 128 then
        n := len - 128;
        len := 0;
        for i in 1..n loop
            len := len * 256 + get_byte(b, pos + 1 + i);
        end loop;
        hdr := 2 + n;
    end if;
end
$$;

-- The signer of a signature: the CN of the first certificate in a base64 PKCS#7 (ContentInfo of
-- SignedData: version, digestAlgorithms, encapContentInfo, [0] certificates; in a certificate's
-- tbsCertificate: [0] version, serialNumber, signature, issuer, validity, subject). Null when the
-- text is no such signature.
create function sign_certificate(csign text) returns varchar
language plpgsql immutable as $$
declare
    b bytea;
    p integer := 0;
    pend integer;
    q integer;
    i record;
    v record;
begin
    b := decode(csign, 'base64');
    i := dbo.der_item(b, p); p := p + i.hdr;               -- into ContentInfo
    i := dbo.der_item(b, p); p := p + i.hdr + i.len;       -- past contentType
    i := dbo.der_item(b, p); p := p + i.hdr;               -- into [0] content
    i := dbo.der_item(b, p); p := p + i.hdr;               -- into SignedData
    for k in 1..3 loop                                     -- past version, digestAlgorithms, encapContentInfo
        i := dbo.der_item(b, p); p := p + i.hdr + i.len;
    end loop;
    i := dbo.der_item(b, p);
    if i.tag <> 160 then
        return null;                                       -- no certificates
    end if;
    p := p + i.hdr;                                        -- into certificates
    i := dbo.der_item(b, p); p := p + i.hdr;               -- into the first Certificate
    i := dbo.der_item(b, p); p := p + i.hdr;               -- into tbsCertificate
    i := dbo.der_item(b, p);
    if i.tag = 160 then
        p := p + i.hdr + i.len;                            -- past version
    end if;
    for k in 1..4 loop                                     -- past serialNumber, signature, issuer, validity
        i := dbo.der_item(b, p); p := p + i.hdr + i.len;
    end loop;
    i := dbo.der_item(b, p); p := p + i.hdr; pend := p + i.len;   -- into subject
    while p < pend loop                                    -- each SET { SEQUENCE { type OID, value } }
        i := dbo.der_item(b, p);
        q := p + i.hdr;
        q := q + (dbo.der_item(b, q)).hdr;                 -- into the SEQUENCE, at the type
        if substring(b from q + 1 for 5) = '\x0603550403'::bytea then   -- OID 2.5.4.3 (CN)
            v := dbo.der_item(b, q + 5);
            return convert_from(substring(b from q + 5 + v.hdr + 1 for v.len), 'UTF8');
        end if;
        p := p + i.hdr + i.len;
    end loop;
    return null;
exception when others then
    return null;
end
$$;

-- ---------------------------------------------------------------------------------------------
-- Procedures of CryptoService that read the primary documents
-- ---------------------------------------------------------------------------------------------

-- SIGNGETTEXT @ObjCode, @RID, @Mode: the text to sign of each document of the request; a primary
-- document (its rem1_app row) is named by its file and the document it belongs to (its file itself
-- is signed by the client).
create function signgettext(objcode varchar, rid varchar, mode varchar default 'SIGN')
returns table (link integer, text varchar)
language sql stable as $$
    select d.link,
           (o.name || ' № ' || coalesce(max(d.num), '') || ' от ' || to_char(max(d.date), 'DD.MM.YYYY')
            || ', сумма ' || to_char(sum(d.summa), 'FM999999999990.00'))::varchar
    from dbo.doc_br d join dbo.s_objects o on o.link = d.object
    where d.link in (select s.link from dbo.sys_link s where s.rid = $2::uuid)
    group by d.link, o.name
    union all
    select r.link, ('Первичный документ ' || coalesce(p.filename, r.value) || ' к документу № '
                    || coalesce(h.num, '') || ' от ' || coalesce(to_char(h.date, 'DD.MM.YYYY'), ''))::varchar
    from dbo.rem1_app r
    left join dbo.doc_primary p on p.link = r.link
    left join dbo.doc_head h on h.link = r.link_up
    where r.object = dbo.obj_id('URL_PRIMARY_IMAGE')
      and r.link in (select s.link from dbo.sys_link s where s.rid = $2::uuid)
    order by 1
$$;

-- web_temp_collection @cObjCode, @nMode = 4, @cTable = '#linksTable', @cTextOut OUTPUT: each
-- document listed in the caller's table with its signatures (result set sign_list: link, the
-- document's number or file, the number of the signature and its signer's certificate; a document
-- without signatures has one row without them), and in @cTextOut the table name and the captions of
-- the columns after link, joined with '&'.
create function web_temp_collection(cobjcode varchar, nmode integer default 4,
                                               ctable varchar default '#linksTable',
                                               inout ctextout varchar default null, out sign_list refcursor)
language plpgsql as $$
begin
    open sign_list for execute format(
        'select t.link, coalesce(h.num, p.filename)::varchar as num, r.orders as sign_number,
                dbo.sign_certificate(r.value) as certificate
         from %I t
         left join dbo.doc_head h on h.link = t.link
         left join dbo.doc_primary p on p.link = t.link
         left join dbo.rem1_app r on r.link_up = t.link and r.object = dbo.obj_id(''DIGITAL_SIGNATURE'')
         order by t.link, r.orders', lower(ctable));
    ctextout := 'Signs&Документ&Номер подписи&Сертификат';
end
$$;

-- ---------------------------------------------------------------------------------------------
-- Autonomous documents: their list (web_get_doc_list gives it for DOCUMENTS_AUTONOM)
-- ---------------------------------------------------------------------------------------------

-- web_get_autonom_list @cLinks: autonomous documents (of the user's period, or those of @cLinks):
-- link, number, date, when unloaded, name, budget recipient, the report (squery_object), signatures
-- (sig_count, sig_names), status, the file.
create function web_get_autonom_list(clinks varchar default null)
returns refcursor
language plpgsql as $$
declare
    c0 refcursor;
begin
    open c0 for
        select h.link, h.num, h.date, a.date_exec, h.note as doc_name, c.name as name_bp, a.squery_object,
               coalesce(s.orders, 0) as sig_count, coalesce(s.value, '')::varchar as sig_names,
               st.name as status, f.value::varchar(1000) as file_name, h.link_class as "LINK_CLASS"
        from dbo.doc_head h
        join dbo.doc_autonom a on a.link = h.link
        left join dbo.s_corr c on c.link = h.corr2
        left join dbo.rem1_app s on s.link_up = h.link and s.object = dbo.obj_id('DIGITAL_SIGNATURE')
        left join dbo.rem1_app f on f.link_up = h.link and f.object = dbo.obj_id('REFERENCE_OUT_FILE_NAME')
        left join lateral (select n.name from dbo.rem1_sign r join dbo.s_note n on n.link = r.stat
                           where r.link_up = h.link and n.object = dbo.obj_id('SYS_STAT_EODDOCSTATUS')
                           order by r.link desc limit 1) st on true
        where h.object = dbo.obj_id('DOCUMENTS_AUTONOM')
          and (clinks is null or h.link = any(dbo.link_list(clinks)))
          and (clinks is not null or h.date::date between dbo.get_val('NASTR_BEGIN_DATE', 'DATE_VALUE', 0)::date
                                                      and dbo.get_val('NASTR_END_DATE', 'DATE_VALUE', 0)::date)
        order by h.date, h.num, h.link;
    return c0;
end
$$;

-- web_get_doc_list of documents.sql, with the list of autonomous documents: the procedure of
-- documents.sql keeps its body under the name web_get_doc_list_documents.
alter function web_get_doc_list(varchar, varchar, varchar) rename to web_get_doc_list_documents;

create function web_get_doc_list(cobjcode varchar, clinks varchar default null, cowners varchar default null)
returns setof refcursor
language plpgsql as $$
begin
    if cobjcode = 'DOCUMENTS_AUTONOM' then
        return next dbo.web_get_autonom_list(clinks);
        return;
    end if;
    return query select dbo.web_get_doc_list_documents(cobjcode, clinks, cowners);
end
$$;

-- ---------------------------------------------------------------------------------------------
-- Settings
-- ---------------------------------------------------------------------------------------------
select set_val(v.obj, v.prop, null, v.value)
from (values
    ('NASTR_EDS_KEYID', 'CHAR_VALUE', 'SmartBudget Test'),
    ('NASTR_ALGO_CRYPT', 'CASE_VALUE', 'SHA256#SHA1#SHA256#SHA512'),
    ('NASTR_EDS_CHK_REVOCATION_LIST', 'CASE_VALUE', '1#Только подпись#Подпись и сертификат'),
    ('NASTR_ECP_LEVELS', 'LEVEL1_USERS', ''),
    ('NASTR_ECP_LEVELS', 'LEVEL2_USERS', ''),
    ('SQUERY_ACCOUNTS', 'SQUERY_UNION_EDS_REQ_LEVEL', '2'),
    ('DOCUMENTS_AUTONOM', 'CLOSE_CODE', 'link'),
    ('DOCUMENTS_AUTONOM', 'SELECT_RECORDS_METHOD_SQL', 'exec dbo.web_get_doc_list @cObjCode = ''DOCUMENTS_AUTONOM''')
) v(obj, prop, value);

-- signature levels: the first for both users, the second for the administrator
insert into object_var_records (link_up, record)
select get_val_link('NASTR_ECP_LEVELS', v.prop, null), v.uid
from (values ('LEVEL1_USERS', 5), ('LEVEL1_USERS', 6), ('LEVEL2_USERS', 5)) v(prop, uid);

-- ---------------------------------------------------------------------------------------------
-- The columns of the list of autonomous documents (the type has no card, so no tables)
-- ---------------------------------------------------------------------------------------------
insert into doc_fields (object, code, class_name, asp_type, alias, field_data, title, orders)
select obj_id('DOCUMENTS_AUTONOM'), v.code, 'LIST_CLASS', v.asp, 'hdr', v.fdata, v.title, v.orders
from (values
    ('LIST_AUTONOM_NUM', 'textbox', 'num', 'Номер', 1),
    ('LIST_AUTONOM_DATE', 'webdatechooser', 'date', 'Дата', 2),
    ('LIST_AUTONOM_DATE_EXEC', 'webdatechooser', 'date_exec', 'Дата выгрузки', 3),
    ('LIST_AUTONOM_NAME', 'textbox', 'doc_name', 'Наименование', 4),
    ('LIST_AUTONOM_NAME_BP', 'textbox', 'name_bp', 'Бюджетополучатель', 5),
    ('LIST_AUTONOM_SIG_COUNT', 'numeric', 'sig_count', 'Подписей', 6),
    ('LIST_AUTONOM_SIG_NAMES', 'textbox', 'sig_names', 'Сертификаты', 7),
    ('LIST_AUTONOM_STATUS', 'textbox', 'status', 'Статус', 8),
    ('LIST_AUTONOM_FILE', 'textbox', 'file_name', 'Файл', 9)
) v(code, asp, fdata, title, orders);

-- ---------------------------------------------------------------------------------------------
-- Toolbars: signatures of the budget schedules and of primary documents (the list of a document's
-- files); the tools of autonomous documents
-- ---------------------------------------------------------------------------------------------
insert into object_var (object, name, code, orders) values
    (obj_id('MAIN_MENU'), 'Первичные документы', 'DOCUMENTS_PRIMARY', 0),
    (obj_id('MAIN_MENU'), 'Автономные документы', 'DOCUMENTS_AUTONOM', 0);

insert into object_var (object, name, code, orders, link_self)
select obj_id('MENU_BAR'), 'Подписи ЭЦП', 'MENU_BAR_SIGN', 10, m.link
from object_var m
where m.object = obj_id('MAIN_MENU') and m.code in ('DOCUMENTS_7700022', 'DOCUMENTS_PRIMARY');

insert into object_var (object, name, code, orders, link_self)
select obj_id('MENU_BAR'), v.name, v.code, v.orders, m.link
from (values
    ('Обновить', 'MENU_BAR_REFRESH', 1),
    ('Просмотр', 'MENU_BAR_OFFLINE_VIEW', 2),
    ('Подписать', 'MENU_BAR_OFFLINE_SIGN', 3),
    ('Проверить подпись', 'MENU_BAR_OFFLINE_CHECK', 4),
    ('Снять подпись', 'MENU_BAR_OFFLINE_UNSIGN', 5),
    ('Протокол', 'MENU_BAR_OFFLINE_PROTOCOL', 6)
) v(name, code, orders)
cross join (select o.link from object_var o where o.object = obj_id('MAIN_MENU') and o.code = 'DOCUMENTS_AUTONOM') m;

insert into object_var_values (link_up, property, value)
select t.link, prop_id(v.prop), v.value
from object_var t
join object_var m on m.link = t.link_self
join (values
    ('DOCUMENTS_7700022', 'MENU_BAR_SIGN', 'MENU_PLUGIN', 'SmartBudget.SignDocumentList()'),
    ('DOCUMENTS_7700022', 'MENU_BAR_SIGN', 'MENU_IMAGE', 'script'),
    ('DOCUMENTS_7700022', 'MENU_BAR_SIGN', 'MENU_VISIBILITY1', '0'),
    ('DOCUMENTS_PRIMARY', 'MENU_BAR_SIGN', 'MENU_PLUGIN', 'SmartBudget.SignDocumentList()'),
    ('DOCUMENTS_PRIMARY', 'MENU_BAR_SIGN', 'MENU_IMAGE', 'script'),
    ('DOCUMENTS_PRIMARY', 'MENU_BAR_SIGN', 'MENU_VISIBILITY1', '0'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_REFRESH', 'MENU_PLUGIN', 'SmartBudget.GetServerDocumentsList()'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_REFRESH', 'MENU_IMAGE', 'doc_update'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_VIEW', 'MENU_PLUGIN', 'SmartBudget.ViewOfflineDoc()'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_VIEW', 'MENU_IMAGE', 'document'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_SIGN', 'MENU_PLUGIN', 'SmartBudget.SignOfflineDoc()'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_SIGN', 'MENU_IMAGE', 'script'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_CHECK', 'MENU_PLUGIN', 'SmartBudget.CheckOfflineDocSign()'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_CHECK', 'MENU_IMAGE', 'function'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_UNSIGN', 'MENU_PLUGIN', 'SmartBudget.UnsignOfflineDoc()'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_UNSIGN', 'MENU_IMAGE', 'doc_del'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_PROTOCOL', 'MENU_PLUGIN', 'SmartBudget.LastOfflineDocSign()'),
    ('DOCUMENTS_AUTONOM', 'MENU_BAR_OFFLINE_PROTOCOL', 'MENU_IMAGE', 'document_field')
) v(menu, code, prop, value) on v.menu = m.code and v.code = t.code
where m.object = obj_id('MAIN_MENU');

-- the navigator: "Автономные документы" under "Документы"
insert into gate (link_self, object, name, orders)
values (1, obj_id('DOCUMENTS_AUTONOM'), 'Автономные документы', 3);

-- ---------------------------------------------------------------------------------------------
-- The seeded autonomous document: the accounts of the organisation unloaded from the report
-- "Лицевые счета организации", needing two signatures, not signed yet
-- ---------------------------------------------------------------------------------------------
insert into doc_head (link, object, num, date, account2, corr2, note, users)
select 5201, obj_id('DOCUMENTS_AUTONOM'), '1', '2026-12-01', a.link, a.corr, 'Лицевые счета организации на 01.12.2026', 5
from s_account a where a.account = '03301000010';

insert into doc_autonom (link, squery_object, date_exec)
values (5201, obj_id('SQUERY_ACCOUNTS'), '2026-12-01 10:00');

insert into rem1_app (link_up, object, value, orders) values
    (5201, obj_id('DIGITAL_SIGNATURE'), '', 0),
    (5201, obj_id('REFERENCE_OUT_FILE_NAME'), '/tmp/smartbudget/offline/accounts_20261201.xml', 0);

insert into rem1_sign (link_up, stat, users)
select 5201, n.link, 5 from s_note n where n.object = obj_id('SYS_STAT_EODDOCSTATUS') and n.code = 'unloaded';

-- ---------------------------------------------------------------------------------------------
-- Rights
-- ---------------------------------------------------------------------------------------------
grant all on doc_autonom to sb_admins;
grant select on doc_autonom to sb_users;
