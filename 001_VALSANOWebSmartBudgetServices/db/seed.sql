-- A small seed the program runs on: one organisation, two users (admin: administrator of the complex;
-- operator: an ordinary user), the metadata the code looks up by code, settings, a navigator tree,
-- toolbar menus, one document type with two documents, one report (SQUERY).
-- Loaded by load.sh after schema.sql, functions.sql and procedures.sql; the PostgreSQL roles
-- admin, operator and their groups sb_admins, sb_users are made by load.sh.

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- Users: database users and groups (uids as in sysusers), the program's users
-- ---------------------------------------------------------------------------------------------
insert into sysusers (uid, name, gid, issqlrole) values
    (16400, 'sb_admins', 16400, 1),
    (16401, 'sb_users', 16401, 1),
    (5, 'admin', 16400, 0),
    (6, 'operator', 16401, 0);

-- ---------------------------------------------------------------------------------------------
-- Objects: classes first, then everything else with its class
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, orders) values
    ('SYSTEM_CLASS', 'Системные объекты', 1),
    ('DOCUMENTS_CLASS', 'Документы', 2),
    ('DICTIONARY_CLASS', 'Справочники', 3),
    ('NASTR_CLASS', 'Настройки', 4),
    ('PROPERTY_CLASS', 'Свойства', 5),
    ('MENU_CLASS', 'Меню', 6),
    ('SQUERY_CLASS', 'Составные отчеты', 7),
    ('QUERY_CLASS', 'Отчеты', 8),
    ('SQUERY_ELEMENT_CLASS', 'Элементы отчетов', 9),
    ('AUTO_OPERATOR_CLASS', 'Автоматы операций', 10);

insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    -- the complex, documents, dictionaries
    ('PROJECT', 'Комплекс', 'SYSTEM_CLASS', 1),
    ('DOCUMENTS_7700022', 'Бюджетная роспись расходов', 'DOCUMENTS_CLASS', 1),
    ('DOCUMENTS_ACCSTATE', 'Состояние счетов', 'DOCUMENTS_CLASS', 2),
    ('DICTIONARY_CORR', 'Организации', 'DICTIONARY_CLASS', 1),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'Лицевые счета', 'DICTIONARY_CLASS', 2),
    ('DICTIONARY_BACCOUNT', 'Балансовые счета', 'DICTIONARY_CLASS', 3),
    ('DICTIONARY_ACCOUNT_SORT', 'Виды счетов', 'DICTIONARY_CLASS', 4),
    ('DICTIONARY_ATE', 'Территории', 'DICTIONARY_CLASS', 5),
    ('DICTIONARY_OPER_PROV', 'Операции', 'DICTIONARY_CLASS', 6),
    ('SYS_STAT_EODDOCSTATUS', 'Статусы электронных документов', 'DICTIONARY_CLASS', 7),
    -- settings
    ('NASTR_RASH_DATE', 'Расчетная дата', 'NASTR_CLASS', 1),
    ('NASTR_BEGIN_DATE', 'Начало расчетного периода', 'NASTR_CLASS', 2),
    ('NASTR_END_DATE', 'Конец расчетного периода', 'NASTR_CLASS', 3),
    ('NASTR_RASH_CHANGE_DATE', 'Изменять расчетную дату', 'NASTR_CLASS', 4),
    ('NASTR_SHOW_DOC_SPISOK', 'Документы в списке', 'NASTR_CLASS', 5),
    ('NASTR_DEFAULT_PERSONAL_ACCOUNT', 'Лицевой счет по умолчанию', 'NASTR_CLASS', 6),
    ('NASTR_SERVER_REPORT_MODE', 'Формат генерируемых отчетов', 'NASTR_CLASS', 7),
    ('NASTR_REPORT_EDIT_VARIANT', 'Редактирование общих вариантов отчетов', 'NASTR_CLASS', 8),
    ('NASTR_TREE_GROUP_RELATION', 'Деревья отчетов по группам пользователей', 'NASTR_CLASS', 9),
    ('NASTR_REPORT_USER_MAKER', 'Исполнитель', 'NASTR_CLASS', 20),
    ('NASTR_REPORT_USER_DOL', 'Должность исполнителя', 'NASTR_CLASS', 21),
    ('NASTR_REPORT_USER_PHONE', 'Телефон исполнителя', 'NASTR_CLASS', 22),
    ('NASTR_REPORT_BOSS_NAME', 'Руководитель', 'NASTR_CLASS', 23),
    ('NASTR_REPORT_BOSS_DOL', 'Должность руководителя', 'NASTR_CLASS', 24),
    ('NASTR_REPORT_ZAM_BOSS_NAME', 'Заместитель руководителя', 'NASTR_CLASS', 25),
    ('NASTR_REPORT_BUH_NAME', 'Главный бухгалтер', 'NASTR_CLASS', 26),
    ('NASTR_REPORT_BUH_DOL', 'Должность главного бухгалтера', 'NASTR_CLASS', 27),
    ('NASTR_REPORT_ZAM_BUH_NAME', 'Заместитель главного бухгалтера', 'NASTR_CLASS', 28),
    ('NASTR_REPORT_CHEF_DEP_NAME', 'Начальник отдела', 'NASTR_CLASS', 29),
    ('NASTR_REPORT_CHEF_DEP_DOL', 'Должность начальника отдела', 'NASTR_CLASS', 30),
    ('NASTR_REPORT_ZAM_CHEF_DEP_NAME', 'Заместитель начальника отдела', 'NASTR_CLASS', 31),
    ('NASTR_REPORT_STRUCT_PODRAZ', 'Структурное подразделение', 'NASTR_CLASS', 32),
    -- properties
    ('RELEASE_NUMBER', 'Номер версии', 'PROPERTY_CLASS', 1),
    ('DATE_VALUE', 'Дата', 'PROPERTY_CLASS', 2),
    ('BIT_VALUE', 'Признак', 'PROPERTY_CLASS', 3),
    ('CASE_VALUE', 'Выбор', 'PROPERTY_CLASS', 4),
    ('CHAR_VALUE', 'Строка', 'PROPERTY_CLASS', 5),
    ('USED_VALUES_02', 'Выбранные записи', 'PROPERTY_CLASS', 6),
    ('PRINT_OBJECT_METHOD', 'Способ печати', 'PROPERTY_CLASS', 7),
    ('CLOSE_CODE', 'Справочник для выбора', 'PROPERTY_CLASS', 8),
    ('OPEN_CODE', 'Справочник для просмотра', 'PROPERTY_CLASS', 9),
    ('MSG_SEL_NONE', 'Надпись: ничего не выбрано', 'PROPERTY_CLASS', 10),
    ('MSG_SEL_ONE', 'Надпись: выбрана одна запись', 'PROPERTY_CLASS', 11),
    ('MSG_SEL_SOME', 'Надпись: выбрано несколько записей', 'PROPERTY_CLASS', 12),
    ('MSG_SEL_ALL', 'Надпись: выбраны все записи', 'PROPERTY_CLASS', 13),
    ('NASTR_PRINT_LEVEL_BUDGET', 'Уровень бюджета в печатной форме', 'PROPERTY_CLASS', 14),
    ('NASTR_XL_FOOTER', 'Подвал печатной формы', 'PROPERTY_CLASS', 15),
    ('NASTR_XL_SHABLON', 'Шаблон печатной формы', 'PROPERTY_CLASS', 16),
    ('NASTR_XL_USER_SHABLON', 'Шаблон печатной формы пользователя', 'PROPERTY_CLASS', 17),
    ('TOOLTIP', 'Подсказка', 'PROPERTY_CLASS', 18),
    ('URL_PRIMARY_IMAGE', 'Файл первичного документа', 'PROPERTY_CLASS', 19),
    ('DIGITAL_SIGNATURE', 'Электронная подпись', 'PROPERTY_CLASS', 20),
    ('REFERENCE_OUT_FILE_NAME', 'Имя файла выгрузки', 'PROPERTY_CLASS', 21),
    ('STATE_COLUMN', 'Колонка состояния счета', 'DOCUMENTS_CLASS', 3),
    -- menus and tools
    ('MAIN_MENU', 'Меню', 'MENU_CLASS', 1),
    ('MENU_BAR', 'Кнопка', 'MENU_CLASS', 2),
    ('MENU_POP', 'Раскрывающееся меню', 'MENU_CLASS', 3),
    ('MENU_SER', 'Разделитель', 'MENU_CLASS', 4),
    ('SERVICE_MODE', 'Сервисный режим', 'MENU_CLASS', 5),
    ('MENU_PLUGIN', 'Вызов модуля', 'PROPERTY_CLASS', 30),
    ('MENU_IMAGE', 'Картинка', 'PROPERTY_CLASS', 31),
    ('MENU_MASK', 'Группа инструментов', 'PROPERTY_CLASS', 32),
    ('MENU_VISIBILITY1', 'Видимость: список или карточка', 'PROPERTY_CLASS', 33),
    ('MENU_VISIBILITY2', 'Видимость: режим', 'PROPERTY_CLASS', 34),
    ('SERVICE_MODE_SQL', 'Запрос сервисного режима', 'PROPERTY_CLASS', 35),
    -- reports: the report, the parts of reports, their properties
    ('SQUERY_ACCOUNTS', 'Лицевые счета организации', 'SQUERY_CLASS', 1),
    ('SQUERY_NASTR', 'Настройка отчета', 'SQUERY_ELEMENT_CLASS', 1),
    ('SQUERY_LINK_NASTR', 'Ссылка на настройку', 'SQUERY_ELEMENT_CLASS', 2),
    ('SQUERY_USER_NASTR', 'Настройка пользователя', 'SQUERY_ELEMENT_CLASS', 3),
    ('SQUERY_OTBOR', 'Отбор', 'SQUERY_ELEMENT_CLASS', 4),
    ('SQUERY_USER_OTBOR', 'Отбор пользователя', 'SQUERY_ELEMENT_CLASS', 5),
    ('SQUERY_FILTER', 'Фильтр', 'SQUERY_ELEMENT_CLASS', 6),
    ('SQUERY_USER_VARIANT', 'Вариант отчета', 'SQUERY_ELEMENT_CLASS', 7),
    ('SQUERY_LINK_TREE', 'Дерево', 'SQUERY_ELEMENT_CLASS', 8),
    ('SQUERY_USER_TREE_LINK', 'Дерево пользователя', 'SQUERY_ELEMENT_CLASS', 9),
    ('SQUERY_GROUP', 'Группировка', 'SQUERY_ELEMENT_CLASS', 10),
    ('SQUERY_LINK_USER_GROUP', 'Группировка пользователя', 'SQUERY_ELEMENT_CLASS', 11),
    ('SQUERY_USER', 'Запрос пользователя', 'SQUERY_ELEMENT_CLASS', 12),
    ('QUERY_OTBORS', 'Отборы пользователя', 'SQUERY_ELEMENT_CLASS', 13),
    ('QUERY_FILTER', 'Фильтр', 'SQUERY_ELEMENT_CLASS', 14),
    ('XL_REPORT', 'Шаблон Excel', 'SQUERY_ELEMENT_CLASS', 15),
    ('SQUERY_USE_VARIANT', 'Использовать варианты', 'PROPERTY_CLASS', 50),
    ('SQUERY_REPORT', 'Шаблон отчета', 'PROPERTY_CLASS', 51),
    ('QUERY_REPORT', 'Шаблон отчета', 'PROPERTY_CLASS', 52),
    ('SQUERY_SQL', 'Запрос отчета', 'PROPERTY_CLASS', 53),
    ('SQUERY_NASTR_CODE', 'Код настройки', 'PROPERTY_CLASS', 54),
    ('SQUERY_NASTR_OBJECT', 'Элемент управления', 'PROPERTY_CLASS', 55),
    ('SQUERY_NASTR_VALUE', 'Значение настройки', 'PROPERTY_CLASS', 56),
    ('SQUERY_NASTR_SOURCE', 'Источник значений', 'PROPERTY_CLASS', 57),
    ('SQUERY_NASTR_SAVE', 'Сохранять значение', 'PROPERTY_CLASS', 58),
    ('SQUERY_FIELD_SQLTYPE', 'Тип поля', 'PROPERTY_CLASS', 59),
    ('SQUERY_FIELD_CODE', 'Код поля', 'PROPERTY_CLASS', 60),
    ('SQUERY_OTBOR_CHECK', 'Отбор включен', 'PROPERTY_CLASS', 61),
    ('SQUERY_OTBOR_VALUE', 'Значение отбора', 'PROPERTY_CLASS', 62),
    ('SQUERY_OTBOR_DICTIONARY', 'Справочник отбора', 'PROPERTY_CLASS', 63),
    ('SQUERY_OTBOR_OWN', 'Только свои записи', 'PROPERTY_CLASS', 64),
    ('SQUERY_OTBOR_REQUIRED', 'Обязательный отбор', 'PROPERTY_CLASS', 65),
    ('SQUERY_TREE_CAPTION', 'Заголовок дерева', 'PROPERTY_CLASS', 66),
    ('SQUERY_TREE_SELECT_RECORDS', 'Запрос записей дерева', 'PROPERTY_CLASS', 67),
    ('SQUERY_TREE_LINK', 'Ссылка на дерево', 'PROPERTY_CLASS', 68),
    ('SQUERY_KEY', 'Ключ', 'PROPERTY_CLASS', 69),
    ('SQUERY_ORDER_FIELDS', 'Порядок полей', 'PROPERTY_CLASS', 70),
    ('QUERY_NASTR_SQLPARAM', 'Параметр запроса', 'PROPERTY_CLASS', 71),
    ('QUERY_NASTR_CAPTION', 'Заголовок настройки', 'PROPERTY_CLASS', 72),
    ('QUERY_NASTR_CONTROL', 'Элемент управления', 'PROPERTY_CLASS', 73),
    ('QUERY_NASTR_SOURCE', 'Источник значений', 'PROPERTY_CLASS', 74),
    ('QUERY_NASTR_VALUE', 'Значение настройки', 'PROPERTY_CLASS', 75),
    ('QUERY_OTBOR_VALUE', 'Значение отбора', 'PROPERTY_CLASS', 76),
    ('QUERY_OTBOR_CHECK', 'Отбор включен', 'PROPERTY_CLASS', 77),
    ('QUERY_OTBOR_DICTIONARY_CODE', 'Справочник отбора', 'PROPERTY_CLASS', 78)
) v(code, name, class, orders);

-- ---------------------------------------------------------------------------------------------
-- The organisation, its accounts, statuses
-- ---------------------------------------------------------------------------------------------
insert into s_corr (object, code, name, full_name, inn, kpp, code_orfk, code_ubp, corr_type) values
    (obj_id('DICTIONARY_CORR'), '03001', 'МКУ «Центр бюджетного учета»',
     'Муниципальное казенное учреждение «Центр бюджетного учета»', '7701234567', '770101001', '7301', '03001', 'UBP');

insert into s_account (object, account, name) values
    (obj_id('DICTIONARY_BACCOUNT'), '40102810000000000001', 'Счет бюджета');

insert into s_account (object, account, name, corr, baccount, own)
select obj_id('DICTIONARY_PERSONAL_ACCOUNT'), v.account, v.name, (select c.link from s_corr c where c.code = '03001'),
       (select b.link from s_account b where b.account = '40102810000000000001'), 1
from (values
    ('03301000010', 'Лицевой счет получателя бюджетных средств'),
    ('05301000010', 'Лицевой счет для учета средств во временном распоряжении')
) v(account, name);

insert into acc_bacc (account, baccount)
select a.link, a.baccount from s_account a where a.object = obj_id('DICTIONARY_PERSONAL_ACCOUNT');

insert into s_note (object, code, name) values
    (obj_id('SYS_STAT_EODDOCSTATUS'), 'ready_for_sending', 'Готов к отправке');

insert into s_users (uid, name, loginame, corr, adm_sys, adm_arm)
select v.uid, v.name, v.loginame, (select c.link from s_corr c where c.code = '03001'), v.adm_sys, v.adm_arm
from (values
    (5, 'Администратор комплекса', 'admin', 1, 4),
    (6, 'Оператор учреждения', 'operator', 0, 0)
) v(uid, name, loginame, adm_sys, adm_arm);

-- ---------------------------------------------------------------------------------------------
-- Settings (set_val makes each object's holder row; user null = the common value)
-- ---------------------------------------------------------------------------------------------
select set_val(v.obj, v.prop, v.uid, v.value)
from (values
    ('PROJECT', 'RELEASE_NUMBER', null::integer, '1.0.0'),
    ('NASTR_RASH_DATE', 'DATE_VALUE', null, '20261201'),
    ('NASTR_BEGIN_DATE', 'DATE_VALUE', null, '20260101'),
    ('NASTR_END_DATE', 'DATE_VALUE', null, '20261231'),
    ('NASTR_RASH_CHANGE_DATE', 'BIT_VALUE', null, '0'),
    ('NASTR_SHOW_DOC_SPISOK', 'CASE_VALUE', null, '1'),
    ('NASTR_SERVER_REPORT_MODE', 'CASE_VALUE', null, '4#Excel#OpenOffice#HTML#На клиенте'),
    ('NASTR_TREE_GROUP_RELATION', 'BIT_VALUE', null, '0'),
    -- only the administrator may edit the common report variants
    ('NASTR_REPORT_EDIT_VARIANT', 'BIT_VALUE', null, '0'),
    ('NASTR_REPORT_EDIT_VARIANT', 'BIT_VALUE', 5, '1'),
    -- signatures in printed forms
    ('NASTR_REPORT_BOSS_NAME', 'CHAR_VALUE', null, 'Смирнов П. А.'),
    ('NASTR_REPORT_BOSS_DOL', 'CHAR_VALUE', null, 'Директор'),
    ('NASTR_REPORT_BUH_NAME', 'CHAR_VALUE', null, 'Кузнецова Е. В.'),
    ('NASTR_REPORT_BUH_DOL', 'CHAR_VALUE', null, 'Главный бухгалтер'),
    ('NASTR_REPORT_USER_MAKER', 'CHAR_VALUE', 5, 'Администратор комплекса'),
    ('NASTR_REPORT_USER_MAKER', 'CHAR_VALUE', 6, 'Оператор учреждения'),
    -- dictionary captions of a choice
    ('DICTIONARY_PERSONAL_ACCOUNT', 'MSG_SEL_NONE', null, 'Счета не выбраны'),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'MSG_SEL_ONE', null, 'Выбран один счет'),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'MSG_SEL_SOME', null, 'Выбрано несколько счетов'),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'MSG_SEL_ALL', null, 'Выбраны все счета'),
    -- the operator's default personal account (its record below)
    ('NASTR_DEFAULT_PERSONAL_ACCOUNT', 'USED_VALUES_02', 6, 'DICTIONARY_PERSONAL_ACCOUNT')
) v(obj, prop, uid, value);

insert into object_var_records (link_up, record)
select get_val_link('NASTR_DEFAULT_PERSONAL_ACCOUNT', 'USED_VALUES_02', 6), a.link
from s_account a where a.account = '03301000010';

-- ---------------------------------------------------------------------------------------------
-- The report "Лицевые счета организации" (SQUERY): the report row, a date setting and a filter
-- by personal accounts. Its query lists the accounts (those chosen in the user's filter, if any)
-- with the sum of their budget schedules up to the report's date ('yyyyMMdd' first in $1).
-- ---------------------------------------------------------------------------------------------
insert into object_var (link, object, name, code, orders, users, link_self, link_state) values
    (3000, obj_id('SQUERY_ACCOUNTS'), 'Лицевые счета организации', 'SQUERY_ACCOUNTS_LIST', 0, null, null, null),
    (3001, obj_id('SQUERY_NASTR'), 'Дата отчета', null, 1, null, 3000, null),
    (3002, obj_id('SQUERY_OTBOR'), 'Лицевые счета', null, 2, null, 3000, null);

insert into object_var_values (link_up, property, value, orders)
select v.link_up, prop_id(v.prop), v.value, v.orders
from (values
    (3000, 'SQUERY_USE_VARIANT', '0', 1),
    (3000, 'SQUERY_REPORT', 'ACCOUNTS_LIST', 2),
    (3000, 'SQUERY_SQL',
     'select a.account as caccount, a.name, c.name as corr_name, c.inn,
             coalesce((select sum(d.summa) from dbo.doc_br d where d.account2 = a.link
                       and d.date <= coalesce(to_date(substring($1 from ''^'' || chr(39) || ''(\d{8})''), ''YYYYMMDD''), ''infinity'')), 0) as summa
      from dbo.s_account a join dbo.s_corr c on c.link = a.corr
      where a.object = dbo.obj_id(''DICTIONARY_PERSONAL_ACCOUNT'')
        and (not exists (select 1 from dbo.object_var_records r where r.link_up = any(dbo.link_list($2)))
             or a.link in (select r.record from dbo.object_var_records r where r.link_up = any(dbo.link_list($2))))
      order by a.account', 3),
    (3001, 'SQUERY_NASTR_CODE', '@REP_DATE', 1),
    (3001, 'SQUERY_NASTR_OBJECT', 'DATEBOX', 2),
    (3001, 'SQUERY_FIELD_SQLTYPE', 'datetime', 3),
    (3001, 'SQUERY_NASTR_SOURCE', '', 4),
    (3001, 'SQUERY_NASTR_SAVE', '1', 5),
    (3001, 'SQUERY_NASTR_VALUE', 'Расчетная дата', 6),
    (3002, 'SQUERY_OTBOR_DICTIONARY', 'DICTIONARY_PERSONAL_ACCOUNT', 1),
    (3002, 'SQUERY_OTBOR_OWN', '0', 2),
    (3002, 'SQUERY_OTBOR_REQUIRED', '0', 3)
) v(link_up, prop, value, orders);

-- ---------------------------------------------------------------------------------------------
-- Menus (GET_DOC_MENU): the navigator's MAIN_MENU_WEB, the document type's list (visibility1 0)
-- and card (visibility1 1) toolbars, and the toolbar of SQUERY reports. Tool groups (mask):
-- 64 = settings, 128 = exit.
-- ---------------------------------------------------------------------------------------------
insert into object_var (link, object, name, code, orders, users, link_self)
select v.link, obj_id(v.obj), v.name, v.code, v.orders, v.users, v.link_self
from (values
    (4000, 'MAIN_MENU', 'Навигатор', 'MAIN_MENU_WEB', 0, null::integer, null::integer),
    (4001, 'MENU_BAR', 'Обновить', 'MENU_BAR_REFRESH', 1, null, 4000),
    (4002, 'MENU_POP', 'Сервис', 'MENU_POP_SERVICE', 2, null, 4000),
    (4003, 'MENU_BAR', 'Информация', 'MENU_BAR_INFO', 1, null, 4002),
    (4004, 'MENU_SER', '-', 'MENU_SER_SERVICE', 2, null, 4002),
    (4005, 'MENU_BAR', 'Настройки', 'MENU_BAR_SETTINGS', 3, null, 4002),
    (4006, 'MENU_BAR', 'Выход', 'MENU_BAR_EXIT', 4, null, 4002),

    (4100, 'MAIN_MENU', 'Бюджетная роспись расходов', 'DOCUMENTS_7700022', 0, null, null),
    (4101, 'MENU_BAR', 'Создать', 'MENU_BAR_NEW', 1, null, 4100),
    (4102, 'MENU_BAR', 'Открыть', 'MENU_BAR_EDIT', 2, null, 4100),
    (4103, 'MENU_BAR', 'Удалить', 'MENU_BAR_DELETE', 3, null, 4100),
    (4104, 'MENU_BAR', 'Обновить', 'MENU_BAR_REFRESH', 4, null, 4100),
    (4105, 'MENU_BAR', 'Печать', 'MENU_BAR_PRINT', 5, null, 4100),
    (4106, 'MENU_BAR', 'Настройка документа', 'MENU_BAR_DOC_SETTINGS', 6, 16400, 4100),
    (4110, 'MENU_BAR', 'Сохранить', 'MENU_BAR_SAVE', 11, null, 4100),
    (4111, 'MENU_BAR', 'Сохранить и закрыть', 'MENU_BAR_SAVE_CLOSE', 12, null, 4100),
    (4112, 'MENU_BAR', 'Добавить строку', 'MENU_BAR_ADD_LINE', 13, null, 4100),
    (4113, 'MENU_BAR', 'Удалить строку', 'MENU_BAR_DEL_LINE', 14, null, 4100),
    (4114, 'MENU_BAR', 'Закрыть', 'MENU_BAR_CLOSE', 15, null, 4100),

    (4200, 'MAIN_MENU', 'Составной отчет', 'SQUERY_CLASS', 0, null, null),
    (4201, 'MENU_BAR', 'Сформировать', 'MENU_BAR_PRINT_REPORT', 1, null, 4200),
    (4202, 'MENU_BAR', 'Настройка отчета', 'MENU_BAR_REPORT_SETTINGS', 2, null, 4200)
) v(link, obj, name, code, orders, users, link_self);

insert into object_var_values (link_up, property, value)
select v.link_up, prop_id(v.prop), v.value
from (values
    (4001, 'MENU_PLUGIN', 'SmartBudget.GetServerDocumentsList()'), (4001, 'MENU_IMAGE', 'folder_update'), (4001, 'MENU_MASK', '1'),
    (4002, 'MENU_MASK', '2'),
    (4003, 'MENU_PLUGIN', 'SmartBudget.Info()'), (4003, 'MENU_IMAGE', 'user_a'), (4003, 'MENU_MASK', '2'),
    (4004, 'MENU_MASK', '2'),
    (4005, 'MENU_PLUGIN', 'SmartBudget.Settings()'), (4005, 'MENU_IMAGE', 'settings'), (4005, 'MENU_MASK', '64'),
    (4006, 'MENU_PLUGIN', 'SmartBudget.ExitComplecs()'), (4006, 'MENU_MASK', '128'),

    (4101, 'MENU_PLUGIN', 'SmartBudget.NewDocument()'), (4101, 'MENU_IMAGE', 'doc'), (4101, 'MENU_VISIBILITY1', '0'),
    (4102, 'MENU_PLUGIN', 'SmartBudget.EditDocument()'), (4102, 'MENU_IMAGE', 'edit'), (4102, 'MENU_VISIBILITY1', '0'),
    (4103, 'MENU_PLUGIN', 'SmartBudget.DeleteDocuments()'), (4103, 'MENU_IMAGE', 'doc_del'), (4103, 'MENU_VISIBILITY1', '0'),
    (4104, 'MENU_PLUGIN', 'SmartBudget.GetServerDocumentsList()'), (4104, 'MENU_IMAGE', 'doc_update.gif'), (4104, 'MENU_VISIBILITY1', '0'),
    (4105, 'MENU_PLUGIN', 'SmartBudget.PrintDocument()'), (4105, 'MENU_IMAGE', 'document'), (4105, 'MENU_VISIBILITY1', '0'),
    (4106, 'MENU_PLUGIN', 'SmartBudget.ShowDocumentSettings()'), (4106, 'MENU_IMAGE', 'settings'), (4106, 'MENU_VISIBILITY1', '0'),
    (4106, 'MENU_MASK', '64'),
    (4110, 'MENU_PLUGIN', 'SmartBudget.SaveDocument()'), (4110, 'MENU_IMAGE', 'save'), (4110, 'MENU_VISIBILITY1', '1'),
    (4111, 'MENU_PLUGIN', 'SmartBudget.ExecuteDocument()'), (4111, 'MENU_IMAGE', 'save'), (4111, 'MENU_VISIBILITY1', '1'),
    (4112, 'MENU_PLUGIN', 'SmartBudget.AddLine()'), (4112, 'MENU_IMAGE', 'down'), (4112, 'MENU_VISIBILITY1', '1'),
    (4113, 'MENU_PLUGIN', 'SmartBudget.DelLine()'), (4113, 'MENU_IMAGE', 'up'), (4113, 'MENU_VISIBILITY1', '1'),
    (4114, 'MENU_PLUGIN', 'SmartBudget.CloseDocument()'), (4114, 'MENU_VISIBILITY1', '1'), (4114, 'MENU_MASK', '128'),

    -- FormNewReport runs "SmartBudget.Settings" as the report's settings (ShowDocumentSettings)
    (4201, 'MENU_PLUGIN', 'SmartBudget.PrintReport'), (4201, 'MENU_IMAGE', 'document'),
    (4202, 'MENU_PLUGIN', 'SmartBudget.Settings'), (4202, 'MENU_IMAGE', 'settings')
) v(link_up, prop, value);

-- ---------------------------------------------------------------------------------------------
-- The navigator. The node "Администрирование" is for the group sb_admins only.
-- ---------------------------------------------------------------------------------------------
insert into gate (link, link_self, object, object_var, name, orders, users)
select v.link, v.link_self, obj_id(v.obj), v.object_var, v.name, v.orders, v.users
from (values
    (1, null::integer, null::varchar, null::integer, 'Документы', 1, null::integer),
    (2, 1, 'DOCUMENTS_7700022', null, 'Бюджетная роспись расходов', 1, null),
    (3, null, null, null, 'Справочники', 2, null),
    (4, 3, 'DICTIONARY_CORR', null, 'Организации', 1, null),
    (5, 3, 'DICTIONARY_PERSONAL_ACCOUNT', null, 'Лицевые счета', 2, null),
    (6, null, null, null, 'Отчеты', 3, null),
    (7, 6, 'SQUERY_ACCOUNTS', 3000, 'Лицевые счета организации', 1, null),
    (8, null, null, null, 'Настройки', 4, null),
    (9, 8, 'NASTR_DEFAULT_PERSONAL_ACCOUNT', null, 'Лицевой счет по умолчанию', 1, null),
    (10, 8, 'NASTR_RASH_DATE', null, 'Расчетная дата', 2, null),
    (11, null, null, null, 'Администрирование', 5, 16400),
    (12, 11, 'NASTR_SERVER_REPORT_MODE', null, 'Формат генерируемых отчетов', 1, null),
    (13, 11, 'NASTR_REPORT_EDIT_VARIANT', null, 'Редактирование общих вариантов отчетов', 2, null)
) v(link, link_self, obj, object_var, name, orders, users);

-- ---------------------------------------------------------------------------------------------
-- States of accounts (DOCUMENTS_ACCSTATE): of personal accounts (AccStateShow) and the execution
-- of budget obligations (AccStateBOEx, code DOCUMENTS_EXEC_BO), each with its grid columns
-- ---------------------------------------------------------------------------------------------
insert into object_var (link, object, name, code, orders, link_self)
select v.link, obj_id(v.obj), v.name, v.code, v.orders, v.link_self
from (values
    (3100, 'DOCUMENTS_ACCSTATE', 'Состояние лицевого счета', 'DOCUMENTS_LS_STATE', 0, null::integer),
    (3200, 'DOCUMENTS_ACCSTATE', 'Исполнение бюджетных обязательств', 'DOCUMENTS_EXEC_BO', 0, null)
) v(link, obj, name, code, orders, link_self);

insert into object_var (object, name, code, orders, link_self)
select obj_id('STATE_COLUMN'), c.name, c.code, c.orders, s.link
from (values ('dep', 'Ведомство', 1), ('div', 'Раздел', 2), ('tgt', 'Целевая статья', 3), ('exp', 'Вид расходов', 4),
             ('item', 'КОСГУ', 5), ('summa', 'Сумма', 6), ('kv_1', 'I квартал', 7), ('kv_2', 'II квартал', 8),
             ('kv_3', 'III квартал', 9), ('kv_4', 'IV квартал', 10)) c(code, name, orders)
cross join (values (3100), (3200)) s(link);

-- ---------------------------------------------------------------------------------------------
-- Two budget schedules (DOCUMENTS_7700022) on the first personal account
-- ---------------------------------------------------------------------------------------------
insert into doc_br (link, line, object, num, date, account2, baccount, dep, div, tgt, exp, item, add_bk, lcl,
                    summa, kv_1, kv_2, kv_3, kv_4)
select v.link, v.line, obj_id('DOCUMENTS_7700022'), v.num, v.date::timestamp, a.link, a.baccount,
       801, 113, 9900001, v.exp, v.item, 0, 0, v.summa, v.summa / 4, v.summa / 4, v.summa / 4, v.summa / 4
from (values
    (5001, 1, '1', '2026-01-15', 244, 226, 120000.00),
    (5001, 2, '1', '2026-01-15', 244, 310, 60000.00),
    (5002, 1, '2', '2026-03-10', 111, 211, 480000.00)
) v(link, line, num, date, exp, item, summa)
join s_account a on a.account = '03301000010';

-- ---------------------------------------------------------------------------------------------
-- Rights: the groups sb_admins (everything in dbo) and sb_users (reads everything, writes the
-- working tables: report settings and filters, documents, request sets, signatures)
-- ---------------------------------------------------------------------------------------------
grant usage on schema dbo to sb_admins, sb_users;
grant all on all tables in schema dbo to sb_admins;
grant all on all sequences in schema dbo to sb_admins;
grant select on all tables in schema dbo to sb_users;
grant insert, update, delete on object_var, object_var_values, object_var_records, object_var_tree,
      doc_br, rem1_app, rem1_sign, sys_link, sys_control_corr_acc to sb_users;
grant usage on sequence link_seq to sb_users;
