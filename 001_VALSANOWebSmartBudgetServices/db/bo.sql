-- Budget obligations (DOCUMENTS_BO) and the payment orders made from them: "Копировать → В платежные
-- поручения" of the obligations' list (CopyBoToPp) copies each checked obligation into a local draft of
-- a payment order (DOCUMENTS_T0401002, doclist.sql) and fills in the recipient's bank from the
-- dictionary DICTIONARY_ACCOUNT_CORR_OFK. Their tables, the values and list of both types (which
-- web_get_doc_values and web_get_doc_list of documents.sql give from the views below), their cards and
-- lists, the obligations' navigator leaf and toolbar, the dictionary, and two seeded obligations.
-- Loaded by load.sh last.

set search_path = dbo, public;

insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('DOCUMENTS_BO', 'Бюджетные обязательства', 'DOCUMENTS_CLASS', 13),
    ('DICTIONARY_ACCOUNT_CORR_OFK', 'Счета организаций в ОФК', 'DICTIONARY_CLASS', 20)
) v(code, name, class, orders);

-- ---------------------------------------------------------------------------------------------
-- Tables and views
-- ---------------------------------------------------------------------------------------------

-- What the header of an obligation or payment order holds beyond doc_head (whose account2 and corr2
-- are the recipient's): the payer (account1, corr1); of a payment order the obligation it was made
-- from and the recipient's bank details.
create table doc_bo (
    link        integer primary key references doc_head (link) on delete cascade,
    account1    integer,
    corr1       integer,
    link_bo     integer,
    xcaccount2  varchar(20),
    bic2        varchar(9),
    bank_n2     varchar(254),
    ks2         varchar(20),
    cpp2        varchar(9),
    csumkind2   varchar(10)
);

-- The lines of obligations: the number of the obligation and the budget classification.
create table doc_bo_br (
    link    integer not null references doc_head (link) on delete cascade,
    line    integer not null,
    num_bo  varchar(50),
    dep     integer,
    div     integer,
    tgt     integer,
    exp     integer,
    item    integer,
    add_bk  integer,
    lcl     integer,
    summa   numeric(19,2) not null default 0,
    primary key (link, line)
);

-- The bank details of an account (s_account) in the treasury (ОФК).
create table s_account_ofk (
    account    integer primary key,
    caccext    varchar(20),
    cbank      varchar(9),
    bank_name  varchar(254),
    ks         varchar(20),
    csumkind   varchar(10)
);

-- the header (table "hdr") and the lines (table "lines", with the codes of the classification)
create view v_doc_bo as
    select h.link, h.object, h.num, h.date, a1.account as caccount1, b.account1, c1.name as corr1_n, b.corr1,
           h.baccount, h.bcorr, a2.account as caccount2, h.account2, c2.inn as ccorr2, c2.name as corr2_n, h.corr2,
           coalesce((select sum(l.summa) from doc_bo_br l where l.link = h.link), 0)::numeric(19,2) as summa,
           h.note, h.link_class, b.link_bo, b.xcaccount2, b.bic2, b.bank_n2, b.ks2, b.cpp2, b.csumkind2
    from doc_head h
    left join doc_bo b on b.link = h.link
    left join s_account a1 on a1.link = b.account1
    left join s_corr c1 on c1.link = b.corr1
    left join s_account a2 on a2.link = h.account2
    left join s_corr c2 on c2.link = h.corr2;

create view v_doc_bo_br as
    select l.link, l.line, l.num_bo, l.dep, l.div, l.tgt, l.exp, l.item, l.add_bk, l.lcl,
           lpad(l.dep::text, 3, '0')::varchar as cdep, lpad(l.div::text, 4, '0')::varchar as cdiv,
           lpad(l.tgt::text, 10, '0')::varchar as ctgt, lpad(l.exp::text, 3, '0')::varchar as cexp,
           lpad(l.item::text, 3, '0')::varchar as citem, lpad(l.add_bk::text, 3, '0')::varchar as cadd_bk,
           lpad(l.lcl::text, 3, '0')::varchar as clcl, l.summa
    from doc_bo_br l;

-- the dictionary (GET_DOC_LIST lists it from this view): an account with its organisation and bank
create view dictionary_account_corr_ofk as
    select a.link, a.account as caccount, a.name, a.corr, c.name as corr_name, c.inn as ccorr, c.kpp as cppu,
           o.caccext, o.cbank, o.bank_name, o.ks, o.csumkind
    from s_account a
    join s_account_ofk o on o.account = a.link
    left join s_corr c on c.link = a.corr;

-- ---------------------------------------------------------------------------------------------
-- The obligations' type; the cards and lists of both types (a field of kind 'BO' or 'PP' is of
-- that type only)
-- ---------------------------------------------------------------------------------------------
insert into object_var (object, name, code, orders)
select o.link, o.name, o.code, 0 from s_objects o where o.code = 'DOCUMENTS_BO';

select set_val('DOCUMENTS_BO', v.prop, null, v.value)
from (values
    ('CLOSE_CODE', 'link'),
    ('SELECT_RECORDS_METHOD_SQL', 'exec dbo.web_get_doc_list @cObjCode = ''DOCUMENTS_BO''')
) v(prop, value);

insert into doc_tables (object, alias, table_name, levels, key_field)
select obj_id('DOCUMENTS_BO'), t.alias, t.table_name, t.levels, t.key_field
from doc_tables t where t.object = obj_id('DOCUMENTS_T0401002');

insert into doc_fields (object, code, class_name, asp_type, alias, field_data, title, attributes, readonly, parent, orders)
select obj_id(d.code), replace(v.code, '#', d.part), v.class, v.asp, v.alias, v.fdata, v.title, v.attr, v.ro,
       replace(v.parent, '#', d.part), v.orders
from (values
    (null::varchar, 'COLUMN_#_NUM', 'FIELD_CLASS', 'textbox', 'hdr', 'num', 'Номер', doc_ctrl_attr(120, 10, 100, 20, 10), 0, null::varchar, 1),
    (null, 'COLUMN_#_DATE', 'FIELD_CLASS', 'webdatechooser', 'hdr', 'date', 'Дата', doc_ctrl_attr(300, 10, 110, 20, 250), 0, null, 2),
    (null, 'COLUMN_#_SUMMA', 'FIELD_CLASS', 'numeric', 'hdr', 'summa', 'Сумма', doc_ctrl_attr(510, 10, 120, 20, 440), 1, null, 3),
    (null, 'COLUMN_#_ACCOUNT1', 'FIELD_CLASS', 'textbox', 'hdr', 'caccount1', 'Плательщик', doc_ctrl_attr(120, 35, 170, 20, 10), 0, null, 4),
    (null, 'COLUMN_#_CORR1', 'FIELD_CLASS', 'textbox', 'hdr', 'corr1_n', null, doc_ctrl_attr(300, 35, 330, 20), 1, null, 5),
    (null, 'COLUMN_#_ACCOUNT2', 'FIELD_CLASS', 'textbox', 'hdr', 'caccount2', 'Получатель', doc_ctrl_attr(120, 60, 170, 20, 10), 0, null, 6),
    (null, 'COLUMN_#_CORR2', 'FIELD_CLASS', 'textbox', 'hdr', 'corr2_n', null, doc_ctrl_attr(300, 60, 330, 20), 1, null, 7),
    (null, 'COLUMN_#_CCORR2', 'FIELD_CLASS', 'textbox', 'hdr', 'ccorr2', 'ИНН', doc_ctrl_attr(120, 85, 170, 20, 10), 0, null, 8),
    (null, 'COLUMN_#_NOTE', 'FIELD_CLASS', 'textbox', 'hdr', 'note', 'Примечание', doc_ctrl_attr(380, 85, 250, 20, 300), 0, null, 9),
    ('PP', 'COLUMN_#_LINK_BO', 'FIELD_CLASS', 'textbox', 'hdr', 'link_bo', 'Обязательство', doc_ctrl_attr(120, 110, 100, 20, 10), 1, null, 10),
    ('PP', 'COLUMN_#_BIC2', 'FIELD_CLASS', 'textbox', 'hdr', 'bic2', 'БИК', doc_ctrl_attr(300, 110, 110, 20, 250), 0, null, 11),
    ('PP', 'COLUMN_#_CPP2', 'FIELD_CLASS', 'textbox', 'hdr', 'cpp2', 'КПП', doc_ctrl_attr(510, 110, 120, 20, 440), 0, null, 12),
    ('PP', 'COLUMN_#_XCACCOUNT2', 'FIELD_CLASS', 'textbox', 'hdr', 'xcaccount2', 'Счет', doc_ctrl_attr(120, 135, 170, 20, 10), 0, null, 13),
    ('PP', 'COLUMN_#_KS2', 'FIELD_CLASS', 'textbox', 'hdr', 'ks2', 'Корр. счет', doc_ctrl_attr(380, 135, 250, 20, 300), 0, null, 14),
    ('PP', 'COLUMN_#_BANK_N2', 'FIELD_CLASS', 'textbox', 'hdr', 'bank_n2', 'Банк', doc_ctrl_attr(120, 160, 300, 20, 10), 0, null, 15),
    ('PP', 'COLUMN_#_CSUMKIND2', 'FIELD_CLASS', 'textbox', 'hdr', 'csumkind2', 'Вид средств', doc_ctrl_attr(510, 160, 120, 20, 430), 0, null, 16),
    ('BO', 'GRID_#_LINES', 'GRID_CLASS', null, 'lines', null, 'Строки',
     '<?xml version="1.0" encoding="windows-1251" ?><Attr><Ctrl><prop name="LEFT">10</prop><prop name="TOP">115</prop><prop name="width">620</prop><prop name="height">200</prop><prop name="extendtoright">true</prop><prop name="extendtobottom">true</prop></Ctrl></Attr>',
     0, null, 20),
    ('PP', 'GRID_#_LINES', 'GRID_CLASS', null, 'lines', null, 'Строки',
     '<?xml version="1.0" encoding="windows-1251" ?><Attr><Ctrl><prop name="LEFT">10</prop><prop name="TOP">190</prop><prop name="width">620</prop><prop name="height">200</prop><prop name="extendtoright">true</prop><prop name="extendtobottom">true</prop></Ctrl></Attr>',
     0, null, 20),
    (null, 'COLUMN_#_NUM_BO', 'FIELD_CLASS', 'gc_textbox', 'lines', 'num_bo', 'Номер БО', null, 0, 'GRID_#_LINES', 21),
    (null, 'COLUMN_#_DEP', 'FIELD_CLASS', 'gc_textbox', 'lines', 'cdep', 'Ведомство', null, 0, 'GRID_#_LINES', 22),
    (null, 'COLUMN_#_DIV', 'FIELD_CLASS', 'gc_textbox', 'lines', 'cdiv', 'Раздел', null, 0, 'GRID_#_LINES', 23),
    (null, 'COLUMN_#_TGT', 'FIELD_CLASS', 'gc_textbox', 'lines', 'ctgt', 'Целевая статья', null, 0, 'GRID_#_LINES', 24),
    (null, 'COLUMN_#_EXP', 'FIELD_CLASS', 'gc_textbox', 'lines', 'cexp', 'Вид расходов', null, 0, 'GRID_#_LINES', 25),
    (null, 'COLUMN_#_ITEM', 'FIELD_CLASS', 'gc_textbox', 'lines', 'citem', 'КОСГУ', null, 0, 'GRID_#_LINES', 26),
    (null, 'COLUMN_#_LINE_SUMMA', 'FIELD_CLASS', 'gc_textbox', 'lines', 'summa', 'Сумма', null, 0, 'GRID_#_LINES', 27),
    (null, 'LIST_#_NUM', 'LIST_CLASS', 'textbox', 'hdr', 'num', 'Номер', null, 0, null, 1),
    (null, 'LIST_#_DATE', 'LIST_CLASS', 'webdatechooser', 'hdr', 'date', 'Дата', null, 0, null, 2),
    (null, 'LIST_#_ACCOUNT1', 'LIST_CLASS', 'textbox', 'hdr', 'caccount1', 'Плательщик', null, 0, null, 3),
    (null, 'LIST_#_ACCOUNT2', 'LIST_CLASS', 'textbox', 'hdr', 'caccount2', 'Получатель', null, 0, null, 4),
    (null, 'LIST_#_CORR2', 'LIST_CLASS', 'textbox', 'hdr', 'corr2_n', 'Организация получателя', null, 0, null, 5),
    (null, 'LIST_#_SUMMA', 'LIST_CLASS', 'numeric', 'hdr', 'summa', 'Сумма', null, 0, null, 6),
    ('PP', 'LIST_#_LINK_BO', 'LIST_CLASS', 'textbox', 'hdr', 'link_bo', 'Обязательство', null, 0, null, 7),
    ('PP', 'LIST_#_XCACCOUNT2', 'LIST_CLASS', 'textbox', 'hdr', 'xcaccount2', 'Счет получателя', null, 0, null, 8),
    ('PP', 'LIST_#_BIC2', 'LIST_CLASS', 'textbox', 'hdr', 'bic2', 'БИК', null, 0, null, 9),
    ('PP', 'LIST_#_BANK_N2', 'LIST_CLASS', 'textbox', 'hdr', 'bank_n2', 'Банк', null, 0, null, 10),
    (null, 'LIST_#_NOTE', 'LIST_CLASS', 'textbox', 'hdr', 'note', 'Примечание', null, 0, null, 11)
) v(kind, code, class, asp, alias, fdata, title, attr, ro, parent, orders)
join (values ('DOCUMENTS_BO', 'BO', 'BO'), ('DOCUMENTS_T0401002', 'T0401002', 'PP')) d(code, part, kind)
    on v.kind is null or v.kind = d.kind;

-- the navigator: "Бюджетные обязательства" under "Документы"
insert into gate (link_self, object, name, orders)
values (1, obj_id('DOCUMENTS_BO'), 'Бюджетные обязательства', 2);

-- the toolbar: the budget schedule's "Открыть", "Обновить" and (the card's) "Закрыть", and
-- "Копировать → В платежные поручения"
insert into object_var (object, name, code, orders)
values (obj_id('MAIN_MENU'), 'Бюджетные обязательства', 'DOCUMENTS_BO', 0);

insert into object_var (object, name, code, orders, link_self)
select t.object, t.name, t.code, t.orders, m.link
from object_var t cross join object_var m
where t.link_self = 4100 and t.code in ('MENU_BAR_EDIT', 'MENU_BAR_REFRESH', 'MENU_BAR_CLOSE', 'MENU_POP_COPY')
  and m.object = obj_id('MAIN_MENU') and m.code = 'DOCUMENTS_BO';

insert into object_var_values (link_up, property, value)
select c.link, v.property, v.value
from object_var c
join object_var m on m.link = c.link_self and m.object = obj_id('MAIN_MENU') and m.code = 'DOCUMENTS_BO'
join object_var t on t.code = c.code and t.link_self = 4100
join object_var_values v on v.link_up = t.link and v.users is null;

insert into object_var (object, name, code, orders, link_self)
select obj_id('MENU_BAR'), 'В платежные поручения', 'MENU_BAR_COPY_BO_PP', 1, p.link
from object_var p join object_var m on m.link = p.link_self and m.code = 'DOCUMENTS_BO'
where p.code = 'MENU_POP_COPY';

insert into object_var_values (link_up, property, value)
select t.link, prop_id('MENU_PLUGIN'), 'SmartBudget.CopyBoToPp()' from object_var t where t.code = 'MENU_BAR_COPY_BO_PP';

-- ---------------------------------------------------------------------------------------------
-- The seed: the bank details of the personal accounts; two obligations, each of one personal
-- account to the other
-- ---------------------------------------------------------------------------------------------
insert into s_account_ofk (account, caccext, cbank, bank_name, ks, csumkind)
select a.link, v.caccext, '004525988', 'ГУ Банка России по ЦФО//УФК по г. Москве', '40102810545370000003', v.csumkind
from (values
    ('03301000010', '03231643450000007300', '1'),
    ('05301000010', '03232643450000007300', '3')
) v(account, caccext, csumkind)
join s_account a on a.account = v.account and a.object = obj_id('DICTIONARY_PERSONAL_ACCOUNT');

insert into doc_head (link, object, num, date, account2, corr2, note, users, baccount)
select v.link, obj_id('DOCUMENTS_BO'), v.num, v.date::timestamp, a.link, a.corr, v.note, 5, '40102810000000000001'
from (values
    (5301, '1', '2026-02-02', '05301000010', 'Договор поставки № 12'),
    (5302, '2', '2026-03-16', '03301000010', 'Возврат обеспечения контракта № 7')
) v(link, num, date, account, note)
join s_account a on a.account = v.account and a.object = obj_id('DICTIONARY_PERSONAL_ACCOUNT');

insert into doc_bo (link, account1, corr1)
select v.link, a.link, a.corr
from (values (5301, '03301000010'), (5302, '05301000010')) v(link, account)
join s_account a on a.account = v.account and a.object = obj_id('DICTIONARY_PERSONAL_ACCOUNT');

insert into doc_bo_br (link, line, num_bo, dep, div, tgt, exp, item, add_bk, lcl, summa) values
    (5301, 1, '1', 801, 113, 9900001, 244, 226, 0, 0, 30000.00),
    (5301, 2, '1', 801, 113, 9900001, 244, 310, 0, 0, 15000.00),
    (5302, 1, '2', 801, 113, 9900001, 244, 226, 0, 0, 1500.50);

-- ---------------------------------------------------------------------------------------------
-- Rights
-- ---------------------------------------------------------------------------------------------
grant all on doc_bo, doc_bo_br, s_account_ofk, v_doc_bo, v_doc_bo_br, dictionary_account_corr_ofk to sb_admins;
grant select on doc_bo, doc_bo_br, s_account_ofk, v_doc_bo, v_doc_bo_br, dictionary_account_corr_ofk to sb_users;
