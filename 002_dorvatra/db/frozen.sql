/* Frozen and seasonally freezing ground (FreezeMinFoundDepth_Form,
   FreezeFoundBear/Settl/Heave/Stat_Form, Samples_Form). Runs after dorvatra.sql, which
   creates SAMPLES, SAMPLEDATA, TEMPTESTS, TEMPTESTSDATA, MIN_DEPTH_DEFAULT and the
   TABLEFDH_* tables. */

/* TEMPTESTS.LINK_TESTS holds the id of a test place: TempStabTest(TestPlaceId) writes it and
   TempStabTest.getByTestPlace(TestPlaceId) reads by it (TempTests_Form, FreezeFoundStat_Form).
   The foreign key to TESTS of dorvatra.sql is replaced by one to TESTPLACES. Both blocks can
   run again: they look the constraints up first. */
set term ^ ;
execute block as
  declare variable c varchar(63);
begin
  for select trim(rc.rdb$constraint_name)
      from rdb$relation_constraints rc
      join rdb$ref_constraints rf on rf.rdb$constraint_name = rc.rdb$constraint_name
      join rdb$relation_constraints pk on pk.rdb$constraint_name = rf.rdb$const_name_uq
      where rc.rdb$relation_name = 'TEMPTESTS' and rc.rdb$constraint_type = 'FOREIGN KEY'
        and pk.rdb$relation_name = 'TESTS'
      into :c do
    execute statement 'alter table temptests drop constraint ' || c;
end^
set term ; ^
commit;

set term ^ ;
execute block as
begin
  if (not exists(select 1 from rdb$relation_constraints
                 where rdb$relation_name = 'TEMPTESTS' and rdb$constraint_type = 'FOREIGN KEY')) then
    execute statement 'alter table temptests add constraint fk_temptests_testplaces foreign key (link_tests) references testplaces(id) on delete cascade';
end^
set term ; ^
commit;

/* Laboratory characteristics kept as samples (SAMPLES.LINK_CHARTYPES). Layer.PrepareData gives
   each sample's value as "lab" + CHARTYPES.NM, and the frozen-ground windows read labP, labIL,
   labItot, labWtot, labWp, labWm, labIp, labSr, labDsal, labAth and labMth. IL is in
   dorvatra.sql already. Rows are added only where the name is not there yet, with ids 201-210,
   clear of the ids the code names (17, 20, 26, 30, 37, 38) and of those the generator gives
   to new user characteristics. */
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 201, 'P', 'CHR_FRZ_P', 'UNT_TM3', 'P', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'P');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 202, 'Itot', 'CHR_FRZ_ITOT', 'UNT_UNT', 'Itot', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Itot');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 203, 'Wtot', 'CHR_FRZ_WTOT', 'UNT_UNT', 'Wtot', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Wtot');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 204, 'Wp', 'CHR_FRZ_WP', 'UNT_UNT', 'Wp', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Wp');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 205, 'Wm', 'CHR_FRZ_WM', 'UNT_UNT', 'Wm', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Wm');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 206, 'Ip', 'CHR_FRZ_IP', 'UNT_UNT', 'Ip', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Ip');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 207, 'Sr', 'CHR_FRZ_SR', 'UNT_UNT', 'Sr', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Sr');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 208, 'Dsal', 'CHR_FRZ_DSAL', null, 'Dsal', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Dsal');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 209, 'Ath', 'CHR_FRZ_ATH', 'UNT_UNT', 'Ath', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Ath');
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord)
  select 210, 'Mth', 'CHR_FRZ_MTH', null, 'Mth', 'F', '0', 0 from rdb$database where not exists (select 1 from chartypes where nm = 'Mth');

update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_P', 1, 'Плотность грунта') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_ITOT', 1, 'Суммарная льдистость itot') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_WTOT', 1, 'Суммарная влажность wtot') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_WP', 1, 'Влажность на границе раскатывания wp') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_WM', 1, 'Влажность грунта между ледяными включениями wm') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_IP', 1, 'Число пластичности Ip') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_SR', 1, 'Степень влажности Sr') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_DSAL', 1, 'Засоленность Dsal, %') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_ATH', 1, 'Коэффициент оттаивания Ath') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('CHR_FRZ_MTH', 1, 'Коэффициент сжимаемости оттаивающего грунта mth') matching (mnemo, link_languages);

/* Column headers of the input tables of the frozen-ground windows. */
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_IL', 1, 'IL') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_ITOT', 1, 'Itot') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_WTOT', 1, 'Wtot') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_WP', 1, 'Wp') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_WM', 1, 'Wm') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_IP', 1, 'Ip') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_SR', 1, 'Sr') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_DSAL', 1, 'Dsal, %') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_MTH', 1, 'Mth') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_WDT0', 1, 'Ширина, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_QCV', 1, 'qcv') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_PILE_WDT', 1, 'Ширина сваи, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_DEEP_ZF', 1, 'Глубина заложения, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_RC', 1, 'Rc') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_RAFC', 1, 'Raf,c') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_FUU', 1, 'Fu') matching (mnemo, link_languages);

/* The message of the frozen-ground windows (and of the slope, settlement and shallow
   foundation windows) when no test place is chosen (ru, en). */
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_MUSTCHOOSETP', 1, 'Выберите точку испытания') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_MUSTCHOOSETP', 2, 'Select a test place') matching (mnemo, link_languages);

/* Foundation types of the Bear and Heave windows: 0-1 for a rectangular base, 2-6 for a round
   one. The names of the types are not known here; each item shows the working-condition
   factor γc that FreezeFoundBear.fyc gives it. */
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TYPE_FND0', 1, 'Вариант 1 (γc = 1,0)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TYPE_FND1', 1, 'Вариант 2 (γc = 0,9)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TYPE_FND2', 1, 'Вариант 3 (γc = 1,1)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TYPE_FND3', 1, 'Вариант 4 (γc = 1,0)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TYPE_FND4', 1, 'Вариант 5 (γc = 1,0)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TYPE_FND5', 1, 'Вариант 6 (γc = 1,0)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TYPE_FND6', 1, 'Вариант 7 (γc = 0,9)') matching (mnemo, link_languages);

/* TABLEFDH_TFH: specific tangential frost-heave force tfh, kPa (SP 25.13330.2012, section 7.4).
   Row order = soil group of FreezeFoundHeave.ftfn (rows are read in the order they come):
   1) sandy loams, loams and clays with IL > 0.5, fine and silty sands with Sr > 0.95;
   2) the same with 0.25 < IL <= 0.5, 0.8 < Sr <= 0.95;
   3) the same with IL <= 0.25, 0.6 < Sr <= 0.8.
   Columns: depth of seasonal freezing and thawing dth = 1, 2, 3 m. */
insert into tablefdh_tfh (c1, c2, c3) values (130, 110, 90);
insert into tablefdh_tfh (c1, c2, c3) values (100, 90, 70);
insert into tablefdh_tfh (c1, c2, c3) values (80, 70, 50);

/* TABLEFDH_FNI: design shear resistance of thawed soil on the side surface fi, kPa, which
   SP 25.13330 takes from SP 24.13330.2011 table 7.3 (negative friction of thawing ground).
   H = mean depth of the layer, m; F1..F9 = clay soils with IL = 0.2, 0.3 ... 1.0; F1 is also
   the column of coarse and medium sands, which FreezeFoundSettl.ffni reads for sand.
   ffni takes the LAST row with H >= h in the order the rows come, so the rows go in from the
   deepest to the shallowest: that gives the nearest tabulated depth at or below h. */
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (35, 100, 70, 50, 36, 22, 13, 9, 8, 7);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (30, 93, 66, 47, 34, 21, 12, 9, 8, 7);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (25, 86, 61, 44, 32, 20, 12, 8, 7, 6);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (20, 79, 56, 41, 30, 20, 12, 8, 7, 6);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (15, 72, 51, 38, 28, 20, 11, 8, 7, 6);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (10, 65, 46, 34, 27, 19, 10, 8, 7, 6);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (8, 62, 44, 33, 26, 19, 10, 8, 7, 6);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (6, 58, 42, 31, 25, 18, 10, 8, 7, 6);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (5, 56, 40, 29, 24, 17, 10, 8, 7, 6);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (4, 53, 38, 27, 22, 16, 9, 8, 7, 5);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (3, 48, 35, 25, 20, 14, 8, 7, 6, 5);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (2, 42, 30, 21, 17, 12, 7, 5, 4, 4);
insert into tablefdh_fni (h, f1, f2, f3, f4, f5, f6, f7, f8, f9) values (1, 35, 23, 15, 12, 8, 4, 4, 3, 2);

/* Left empty, because their values are not known here for certain (no number is guessed):
   TABLEFDH_O (towns with coordinates and the coefficient of the Bear window), TABLEFDH_RAF,
   TABLEFDH_R, TABLEFDH_DE, TABLEFDH_TIO, TABLEFDH_ZCFLF, TABLEFDH_K, TABLEFDH_KUI,
   TABLEFDH_KAB, TABLEFDH_FI (its depths 7 and 40 m and its IL columns match no table known
   here) and MIN_DEPTH_DEFAULT (frost index Mt of towns, SP 131.13330). The code falls back
   to its own defaults or formulas where a row is missing; the user enters Mt by hand. */

commit;
