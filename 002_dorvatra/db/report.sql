/* The project report: what ReportBuilder and Reports_Form read beyond dorvatra.sql.
   report_groups, report_pages, rmm_rpg_rp, rmm_rpg_testtypes, the v_report* views, v_reportpages,
   v_rpgtesttypes, v_basechars*, v_baseparams(_dt), lithologic_column and the report settings are in
   dorvatra.sql. */

/* The page margins are read in centimetres: ReportBuilder takes 35 px per cm off the page width
   (1106 px for A4 across) and sets the FastReport page margins to ten times the value, in mm. */
update settings set val = 2, unt_mnemo = 'UNT_CM' where mnemo = 'SET_LEFTMARGIN';
update settings set val = 1, unt_mnemo = 'UNT_CM' where mnemo = 'SET_RIGHTMARGIN';
update settings set val = 1, unt_mnemo = 'UNT_CM' where mnemo = 'SET_TOPMARGIN';
update settings set val = 1, unt_mnemo = 'UNT_CM' where mnemo = 'SET_BOTMARGIN';

/* The company logo of the report headers: a blank 200 x 80 PNG placeholder until the user loads
   one in the settings (ReportBuilder scales the header logo by its size). */
update settings set val_blob = x'89504E470D0A1A0A0000000D49484452000000C8000000500802000000D30FADE7000000A44944415478DAEDD2310D00000CC3B0F227DD1EC3B0CF8610258507910063612C8C05C6C258180B8C85B13016180B63612C3016C6C258602C8C85B1C058180B6381B13016C60263612C8C05C6C258180B8C85B13016180B63612C3016C6C258602C8C85B1C058180B6381B13016C60263612C8C05C6C258180B8C85B13016180B63612C3016C6C258602C8C85B1C058180B6381B13016C60263612C8C05C6C258180BCE0033B7CF6790C64AC40000000049454E44AE426082'
  where mnemo = 'SET_CD_LOGO' and val_blob is null;

/* The pages of the optional calculations (FEM 13, shallow foundation 14, piles 15) start unticked:
   ReportBuilder reads the stored FEM and shallow-foundation results without a check (and shows a
   message for piles not calculated), so the user ticks them once the calculation is kept for the
   report. */
update rmm_rpg_rp set checked = '0' where link_report_pages in (13, 14, 15);

commit;

/* The lithology column of a test (Chart.LoadChartLayers): each layer's bottom depth with its soil
   type (translated) and colour; v_lithology2010 by the 2010 soil types. */
create or alter view v_lithology (id, link_tests, link_languages, depth, soiltype, color, link_soiltypes) as
  select l.id, l.link_tests, lg.id, l.depth, coalesce(d.shortname, st.mnemo), st.color, l.link_soiltypes
  from layers l cross join languages lg
  left join soiltypes st on st.id = l.link_soiltypes
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id;

create or alter view v_lithology2010 (id, link_tests, link_languages, depth, soiltype, color, link_soiltypes) as
  select l.id, l.link_tests, lg.id, l.depth, coalesce(d.shortname, st.mnemo), st.color, l.link_soiltypes2010
  from layers l cross join languages lg
  left join soiltypes st on st.id = l.link_soiltypes2010
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id;

commit;

/* The columns of the report's table of test parameters per equipment type (ReportBuilder.GetFields:
   PARAMTYPES.NM of the rows with a REP_ORD, in that order; each name is a column of v_baseparams).
   CPT 1, CPTU 3, SCPTU 7, SPT 5, DP 6, TCPT 12. Rows are matched on the pair, so the rows of the
   import (same table, REP_ORD null) keep theirs. */
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 1, 1) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 2, 2) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 9, 3) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 8, 4) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 16, 5) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 17, 6) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 7, 7) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (1, 11, 8) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 1, 1) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 2, 2) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 4, 3) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 5, 4) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 9, 5) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 10, 6) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 7, 7) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (3, 11, 8) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 1, 1) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 2, 2) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 4, 3) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 5, 4) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 9, 5) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 10, 6) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 11, 7) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (7, 19, 8) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (5, 21, 1) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (5, 22, 2) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (5, 27, 3) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (5, 28, 4) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (5, 29, 5) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (5, 30, 6) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (6, 21, 1) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (6, 33, 2) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (6, 31, 3) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (6, 32, 4) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (12, 1, 1) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (12, 2, 2) matching (link_eqtypes, link_paramtypes);
update or insert into rmm_eqtypes_paramtypes (link_eqtypes, link_paramtypes, rep_ord) values (12, 20, 3) matching (link_eqtypes, link_paramtypes);

commit;

/* Report texts (ru-RU): headers RH_*, page titles, table headers RTH_<column>, texts RPT_* and the
   labels only the report uses. */
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_PRJ', 1, 'Проект:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_CUST', 1, 'Заказчик:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_PRJNUM', 1, 'Номер договора:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_DATE', 1, 'Дата:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_TPNUM', 1, 'Точка испытания:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_TPLAT', 1, 'Широта:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_TPLONG', 1, 'Долгота:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_TPGW', 1, 'Уровень грунтовых вод:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_TPREL', 1, 'Абсолютная отметка:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_TPMAG', 1, 'Макс. сейсмическое ускорение:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_TPDEPTH', 1, 'Глубина испытания:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_STANDARD', 1, 'Стандарт:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_PILETYPE', 1, 'Тип сваи:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_PILESECT', 1, 'Сечение сваи:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_PILELENG', 1, 'Длина сваи:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_PILEHEIG', 1, 'Высота сечения:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RH_PILEWID', 1, 'Ширина сечения:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPF_TESTPARAMS1', 1, 'Результаты испытания') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPF_TESTPARAMS2', 1, 'по глубине') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPF_SOILTYPE2', 1, 'Классификация грунтов по результатам зондирования') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPF_GEOSECTION', 1, 'Геологический разрез') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPH_SPT', 1, 'SPT:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPH_GOST', 1, 'ДЗ:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPH_SIZESKNM3', 1, 'Коэффициент постели, кН/м³') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_CORREQ', 1, 'Корреляционные зависимости') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TESTPLACES', 1, 'Перечень точек испытаний') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_DEPTH', 1, 'Глубина, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_QC', 1, 'qc, МПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_FS', 1, 'fs, кПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_RF', 1, 'Rf, %') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_FR', 1, 'Fr, %') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_SIGMAV', 1, 'σv, кПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_SIGMAV2', 1, 'σ''v, кПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_U0', 1, 'u0, кПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_U2', 1, 'u2, кПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_QT', 1, 'qt, МПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_QTN', 1, 'Qtn') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_BQ', 1, 'Bq') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_IC', 1, 'Ic') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_VS', 1, 'Vs, м/с') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TEMP', 1, 't, °C') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_N', 1, 'N') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_N60', 1, 'N60') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_CE', 1, 'Ce') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_CB', 1, 'Cb') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_CS', 1, 'Cs') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_CR', 1, 'Cr') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_PD', 1, 'Pd, МПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_K1', 1, 'K1') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_K2', 1, 'K2') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_PARAM', 1, 'Параметры оборудования') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_CHARNM', 1, 'Характеристика') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_METHOD', 1, 'Метод') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TPNM', 1, 'Точка') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TPCOORDS', 1, 'Координаты') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TPHEIGHT', 1, 'Отметка, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TESTDEPTH', 1, 'Глубина, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TESTDATE', 1, 'Дата') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_EQTP', 1, 'Оборудование') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_HC', 1, 'Hc, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_TPS', 1, 'Осадка, см') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_K', 1, 'Коэффициент постели') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_NSH', 1, 'Схема') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_L', 1, 'Крен продольный') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_T', 1, 'Крен поперечный') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_S', 1, 'Средняя осадка, см') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_SP', 1, 'Предельная осадка, см') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_SPS', 1, 'Предельный крен') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_X', 1, 'X, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_Y', 1, 'Y, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_STRESS_UNDER_STAMP', 1, 'Давление, МПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_STAMP_SETTL', 1, 'Осадка, мм') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_THIСKNESS', 1, 'Мощность, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_SOILTYPE', 1, 'Грунт') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_STAMP_P', 1, 'Удельный вес, кН/м³') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_STAMP_V', 1, 'Коэффициент Пуассона') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_Z', 1, 'Отметка, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_H', 1, 'Мощность, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_GEO', 1, 'Индекс') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_LITHOLOGY', 1, 'Литология') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_DESCRIPTION', 1, 'Описание') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_GAMMA', 1, 'ρ, г/см³') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_W', 1, 'W, д.е.') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_E', 1, 'E, МПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_PHI', 1, 'φ, °') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_C', 1, 'c, кПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_IL', 1, 'IL') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RTH_IDC', 1, 'ID') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_QT', 1, 'qt, МПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_QTTITLE', 1, 'Скорректированное сопротивление конуса') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_CPT_FR', 1, 'Нормализованное отношение трения') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_N60', 1, 'Число ударов N60') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTN1990', 1, 'Ic (Robertson, 1990)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBT2010', 1, 'Ic (Robertson, 2010)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_DSBTN1990', 1, 'Тип грунта (1990)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_DSBTN2010', 1, 'Тип грунта (2010)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTDT', 1, 'Тип грунта') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTLEGEND', 1, 'Типы грунтов по классификации SBT') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTNDIAGRAMHEAD', 1, 'Диаграмма SBTn (Robertson, 1990)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTNDIAGRAMX', 1, 'Fr, %') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTNDIAGRAMY', 1, 'Qt') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTDIAGRAMHEAD', 1, 'Диаграмма SBT (Robertson, 2010)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTDIAGRAMX', 1, 'Rf, %') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_SBTDIAGRAMY', 1, 'qt/pa') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND1', 1, 'Статическое зондирование') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND2', 1, 'Динамическое зондирование') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND3', 1, 'Статическое зондирование (в отчёте)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND4', 1, 'Динамическое зондирование (в отчёте)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND1', 2, 'Cone penetration test') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND2', 2, 'Dynamic probing') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND3', 2, 'Cone penetration test (in the report)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPLEGEND4', 2, 'Dynamic probing (in the report)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDNM', 1, 'Объект') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDLENGTH', 1, 'Длина, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDWIDTH', 1, 'Ширина, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDHEIGHT', 1, 'Высота, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDEMB', 1, 'Глубина заложения, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDAVGLOAD', 1, 'Средняя нагрузка, МПа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDBTYPE', 1, 'Тип сооружения') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_BLDFTYPE', 1, 'Тип фундамента') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_LFMAGNUITUDE', 1, 'Магнитуда землетрясения') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_LFAMAX', 1, 'Максимальное ускорение, м/с²') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_MAIN_TITLE', 1, 'Отчёт по результатам испытаний грунтов') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_MAIN_PERF', 1, 'Исполнитель:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_MAIN_OBJ', 1, 'Объект:') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPHEAD', 1, 'Точки испытаний') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPNM', 1, 'Точка') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPCOORDS', 1, 'Координаты') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPHEIGHT', 1, 'Отметка, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPDEPTH', 1, 'Глубина, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_TPDATE', 1, 'Дата') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_EQHEAD', 1, 'Оборудование') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_STLN', 1, 'Схема') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_STLL', 1, 'Крен продольный') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_STLT', 1, 'Крен поперечный') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_STLS', 1, 'Средняя осадка, см') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_STLSP', 1, 'Предельная осадка, см') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('RPT_STLSPS', 1, 'Предельный крен') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_CORRELATIONS_REPORT', 1, 'Расчётные характеристики') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_METHOD', 1, 'Метод') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SIGMAZP', 1, 'σzp') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SIGMAZG', 1, 'σzg') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_STAMP_SIGMAZG', 1, 'Природное давление на отметке штампа σzg') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_TENSDIAG', 1, 'эпюра напряжений') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SMP_DEPTH', 1, 'Глубина') matching (mnemo, link_languages);

commit;
