-- Electronic document exchange (EDE, EDEService): the exchange file format of payment orders
-- (form 0401002) that budget documents are received in and written out in, the settings of the
-- parsers, and the procedures that the service runs on the connection where the client's script
-- made the format's temporary tables. Loaded by load.sh after seed.sql.
--
-- The format (SIMPLEEOD_GETTABLES reads it; code PROTOCOLS_EOD_0401002, files *.PP*): a header line,
-- then one PP record per document and a PPST record per budget line of the document before it;
-- fields are separated by "|" and every record ends with "|":
--   FK|2007.07|Smart-Бюджет|1.0.0||
--   PP|NUM_PP|DATE_PP|VID_PL|SUM_PP|INN_PAY|KPP_PAY|KOD_BP_PAY|NAME_BP_PAY|NAME_PAY|NUM_LS_PAY|...|NAME_BUDG|
--   PPST|GLAVA|RAZDEL|STATIA|VID|E_KLASS|KKIVNF|KKIVF|KDOH|ADD_KLASS|KOD_FIN|NUM_BO|MON_FIN|SUM_STR|REZERV|
-- (42 fields in PP, 14 in PPST, as the columns of #PP and #PPST below name them). A PP record is
-- received as a document of the receiving type (a doc_head row, documents.sql): NUM_PP and DATE_PP
-- (DD.MM.YYYY) are its number and date, NUM_LS_PAY its personal account; each PPST record is a line
-- (doc_br): GLAVA, RAZDEL, STATIA, VID, E_KLASS are dep, div, tgt, exp, item, SUM_STR the sum.

set search_path = dbo, public;

-- ---------------------------------------------------------------------------------------------
-- Objects: the format and its records, their properties, the settings of the parsers
-- ---------------------------------------------------------------------------------------------
insert into s_objects (code, name, link_class, orders)
select v.code, v.name, (select c.link from s_objects c where c.code = v.class), v.orders
from (values
    ('SIMPLEEOD_FORMAT', 'Формат файла обмена', 'SYSTEM_CLASS', 10),
    ('SIMPLEEOD_MARKER', 'Запись файла обмена', 'SYSTEM_CLASS', 11),
    ('EOD_FILE_MASK', 'Маска имени файла', 'PROPERTY_CLASS', 80),
    ('EOD_CHAR_TRANSLATE', 'Замена запрещенных символов', 'PROPERTY_CLASS', 81),
    ('EOD_PREVMARKER', 'Запись верхнего уровня', 'PROPERTY_CLASS', 82),
    ('EOD_CREATE', 'Скрипт создания таблицы', 'PROPERTY_CLASS', 83),
    ('EOD_INSERT', 'Начало скрипта вставки', 'PROPERTY_CLASS', 84),
    ('EOD_ADDITIONAL', 'Дополнительный скрипт', 'PROPERTY_CLASS', 85),
    ('NASTR_EOD_NAZNPLAT_KBK', 'Разбирать назначение платежа', 'NASTR_CLASS', 40),
    ('NASTR_EOD_NAZNPLAT_TEMPLATE', 'Шаблоны разбора назначения платежа', 'NASTR_CLASS', 41)
) v(code, name, class, orders);

-- The format row (its code is the parsers' setting code, AbstractParser.NastrCode) and its records.
-- EOD_CHAR_TRANSLATE: pairs of characters, the first of a pair is replaced by the second.
insert into object_var (object, name, code, orders)
values (obj_id('SIMPLEEOD_FORMAT'), 'Платежные поручения (ф. 0401002)', 'PROTOCOLS_EOD_0401002', 1);

insert into object_var_values (link_up, property, value)
select f.link, prop_id(v.prop), v.value
from object_var f,
     (values ('EOD_FILE_MASK', '*.PP*'), ('EOD_CHAR_TRANSLATE', '«"»"–-—-')) v(prop, value)
where f.object = obj_id('SIMPLEEOD_FORMAT') and f.code = 'PROTOCOLS_EOD_0401002';

insert into object_var (object, name, code, orders, link_self)
select obj_id('SIMPLEEOD_MARKER'), v.name, v.code, v.orders, f.link
from object_var f,
     (values ('Платежное поручение', 'PP', 1), ('Строка платежного поручения', 'PPST', 2),
             ('Разбор назначения платежа', null, 3)) v(name, code, orders)
where f.object = obj_id('SIMPLEEOD_FORMAT') and f.code = 'PROTOCOLS_EOD_0401002';

-- The create scripts are joined by the parser as they stand: each ends with a line break.
insert into object_var_values (link_up, property, value)
select m.link, prop_id(v.prop), v.value
from object_var f
join object_var m on m.link_self = f.link
join (values
    ('PP', 'EOD_CREATE',
     E'create table #PP (link int, NUM_PP varchar(100), DATE_PP varchar(100), VID_PL varchar(10), SUM_PP decimal(17, 2), INN_PAY varchar(120), KPP_PAY varchar(90), KOD_BP_PAY varchar(50), NAME_BP_PAY varchar(612), NAME_PAY varchar(260), NUM_LS_PAY varchar(110), KOD_TOFK_PAY varchar(40), INN_OK_PAY varchar(120), NM_OK_PAY varchar(220), RS_PAY varchar(200), BIK_PAY varchar(90), BANK_PAY varchar(100), FILIAL_PAY varchar(100), KS_PAY varchar(100), INN_RCP varchar(120), KPP_RCP varchar(90), NAME_RCP varchar(260), INN_OK_RCP varchar(120), NM_OK_RCP varchar(220), RS_RCP varchar(100), LS_RCP varchar(110), BIK_RCP varchar(90), BANK_RCP varchar(100), FILIAL_RCP varchar(100), KS_RCP varchar(100), TIME_PAY varchar(100), ORDER_PAY varchar(10), PURPOSE varchar(800), PRINT_KPP varchar(10), PAYSTATUS varchar(20), KBKD varchar(100), PAYOKATO varchar(110), OSNPLAT varchar(20), NAL_PER varchar(100), N_DOK varchar(100), D_DOK varchar(100), TYPE_PL varchar(20), NAME_BUDG varchar(255))\r\n'),
    ('PP', 'EOD_INSERT',
     'insert #PP (link, NUM_PP, DATE_PP, VID_PL, SUM_PP, INN_PAY, KPP_PAY, KOD_BP_PAY, NAME_BP_PAY, NAME_PAY, NUM_LS_PAY, KOD_TOFK_PAY, INN_OK_PAY, NM_OK_PAY, RS_PAY, BIK_PAY, BANK_PAY, FILIAL_PAY, KS_PAY, INN_RCP, KPP_RCP, NAME_RCP, INN_OK_RCP, NM_OK_RCP, RS_RCP, LS_RCP, BIK_RCP, BANK_RCP, FILIAL_RCP, KS_RCP, TIME_PAY, ORDER_PAY, PURPOSE, PRINT_KPP, PAYSTATUS, KBKD, PAYOKATO, OSNPLAT, NAL_PER, N_DOK, D_DOK, TYPE_PL, NAME_BUDG)'),
    ('PPST', 'EOD_PREVMARKER', 'PP'),
    ('PPST', 'EOD_CREATE',
     E'create table #PPST (link int, link_up int, GLAVA varchar(30), RAZDEL varchar(40), STATIA varchar(70), VID varchar(30), KOD_FP varchar(30), E_KLASS varchar(30), KKIVNF varchar(50), KKIVF varchar(50), KDOH varchar(50), ADD_KLASS varchar(50), KOD_FIN varchar(10), NUM_BO varchar(50), MON_FIN varchar(20), SUM_STR decimal(17, 2), FOND_P varchar(100), REZERV varchar(100))\r\n'),
    ('PPST', 'EOD_INSERT',
     'insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, E_KLASS, KKIVNF, KKIVF, KDOH, ADD_KLASS, KOD_FIN, NUM_BO, MON_FIN, SUM_STR, REZERV)'),
    (null, 'EOD_CREATE',
     E'create table #aps_kbk (link int, DEPARTMENT varchar(50), DIVISION varchar(50), TARGET_ITEM varchar(50), EXPEND varchar(50), ITEM varchar(50), kod_fp varchar(50), SUMMA varchar(50), NBO varchar(50), MFIN varchar(50), ls_pay varchar(50), kod_bp_pay varchar(50), ls_02 varchar(50), kdoh varchar(50), no02 int)\r\n')
) v(code, prop, value) on m.code is not distinct from v.code
where f.object = obj_id('SIMPLEEOD_FORMAT') and f.code = 'PROTOCOLS_EOD_0401002';

-- Parsing of the payment purpose (StandardEdeParser, GetParseSettings): on, all templates.
select set_val(v.obj, v.prop, null, v.value)
from (values
    ('NASTR_EOD_NAZNPLAT_KBK', 'BIT_VALUE', '1'),
    ('NASTR_EOD_NAZNPLAT_TEMPLATE', 'CHAR_VALUE', '1023')
) v(obj, prop, value);

-- The tools of the exchange on the toolbar of the document type's list.
insert into object_var (object, name, code, orders, link_self)
select obj_id('MENU_BAR'), v.name, v.code, v.orders, 4100
from (values
    ('Электронный прием', 'MENU_BAR_EDE_LOAD', 7),
    ('Ввод со сканера', 'MENU_BAR_SCANNER_INPUT', 8),
    ('Выгрузить файлы обмена', 'MENU_BAR_EOD_FILES', 9)
) v(name, code, orders);

insert into object_var_values (link_up, property, value)
select t.link, prop_id(v.prop), v.value
from object_var t
join (values
    ('MENU_BAR_EDE_LOAD', 'MENU_PLUGIN', 'SmartBudget.EDELoadDocument()'),
    ('MENU_BAR_SCANNER_INPUT', 'MENU_PLUGIN', 'SmartBudget.ScannerInput()'),
    ('MENU_BAR_EOD_FILES', 'MENU_PLUGIN', 'SmartBudget.GetEodFileTxt()'),
    ('MENU_BAR_EDE_LOAD', 'MENU_IMAGE', 'eod'),
    ('MENU_BAR_SCANNER_INPUT', 'MENU_IMAGE', 'eod'),
    ('MENU_BAR_EOD_FILES', 'MENU_IMAGE', 'eod'),
    ('MENU_BAR_EDE_LOAD', 'MENU_VISIBILITY1', '0'),
    ('MENU_BAR_SCANNER_INPUT', 'MENU_VISIBILITY1', '0'),
    ('MENU_BAR_EOD_FILES', 'MENU_VISIBILITY1', '0')
) v(code, prop, value) on v.code = t.code
where t.link_self = 4100;

-- ---------------------------------------------------------------------------------------------
-- Reception. The client's script has made and filled the format's tables "#pp" and "#ppst",
-- "#eod_filename" (the file's name) and, for the save, "#smartedelinks" (the links of the chosen
-- PP records); the procedures read them in the caller's session.
-- ---------------------------------------------------------------------------------------------

-- A date of the file (DD.MM.YYYY), null when it is not one.
create function simpleeod_date(cdate varchar) returns date
language plpgsql immutable as $$
begin
    if trim(cdate) !~ '^\d{2}\.\d{2}\.\d{4}$' then
        return null;
    end if;
    return to_date(trim(cdate), 'DD.MM.YYYY');
exception when others then
    return null;
end
$$;

-- The factor of the file's amounts: the scanner's orders (FormScannerInput, files *.PPA) carry them in
-- kopecks, every other file in rubles.
create function simpleeod_scale() returns numeric
language plpgsql stable as $$
begin
    if to_regclass('"#eod_filename"') is not null
       and exists (select 1 from "#eod_filename" f where upper(f.filename) like '%.PPA') then
        return 0.01;
    end if;
    return 1;
end
$$;

-- Personal account of a document of the file (by its number), null when there is none.
create function simpleeod_account(caccount varchar) returns integer
language sql stable as $$
    select a.link from dbo.s_account a
    where a.account = trim($1) and a.object = dbo.obj_id('DICTIONARY_PERSONAL_ACCOUNT')
    order by a.link limit 1
$$;

-- Why the PP record nlink of the file cannot be received as a document of type nobject (null if
-- it can).
create function simpleeod_check(nlink integer, nobject integer) returns varchar
language plpgsql stable as $$
declare
    p record;
    ddate date;
    nacc integer;
    nline integer;
begin
    select * into p from "#pp" x where x.link = nlink;
    if not found then
        return 'Документ не найден в файле';
    end if;
    ddate := dbo.simpleeod_date(p.date_pp);
    if ddate is null then
        return 'Неверная дата документа: ' || coalesce(p.date_pp, '');
    end if;
    nacc := dbo.simpleeod_account(p.num_ls_pay);
    if nacc is null then
        return 'Не найден лицевой счет: ' || coalesce(p.num_ls_pay, '');
    end if;
    if not exists (select 1 from "#ppst" s where s.link_up = nlink) then
        return 'В документе нет строк';
    end if;
    select s.link into nline from "#ppst" s
    where s.link_up = nlink
      and (coalesce(trim(s.glava), '') !~ '^\d{0,9}$' or coalesce(trim(s.razdel), '') !~ '^\d{0,9}$'
           or coalesce(trim(s.statia), '') !~ '^\d{0,9}$' or coalesce(trim(s.vid), '') !~ '^\d{0,9}$'
           or coalesce(trim(s.e_klass), '') !~ '^\d{0,9}$' or s.sum_str is null)
    order by s.link limit 1;
    if nline is not null then
        return 'Неверные коды бюджетной классификации или сумма в строке ' || nline;
    end if;
    if exists (select 1 from dbo.doc_head d
               where d.object = nobject and d.num = p.num_pp and d.date = ddate and d.account2 = nacc) then
        return 'Документ с таким номером и датой уже есть';
    end if;
    return null;
end
$$;

-- SIMPLEEOD_GETDOCLIST @cObjCode: the documents of the file, for the preview before the reception
-- (link: the PP record; "Замечания": why it cannot be received).
create function simpleeod_getdoclist(cobjcode varchar)
returns table (link integer, "Номер" varchar, "Дата" date, "Лицевой счет" varchar, "Плательщик" varchar,
               "Сумма" numeric, "Строк" integer, "Замечания" varchar)
language plpgsql stable as $$
#variable_conflict use_column
declare
    nobject integer := dbo.obj_id(cobjcode);
begin
    if nobject is null then
        raise exception 'Не найден вид документов %', cobjcode;
    end if;
    if to_regclass('"#pp"') is null or to_regclass('"#ppst"') is null then
        raise exception 'Файл не содержит документов формата обмена (нет таблиц #PP, #PPST)';
    end if;
    return query
        select p.link, p.num_pp::varchar, dbo.simpleeod_date(p.date_pp), p.num_ls_pay::varchar, p.name_pay::varchar,
               (coalesce(p.sum_pp, (select sum(s.sum_str) from "#ppst" s where s.link_up = p.link)) * dbo.simpleeod_scale())::numeric,
               (select count(*) from "#ppst" s where s.link_up = p.link)::integer,
               dbo.simpleeod_check(p.link, nobject)
        from "#pp" p
        order by p.link;
end
$$;

-- SIMPLEEOD_SAVEDOCS @cObjCode: receives the chosen documents of the file ("#smartedelinks") as
-- documents of the type (a header per PP record, noted with the file's name, and a line per PPST
-- record, as web_save_document writes them) and returns the protocol: the reception (file, type,
-- time, user, how many were received and refused), then a row per chosen document with its result.
-- A document that cannot be received is left out alone.
create function simpleeod_savedocs(cobjcode varchar)
returns setof refcursor
language plpgsql as $$
declare
    nobject integer := dbo.obj_id(cobjcode);
    c0 refcursor;
    c1 refcursor;
    nlink integer;
    nnew integer;
    cerr varchar;
    p record;
    alinks integer[] := '{}';
    amsgs varchar[] := '{}';
    nsaved integer := 0;
    cfile varchar;
begin
    if nobject is null then
        raise exception 'Не найден вид документов %', cobjcode;
    end if;
    if to_regclass('"#pp"') is null or to_regclass('"#ppst"') is null then
        raise exception 'Файл не содержит документов формата обмена (нет таблиц #PP, #PPST)';
    end if;
    if to_regclass('"#smartedelinks"') is null then
        raise exception 'Не переданы документы для приема (нет таблицы #smartedelinks)';
    end if;
    if to_regclass('"#eod_filename"') is not null then
        select max(f.filename) into cfile from "#eod_filename" f;
    end if;
    for nlink in select distinct l.link from "#smartedelinks" l where l.link is not null order by l.link loop
        cerr := dbo.simpleeod_check(nlink, nobject);
        if cerr is null then
            begin
                select * into p from "#pp" x where x.link = nlink;
                insert into dbo.doc_head (object, num, date, account2, corr2, note, users)
                select nobject, p.num_pp, dbo.simpleeod_date(p.date_pp), a.link, a.corr,
                       'Электронный прием: ' || coalesce(cfile, ''), dbo.user_id()
                from dbo.s_account a where a.link = dbo.simpleeod_account(p.num_ls_pay)
                returning doc_head.link into nnew;
                insert into dbo.doc_br (link, line, object, num, date, account2, baccount, corr2, dep, div, tgt, exp,
                                        item, add_bk, lcl, summa, kv_1, kv_2, kv_3, kv_4)
                select h.link, row_number() over (order by s.link), h.object, h.num, h.date, h.account2,
                       (select b.baccount from dbo.acc_bacc b where b.account = h.account2 limit 1), h.corr2,
                       nullif(trim(s.glava), '')::integer, nullif(trim(s.razdel), '')::integer,
                       nullif(trim(s.statia), '')::integer, nullif(trim(s.vid), '')::integer,
                       nullif(trim(s.e_klass), '')::integer, 0, 0, s.sum_str * dbo.simpleeod_scale(), 0, 0, 0, 0
                from "#ppst" s, dbo.doc_head h
                where s.link_up = nlink and h.link = nnew;
                nsaved := nsaved + 1;
                cerr := 'Принят, документ ' || nnew;
            exception when others then
                cerr := 'Не принят: ' || sqlerrm;
            end;
        else
            cerr := 'Не принят: ' || cerr;
        end if;
        alinks := alinks || nlink;
        amsgs := amsgs || cerr;
    end loop;
    open c0 for
        select cfile as "Файл",
               dbo.obj_name(nobject) as "Вид документов",
               to_char(localtimestamp, 'DD.MM.YYYY HH24:MI')::varchar as "Дата приема",
               (select u.name from dbo.s_users u where u.uid = dbo.user_id())::varchar as "Пользователь",
               nsaved as "Принято",
               cardinality(alinks) - nsaved as "Не принято";
    return next c0;
    open c1 for
        select r.link as "№ в файле", x.num_pp::varchar as "Номер", x.date_pp::varchar as "Дата",
               x.num_ls_pay::varchar as "Лицевой счет", x.sum_pp * dbo.simpleeod_scale() as "Сумма", r.msg as "Результат"
        from unnest(alinks, amsgs) with ordinality r(link, msg, n)
        left join "#pp" x on x.link = r.link
        order by r.n;
    return next c1;
end
$$;

-- ---------------------------------------------------------------------------------------------
-- Writing out. SIMPLEEOD_GETFILES @cObjCode, @cLinks: the exchange file of each document listed
-- (comma-separated links) of the type: FILENAME (<type code>_<link>.PP) and its text in the format
-- above, lines ended by CR LF.
-- ---------------------------------------------------------------------------------------------
create function simpleeod_getfiles(cobjcode varchar, clinks varchar)
returns table ("FILENAME" varchar, text text)
language sql stable as $$
    select (o.code || '_' || d.link || '.PP')::varchar,
           'FK|2007.07|Smart-Бюджет|' || coalesce(dbo.get_val('PROJECT', 'RELEASE_NUMBER', null), '') || E'||\r\n'
           || 'PP|' || array_to_string(array[
                  d.num, to_char(d.date, 'DD.MM.YYYY'), null, to_char(d.summa, 'FM999999999990.00'),
                  c.inn, c.kpp, c.code_ubp, null, c.name, a.account, c.code_orfk, null, null, b.account,
                  null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                  null, o.name, '0', null, null, null, null, null, null, null, null, null]::varchar[], '|', '')
           || E'|\r\n'
           || (select string_agg('PPST|' || array_to_string(array[
                      lpad(l.dep::varchar, 3, '0'), lpad(l.div::varchar, 4, '0'), lpad(l.tgt::varchar, 7, '0'),
                      lpad(l.exp::varchar, 3, '0'), lpad(l.item::varchar, 3, '0'), null, null, null, null, null,
                      null, null, to_char(l.summa, 'FM999999999990.00'), null]::varchar[], '|', '') || E'|\r\n',
                      '' order by l.line)
               from dbo.doc_br l where l.link = d.link)
    from (select h.link, h.object, h.num, h.date, h.account2,
                 coalesce((select sum(x.summa) from dbo.doc_br x where x.link = h.link), 0) as summa
          from dbo.doc_head h
          where h.link = any(dbo.link_list($2)) and h.object = dbo.obj_id($1)) d
    join dbo.s_objects o on o.link = d.object
    left join dbo.s_account a on a.link = d.account2
    left join dbo.s_account b on b.link = a.baccount
    left join dbo.s_corr c on c.link = a.corr
    order by d.link
$$;
