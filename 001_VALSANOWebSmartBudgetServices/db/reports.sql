-- Reports: the seeded report "Лицевые счета организации" (SQUERY_ACCOUNTS, seed.sql) with its
-- variants and grouping, and the print form of the document type "Бюджетная роспись расходов"
-- (DOCUMENTS_7700022, printed by the service as DOCUMENTS_0520713). Their templates ACCOUNTS_LIST
-- and BR_PRINT are Excel books in the service's NEW_REP folder: cells with tags [параметр],
-- [таблица.поле], [sum(таблица.поле)], [first(таблица.поле)] that the report generator fills.
-- Loaded by load.sh after the document types, settings and signatures.

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- Objects: the report's fields, the print form of the budget schedule and its query property
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('SQUERY_FIELD', 'Поле запроса', 'SQUERY_ELEMENT_CLASS', 16),
    ('DOCUMENTS_0520713', 'Бюджетная роспись расходов (печатная форма)', 'DOCUMENTS_CLASS', 10),
    ('SQL_PRINT', 'Запрос печатной формы', 'PROPERTY_CLASS', 80)
) v(code, name, class, orders)
where not exists (select 1 from s_objects o where o.code = v.code);

-- ---------------------------------------------------------------------------------------------
-- The report uses variants: a common one of the administrator, whose filter is chosen (the
-- operator sees it locked), and the operator's own. Each has the owner's filter by accounts and
-- report date (SQUERY_USER_NASTR: the owner may change it).
-- ---------------------------------------------------------------------------------------------
update object_var_values set value = '1'
where link_up = 3000 and property = prop_id('SQUERY_USE_VARIANT') and users is null;

insert into object_var (link, object, name, orders, users, link_self, link_state) values
    (3010, obj_id('SQUERY_USER_VARIANT'), 'Общий вариант', 1, 5, 3000, null),
    (3011, obj_id('SQUERY_USER_VARIANT'), 'Вариант оператора', 2, 6, 3000, null),
    (3012, obj_id('SQUERY_USER_OTBOR'), 'Лицевые счета', 2, 5, 3010, 3002),
    (3013, obj_id('SQUERY_USER_OTBOR'), 'Лицевые счета', 2, 6, 3011, 3002),
    (3014, obj_id('SQUERY_USER_NASTR'), 'Дата отчета', 1, 5, 3010, 3001),
    (3015, obj_id('SQUERY_USER_NASTR'), 'Дата отчета', 1, 6, 3011, 3001);

insert into object_var_values (link_up, property, value, users)
select v.link_up, prop_id(v.prop), v.value, v.users
from (values
    (3000, 'SQUERY_USER_VARIANT', '3010', 5),
    (3000, 'SQUERY_USER_VARIANT', '3011', 6),
    (3012, 'SQUERY_OTBOR_CHECK', '1', 5),
    (3012, 'SQUERY_OTBOR_VALUE', 'Отобрано элементов:1', 5),
    (3013, 'SQUERY_OTBOR_CHECK', '', 6),
    (3013, 'SQUERY_OTBOR_VALUE', 'Не отобрано', 6),
    (3014, 'SQUERY_NASTR_VALUE', 'Расчетная дата', 5),
    (3015, 'SQUERY_NASTR_VALUE', 'Расчетная дата', 6)
) v(link_up, prop, value, users);

insert into object_var_records (link_up, record)
select 3012, a.link from s_account a where a.account = '03301000010';

-- ---------------------------------------------------------------------------------------------
-- The report's grouping: the order of the report's rows (FormGroup). Each item is a field of the
-- report's query (SQUERY_FIELD with its SQUERY_FIELD_CODE); checked items sort the rows.
-- ---------------------------------------------------------------------------------------------
insert into object_var (link, object, name, orders, link_self) values
    (3003, obj_id('SQUERY_GROUP'), 'Порядок строк', 3, 3000),
    (3005, obj_id('SQUERY_FIELD'), 'Лицевой счет', 1, 3003),
    (3006, obj_id('SQUERY_FIELD'), 'Сумма по росписи', 2, 3003),
    (3007, obj_id('SQUERY_FIELD'), 'Организация', 3, 3003);

insert into object_var_values (link_up, property, value)
select v.link_up, prop_id('SQUERY_FIELD_CODE'), v.value
from (values (3005, 'caccount'), (3006, 'summa'), (3007, 'corr_name')) v(link_up, value);

insert into object_var_tree (link_up, record, name, orders, checked) values
    (3003, 3005, 'Лицевой счет', 1, 1),
    (3003, 3006, 'Сумма по росписи', 2, 0),
    (3003, 3007, 'Организация', 3, 0);

-- ---------------------------------------------------------------------------------------------
-- The print form of the budget schedule: its query (the service runs it after filling sys_link
-- with the printed documents under @RID) and its template. Each document comes as a record of its
-- heading (title: its number, date and account) and then its lines.
-- ---------------------------------------------------------------------------------------------
select set_val('DOCUMENTS_0520713', 'SQL_PRINT', null,
    'select h.link, h.num, h.date, a.account as caccount, c.name as corr_n, h.note, d.line, d.dep, d.div, d.tgt,
       d.exp, d.item, d.summa, d.kv_1, d.kv_2, d.kv_3, d.kv_4,
       case when k.n = 0 then ''№ '' || h.num || '' от '' || to_char(h.date, ''DD.MM.YYYY'') || '', лицевой счет ''
                              || a.account || '', '' || c.name end as title
from doc_head h
cross join (values (0), (1)) k(n)
left join doc_br d on d.link = h.link and k.n = 1
left join s_account a on a.link = h.account2
left join s_corr c on c.link = h.corr2
where h.link in (select s.link from sys_link s where s.rid = @RID)
order by h.link, k.n, d.line
delete from sys_link where rid = @RID');
select set_val('DOCUMENTS_0520713', 'NASTR_XL_SHABLON', null, 'BR_PRINT');
