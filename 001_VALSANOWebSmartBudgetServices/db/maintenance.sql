-- Settings, cache and maintenance: the tax export by order 28n (FormExport28n, V_EOD_FO2FNS) and its
-- place in the navigator, and the records of the dictionaries its filters are chosen from (GDicV:
-- 28n_baccount, 28n_ate, 28n_imns, DICTIONARY_KBK_ALL). Loaded by load.sh after the document types
-- and the list's tools.

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- Objects: the export (its navigator leaf opens FormExport28n), the dictionaries of its filters,
-- the reference of account sorts and the tax office code of an organisation
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('PROTOCOLS_EOD_TAX_OUT', 'Выгрузка информации в ИФНС (28н)', 'SYSTEM_CLASS', 20),
    ('28n_baccount', 'Счета бюджета', 'DICTIONARY_CLASS', 22),
    ('28n_ate', 'ОКАТО', 'DICTIONARY_CLASS', 23),
    ('28n_imns', 'ИФНС', 'DICTIONARY_CLASS', 24),
    ('DICTIONARY_KBK_ALL', 'Коды бюджетной классификации доходов', 'DICTIONARY_CLASS', 20),
    ('REFERENCE_ACC_SORT', 'Виды счетов бюджета', 'DICTIONARY_CLASS', 21),
    ('COLUMN_DICT_IMNS_SONO', 'Код налогового органа', 'PROPERTY_CLASS', 90)
) v(code, name, class, orders);

-- the list columns of the filters' dictionaries (the service gives their rows by its own queries)
insert into doc_fields (object, code, class_name, asp_type, alias, field_data, title, orders)
select obj_id(v.obj), v.code, 'LIST_CLASS', 'textbox', null, v.field, v.title, v.orders
from (values
    ('28n_baccount', 'LIST_28N_BACCOUNT', 'account', 'Счет', 1),
    ('28n_baccount', 'LIST_28N_BACCOUNT_NAME', 'name', 'Наименование', 2),
    ('28n_ate', 'LIST_28N_ATE_CODE', 'code', 'Код ОКАТО', 1),
    ('28n_ate', 'LIST_28N_ATE_NAME', 'name', 'Наименование', 2),
    ('28n_imns', 'LIST_28N_IMNS_CODE', 'code', 'Код', 1),
    ('28n_imns', 'LIST_28N_IMNS_NAME', 'name', 'Наименование', 2),
    ('28n_imns', 'LIST_28N_IMNS_SONO', 'csono', 'Код налогового органа', 3)
) v(obj, code, field, title, orders);

-- The leaf under "Документы", for every user.
insert into gate (link_self, object, name, orders)
values (1, obj_id('PROTOCOLS_EOD_TAX_OUT'), 'Выгрузка информации в ИФНС (28н)', 20);

-- ---------------------------------------------------------------------------------------------
-- The filters of the export: budget accounts of the sort "income accounts" (28n_baccount),
-- territories (28n_ate), tax offices with their codes (28n_imns), income codes
-- ---------------------------------------------------------------------------------------------
insert into s_account (object, account, name)
values (obj_id('DICTIONARY_ACCOUNT_SORT'), 'INCOME_ACCOUNT_REG', 'Счета учета доходов');

insert into t_acc_dict (object, account, account_dict)
select obj_id('REFERENCE_ACC_SORT'), b.link, s.link
from s_account b, s_account s
where b.object = obj_id('DICTIONARY_BACCOUNT') and b.account = '40102810000000000001'
  and s.object = obj_id('DICTIONARY_ACCOUNT_SORT') and s.account = 'INCOME_ACCOUNT_REG';

insert into s_note (object, code, name) values
    (obj_id('DICTIONARY_ATE'), '45000000000', 'г. Москва'),
    (obj_id('DICTIONARY_ATE'), '45286560000', 'Тверской район');

insert into s_corr (object, code, name, full_name, inn, kpp, corr_type) values
    (obj_id('DICTIONARY_CORR'), '7710', 'ИФНС России № 10 по г. Москве',
     'Инспекция Федеральной налоговой службы № 10 по г. Москве', '7710000010', '771001001', 'IMNS');

insert into s_corr_app (link_up, object, value)
select c.link, obj_id('COLUMN_DICT_IMNS_SONO'), '7710'
from s_corr c where c.object = obj_id('DICTIONARY_CORR') and c.code = '7710';

insert into object_var (object, code, name, orders) values
    (obj_id('DICTIONARY_KBK_ALL'), '18210102010011000110', 'Налог на доходы физических лиц', 1),
    (obj_id('DICTIONARY_KBK_ALL'), '18210601020041000110', 'Налог на имущество физических лиц', 2),
    (obj_id('DICTIONARY_KBK_ALL'), '18210606032041000110', 'Земельный налог с организаций', 3);

-- ---------------------------------------------------------------------------------------------
-- The user's settings (FormSettings, plugin Settings) and the exit (ExitComplecs) on the toolbar of
-- the document list: the navigator builds its toolbar without these two groups (mask 64, 128)
-- ---------------------------------------------------------------------------------------------
insert into object_var (object, name, code, orders, link_self)
select obj_id('MENU_BAR'), v.name, v.code, v.orders, 4100
from (values
    ('Настройки', 'MENU_BAR_SETTINGS', 20),
    ('Выход', 'MENU_BAR_EXIT', 21)
) v(name, code, orders);

insert into object_var_values (link_up, property, value)
select t.link, prop_id(v.prop), v.value
from (values
    ('MENU_BAR_SETTINGS', 'MENU_PLUGIN', 'SmartBudget.Settings()'), ('MENU_BAR_SETTINGS', 'MENU_IMAGE', 'settings'),
    ('MENU_BAR_SETTINGS', 'MENU_MASK', '64'), ('MENU_BAR_SETTINGS', 'MENU_VISIBILITY1', '0'),
    ('MENU_BAR_EXIT', 'MENU_PLUGIN', 'SmartBudget.ExitComplecs()'), ('MENU_BAR_EXIT', 'MENU_MASK', '128'),
    ('MENU_BAR_EXIT', 'MENU_VISIBILITY1', '0')
) v(code, prop, value)
join object_var t on t.link_self = 4100 and t.code = v.code;
