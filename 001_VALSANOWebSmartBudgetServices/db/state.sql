-- Account state, budget obligations, bases and operations in the client (FormState, FormSumMoving,
-- FormBo, FormBasis, FormAdditionalEntries, FormBudgetMode, FormOperationTree, FormOperationJournal,
-- FormAnalitics): the budget account of a document (baccount, bcorr: the budget account's number and
-- the recipient chosen in FormBudgetMode), the operation of a line (oper with its debit and credit
-- accounts), the bases of a document (doc_basis, the table "basis" of the budget schedule), the
-- schemas of the forms (BO_EXEC, FORM_BUDGET_MODE, BASISES, DOCUMENTS_7700022_ATTR), the execution
-- of budget obligations (bo_exec_state), the tree of operations with their accounts and journal, and
-- the tools of the budget schedule's list and card and of the form of budget obligations.
-- Those columns and doc_basis are made in documents.sql, whose web_get_doc_values and
-- web_save_document carry them. Loaded by load.sh last.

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
-- Tables: the accounts of operations
-- ---------------------------------------------------------------------------------------------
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
    ('column_doc_bo_exec_total_summa', 'gc_textbox', 'summa', null, 'Всего', null, null, 1, 0, 18)
) v(code, asp, fdata, fkey, title, attr, method, ro, req, orders);

select set_val('BO_EXEC', 'SELECT_RECORDS_METHOD_SQL', null,
               'exec dbo.bo_exec_state @nAccount = [column_doc_bo_exec_account.value], @cEndDate = [column_doc_bo_exec_date.text]');

-- bo_exec_state @nAccount, @cEndDate: the sums of a personal account's budget lines up to the date
-- by budget classification: of documents (v_docbr, the obligations), of drafts (v_tdoc) and both.
create function bo_exec_state(naccount integer, cenddate varchar default null)
returns table (dep integer, div integer, tgt integer, exp integer, item integer, add_bk integer,
               bo_summa numeric, draft_summa numeric, summa numeric)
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
