-- The document list and card in the client (FormDocList, FormDocument): the list's and the card's
-- tools of the seeded budget schedule (DOCUMENTS_7700022) for the commands the client has (marks,
-- copies, drafts, the service mode, the register, the primary documents, sending to the server, the
-- budget classification of a line), the service mode those tools run, the drafts (projects) of the
-- budget schedule (DOCUMENTS_T7700022) and of payment orders (DOCUMENTS_T0401002) that the copies
-- make, and the list columns of the dictionaries that the navigator and the dictionary picker show.
-- Loaded by load.sh after the document types, settings, signatures and reports.

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- The drafts: types whose code is DOCUMENTS_T + the code of the document they are drafts of
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = 'DOCUMENTS_CLASS'), v.orders
from (values
    ('DOCUMENTS_T7700022', 'Бюджетная роспись расходов (проект)', 20),
    ('DOCUMENTS_T0401002', 'Платежное поручение (проект)', 21)
) v(code, name, orders)
on conflict (code) do nothing;

insert into object_var (object, name, code, orders)
select o.link, o.name, o.code, 0 from s_objects o
where o.code in ('DOCUMENTS_T7700022', 'DOCUMENTS_T0401002', 'DICTIONARY_PERSONAL_ACCOUNT', 'DICTIONARY_CORR')
  and not exists (select 1 from object_var v where v.object = o.link and v.link_self is null and v.users is null);

select set_val(v.obj, v.prop, null, v.value)
from (values
    ('DOCUMENTS_T7700022', 'CLOSE_CODE', 'link'),
    ('DOCUMENTS_T7700022', 'SELECT_RECORDS_METHOD_SQL', 'exec dbo.web_get_doc_list @cObjCode = ''DOCUMENTS_T7700022'''),
    ('DOCUMENTS_T7700022', 'REMOVE_OBJECT_METHOD_SQL', 'exec dbo.web_delete_documents @cTable = ''#DELETE_LINKS'''),
    ('DOCUMENTS_T0401002', 'CLOSE_CODE', 'link'),
    ('DOCUMENTS_T0401002', 'SELECT_RECORDS_METHOD_SQL', 'exec dbo.web_get_doc_list @cObjCode = ''DOCUMENTS_T0401002'''),
    ('DOCUMENTS_T0401002', 'REMOVE_OBJECT_METHOD_SQL', 'exec dbo.web_delete_documents @cTable = ''#DELETE_LINKS'''),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'CLOSE_CODE', 'link'),
    ('DICTIONARY_CORR', 'CLOSE_CODE', 'link')
) v(obj, prop, value);

-- the draft of the budget schedule has its tables, card and list
insert into doc_tables (object, alias, table_name, levels, key_field)
select obj_id(d.code), t.alias, t.table_name, t.levels, t.key_field
from doc_tables t cross join (values ('DOCUMENTS_T7700022'), ('DOCUMENTS_T0401002')) d(code)
where t.object = obj_id('DOCUMENTS_7700022');

insert into doc_fields (object, code, class_name, asp_type, alias, field_data, field_key, title, attributes, dictionary,
                        control_dict_method, control_source_edit, readonly, required, parent, orders)
select obj_id('DOCUMENTS_T7700022'), replace(f.code, '7700022', 'T7700022'), f.class_name, f.asp_type, f.alias, f.field_data,
       f.field_key, f.title, f.attributes, f.dictionary, f.control_dict_method, f.control_source_edit, f.readonly, f.required,
       replace(f.parent, '7700022', 'T7700022'), f.orders
from doc_fields f where f.object = obj_id('DOCUMENTS_7700022');

-- the draft of the payment order: its card and list are those of the obligations it is made from (bo.sql)

-- the navigator: the drafts under "Документы"
insert into gate (link_self, object, name, orders)
select 1, obj_id(v.code), v.name, v.orders
from (values
    ('DOCUMENTS_T7700022', 'Бюджетная роспись расходов (проекты)', 10),
    ('DOCUMENTS_T0401002', 'Платежные поручения (проекты)', 11)
) v(code, name, orders);

-- ---------------------------------------------------------------------------------------------
-- The list columns of the dictionaries (navigator lists, dictionary picker)
-- ---------------------------------------------------------------------------------------------
insert into doc_fields (object, code, class_name, asp_type, alias, field_data, title, orders)
select obj_id(v.obj), v.code, 'LIST_CLASS', 'textbox', null, v.field, v.title, v.orders
from (values
    ('DICTIONARY_PERSONAL_ACCOUNT', 'LIST_PA_CACCOUNT', 'caccount', 'Лицевой счет', 1),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'LIST_PA_NAME', 'name', 'Наименование', 2),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'LIST_PA_CBACCOUNT', 'cbaccount', 'Балансовый счет', 3),
    ('DICTIONARY_PERSONAL_ACCOUNT', 'LIST_PA_CORR_NAME', 'corr_name', 'Организация', 4),
    ('DICTIONARY_CORR', 'LIST_CORR_CODE', 'code', 'Код', 1),
    ('DICTIONARY_CORR', 'LIST_CORR_NAME', 'name', 'Наименование', 2),
    ('DICTIONARY_CORR', 'LIST_CORR_INN', 'inn', 'ИНН', 3),
    ('DICTIONARY_CORR', 'LIST_CORR_KPP', 'kpp', 'КПП', 4)
) v(obj, code, field, title, orders);

-- ---------------------------------------------------------------------------------------------
-- The service mode of the budget schedule: the sum of each line spread over the quarters
-- (EXECUTE_SERVICE_MODES finds it by the tool's code below the type's holder)
-- ---------------------------------------------------------------------------------------------
insert into object_var (object, name, code, orders, link_self)
values (obj_id('SERVICE_MODE'), 'Разнести суммы строк по кварталам', 'MENU_BAR_SERVICE_QUARTERS', 1, obj_var_id('DOCUMENTS_7700022'));

insert into object_var_values (link_up, property, value)
select v.link, prop_id('SERVICE_MODE_SQL'),
       'update dbo.doc_br set kv_1 = round(summa / 4, 2), kv_2 = round(summa / 4, 2), kv_3 = round(summa / 4, 2), '
       || 'kv_4 = summa - 3 * round(summa / 4, 2) where link = $1'
from object_var v where v.object = obj_id('SERVICE_MODE') and v.code = 'MENU_BAR_SERVICE_QUARTERS';

-- ---------------------------------------------------------------------------------------------
-- The tools of the budget schedule (menu 4100): popups of the list with their tools, a button of
-- the list and one of the card
-- ---------------------------------------------------------------------------------------------
insert into object_var (object, name, code, orders, link_self)
select obj_id(v.kind), v.name, v.code, v.orders, 4100
from (values
    ('MENU_POP', 'Отметить', 'MENU_POP_CHECKS', 6),
    ('MENU_POP', 'Копировать', 'MENU_POP_COPY', 6),
    ('MENU_POP', 'Первичные документы', 'MENU_POP_PRIMARY', 6),
    ('MENU_POP', 'Список', 'MENU_POP_LIST', 6),
    ('MENU_BAR', 'На сервер', 'MENU_BAR_TRANSFER', 6),
    ('MENU_BAR', 'Классификация строки', 'MENU_BAR_SHOW_BK', 16)
) v(kind, name, code, orders);

insert into object_var (object, name, code, orders, link_self)
select obj_id(v.kind), v.name, v.code, v.orders, p.link
from (values
    ('MENU_POP_CHECKS', 'MENU_BAR', 'Все', 'MENU_BAR_CHECK_ALL', 1),
    ('MENU_POP_CHECKS', 'MENU_BAR', 'Снять все', 'MENU_BAR_UNCHECK_ALL', 2),
    ('MENU_POP_CHECKS', 'MENU_BAR', 'Инвертировать', 'MENU_BAR_CHECK_INVERSE', 3),
    ('MENU_POP_CHECKS', 'MENU_SER', '-', 'MENU_SER_CHECKS', 4),
    ('MENU_POP_CHECKS', 'MENU_BAR', 'С начала до текущего', 'MENU_BAR_CHECK_TO_CURRENT', 5),
    ('MENU_POP_CHECKS', 'MENU_BAR', 'От текущего до конца', 'MENU_BAR_CHECK_FROM_CURRENT', 6),
    ('MENU_POP_CHECKS', 'MENU_BAR', 'Между отмеченным и текущим', 'MENU_BAR_CHECK_BETWEEN', 7),
    ('MENU_POP_COPY', 'MENU_BAR', 'Копия документа', 'MENU_BAR_COPY', 1),
    ('MENU_POP_COPY', 'MENU_BAR', 'Копия в связи', 'MENU_BAR_COPY_LINKED', 2),
    ('MENU_POP_COPY', 'MENU_SER', '-', 'MENU_SER_COPY', 3),
    ('MENU_POP_COPY', 'MENU_BAR', 'В проекты', 'MENU_BAR_COPY_DRAFT', 4),
    ('MENU_POP_COPY', 'MENU_BAR', 'В проект в связи', 'MENU_BAR_COPY_DRAFT_LINKED', 5),
    ('MENU_POP_PRIMARY', 'MENU_BAR', 'Просмотр', 'MENU_BAR_PRIMARY_VIEW', 1),
    ('MENU_POP_PRIMARY', 'MENU_BAR', 'Перенос файлов', 'MENU_BAR_PRIMARY_MOVE', 3),
    ('MENU_POP_LIST', 'MENU_BAR', 'Реестр документов', 'MENU_BAR_REESTR', 1),
    ('MENU_POP_LIST', 'MENU_BAR', 'Выгрузить в Excel', 'MENU_BAR_EXCEL', 2),
    ('MENU_POP_LIST', 'MENU_BAR', 'Сохранить настройки колонок', 'MENU_BAR_SAVE_GRID', 3),
    ('MENU_POP_LIST', 'MENU_SER', '-', 'MENU_SER_LIST', 4),
    ('MENU_POP_LIST', 'MENU_BAR', 'Разнести суммы по кварталам', 'MENU_BAR_SERVICE_QUARTERS', 5),
    ('MENU_POP_LIST', 'MENU_BAR', 'Причины брака', 'MENU_BAR_BREAK_REASON', 6),
    ('MENU_POP_LIST', 'MENU_BAR', 'Удалить локальные', 'MENU_BAR_DELETE_LOCAL', 7)
) v(popup, kind, name, code, orders)
join object_var p on p.code = v.popup and p.link_self = 4100;

insert into object_var_values (link_up, property, value)
select t.link, prop_id(v.prop), v.value
from (values
    ('MENU_POP_CHECKS', 'MENU_VISIBILITY1', '0'), ('MENU_POP_CHECKS', 'MENU_IMAGE', 'galka'),
    ('MENU_POP_COPY', 'MENU_VISIBILITY1', '0'), ('MENU_POP_COPY', 'MENU_IMAGE', 'doc'),
    ('MENU_POP_PRIMARY', 'MENU_VISIBILITY1', '0'), ('MENU_POP_PRIMARY', 'MENU_IMAGE', 'document_field'),
    ('MENU_POP_LIST', 'MENU_VISIBILITY1', '0'), ('MENU_POP_LIST', 'MENU_IMAGE', 'script'),
    ('MENU_BAR_TRANSFER', 'MENU_PLUGIN', 'SmartBudget.TransferToServer()'), ('MENU_BAR_TRANSFER', 'MENU_IMAGE', 'doc_unload'),
    ('MENU_BAR_TRANSFER', 'MENU_VISIBILITY1', '0'),
    ('MENU_BAR_SHOW_BK', 'MENU_PLUGIN', 'SmartBudget.ShowBK(''7'', ''1'')'), ('MENU_BAR_SHOW_BK', 'MENU_IMAGE', 'function'),
    ('MENU_BAR_SHOW_BK', 'MENU_VISIBILITY1', '1'),
    ('MENU_BAR_CHECK_ALL', 'MENU_PLUGIN', 'SmartBudget.GridSelectAll()'),
    ('MENU_BAR_UNCHECK_ALL', 'MENU_PLUGIN', 'SmartBudget.GridUnSelectAll()'),
    ('MENU_BAR_CHECK_INVERSE', 'MENU_PLUGIN', 'SmartBudget.GridSelectInverse()'),
    ('MENU_BAR_CHECK_TO_CURRENT', 'MENU_PLUGIN', 'SmartBudget.GridCheckFromStartTillCurrent()'),
    ('MENU_BAR_CHECK_FROM_CURRENT', 'MENU_PLUGIN', 'SmartBudget.GridCheckFromCurrenttTillEnd()'),
    ('MENU_BAR_CHECK_BETWEEN', 'MENU_PLUGIN', 'SmartBudget.GridCheckBeetwenSelected()'),
    ('MENU_BAR_COPY', 'MENU_PLUGIN', 'SmartBudget.CopyDocuments()'),
    ('MENU_BAR_COPY_LINKED', 'MENU_PLUGIN', 'SmartBudget.CopyDocumentLinked()'),
    ('MENU_BAR_COPY_DRAFT', 'MENU_PLUGIN', 'SmartBudget.CopyToDraft()'),
    ('MENU_BAR_COPY_DRAFT_LINKED', 'MENU_PLUGIN', 'SmartBudget.CopyDocumentLinkedToDraft()'),
    ('MENU_BAR_PRIMARY_VIEW', 'MENU_PLUGIN', 'SmartBudget.ViewPrimaryDocument()'),
    ('MENU_BAR_PRIMARY_MOVE', 'MENU_PLUGIN', 'SmartBudget.MoveDS(''MOVE'')'),
    ('MENU_BAR_REESTR', 'MENU_PLUGIN', 'SmartBudget.PrintReestr()'),
    ('MENU_BAR_EXCEL', 'MENU_PLUGIN', 'SmartBudget.ExportListToExcell()'),
    ('MENU_BAR_SAVE_GRID', 'MENU_PLUGIN', 'SmartBudget.SaveGridSettings()'),
    ('MENU_BAR_SERVICE_QUARTERS', 'MENU_PLUGIN', 'SmartBudget.ServiceModule(''Разнести суммы строк отмеченных документов по кварталам?'')'),
    ('MENU_BAR_BREAK_REASON', 'MENU_PLUGIN', 'SmartBudget.ViewBreakReason()'),
    ('MENU_BAR_DELETE_LOCAL', 'MENU_PLUGIN', 'SmartBudget.DeleteLocalDocuments()')
) v(code, prop, value)
join object_var t on t.code = v.code
    and (t.link_self = 4100 or t.link_self in (select p.link from object_var p where p.link_self = 4100));

-- the tools of the list of a document's primary documents (menu DOCUMENTS_PRIMARY of crypto.sql):
-- its files added (of the list's document), opened, deleted, refreshed and sent to the server
insert into object_var (object, name, code, orders, link_self)
select obj_id('MENU_BAR'), v.name, v.code, v.orders, m.link
from (values
    ('Добавить файлы', 'MENU_BAR_PRIMARY_ADD', 1),
    ('Просмотр', 'MENU_BAR_PRIMARY_VIEW', 2),
    ('Удалить', 'MENU_BAR_DELETE', 3),
    ('Обновить', 'MENU_BAR_REFRESH', 4),
    ('На сервер', 'MENU_BAR_TRANSFER', 5)
) v(name, code, orders)
cross join object_var m
where m.object = obj_id('MAIN_MENU') and m.code = 'DOCUMENTS_PRIMARY';

insert into object_var_values (link_up, property, value)
select t.link, prop_id(v.prop), v.value
from (values
    ('MENU_BAR_PRIMARY_ADD', 'SmartBudget.AddMultiPrimary()', 'doc'),
    ('MENU_BAR_PRIMARY_VIEW', 'SmartBudget.ViewPrimaryDocument()', 'document'),
    ('MENU_BAR_DELETE', 'SmartBudget.DeleteDocuments()', 'doc_del'),
    ('MENU_BAR_REFRESH', 'SmartBudget.GetServerDocumentsList()', 'doc_update.gif'),
    ('MENU_BAR_TRANSFER', 'SmartBudget.TransferToServer()', 'doc_unload')
) d(code, plugin, image)
cross join lateral (values ('MENU_PLUGIN', d.plugin), ('MENU_IMAGE', d.image), ('MENU_VISIBILITY1', '0')) v(prop, value)
join object_var t on t.code = d.code
join object_var m on m.link = t.link_self and m.object = obj_id('MAIN_MENU') and m.code = 'DOCUMENTS_PRIMARY';

-- the drafts' menus: the list's and the card's buttons of the budget schedule
insert into object_var (object, name, code, orders)
select obj_id('MAIN_MENU'), o.name, o.code, 0 from s_objects o where o.code in ('DOCUMENTS_T7700022', 'DOCUMENTS_T0401002');

insert into object_var (object, name, code, orders, link_self)
select t.object, t.name, t.code, t.orders, m.link
from object_var t
cross join object_var m
where t.link_self = 4100 and t.object = obj_id('MENU_BAR')
  and t.code in ('MENU_BAR_NEW', 'MENU_BAR_EDIT', 'MENU_BAR_DELETE', 'MENU_BAR_REFRESH', 'MENU_BAR_TRANSFER', 'MENU_BAR_SAVE',
                 'MENU_BAR_SAVE_CLOSE', 'MENU_BAR_ADD_LINE', 'MENU_BAR_DEL_LINE', 'MENU_BAR_CLOSE')
  and m.object = obj_id('MAIN_MENU') and m.code in ('DOCUMENTS_T7700022', 'DOCUMENTS_T0401002');

insert into object_var_values (link_up, property, value)
select c.link, v.property, v.value
from object_var c
join object_var m on m.link = c.link_self and m.object = obj_id('MAIN_MENU') and m.code in ('DOCUMENTS_T7700022', 'DOCUMENTS_T0401002')
join object_var t on t.code = c.code and t.link_self = 4100
join object_var_values v on v.link_up = t.link and v.users is null;
