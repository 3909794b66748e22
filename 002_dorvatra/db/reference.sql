/* Reference data, settings, language, about and registration (Equipment_FormList,
   Dictionary_FormList over SoilTypes, GenSoilTypes, TestTypes and SP4713330, Chartype_Form,
   SBTColors_Form, RegOptions_Form, CorrelationToUse_Form, Preferences_Form, Language_Form).
   Runs after dorvatra.sql, which creates the tables, V_EQUIPTYPES, V_EQUIPTYPESDYNAMIC,
   V_EQUIPPARAMS, the classifier views, V_CHARTYPESLIST, SETUPD and EPUPD. Rows are written with
   UPDATE OR INSERT on their fixed ids, so that the script can run again. */

/* Regional options (RegOptions, RegOptions_Form). REGOPTIONS holds the options of a method
   only (LINK_CALCMETHODS), and RegOptions.Save writes back one row per row read here, so each
   method flagged REGOPTIONS = '1' is listed once: under its first equipment type and soil-type
   class, with the option stored last (ROID 0 and zero coefficients where none is stored yet). */
create or alter view v_regoptions (etid, etnm, stid, stnm, ctid, ctnm, cmid, cmnm, equation, roid, ronm, rochkd, a, b, w, gammaz) as
  select et.id, et.mnemo, stc.id, stc.mnemo, coalesce(ct.id, 0), ct.mnemo, cm.id, cm.mnemo, cm.equation,
         coalesce(ro.id, 0), ro.nm, coalesce(ro.checked, '0'),
         coalesce(ro.a, 0), coalesce(ro.b, 0), coalesce(ro.w, 0), coalesce(ro.gammaz, 0)
  from calcmethods cm
  join equiptypes et on et.id = (select min(e.link_eqtypes) from rmm_eqtypes_calcmethods e where e.link_calcmethods = cm.id)
  join soiltypeclasses stc on stc.id = (select min(s.link_soiltypeclasses) from rmm_stc_calcmethods s where s.link_calcmethods = cm.id)
  left join chartypes ct on ct.id = cm.link_chartypes
  left join regoptions ro on ro.id = (select max(r.id) from regoptions r where r.link_calcmethods = cm.id)
  where cm.regoptions = '1'
  order by et.id, stc.id, cm.id;

commit;

/* Sub-types of dynamic probing equipment (Equipment_FormList, test type 2): 1 a sampler on
   rods (title TTL_SAMPLERTEST), 2 a cone (TTL_CONETEST). */
update or insert into eqtypes_dynamic (id, mnemo, ord) values (1, 'EQTD_SAMPLER', 1) matching (id);
update or insert into eqtypes_dynamic (id, mnemo, ord) values (2, 'EQTD_CONE', 2) matching (id);

/* Equipment parameters the program reads by name (Equipment.GetParamVal): a, the net area
   ratio of a piezocone (Test.CalcIcs); SlHeight, the friction sleeve height in cm (Test.MoveFs);
   A, CorrelationCoef, TipArea and TypeEquip of dynamic probing (Test.CalcPds; TypeEquip is the
   index of the K1 table, and Equipment_FormList fills SpecBlowEnergy, HmWeight and Flight from
   it); StampSquare, the plate area in cm2 (StampTests_Form, the report). Values are the user's. */
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (1, 'a', 'EPR_AREA_K', null, 'F', 1, 2) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (2, 'SlHeight', 'EPR_SIDE_SLEEVE_HEIGHT', 'UNT_CM', 'F', 1, 3) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (10, 'TypeEquip', 'EPR_TYPEEQUIP', null, 'I|EPRT_LIGHT|EPRT_MEDIUM|EPRT_HEAVY', 2, 1) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (11, 'SpecBlowEnergy', 'EPR_SPECBLOWENERGY', null, 'F', 2, 2) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (12, 'HmWeight', 'EPR_HAMMER_WEIGHT', 'UNT_KG', 'F', 2, 3) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (13, 'Flight', 'EPR_HAMMER_HEIGHT', 'UNT_CM', 'F', 2, 4) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (14, 'A', 'EPR_A', null, 'F', 2, 5) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (15, 'CorrelationCoef', 'EPR_CONVERSION_CONSTANT', null, 'F', 2, 6) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (16, 'TipArea', 'EPR_POINT_AREA', 'UNT_CM2', 'F', 2, 7) matching (id);
update or insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (20, 'StampSquare', 'EPR_STAMPSQUARE', 'UNT_CM2', 'F', 4, 1) matching (id);

/* Which equipment types have them: a for the piezocones 3 and 7, SlHeight for the cones 1, 3
   and 7, the dynamic probing set for 5 and 6, the plate area for 10. */
set term ^ ;
execute block as
  declare variable v_et integer;
  declare variable v_pt integer;
begin
  for select e.id, p.id from equiptypes e join eqparamtypes p on
        (p.id = 1 and e.id in (3, 7)) or (p.id = 2 and e.id in (1, 3, 7))
        or (p.id between 10 and 16 and e.id in (5, 6)) or (p.id = 20 and e.id = 10)
      into :v_et, :v_pt do
    if (not exists(select 1 from rmm_eqtypes_eqptypes r where r.link_eqtypes = :v_et and r.link_eqptypes = :v_pt)) then
      insert into rmm_eqtypes_eqptypes (link_eqtypes, link_eqptypes) values (:v_et, :v_pt);
end^
set term ; ^

/* CPT soil behaviour types (test type 1): the nine zones of Robertson (1990), in zone order
   (NUM). Test.GetSoilType takes the first type with ICMIN <= Ic < ICMAX, for the Ic of
   Robertson 1990 and of Robertson 2010 alike; the Ic boundaries 1.31, 2.05, 2.60, 2.95 and 3.60
   are those of Robertson & Wride (1998). Zones 1, 8 and 9 are not bounded by Ic and have no
   range; ICMAX 99 of zone 2 stands for "no upper bound". Zones with Ic above 2.60 (and 9) are
   clay-like (class 1), the others sand-like (class 2). Colours are display defaults. */
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (1, 'ST_SENSITIVE_FINE_GRAINED', null, null, '255|204|0|0', 1, 1, 1) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (2, 'ST_ORGANIC_SOIL_TO_CLAY', 3.6, 99, '255|153|102|51', 1, 2, 1) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (3, 'ST_CLAY', 2.95, 3.6, '255|0|102|204', 1, 3, 1) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (4, 'ST_SILT_MIXTURE', 2.6, 2.95, '255|0|153|153', 1, 4, 1) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (5, 'ST_SAND_MIXTURE', 2.05, 2.6, '255|102|204|102', 1, 5, 2) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (6, 'ST_SAND', 1.31, 2.05, '255|255|204|0', 1, 6, 2) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (7, 'ST_DENSE_TO_GRAVELLY_SAND', 0, 1.31, '255|255|153|0', 1, 7, 2) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (8, 'ST_VERY_DENSE_STIFF_SOIL', null, null, '255|204|153|102', 1, 8, 2) matching (id);
update or insert into soiltypes (id, mnemo, icmin, icmax, color, link_testtypes, num, link_soiltypeclasses) values (9, 'ST_VERY_STIFF_FINE_GRAINED_SOIL', null, null, '255|153|153|153', 1, 9, 1) matching (id);

/* Genetic soil types (Define.SGT_*). The geological index in CODE is left to the user. */
update or insert into gensoiltypes (id, mnemo, code) values (1, 'SGT_NOT_SET', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (2, 'SGT_QUATERNARY', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (3, 'SGT_ALLUVIAL_MODERN', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (4, 'SGT_ALLUVIAL_ANCIENT', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (5, 'SGT_COVERING', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (6, 'SGT_FLUVIOGLACIAL', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (7, 'SGT_LAKE_GLACIAL', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (8, 'SGT_LAKE_MARSH', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (9, 'SGT_LAKE_MARSH_MODERN', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (10, 'SGT_MORAINE', null) matching (id);
update or insert into gensoiltypes (id, mnemo, code) values (11, 'SGT_MORAINE_IN', null) matching (id);

/* Building and structure types (Define.BLD_*, Buildings_Form through V_BUILDINGTYPES). The
   limit settlements SU_MAX and IU_MAX are read by no part of the program and stay empty. */
update or insert into buildingtypes (id, mnemo, ord) values (1, 'BLD_FULL_CONCRETE_FRAME', 1) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (2, 'BLD_FULL_CONCRETE_FRAME_MONOLITH', 2) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (3, 'BLD_FULL_STEEL_FRAME', 3) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (4, 'BLD_FULL_STEEL_FRAME_MONOLITH', 4) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (5, 'BLD_NO_EFFORTS_IN_CONSTRUCTIONS', 5) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (6, 'BLD_NO_FRAME_BIG_PANELS', 6) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (7, 'BLD_NO_FRAME_BIG_BLOCKS', 7) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (8, 'BLD_NO_FRAME_BIG_BLOCKS_ARMING', 8) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (9, 'BLD_CONCRETE_ELEVATOR_MONOLITH_WITH_BLD', 9) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (10, 'BLD_CONCRETE_ELEVATOR_WITH_BLD', 10) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (11, 'BLD_CONCRETE_ELEVATOR_MONOLITH', 11) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (12, 'BLD_CONCRETE_ELEVATOR', 12) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (13, 'BLD_CHIMNEYS_100', 13) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (14, 'BLD_CHIMNEYS_200', 14) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (15, 'BLD_CHIMNEYS_300', 15) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (16, 'BLD_CHIMNEYS_301', 16) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (17, 'BLD_100', 17) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (18, 'BLD_ANTENNA_GROUNDED', 18) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (19, 'BLD_ANTENNA_ISOLATED', 19) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (20, 'BLD_TOWER_RADIO', 20) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (21, 'BLD_TOWER_SHORT_WAVE', 21) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (22, 'BLD_TOWER_BLOCK', 22) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (23, 'BLD_POWER_LINES_SUPPORT_STRAIGHT', 23) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (24, 'BLD_POWER_LINES_SUPPORT_CORNER', 24) matching (id);
update or insert into buildingtypes (id, mnemo, ord) values (25, 'BLD_POWER_LINES_SUPPORT_ANKER', 25) matching (id);

/* Preference group 29, which InputData_Form opens (Preferences_Form(29)): the colours of the
   test data graphs, moved there from the general line colours. */
update or insert into settinggroup (id, mnemo, parent, ord) values (29, 'STG_GRAPHIC_OPT', 11, 2) matching (id);
update settings set link_settinggroup = 29
  where mnemo in ('SET_DE_QC_COLOR', 'SET_DE_FS_COLOR', 'SET_DE_FR_COLOR', 'SET_DE_IC_COLOR', 'SET_DE_BQ_COLOR',
                  'SET_DE_U2_COLOR', 'SET_DE_N_COLOR', 'SET_DE_N60_COLOR', 'SET_DE_C_COLOR', 'SET_DE_PD_COLOR',
                  'SET_DE_NN_COLOR', 'SET_NN_PD_COLOR', 'SET_VS_QC_COLOR', 'SET_VS_QT_COLOR');

/* Russian texts of the keys above and of the keys these windows look up. */
update or insert into dictionary (mnemo, link_languages, shortname) values ('EQTD_SAMPLER', 1, 'Пробоотборник') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EQTD_CONE', 1, 'Конус') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_AREA_K', 1, 'Коэффициент площади конуса a') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_SIDE_SLEEVE_HEIGHT', 1, 'Высота муфты трения') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_TYPEEQUIP', 1, 'Тип установки') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPRT_LIGHT', 1, 'Лёгкая') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPRT_MEDIUM', 1, 'Средняя') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPRT_HEAVY', 1, 'Тяжёлая') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_SPECBLOWENERGY', 1, 'Удельная энергия удара') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_HAMMER_WEIGHT', 1, 'Масса молота') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_HAMMER_HEIGHT', 1, 'Высота падения молота') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_A', 1, 'Удельная энергия зондирования A') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_CONVERSION_CONSTANT', 1, 'Коэффициент перехода к N SPT') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_STAMPSQUARE', 1, 'Площадь штампа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EPR_DRILLINGSYSEFFG', 1, 'Эффективность буровой системы') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('EQ_TRV_HDR', 1, 'Оборудование') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_EQUIPMENT_NM', 1, 'Наименование') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_DYNAMIC_TYPE', 1, 'Тип зонда') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('TTL_SAMPLERTEST', 1, 'Зондирование с пробоотборником') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('TTL_CONETEST', 1, 'Зондирование конусом') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_SENSITIVE_FINE_GRAINED', 1, 'Чувствительные тонкодисперсные грунты') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_ORGANIC_SOIL_TO_CLAY', 1, 'Органические грунты, торф') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_CLAY', 1, 'Глины: глина, пылеватая глина') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_SILT_MIXTURE', 1, 'Пылеватые смеси: глинистый алеврит, пылеватая глина') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_SAND_MIXTURE', 1, 'Песчаные смеси: пылеватый песок, песчаный алеврит') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_SAND', 1, 'Пески: чистый песок, пылеватый песок') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_DENSE_TO_GRAVELLY_SAND', 1, 'Гравелистый песок, плотный песок') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_VERY_DENSE_STIFF_SOIL', 1, 'Очень плотный песок, глинистый песок') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('ST_VERY_STIFF_FINE_GRAINED_SOIL', 1, 'Очень твёрдые тонкодисперсные грунты') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_NOT_SET', 1, 'Не задан') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_QUATERNARY', 1, 'Четвертичные отложения') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_ALLUVIAL_MODERN', 1, 'Современные аллювиальные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_ALLUVIAL_ANCIENT', 1, 'Древнеаллювиальные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_COVERING', 1, 'Покровные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_FLUVIOGLACIAL', 1, 'Флювиогляциальные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_LAKE_GLACIAL', 1, 'Озёрно-ледниковые') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_LAKE_MARSH', 1, 'Озёрно-болотные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_LAKE_MARSH_MODERN', 1, 'Современные озёрно-болотные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_MORAINE', 1, 'Моренные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SGT_MORAINE_IN', 1, 'Внутриморенные') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_FULL_CONCRETE_FRAME', 1, 'Здания с полным железобетонным каркасом') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_FULL_CONCRETE_FRAME_MONOLITH', 1, 'Здания с полным железобетонным каркасом, с поясами или монолитными перекрытиями') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_FULL_STEEL_FRAME', 1, 'Здания с полным стальным каркасом') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_FULL_STEEL_FRAME_MONOLITH', 1, 'Здания со стальным каркасом, с поясами или монолитными перекрытиями') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_NO_EFFORTS_IN_CONSTRUCTIONS', 1, 'Здания и сооружения без усилий от неравномерных осадок') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_NO_FRAME_BIG_PANELS', 1, 'Бескаркасные здания с несущими стенами из крупных панелей') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_NO_FRAME_BIG_BLOCKS', 1, 'Бескаркасные здания с несущими стенами из крупных блоков или кирпича без армирования') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_NO_FRAME_BIG_BLOCKS_ARMING', 1, 'Бескаркасные здания с несущими стенами из крупных блоков или кирпича с армированием') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CONCRETE_ELEVATOR_MONOLITH_WITH_BLD', 1, 'Элеватор: рабочее здание и силосный корпус монолитные на одной плите') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CONCRETE_ELEVATOR_WITH_BLD', 1, 'Элеватор: рабочее здание и силосный корпус сборные на одной плите') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CONCRETE_ELEVATOR_MONOLITH', 1, 'Элеватор: отдельно стоящий монолитный силосный корпус') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CONCRETE_ELEVATOR', 1, 'Элеватор: отдельно стоящий сборный силосный корпус') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CHIMNEYS_100', 1, 'Дымовая труба высотой до 100 м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CHIMNEYS_200', 1, 'Дымовая труба высотой от 100 до 200 м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CHIMNEYS_300', 1, 'Дымовая труба высотой от 200 до 300 м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_CHIMNEYS_301', 1, 'Дымовая труба высотой более 300 м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_100', 1, 'Жёсткие сооружения высотой до 100 м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_ANTENNA_GROUNDED', 1, 'Антенное сооружение связи, ствол мачты заземлён') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_ANTENNA_ISOLATED', 1, 'Антенное сооружение связи, ствол мачты изолирован') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_TOWER_RADIO', 1, 'Радиобашня') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_TOWER_SHORT_WAVE', 1, 'Башня коротковолновой радиостанции') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_TOWER_BLOCK', 1, 'Башня (отдельный блок)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_POWER_LINES_SUPPORT_STRAIGHT', 1, 'Опора ЛЭП промежуточная прямая') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_POWER_LINES_SUPPORT_CORNER', 1, 'Опора ЛЭП промежуточная угловая') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('BLD_POWER_LINES_SUPPORT_ANKER', 1, 'Опора ЛЭП анкерная') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('STG_GRAPHIC_OPT', 1, 'Цвета графиков испытаний') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_CALCMETH', 1, 'Метод расчёта') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('DLG_CONFIRM', 1, 'Удалить выбранную запись?') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_DELETE', 1, 'Удаление') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_MNEMO', 1, 'Наименование') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_CMTMNEMO', 1, 'Примечание') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_CALCTYPES', 1, 'Виды расчётов') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_REBOOT', 1, 'Язык будет изменён после перезапуска программы') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('REG_REQFLDS', 1, 'Заполните поля: владелец лицензии, e-mail и телефон') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('REG_REQMADE', 1, 'Файл запроса создан') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('REG_SUCCESS', 1, 'Регистрация выполнена') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('REG_BADAUTH', 1, 'Код активации не подходит') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_MAIN', 1, 'Основные функции') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_LIQ', 1, 'Разжижение') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_PILE', 1, 'Сваи') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_FND', 1, 'Фундаменты') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_STTL', 1, 'Осадки') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_3DIGM', 1, '3D инженерно-геологическая модель') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_3DGTM', 1, '3D геотехническая модель') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_EQ', 1, 'Уравнения динамики') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('PRM_FROZEN', 1, 'Мёрзлые грунты') matching (mnemo, link_languages);

commit;

/* Generators past the fixed ids given above. */
set term ^ ;
execute block as
  declare variable n integer;
begin
  select coalesce(max(id), 0) from eqtypes_dynamic into :n;
  if (n > gen_id(gen_eqtypes_dynamic_id, 0)) then n = gen_id(gen_eqtypes_dynamic_id, n - gen_id(gen_eqtypes_dynamic_id, 0));
  select coalesce(max(id), 0) from eqparamtypes into :n;
  if (n > gen_id(gen_eqparamtypes_id, 0)) then n = gen_id(gen_eqparamtypes_id, n - gen_id(gen_eqparamtypes_id, 0));
  select coalesce(max(id), 0) from soiltypes into :n;
  if (n > gen_id(gen_soiltypes_id, 0)) then n = gen_id(gen_soiltypes_id, n - gen_id(gen_soiltypes_id, 0));
  select coalesce(max(id), 0) from gensoiltypes into :n;
  if (n > gen_id(gen_gensoiltypes_id, 0)) then n = gen_id(gen_gensoiltypes_id, n - gen_id(gen_gensoiltypes_id, 0));
  select coalesce(max(id), 0) from buildingtypes into :n;
  if (n > gen_id(gen_buildingtypes_id, 0)) then n = gen_id(gen_buildingtypes_id, n - gen_id(gen_buildingtypes_id, 0));
  select coalesce(max(id), 0) from settinggroup into :n;
  if (n > gen_id(gen_settinggroup_id, 0)) then n = gen_id(gen_settinggroup_id, n - gen_id(gen_settinggroup_id, 0));
end^
set term ; ^

commit;
