-- Account state, budget obligations, bases and operations in the client (FormState, FormSumMoving,
-- FormBo, FormBasis, FormAdditionalEntries, FormBudgetMode, FormOperationTree, FormOperationJournal,
-- FormAnalitics): the budget account of a document (baccount, bcorr: the budget account's number and
-- the recipient chosen in FormBudgetMode), the operation of a line (oper with its debit and credit
-- accounts), the bases of a document (doc_basis, the table "basis" of the budget schedule), the
-- schemas of the forms (BO_EXEC, FORM_BUDGET_MODE, BASISES, DOCUMENTS_7700022_ATTR), the execution
-- of budget obligations (bo_exec_state), the tree of operations with their accounts and journal, and
-- the tools of the budget schedule's list and card and of the form of budget obligations.
-- web_get_doc_values and web_save_document of documents.sql are made anew here with those columns
-- and the table "basis". Loaded by load.sh after the other jobs' files.

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- Objects: the schemas of the forms, the setting of a single order
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('BO_EXEC', 'Исполнение бюджетных обязательств', 'DOCUMENTS_CLASS', 30),
    ('FORM_BUDGET_MODE', 'Счет бюджета', 'DOCUMENTS_CLASS', 31),
    ('BASISES', 'Основания', 'DOCUMENTS_CLASS', 32),
    ('DOCUMENTS_7700022_ATTR', 'Реквизиты строк', 'DOCUMENTS_CLASS', 33),
    ('NASTR_SINGLE_ORDER', 'Единое распоряжение', 'PROPERTY_CLASS', 110)
) v(code, name, class, orders)
on conflict (code) do nothing;

-- the holders of the schemas' properties
insert into object_var (object, name, code, orders)
select o.link, o.name, o.code, 0 from s_objects o
where o.code in ('BO_EXEC', 'FORM_BUDGET_MODE', 'BASISES', 'DOCUMENTS_7700022_ATTR')
  and not exists (select 1 from object_var v where v.object = o.link and v.link_self is null and v.users is null);

-- ---------------------------------------------------------------------------------------------
-- Tables: the budget account of a document, the operation of a line, the bases of a document,
-- the accounts of operations
-- ---------------------------------------------------------------------------------------------
alter table doc_head add column baccount varchar(50), add column bcorr integer;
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

-- Short name, debit and credit accounts of an operation (oper: its s_note link).
create table oper_accounts (
    oper    integer primary key,
    sname   varchar(100),
    debit   varchar(50),
    credit  varchar(50)
);

-- ---------------------------------------------------------------------------------------------
-- Dictionaries: operations with their accounts (OPER, OPER_SNAME, CDEBIT, CCREDIT), budget
-- accounts (BACCOUNT: the account's number)
-- ---------------------------------------------------------------------------------------------
create or replace view dictionary_oper_prov as
    select n.link, n.code, n.name, n.code as oper, coalesce(a.sname, n.name) as oper_sname,
           a.debit as cdebit, a.credit as ccredit
    from s_note n
    join s_objects o on o.link = n.object and o.code = 'DICTIONARY_OPER_PROV'
    left join oper_accounts a on a.oper = n.link;

create view dictionary_baccount as
    select a.link, a.account as baccount, a.account, a.name
    from s_account a
    join s_objects o on o.link = a.object and o.code = 'DICTIONARY_BACCOUNT';

insert into doc_fields (object, code, class_name, asp_type, alias, field_data, title, orders)
select obj_id(v.obj), v.code, 'LIST_CLASS', 'textbox', null, v.field, v.title, v.orders
from (values
    ('DICTIONARY_OPER_PROV', 'LIST_OPER_CODE', 'code', 'Код', 1),
    ('DICTIONARY_OPER_PROV', 'LIST_OPER_NAME', 'name', 'Наименование', 2),
    ('DICTIONARY_OPER_PROV', 'LIST_OPER_DEBIT', 'cdebit', 'Дебет', 3),
    ('DICTIONARY_OPER_PROV', 'LIST_OPER_CREDIT', 'ccredit', 'Кредит', 4),
    ('DICTIONARY_BACCOUNT', 'LIST_BACC_ACCOUNT', 'account', 'Счет', 1),
    ('DICTIONARY_BACCOUNT', 'LIST_BACC_NAME', 'name', 'Наименование', 2)
) v(obj, code, field, title, orders);

-- ---------------------------------------------------------------------------------------------
-- Operations: the tree (link_up: the operation an operation is made from), their accounts, the
-- journal of each (rem1_sign: the documents marked with the operation)
-- ---------------------------------------------------------------------------------------------
insert into s_note (object, code, name)
values (obj_id('DICTIONARY_OPER_PROV'), '211', 'Изменение лимитов бюджетных обязательств');

update s_note n set link_up = p.link
from s_note p
where n.object = obj_id('DICTIONARY_OPER_PROV') and p.object = n.object
  and (n.code, p.code) in (('130', '120'), ('210', '120'), ('211', '210'));

insert into oper_accounts (oper, sname, debit, credit)
select n.link, v.sname, v.debit, v.credit
from (values
    ('120', 'Доведение БА', '150310000', '150320000'),
    ('130', 'Изменение БА', '150310000', '150320000'),
    ('210', 'Доведение ЛБО', '150410000', '150420000'),
    ('211', 'Изменение ЛБО', '150410000', '150420000')
) v(code, sname, debit, credit)
join s_note n on n.code = v.code and n.object = obj_id('DICTIONARY_OPER_PROV');

insert into rem1_sign (link_up, stat, date, users)
select v.doc, n.link, v.date::timestamp, v.users
from (values
    (5001, '120', '2026-01-15 10:20', 5),
    (5002, '120', '2026-03-10 09:05', 6),
    (5001, '210', '2026-01-16 11:40', 6)
) v(doc, code, date, users)
join s_note n on n.code = v.code and n.object = obj_id('DICTIONARY_OPER_PROV');

-- the operations of the seeded lines
update doc_br d set oper = v.code, cdebit = a.debit, ccredit = a.credit
from (values (5001, 1, '120'), (5001, 2, '120'), (5002, 1, '210')) v(link, line, code)
join s_note n on n.code = v.code and n.object = obj_id('DICTIONARY_OPER_PROV')
join oper_accounts a on a.oper = n.link
where d.link = v.link and d.line = v.line;

-- ---------------------------------------------------------------------------------------------
-- The budget schedule: its bases (table "basis"), the budget account of the header, the operation
-- of the lines, the setting of a single order (0: the lines are edited as they are)
-- ---------------------------------------------------------------------------------------------
insert into doc_tables (object, alias, table_name, levels)
values (obj_id('DOCUMENTS_7700022'), '3', 'basis', 1);

select set_val('DOCUMENTS_7700022', 'NASTR_SINGLE_ORDER', null, '0');

insert into doc_fields (object, code, class_name, asp_type, alias, field_data, field_key, title, attributes, readonly,
                        required, parent, orders)
select obj_id(v.obj), v.code, 'FIELD_CLASS', v.asp, v.alias, v.fdata, null, v.title, v.attr, v.ro, 0, v.parent, v.orders
from (values
    ('DOCUMENTS_7700022', 'COLUMN_7700022_BACCOUNT', 'textbox', 'hdr', 'baccount', 'Счет бюджета',
     doc_ctrl_attr(400, 60, 230, 20, 300), 1, null::varchar, 7),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_OPER', 'gc_textbox', 'lines', 'oper', 'Операция', null, 1, 'GRID_7700022_LINES', 21),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_CDEBIT', 'gc_textbox', 'lines', 'cdebit', 'Дебет', null, 1, 'GRID_7700022_LINES', 22),
    ('DOCUMENTS_7700022', 'COLUMN_7700022_CCREDIT', 'gc_textbox', 'lines', 'ccredit', 'Кредит', null, 1, 'GRID_7700022_LINES', 23),
    -- the grid of the bases (FormBasis) and of the lines' attributes ("Реквизиты строк")
    ('BASISES', 'COLUMN_BASISES_NUM', 'gc_textbox', 'basis', 'num', 'Номер документа', null, 0, 'GRID_BASISES', 1),
    ('BASISES', 'COLUMN_BASISES_DATE', 'gc_textbox', 'basis', 'date', 'Дата', null, 0, 'GRID_BASISES', 2),
    ('BASISES', 'COLUMN_BASISES_NAME', 'gc_textbox', 'basis', 'name', 'Основание', null, 0, 'GRID_BASISES', 3),
    ('BASISES', 'COLUMN_BASISES_SUMMA', 'gc_textbox', 'basis', 'summa', 'Сумма', null, 0, 'GRID_BASISES', 4),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_DEP', 'gc_textbox', 'lines', 'dep', 'Ведомство', null, 1, 'GRID_BASISES', 1),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_DIV', 'gc_textbox', 'lines', 'div', 'Раздел', null, 1, 'GRID_BASISES', 2),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_TGT', 'gc_textbox', 'lines', 'tgt', 'Целевая статья', null, 1, 'GRID_BASISES', 3),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_EXP', 'gc_textbox', 'lines', 'exp', 'Вид расходов', null, 1, 'GRID_BASISES', 4),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_ITEM', 'gc_textbox', 'lines', 'item', 'КОСГУ', null, 1, 'GRID_BASISES', 5),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_SUMMA', 'gc_textbox', 'lines', 'summa', 'Сумма', null, 1, 'GRID_BASISES', 6),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_KV_1', 'gc_textbox', 'lines', 'kv_1', 'I квартал', null, 0, 'GRID_BASISES', 7),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_KV_2', 'gc_textbox', 'lines', 'kv_2', 'II квартал', null, 0, 'GRID_BASISES', 8),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_KV_3', 'gc_textbox', 'lines', 'kv_3', 'III квартал', null, 0, 'GRID_BASISES', 9),
    ('DOCUMENTS_7700022_ATTR', 'COLUMN_ATTR_KV_4', 'gc_textbox', 'lines', 'kv_4', 'IV квартал', null, 0, 'GRID_BASISES', 10)
) v(obj, code, asp, alias, fdata, title, attr, ro, parent, orders);

-- the bases of the first seeded budget schedule
insert into doc_basis (link, line, num, date, name, summa) values
    (5001, 1, '12-р', '2026-01-10', 'Решение о бюджете на 2026 год', 180000.00),
    (5001, 2, '3', '2026-01-12', 'Приказ о распределении ассигнований', 180000.00);

-- ---------------------------------------------------------------------------------------------
-- The execution of budget obligations (BO_EXEC): the account and date of the calculation (the
-- table "st"; BACCOUNT, ACCOUNT, CORR, DATE are read by the account state too), its button, the
-- grid's columns (the result of bo_exec_state) and the query it is calculated by
-- ---------------------------------------------------------------------------------------------
insert into doc_fields (object, code, class_name, asp_type, alias, field_data, field_key, title, attributes,
                        control_dict_method, readonly, required, orders)
select obj_id('BO_EXEC'), v.code, 'FIELD_CLASS', v.asp, 'st', v.fdata, v.fkey, v.title, v.attr, v.method, v.ro, v.req, v.orders
from (values
    ('column_doc_bo_exec_account', 'textbox', 'CACCOUNT', 'ACCOUNT', 'Счет', doc_ctrl_attr(60, 10, 170, 20, 10),
     '<?xml version="1.0" encoding="windows-1251"?><Functions><Function Name="getOtbor"><Param Name="cDict" Type="string"><Value>DICTIONARY_PERSONAL_ACCOUNT</Value><Rel></Rel></Param><Param Name="cDictFields" Type="string"><Value>BACCOUNT,CACCOUNT,ACCOUNT,CORR_NAME,CORR</Value><Rel></Rel></Param><Param Name="cColFields" Type="string"><Value>1.BACCOUNT,1.CACCOUNT,1.ACCOUNT,1.CORR_N,1.CORR</Value><Rel></Rel></Param><Param Name="cConditionCl" Type="string"><Value>[OWN] = 1</Value><Rel></Rel></Param><Param Name="bUseRefNastr" Type="int"><Value>0</Value><Rel></Rel></Param></Function></Functions>',
     0, 1, 1),
    ('column_doc_bo_exec_corr', 'textbox', 'CORR_N', 'CORR', null, doc_ctrl_attr(240, 10, 400, 20), null, 1, 0, 2),
    ('column_doc_bo_exec_baccount', 'textbox', 'BACCOUNT', null, null, null, null, 1, 0, 3),
    ('column_doc_bo_exec_date', 'webdatechooser', 'DATE', null, 'Дата', doc_ctrl_attr(60, 35, 110, 20, 10), null, 0, 1, 4),
    ('column_doc_bo_exec_calc', 'button', null, null, 'Рассчитать',
     '<?xml version="1.0" encoding="windows-1251" ?><Attr><Ctrl><prop name="LEFT">60</prop><prop name="TOP">62</prop><prop name="Width">110</prop><prop name="Height">24</prop></Ctrl></Attr>',
     null, 0, 0, 5),
    ('column_doc_bo_exec_dep', 'gc_textbox', 'dep', null, 'Ведомство', null, null, 1, 0, 11),
    ('column_doc_bo_exec_div', 'gc_textbox', 'div', null, 'Раздел', null, null, 1, 0, 12),
    ('column_doc_bo_exec_tgt', 'gc_textbox', 'tgt', null, 'Целевая статья', null, null, 1, 0, 13),
    ('column_doc_bo_exec_exp', 'gc_textbox', 'exp', null, 'Вид расходов', null, null, 1, 0, 14),
    ('column_doc_bo_exec_item', 'gc_textbox', 'item', null, 'КОСГУ', null, null, 1, 0, 15),
    ('column_doc_bo_exec_bo_summa', 'gc_textbox', 'bo_summa', null, 'Обязательства', null, null, 1, 0, 16),
    ('column_doc_bo_exec_draft_summa', 'gc_textbox', 'draft_summa', null, 'В проектах', null, null, 1, 0, 17),
    ('column_doc_bo_exec_total_summa', 'gc_textbox', 'total_summa', null, 'Всего', null, null, 1, 0, 18)
) v(code, asp, fdata, fkey, title, attr, method, ro, req, orders);

select set_val('BO_EXEC', 'SELECT_RECORDS_METHOD_SQL', null,
               'exec dbo.bo_exec_state @nAccount = [column_doc_bo_exec_account.value], @cEndDate = [column_doc_bo_exec_date.text]');

-- bo_exec_state @nAccount, @cEndDate: the sums of a personal account's budget lines up to the date
-- by budget classification: of documents (v_docbr, the obligations), of drafts (v_tdoc) and both.
create function bo_exec_state(naccount integer, cenddate varchar default null)
returns table (dep integer, div integer, tgt integer, exp integer, item integer, add_bk integer,
               bo_summa numeric, draft_summa numeric, total_summa numeric)
language sql stable as $$
    select x.dep, x.div, x.tgt, x.exp, x.item, x.add_bk, sum(x.bo)::numeric(19,2), sum(x.draft)::numeric(19,2),
           sum(x.bo + x.draft)::numeric(19,2)
    from (select v.dep, v.div, v.tgt, v.exp, v.item, v.add_bk, v.summa as bo, 0 as draft, v.account2, v.date
          from dbo.v_docbr v
          union all
          select v.dep, v.div, v.tgt, v.exp, v.item, v.add_bk, 0, v.summa, v.account2, v.date
          from dbo.v_tdoc v) x
    where x.account2 = $1 and (nullif(trim($2), '') is null or x.date <= $2::timestamp)
    group by x.dep, x.div, x.tgt, x.exp, x.item, x.add_bk
    order by x.dep, x.div, x.tgt, x.exp, x.item, x.add_bk
$$;

-- ---------------------------------------------------------------------------------------------
-- The budget account of a document (FORM_BUDGET_MODE): the account from the dictionary of budget
-- accounts (its number to baccount) and the recipient (its link to bcorr)
-- ---------------------------------------------------------------------------------------------
insert into doc_fields (object, code, class_name, asp_type, alias, field_data, field_key, title, attributes,
                        control_dict_method, readonly, required, orders)
select obj_id('FORM_BUDGET_MODE'), v.code, 'FIELD_CLASS', 'textbox', 'valueTable', v.fdata, v.fkey, v.title, v.attr, v.method,
       v.ro, 0, v.orders
from (values
    ('column_doc_budg_account', 'cbaccount', 'baccount', 'Счет бюджета', doc_ctrl_attr(110, 10, 220, 20, 10),
     '<?xml version="1.0" encoding="windows-1251"?><Functions><Function Name="getOtbor"><Param Name="cDict" Type="string"><Value>DICTIONARY_BACCOUNT</Value><Rel></Rel></Param><Param Name="cDictFields" Type="string"><Value>ACCOUNT,BACCOUNT,NAME</Value><Rel></Rel></Param><Param Name="cColFields" Type="string"><Value>1.cbaccount,1.baccount,1.bname</Value><Rel></Rel></Param><Param Name="bUseRefNastr" Type="int"><Value>0</Value><Rel></Rel></Param></Function></Functions>',
     0, 1),
    ('column_doc_budg_name', 'bname', null, 'Наименование', doc_ctrl_attr(110, 35, 320, 20, 10), null, 1, 2),
    ('column_doc_budg_ccorr', 'bcorr_n', 'bcorr', 'Получатель', doc_ctrl_attr(110, 60, 320, 20, 10),
     '<?xml version="1.0" encoding="windows-1251"?><Functions><Function Name="getOtbor"><Param Name="cDict" Type="string"><Value>DICTIONARY_CORR</Value><Rel></Rel></Param><Param Name="cDictFields" Type="string"><Value>NAME,LINK</Value><Rel></Rel></Param><Param Name="cColFields" Type="string"><Value>1.bcorr_n,1.bcorr</Value><Rel></Rel></Param><Param Name="bUseRefNastr" Type="int"><Value>0</Value><Rel></Rel></Param></Function></Functions>',
     0, 3)
) v(code, fdata, fkey, title, attr, method, ro, orders);

-- ---------------------------------------------------------------------------------------------
-- The values of documents with the budget account of the header, the operation of the lines and
-- the bases (documents.sql's web_get_doc_values and web_save_document with these columns)
-- ---------------------------------------------------------------------------------------------
create or replace function web_get_doc_values(cobjcode varchar, clinks varchar default null)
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

create or replace function web_save_document(cobjcode varchar, nlink integer, clinks varchar, xmldoc text, nnew integer default 0)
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

-- ---------------------------------------------------------------------------------------------
-- Tools. The list of the budget schedule (menu 4100, visibility 0): the states and the analytic
-- signs; its card (visibility 1): the operation of a line, the bases, the lines' attributes, the
-- additional attributes, the budget account. The form of budget obligations (menu BO_EXEC).
-- ---------------------------------------------------------------------------------------------
insert into object_var (object, name, code, orders)
values (obj_id('MAIN_MENU'), 'Исполнение бюджетных обязательств', 'BO_EXEC', 0);

insert into object_var (object, name, code, orders, link_self)
select obj_id(v.kind), v.name, v.code, v.orders, m.link
from (values
    ('DOCUMENTS_7700022', 'MENU_POP', 'Состояние', 'MENU_POP_STATE', 7),
    ('DOCUMENTS_7700022', 'MENU_POP', 'Признаки', 'MENU_POP_SIGNS', 7),
    ('DOCUMENTS_7700022', 'MENU_POP', 'Операция', 'MENU_POP_OPER', 17),
    ('DOCUMENTS_7700022', 'MENU_BAR', 'Основания', 'MENU_BAR_BASIS', 17),
    ('DOCUMENTS_7700022', 'MENU_POP', 'Дополнительно', 'MENU_POP_EXTRA', 17),
    ('BO_EXEC', 'MENU_BAR', 'Итого', 'MENU_BAR_COUNT_TOTAL', 1),
    ('BO_EXEC', 'MENU_BAR', 'Вывести в Excel', 'MENU_BAR_STATE_EXCEL', 2),
    ('BO_EXEC', 'MENU_BAR', 'Закрыть', 'MENU_BAR_BO_CLOSE', 3)
) v(menu, kind, name, code, orders)
join object_var m on m.object = obj_id('MAIN_MENU') and m.code = v.menu and m.link_self is null;

insert into object_var (object, name, code, orders, link_self)
select obj_id(v.kind), v.name, v.code, v.orders, p.link
from (values
    ('MENU_POP_STATE', 'MENU_BAR', 'Состояние лицевого счета', 'MENU_BAR_ACC_STATE', 1),
    ('MENU_POP_STATE', 'MENU_BAR', 'Исполнение обязательств', 'MENU_BAR_BO_STATE', 2),
    ('MENU_POP_STATE', 'MENU_SER', '-', 'MENU_SER_STATE', 3),
    ('MENU_POP_STATE', 'MENU_BAR', 'Состояние счетов', 'MENU_BAR_EXEC_LS', 4),
    ('MENU_POP_STATE', 'MENU_BAR', 'Обязательства по кодам', 'MENU_BAR_EXEC_BO', 5),
    ('MENU_POP_SIGNS', 'MENU_BAR', 'Установить признаки...', 'MENU_BAR_SIGNS_SET', 1),
    ('MENU_POP_SIGNS', 'MENU_BAR', 'Проставить следующий', 'MENU_BAR_SIGNS_RUN', 2),
    ('MENU_POP_SIGNS', 'MENU_BAR', 'Отменить последний', 'MENU_BAR_SIGNS_UNDO', 3),
    ('MENU_POP_SIGNS', 'MENU_BAR', 'Сбросить признаки', 'MENU_BAR_SIGNS_RESET', 4),
    ('MENU_POP_OPER', 'MENU_BAR', 'Дерево операции', 'MENU_BAR_OPER_TREE', 1),
    ('MENU_POP_OPER', 'MENU_SER', '-', 'MENU_SER_OPER', 2),
    ('MENU_POP_OPER', 'MENU_BAR', 'Изменить операцию строки', 'MENU_BAR_OPER_CHANGE', 3),
    ('MENU_POP_OPER', 'MENU_BAR', 'Изменить операцию всех строк', 'MENU_BAR_OPER_CHANGE_ALL', 4),
    ('MENU_POP_OPER', 'MENU_BAR', 'Сбросить операцию строки', 'MENU_BAR_OPER_RESET', 5),
    ('MENU_POP_OPER', 'MENU_BAR', 'Сбросить операции всех строк', 'MENU_BAR_OPER_RESET_ALL', 6),
    ('MENU_POP_EXTRA', 'MENU_BAR', 'Основания документа', 'MENU_BAR_SHOW_BASISES', 1),
    ('MENU_POP_EXTRA', 'MENU_BAR', 'Реквизиты строк', 'MENU_BAR_LINES_ATTR', 2),
    ('MENU_POP_EXTRA', 'MENU_BAR', 'Дополнительные реквизиты', 'MENU_BAR_ADD_ENTRIES', 3),
    ('MENU_POP_EXTRA', 'MENU_BAR', 'Счет бюджета', 'MENU_BAR_BUDGET_MODE', 4)
) v(popup, kind, name, code, orders)
join object_var p on p.code = v.popup and p.link_self = 4100;

insert into object_var_values (link_up, property, value)
select t.link, prop_id(v.prop), v.value
from (values
    ('MENU_POP_STATE', 'MENU_VISIBILITY1', '0'), ('MENU_POP_STATE', 'MENU_IMAGE', 'budget'),
    ('MENU_POP_SIGNS', 'MENU_VISIBILITY1', '0'), ('MENU_POP_SIGNS', 'MENU_IMAGE', 'groups'),
    ('MENU_POP_OPER', 'MENU_VISIBILITY1', '1'), ('MENU_POP_OPER', 'MENU_IMAGE', 'operation'),
    ('MENU_BAR_BASIS', 'MENU_VISIBILITY1', '1'), ('MENU_BAR_BASIS', 'MENU_IMAGE', 'document_field'),
    ('MENU_BAR_BASIS', 'MENU_PLUGIN', 'SmartBudget.ViewBasis(''3'')'),
    ('MENU_POP_EXTRA', 'MENU_VISIBILITY1', '1'), ('MENU_POP_EXTRA', 'MENU_IMAGE', 'script'),
    ('MENU_BAR_ACC_STATE', 'MENU_PLUGIN', 'SmartBudget.AccStateShow()'),
    ('MENU_BAR_BO_STATE', 'MENU_PLUGIN', 'SmartBudget.BOExecShow()'),
    ('MENU_BAR_EXEC_LS', 'MENU_PLUGIN', 'SmartBudget.ExecLS()'),
    ('MENU_BAR_EXEC_BO', 'MENU_PLUGIN', 'SmartBudget.ExecBO()'),
    ('MENU_BAR_SIGNS_SET', 'MENU_PLUGIN', 'SmartBudget.SetAnaliticSigns()'),
    ('MENU_BAR_SIGNS_RUN', 'MENU_PLUGIN', 'SmartBudget.RunAnaliticSigns()'),
    ('MENU_BAR_SIGNS_UNDO', 'MENU_PLUGIN', 'SmartBudget.UndoAnaliticSigns()'),
    ('MENU_BAR_SIGNS_RESET', 'MENU_PLUGIN', 'SmartBudget.ResetAnaliticSigns()'),
    ('MENU_BAR_OPER_TREE', 'MENU_PLUGIN', 'SmartBudget.ViewOperationTree(''2'', ''oper'')'),
    ('MENU_BAR_OPER_TREE', 'MENU_IMAGE', 'tree'),
    ('MENU_BAR_OPER_CHANGE', 'MENU_PLUGIN', 'SmartBudget.OperationTreeChange(''2'', ''oper'')'),
    ('MENU_BAR_OPER_CHANGE_ALL', 'MENU_PLUGIN', 'SmartBudget.OperationTreeChangeAll(''2'', ''oper'')'),
    ('MENU_BAR_OPER_RESET', 'MENU_PLUGIN', 'SmartBudget.OperationTreeReset(''2'', ''oper'')'),
    ('MENU_BAR_OPER_RESET_ALL', 'MENU_PLUGIN', 'SmartBudget.OperationTreeResetAll(''2'', ''oper'')'),
    ('MENU_BAR_SHOW_BASISES', 'MENU_PLUGIN', 'SmartBudget.showbasises(''3'')'),
    ('MENU_BAR_LINES_ATTR', 'MENU_PLUGIN',
     'SmartBudget.DocExttraAttrEdit(''DOCUMENTS_7700022_ATTR'', ''2'', ''4'', ''InitRaspExtendEdit'', ''RaspExtendEdit'')'),
    ('MENU_BAR_ADD_ENTRIES', 'MENU_PLUGIN', 'SmartBudget.AdditionalEntries()'),
    ('MENU_BAR_BUDGET_MODE', 'MENU_PLUGIN', 'SmartBudget.ViewBudgetMode()'),
    ('MENU_BAR_COUNT_TOTAL', 'MENU_PLUGIN', 'SmartBudget.CountTotal()'), ('MENU_BAR_COUNT_TOTAL', 'MENU_IMAGE', 'function'),
    ('MENU_BAR_STATE_EXCEL', 'MENU_PLUGIN', 'SmartBudget.ExportAccStateExcel()'), ('MENU_BAR_STATE_EXCEL', 'MENU_IMAGE', 'script'),
    ('MENU_BAR_BO_CLOSE', 'MENU_PLUGIN', 'SmartBudget.CloseDocument()')
) v(code, prop, value)
join object_var t on t.code = v.code
    and (t.link_self in (4100, (select m.link from object_var m where m.object = obj_id('MAIN_MENU') and m.code = 'BO_EXEC'))
         or t.link_self in (select p.link from object_var p where p.link_self = 4100 and p.code like 'MENU_POP_%'));

-- ---------------------------------------------------------------------------------------------
-- Rights
-- ---------------------------------------------------------------------------------------------
grant all on doc_basis, oper_accounts, dictionary_baccount to sb_admins;
grant select on doc_basis, oper_accounts, dictionary_baccount, dictionary_oper_prov to sb_users;
grant insert, update, delete on doc_basis to sb_users;
