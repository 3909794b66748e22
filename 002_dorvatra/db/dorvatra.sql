/* dorvatra database schema (Firebird 3, UTF8).
   Run after a CREATE DATABASE or CONNECT statement, e.g. by run-tests.sh.
   Conventions of DBUtil.Db: every table has the generator GEN_<TABLE>_ID,
   parameters are @p1..@pN, and ids are mostly taken by the program.
   Every table with an ID column has a BEFORE INSERT trigger that takes a missing id
   from the same generator (section "Id triggers").
   Rows a project owns hang on their parent by foreign keys with ON DELETE CASCADE, so
   deleting a project, building, test place, test, layer ... removes everything below it.
   Links to reference tables (soil types, parameter types, methods, units ...) carry no
   foreign key: the project import copies them verbatim from another database.
   Views that show translated names join DICTIONARY once per row of LANGUAGES and carry the
   language id as LNG (or LINK_LANGUAGES); callers filter one language. */

/* 4.A Project, plan, buildings */

create table projects (
  id integer not null primary key,
  nm varchar(255),
  adress varchar(500),
  latitude double precision,
  longitude double precision,
  foremanname varchar(255),
  ordernum varchar(100),
  commentary varchar(2000),
  k double precision,
  guid varchar(36),
  currx double precision,
  curry double precision,
  date_create timestamp default current_timestamp,
  date_update timestamp default current_timestamp
);
create generator gen_projects_id;

create table rasterimg (
  id integer not null primary key,
  link_projects integer not null references projects(id) on delete cascade,
  filename varchar(500),
  filedata blob sub_type binary,
  layer integer default 0 not null,
  x double precision default 0,
  y double precision default 0,
  angle double precision default 0,
  scale double precision default 100
);
create generator gen_rasterimg_id;

create table geoplans (
  id integer not null primary key,
  link_projects integer not null references projects(id) on delete cascade,
  name varchar(255),
  comment varchar(2000),
  x double precision default 0,
  y double precision default 0,
  z double precision default 0,
  angle double precision default 0,
  filedata blob sub_type text,
  guid varchar(36)
);
create generator gen_geoplans_id;

create view v_projects as
  select id, nm, adress, foremanname, ordernum, commentary, latitude, longitude, date_create, date_update, k, guid, currx, curry
  from projects;

create view v_rasterimg as
  select id, link_projects, filename, filedata, layer, x, y, angle, scale from rasterimg;

commit;

/* Languages, dictionary, settings, units */

create table languages (
  id integer not null primary key,
  locale varchar(20) not null unique,
  nm varchar(100)
);
create generator gen_languages_id;

create table dictionary (
  id integer not null primary key,
  mnemo varchar(100) not null,
  link_languages integer not null references languages(id) on delete cascade,
  shortname varchar(1000),
  fullname varchar(4000),
  constraint uq_dictionary unique (mnemo, link_languages)
);
create generator gen_dictionary_id;

/* Preference tree of up to three levels; IMG is an optional click-map picture. */
create table settinggroup (
  id integer not null primary key,
  mnemo varchar(100) not null,
  parent integer references settinggroup(id),
  ord integer default 0,
  img blob sub_type binary
);
create generator gen_settinggroup_id;

/* DATATYPE: first part S string, P folder path, T text, F double (VAL), I integer (VAL_INT),
   I|KEY1|KEY2... combo of dictionary keys (index in VAL_INT), C colour "A|R|G|B" (VAL_STR),
   B file (VAL_BLOB, file name in VAL_STR). X, Y place the setting on the group's picture. */
create table settings (
  id integer not null primary key,
  mnemo varchar(100) not null unique,
  datatype varchar(500) not null,
  val double precision,
  val_int integer,
  val_str varchar(2000),
  val_blob blob sub_type binary,
  x integer,
  y integer,
  unt_mnemo varchar(100),
  link_settinggroup integer references settinggroup(id),
  ord integer default 0
);
create generator gen_settings_id;

/* Units of measurement: a unit converts to its PARENT by RATIO_PARENT
   (value in parent = value * ratio_parent); root units have no parent. */
create table units (
  id integer not null primary key,
  mnemo varchar(100) not null unique,
  parent integer,
  ratio_parent double precision
);
create generator gen_units_id;

commit;

/* 4.D Classifiers */

create table testtypes (
  id integer not null primary key,
  mnemo varchar(100),
  cmtmnemo varchar(100),
  calctypes varchar(100)
);
create generator gen_testtypes_id;

create table soiltypeclasses (
  id integer not null primary key,
  mnemo varchar(100),
  ord integer default 0
);
create generator gen_soiltypeclasses_id;

/* Soil behaviour types of a test type (Ic or N ranges, colour "A|R|G|B"). */
create table soiltypes (
  id integer not null primary key,
  mnemo varchar(100),
  icmin double precision,
  icmax double precision,
  nmin integer,
  nmax integer,
  color varchar(50),
  guid varchar(36),
  link_testtypes integer,
  num integer,
  link_soiltypeclasses integer
);
create generator gen_soiltypes_id;

create table gensoiltypes (
  id integer not null primary key,
  mnemo varchar(100),
  code varchar(50)
);
create generator gen_gensoiltypes_id;

/* GOST 25100 soil textures: PATH is the texture image, COLOR the plain colour. */
create table gost_soiltypes (
  id integer not null primary key,
  mnemo varchar(100),
  path varchar(500),
  link_soiltypeclasses integer default 1 not null,
  color varchar(50)
);
create generator gen_gost_soiltypes_id;

/* Measured or derived per-layer parameters; NM is the name the formulas use. */
create table paramtypes (
  id integer not null primary key,
  nm varchar(50) not null unique,
  mnemo varchar(100),
  utfnm varchar(100),
  unitsmnemo varchar(100),
  geom_use varchar(10) default '0',
  ord integer default 0
);
create generator gen_paramtypes_id;

/* Computed characteristics; NM is the name the formulas use, USER_CHAR '1' for user-made. */
create table chartypes (
  id integer not null primary key,
  nm varchar(50),
  mnemo varchar(100),
  unitsmnemo varchar(100),
  utfnm varchar(100),
  datatype varchar(500),
  user_char varchar(10) default '0',
  geom_use varchar(10) default '0',
  param_nm varchar(50),
  ord integer default 0
);
create generator gen_chartypes_id;
create index ix_chartypes_nm on chartypes (nm);

create table buildingtypes (
  id integer not null primary key,
  mnemo varchar(100),
  ord integer default 0,
  su_max double precision,
  iu_max double precision
);
create generator gen_buildingtypes_id;

create table foundationtypes (
  id integer not null primary key,
  mnemo varchar(100),
  def_tens_ratio double precision
);
create generator gen_foundationtypes_id;

commit;

/* 4.C Equipment and file formats */

/* Equipment types; NM is the short code (DRILL, TCPT ...), LINK_TESTTYPES the test type. */
create table equiptypes (
  id integer not null primary key,
  nm varchar(50),
  mnemo varchar(100),
  link_testtypes integer,
  ord integer default 0
);
create generator gen_equiptypes_id;

/* Sub-types of dynamic probing equipment (V_EQUIPTYPESDYNAMIC). */
create table eqtypes_dynamic (
  id integer not null primary key,
  mnemo varchar(100),
  ord integer default 0
);
create generator gen_eqtypes_dynamic_id;

/* Kinds of equipment parameters; DATATYPE S, F, I or I|KEY1|KEY2... (combo index). */
create table eqparamtypes (
  id integer not null primary key,
  nm varchar(50),
  mnemo varchar(100),
  unitsmnemo varchar(100),
  datatype varchar(500),
  link_testtypes integer,
  ord integer default 0
);
create generator gen_eqparamtypes_id;

create table rmm_eqtypes_eqptypes (
  id integer not null primary key,
  link_eqtypes integer not null,
  link_eqptypes integer not null
);
create generator gen_rmm_eqtypes_eqptypes_id;

create table rmm_eqtypes_paramtypes (
  id integer not null primary key,
  link_eqtypes integer not null,
  link_paramtypes integer not null,
  rep_ord integer
);
create generator gen_rmm_eqtypes_paramtypes_id;

create table eqfilestruct (
  id integer not null primary key,
  headerlines integer default 0 not null,
  delimiter varchar(10),
  filt varchar(100),
  depthunt varchar(100),
  depthcolnum integer,
  depthstep double precision,
  avgint integer
);
create generator gen_eqfilestruct_id;

create table eqfilestructdetl (
  id integer not null primary key,
  link_eqfilestruct integer not null references eqfilestruct(id) on delete cascade,
  link_paramtypes integer not null,
  unt varchar(100),
  colnum integer
);
create generator gen_eqfilestructdetl_id;

create table equipment (
  id integer not null primary key,
  nm varchar(255),
  link_testtypes integer,
  link_equiptypes integer,
  link_eqfilestruct integer references eqfilestruct(id) on delete set null,
  link_eqtypes_dynamic integer,
  img blob sub_type binary,
  imgfn varchar(500),
  guid varchar(36)
);
create generator gen_equipment_id;

create table equipparams (
  id integer not null primary key,
  link_equipment integer not null references equipment(id) on delete cascade,
  link_eqparamtypes integer not null,
  val double precision,
  val_int integer,
  val_str varchar(1000),
  constraint uq_equipparams unique (link_equipment, link_eqparamtypes)
);
create generator gen_equipparams_id;

commit;

/* 4.D Calculation methods (correlations) */

/* METHOD names a public parameterless method of Calculation; without one EQUATION is evaluated. */
create table calcmethods (
  id integer not null primary key,
  mnemo varchar(100),
  calctypes varchar(100),
  calcorder integer default 0,
  method varchar(100),
  k1 double precision,
  k2 double precision,
  k3 double precision,
  k4 double precision,
  k5 double precision,
  k6 double precision,
  k7 double precision,
  k8 double precision,
  k9 double precision,
  k10 double precision,
  addprmnm varchar(50),
  addprmval double precision,
  equation varchar(4000),
  link_chartypes integer,
  isdefault integer default 0,
  link_calcmethgroups integer,
  link_calcmethgroups2 integer,
  regoptions varchar(10) default '0'
);
create generator gen_calcmethods_id;

create table rmm_eqtypes_calcmethods (
  id integer not null primary key,
  link_eqtypes integer not null,
  link_calcmethods integer not null references calcmethods(id) on delete cascade
);
create generator gen_rmm_eqtypes_calcmethods_id;

create table rmm_stc_calcmethods (
  id integer not null primary key,
  link_soiltypeclasses integer not null,
  link_calcmethods integer not null references calcmethods(id) on delete cascade
);
create generator gen_rmm_stc_calcmethods_id;

/* Regional options of methods flagged REGOPTIONS = '1'. */
create table regoptions (
  id integer not null primary key,
  link_calcmethods integer not null references calcmethods(id) on delete cascade,
  nm varchar(255),
  checked varchar(10) default '0',
  a double precision default 0,
  b double precision default 0,
  w double precision default 0,
  gammaz double precision default 0
);
create generator gen_regoptions_id;

/* SP 47.13330 tables as rows: SOURCE_ID names the table ('I2', 'I3', 'I4', 'I5', 'I7' are the
   appendix I tables read by TableI2 ... TableI7). */
create table sp4713330 (
  id integer not null primary key,
  qc double precision,
  depth double precision,
  fs double precision,
  pd double precision,
  e double precision,
  phi double precision,
  c double precision,
  il double precision,
  soiltype integer,
  gensoiltype integer,
  source_id varchar(20)
);
create generator gen_sp4713330_id;

create table calcsettlements (
  id integer not null primary key,
  mnemo varchar(100),
  method varchar(100)
);
create generator gen_calcsettlements_id;

commit;

/* 4.A Buildings and plan objects */

create table buildings (
  id integer not null primary key,
  nm varchar(255),
  width double precision,
  length double precision,
  height double precision,
  embedment double precision,
  avgload double precision,
  uncertainty double precision,
  x double precision,
  y double precision,
  link_buildingtypes integer,
  link_foundationtypes integer,
  link_projects integer not null references projects(id) on delete cascade,
  guid varchar(36),
  obj_type_mnemo varchar(50)
);
create generator gen_buildings_id;

create table buildings_plan (
  id integer not null primary key,
  link_buildings integer not null references buildings(id) on delete cascade,
  linenum integer default 0 not null,
  x1 double precision,
  y1 double precision,
  x2 double precision,
  y2 double precision
);
create generator gen_buildings_plan_id;

create table buildings_relief (
  id integer not null primary key,
  link_buildings integer not null references buildings(id) on delete cascade,
  x double precision,
  y double precision,
  z double precision,
  nm varchar(255)
);
create generator gen_buildings_relief_id;

create table bedcoefficientcolor (
  id integer not null primary key,
  link_buildings integer not null references buildings(id) on delete cascade,
  minval double precision default 0 not null,
  maxval double precision default 0 not null,
  color varchar(50),
  checked varchar(10)
);
create generator gen_bedcoefficientcolor_id;

/* Settlement results of a building; N is the kind of result, NUM the run. */
create table settlements (
  id integer not null primary key,
  link_buildings integer not null references buildings(id) on delete cascade,
  n integer,
  longitudinal double precision,
  transverse double precision,
  average double precision,
  dsc varchar(2000),
  num integer,
  link_calcsettlements integer,
  tpcnt integer
);
create generator gen_settlements_id;

create table surface_faces (
  id integer not null primary key,
  link_projects integer not null references projects(id) on delete cascade,
  x1 double precision default 0 not null,
  y1 double precision default 0 not null,
  z1 double precision default 0 not null,
  x2 double precision default 0 not null,
  y2 double precision default 0 not null,
  z2 double precision default 0 not null,
  x3 double precision default 0 not null,
  y3 double precision default 0 not null,
  z3 double precision default 0 not null
);
create generator gen_surface_faces_id;

create table geomodels (
  id integer not null primary key,
  name varchar(255),
  description varchar(2000),
  bounds blob sub_type text,
  settings blob sub_type text,
  link_projects integer not null references projects(id) on delete cascade
);
create generator gen_geomodels_id;

commit;

/* 4.B Test places, tests, layers and their data */

create table testplaces (
  id integer not null primary key,
  nm varchar(255),
  link_buildings integer references buildings(id) on delete cascade,
  link_gensoiltypes integer,
  x double precision,
  y double precision,
  z double precision,
  leadwelldepth double precision,
  latitude double precision,
  longitude double precision,
  maxseisacc double precision,
  color varchar(50),
  dsc varchar(2000),
  infinalrep varchar(10) default '1',
  guid varchar(36),
  isvirtual varchar(10) default '0',
  hc double precision,
  hct double precision,
  s double precision,
  k double precision,
  r double precision,
  igelist blob sub_type text
);
create generator gen_testplaces_id;

create table tests (
  id integer not null primary key,
  link_testplaces integer references testplaces(id) on delete cascade,
  link_testtypes integer,
  link_equipment integer references equipment(id) on delete set null,
  gamma double precision,
  c1 double precision,
  c2 double precision,
  c3 double precision,
  c4 double precision,
  c5 double precision,
  c6 double precision,
  k2st integer,
  dt timestamp
);
create generator gen_tests_id;

/* Layers of a test, DEPTH is the bottom depth. */
create table layers (
  id integer not null primary key,
  link_tests integer not null references tests(id) on delete cascade,
  depth double precision,
  link_soiltypes integer,
  link_gensoiltypes integer,
  num integer,
  link_soiltypes2010 integer,
  num2010 integer
);
create generator gen_layers_id;

/* Exactly these four columns in this order: the project import inserts them in batches. */
create table testparams (
  id integer not null primary key,
  link_layers integer not null references layers(id) on delete cascade,
  link_paramtypes integer not null,
  val double precision
);
create generator gen_testparams_id;

create table calcplan (
  id integer not null primary key,
  link_layers integer not null references layers(id) on delete cascade
);
create generator gen_calcplan_id;

create table calculations (
  id integer not null primary key,
  link_calcplan integer not null references calcplan(id) on delete cascade,
  link_chartypes integer,
  link_calcmethods integer
);
create generator gen_calculations_id;

create table calcchars (
  id integer not null primary key,
  link_calculations integer not null references calculations(id) on delete cascade,
  val double precision,
  val_str varchar(1000)
);
create generator gen_calcchars_id;

create table groundwaters (
  id integer not null primary key,
  link_testplaces integer not null references testplaces(id) on delete cascade,
  initdepth double precision,
  finaldepth double precision,
  num integer default 0 not null
);
create generator gen_groundwaters_id;

create table depthint (
  id integer not null primary key,
  link_testplaces integer not null references testplaces(id) on delete cascade,
  initdepth double precision,
  finaldepth double precision,
  num integer default 0 not null
);
create generator gen_depthint_id;

create table samples (
  id integer not null primary key,
  link_testplaces integer not null references testplaces(id) on delete cascade,
  link_chartypes integer,
  nm varchar(255),
  color varchar(50),
  inrep varchar(10) default '1'
);
create generator gen_samples_id;

create table sampledata (
  id integer not null primary key,
  link_samples integer not null references samples(id) on delete cascade,
  depth double precision default 0 not null,
  val double precision default 0 not null
);
create generator gen_sampledata_id;

/* Calculation method chosen per test place, soil-type class and characteristic. */
create table rmm_tp_calcmethods (
  id integer not null primary key,
  link_testplaces integer not null references testplaces(id) on delete cascade,
  link_soiltypeclasses integer,
  link_chartypes integer,
  link_calcmethods integer
);
create generator gen_rmm_tp_calcmethods_id;

create table liquifaction (
  id integer not null primary key,
  link_testplaces integer not null references testplaces(id) on delete cascade,
  m double precision,
  vmax double precision
);
create generator gen_liquifaction_id;

create table dissipationtests (
  id integer not null primary key,
  link_tests integer not null references tests(id) on delete cascade,
  testnum integer,
  depth double precision
);
create generator gen_dissipationtests_id;

create table dissipationtestdata (
  id integer not null primary key,
  link_dissipationtests integer not null references dissipationtests(id) on delete cascade,
  t double precision,
  u double precision
);
create generator gen_dissipationtestdata_id;

create table vstests (
  id integer not null primary key,
  link_tests integer not null references tests(id) on delete cascade,
  testnum integer,
  depth double precision,
  vs double precision,
  timevs double precision
);
create generator gen_vstests_id;

create table vstestdata (
  id integer not null primary key,
  link_vstests integer not null references vstests(id) on delete cascade,
  a double precision,
  t double precision
);
create generator gen_vstestdata_id;

create table temptests (
  id integer not null primary key,
  link_tests integer not null references tests(id) on delete cascade,
  testnum integer,
  depth double precision,
  qcv double precision,
  qcs double precision,
  tn double precision,
  t double precision,
  a double precision,
  b double precision
);
create generator gen_temptests_id;

/* LINK_TESTS holds a TEMPTESTS id. */
create table temptestsdata (
  id integer not null primary key,
  link_tests integer not null references temptests(id) on delete cascade,
  temp double precision,
  time_sec double precision,
  qc double precision
);
create generator gen_temptestsdata_id;

/* Column order ID, LINK_TESTS, DEPTH, E is read by position after select *. */
create table stamptests (
  id integer not null primary key,
  link_tests integer not null references tests(id) on delete cascade,
  depth double precision,
  e double precision,
  s2 double precision,
  p2 double precision
);
create generator gen_stamptests_id;

create table stamptestdata (
  id integer not null primary key,
  link_stamptests integer not null references stamptests(id) on delete cascade,
  press double precision,
  deformation double precision
);
create generator gen_stamptestdata_id;

/* LINK_TEST holds a TESTS id; DEPTH is the layer thickness, SOILTYPE an index of the GOST list. */
create table stamp_lithologic (
  id integer not null primary key,
  link_test integer not null references tests(id) on delete cascade,
  depth double precision,
  soiltype integer,
  density double precision,
  poisson double precision
);
create generator gen_stamp_lithologic_id;

commit;

/* 4.K Geosections and geometrization */

create table geosection (
  id integer not null primary key,
  link_buildings integer,
  nm varchar(255),
  link_projects integer not null references projects(id) on delete cascade,
  guid varchar(36),
  purpose integer default 0
);
create generator gen_geosection_id;

create table geosection_tp_info (
  id integer not null primary key,
  link_geosection integer not null references geosection(id) on delete cascade,
  num integer,
  link_testplaces integer references testplaces(id) on delete set null,
  x double precision,
  y double precision
);
create generator gen_geosection_tp_info_id;

create table rmm_geosection_buildings (
  id integer not null primary key,
  link_geosection integer not null references geosection(id) on delete cascade,
  link_buildings integer not null references buildings(id) on delete cascade
);
create generator gen_rmm_geosection_buildings_id;

create table rmm_geosection_geoplans (
  id integer not null primary key,
  link_geosection integer not null references geosection(id) on delete cascade,
  link_geoplans integer not null references geoplans(id) on delete cascade
);
create generator gen_rmm_geosection_geoplans_id;

create table geometrization (
  id integer not null primary key,
  link_geosection integer not null references geosection(id) on delete cascade,
  link_paramtypes integer,
  link_chartypes integer,
  appr_type integer,
  colors_num integer,
  resolution double precision,
  nm varchar(255),
  shepardn double precision,
  link_units integer,
  variogram_type integer,
  c0 double precision,
  c1 double precision,
  a double precision,
  k double precision,
  m double precision
);
create generator gen_geometrization_id;

create table geometrizationcolor (
  id integer not null primary key,
  link_geometrization integer not null references geometrization(id) on delete cascade,
  num integer,
  minval double precision,
  maxval double precision,
  color varchar(50)
);
create generator gen_geometrizationcolor_id;

commit;

/* 4.E IGE (engineering-geological elements) and lithology */

create table ige_table (
  id integer not null primary key,
  lithology integer default 0 not null,
  soiltype integer default 0 not null,
  grainsize integer default 0 not null,
  link_projects integer not null references projects(id) on delete cascade
);
create generator gen_ige_table_id;

/* Values are kept as text; CHAR_NUM < 16 uses XH only. */
create table ige_chars (
  id integer not null primary key,
  link_ige integer not null references ige_table(id) on delete cascade,
  char_num integer not null,
  xh varchar(100),
  xi varchar(100),
  xii varchar(100),
  constraint uq_ige_chars unique (link_ige, char_num)
);
create generator gen_ige_chars_id;

/* Which IGE characteristics are shown: NUM 0 is the special last column, 5 the grain-size header. */
create table ige_chartypes (
  id integer not null primary key,
  num integer not null unique,
  name varchar(255),
  unitname varchar(100),
  isdefault integer default 0
);
create generator gen_ige_chartypes_id;

create table litologic_column (
  id integer not null primary key,
  depth double precision default 0 not null,
  z double precision default 0 not null,
  h double precision default 0 not null,
  link_ige integer not null references ige_table(id) on delete cascade,
  link_testplaces integer references testplaces(id) on delete cascade
);
create generator gen_litologic_column_id;

commit;

/* 4.F Statistics */

create table stat_project (
  id integer not null primary key,
  nm varchar(255),
  dsc varchar(2000),
  upddt timestamp default current_timestamp
);
create generator gen_stat_project_id;

/* COL_DATATYPE: F number, A area, T test place, I IGE, S soil type, N soil type number, D depth. */
create table stat_column (
  id integer not null primary key,
  link_stat_project integer not null references stat_project(id) on delete cascade,
  col_ltr varchar(10),
  col_dsc varchar(255),
  col_datatype varchar(1),
  link_chartypes integer,
  link_paramtypes integer,
  ord integer,
  col_unit varchar(100),
  equation varchar(4000)
);
create generator gen_stat_column_id;

create table stat_filter (
  id integer not null primary key,
  link_stat_column integer not null references stat_column(id) on delete cascade,
  minval double precision,
  maxval double precision
);
create generator gen_stat_filter_id;

create table stat_inpmapping (
  id integer not null primary key,
  link_stat_project integer not null references stat_project(id) on delete cascade,
  headerlines integer default 0,
  delimiter varchar(10),
  nm varchar(255),
  filemask varchar(255),
  sheetnum integer default 0
);
create generator gen_stat_inpmapping_id;

create table stat_inpmappingdetl (
  id integer not null primary key,
  link_stat_inpmapping integer not null references stat_inpmapping(id) on delete cascade,
  link_stat_column integer references stat_column(id) on delete cascade,
  inpcolnum integer,
  inpcolname varchar(255),
  srcunit varchar(100)
);
create generator gen_stat_inpmappingdetl_id;

/* Layers (IGE) the input rows are grouped in; DISABLED and CHKD are 0/1. */
create table stat_ige (
  id integer not null primary key,
  link_stat_project integer not null references stat_project(id) on delete cascade,
  nm varchar(255),
  uid varchar(100),
  depth double precision,
  classidx varchar(100),
  classtxt varchar(255),
  link_soiltypes integer,
  rowcount integer default 0,
  disabled integer default 0,
  chkd integer default 1
);
create generator gen_stat_ige_id;

/* Input rows; LINK_STAT_IGE is cleared by the program before its layer goes. */
create table stat_row (
  id integer not null primary key,
  link_stat_project integer not null references stat_project(id) on delete cascade,
  ord integer,
  link_stat_ige integer,
  srcfile varchar(500)
);
create generator gen_stat_row_id;

/* Input values, one per row and column. */
create table stat_inpdata (
  id integer not null primary key,
  link_stat_row integer not null references stat_row(id) on delete cascade,
  link_stat_column integer references stat_column(id) on delete cascade,
  val double precision,
  valstr varchar(1000)
);
create generator gen_stat_inpdata_id;

/* Criterion variables and their predictor variables. */
create table stat_varcrit (
  id integer not null primary key,
  link_stat_project integer not null references stat_project(id) on delete cascade,
  link_stat_column integer references stat_column(id) on delete set null,
  ord integer
);
create generator gen_stat_varcrit_id;

create table stat_varpredict (
  id integer not null primary key,
  link_stat_varcrit integer not null references stat_varcrit(id) on delete cascade,
  link_stat_column integer references stat_column(id) on delete set null,
  ord integer
);
create generator gen_stat_varpredict_id;

/* A fitted dependency of a criterion on one predictor (DEPTYPE: the dependency kind). */
create table stat_dependency (
  id integer not null primary key,
  link_stat_varpredict integer not null references stat_varpredict(id) on delete cascade,
  deptype integer,
  equation varchar(1000),
  b0 double precision,
  b1 double precision,
  r2 double precision,
  se double precision,
  n integer
);
create generator gen_stat_dependency_id;

/* Regression models; LINK_STAT_DEPENDENCY is cleared by the program, IGEIDS is a comma list. */
create table stat_model (
  id integer not null primary key,
  link_stat_project integer not null references stat_project(id) on delete cascade,
  link_stat_varcrit integer references stat_varcrit(id) on delete cascade,
  a0 double precision,
  link_stat_dependency integer,
  igeids varchar(4000)
);
create generator gen_stat_model_id;

create table stat_modelmember (
  id integer not null primary key,
  link_stat_model integer not null references stat_model(id) on delete cascade,
  link_stat_varpredict integer references stat_varpredict(id) on delete cascade,
  coef double precision,
  idx integer
);
create generator gen_stat_modelmember_id;

/* Durbin-Watson bounds, K = number of regressors (1-5). */
create table stat_dwtable (
  alpha double precision,
  n integer,
  k integer,
  dl double precision,
  du double precision
);
create generator gen_stat_dwtable_id;

/* Fisher table: F0 for significance ALPHA and degrees of freedom NU, MU. */
create table stat_ftable (
  alpha double precision,
  nu integer,
  mu integer,
  f0 double precision
);
create generator gen_stat_ftable_id;

commit;

/* 4.G Piles */

create table piletypes (
  id integer not null primary key,
  mnemo varchar(100),
  group_a integer,
  category integer,
  group_k double precision
);
create generator gen_piletypes_id;

create table sectiontype (
  id integer not null primary key,
  mnemo varchar(100)
);
create generator gen_sectiontype_id;

create table calcpilemethods (
  id integer not null primary key,
  mnemo varchar(100),
  method varchar(100)
);
create generator gen_calcpilemethods_id;

create table rmm_piletypes_calcpilemethods (
  id integer not null primary key,
  link_piletypes integer not null,
  link_calcpilemethods integer not null,
  link_section integer
);
/* GEN_RMM_PILETYPES_CALCPILEMETHODS_ID would pass the 31-character limit of names. */
create generator gen_rmm_piletypes_cpm_id;

/* TESTPLACE holds a test place id, LINK_METHOD the testplace_methods value. */
create table pileinfo (
  id integer not null primary key,
  length double precision,
  width double precision,
  height double precision,
  link_section integer,
  link_piletype integer,
  testplace integer references testplaces(id) on delete cascade,
  link_method integer
);
create generator gen_pileinfo_id;

commit;

/* 4.H Shallow foundations, 4.J FEA results for the report */

/* Read by position after select first 1 *: keep the column order. */
create table shallowfoundation_rep (
  id integer not null primary key,
  method varchar(100),
  drain varchar(100),
  form varchar(100),
  depth double precision,
  width double precision,
  len double precision,
  load_angle double precision,
  found_angle double precision,
  el double precision,
  bl double precision,
  k1 double precision,
  k2 double precision,
  fu double precision,
  nu double precision,
  link_testplace integer,
  link_building integer
);
create generator gen_shallowfoundation_rep_id;

create table shallowcapacityinfo (
  id integer not null primary key,
  length double precision,
  width double precision,
  height double precision,
  testplace integer references testplaces(id) on delete cascade
);
create generator gen_shallowcapacityinfo_id;

/* TASKTYPE is a dictionary key (LBL_ELASTICFOUNDATIONTASK ...). */
create table report_fem (
  id integer not null primary key,
  tasktype varchar(100),
  cut blob sub_type binary,
  stepx double precision,
  stepy double precision,
  stepz double precision,
  marginx double precision,
  marginy double precision,
  marginz double precision,
  section blob sub_type binary
);
create generator gen_report_fem_id;

create table fem_task_info (
  id integer not null primary key,
  task_link integer references report_fem(id) on delete cascade,
  param1 double precision,
  param2 double precision,
  param3 double precision,
  param4 double precision,
  use_gamma integer
);
create generator gen_fem_task_info_id;

commit;

/* 4.L Reports */

create table report_groups (
  id integer not null primary key,
  mnemo varchar(100) not null,
  ord integer default 0
);
create generator gen_report_groups_id;

create table report_pages (
  id integer not null primary key,
  mnemo varchar(100) not null unique
);
create generator gen_report_pages_id;

/* A page in a group: CHECKED '1' prints it, MAIN 1 marks the group's main page. */
create table rmm_rpg_rp (
  id integer not null primary key,
  link_report_groups integer references report_groups(id) on delete cascade,
  link_report_pages integer references report_pages(id) on delete cascade,
  checked varchar(10) default '1',
  main integer default 0 not null,
  ord integer default 0
);
create generator gen_rmm_rpg_rp_id;

/* Test types a report group covers. */
create table rmm_rpg_testtypes (
  id integer not null primary key,
  link_report_groups integer not null references report_groups(id) on delete cascade,
  link_testtypes integer not null
);
create generator gen_rmm_rpg_testtypes_id;

commit;

/* Normative and lookup tables (read-only). Their rows come with the calculations that use
   them; columns read by position after "select *" are kept in that order. */

/* SP 22.13330 table 5.8: coefficient alpha by ksi = 2z/b, nu = l/b and foundation type. */
create table table_sp22t58 (
  ksi double precision,
  nu double precision,
  alpha double precision,
  foundationtype integer
);
create generator gen_table_sp22t58_id;

create table table_sp22t512 (
  nc double precision,
  nq double precision,
  ny double precision,
  theta double precision,
  phi double precision
);
create generator gen_table_sp22t512_id;

create table terzaghimethod_n (
  nc double precision,
  nq double precision,
  ny double precision,
  phi double precision
);
create generator gen_terzaghimethod_n_id;

create table meyerhofmethod_n (
  nc double precision,
  nq double precision,
  ny double precision,
  phi double precision
);
create generator gen_meyerhofmethod_n_id;

create table tablesoilresistsp22t54 (
  soil integer,
  yc1 double precision,
  yc2lh4 double precision,
  yc2lh1_5 double precision
);
create generator gen_tablesoilresistsp22t54_id;

create table tablesoilresistsp22t55 (
  fi double precision,
  my double precision,
  mq double precision,
  mc double precision
);
create generator gen_tablesoilresistsp22t55_id;

create table tablepile73 (
  il double precision,
  h double precision,
  fi double precision
);
create generator gen_tablepile73_id;

create table tablepile77lab (
  a1 double precision,
  a2 double precision,
  a3 double precision,
  a41 double precision,
  a42 double precision,
  dh double precision,
  phi double precision
);
create generator gen_tablepile77lab_id;

create table tablepilesp72lab (
  h double precision,
  il double precision,
  rsand double precision,
  rclay double precision
);
create generator gen_tablepilesp72lab_id;

create table tablepile710lab (
  a1 double precision,
  a2 double precision,
  phi double precision
);
create generator gen_tablepile710lab_id;

create table tablepilesp24t716 (
  qs integer,
  b1sc double precision,
  b1dr double precision,
  fs integer,
  bis double precision,
  bic double precision
);
create generator gen_tablepilesp24t716_id;

create table tablepilesp24t717 (
  qc integer,
  rs integer,
  rc integer,
  fs integer,
  fc integer
);
create generator gen_tablepilesp24t717_id;

create table tablepileapimethodnq (
  phi double precision,
  nq double precision,
  pc double precision
);
create generator gen_tablepileapimethodnq_id;

create table tablepilelcpc (
  link_soiltype integer,
  a integer,
  fsmin double precision,
  fsmax double precision,
  qcmin integer,
  qcmax integer,
  category integer,
  group_a integer,
  k double precision
);
create generator gen_tablepilelcpc_id;

create table tablepeck57 (
  n integer,
  gamma integer,
  idp integer,
  phi integer
);
create generator gen_tablepeck57_id;

create table tablepeck58 (
  n60 integer,
  cu integer
);
create generator gen_tablepeck58_id;

create table tabletokimatsu (
  csr double precision,
  n60 double precision,
  ev double precision
);
create generator gen_tabletokimatsu_id;

create table tablestamp_kp (
  hd integer,
  kp double precision
);
create generator gen_tablestamp_kp_id;

/* Teh and Houlsby time factors by dissipation percentage. */
create table ch_teh_houlsby (
  tperc double precision,
  t0 double precision,
  t1 double precision,
  t5 double precision,
  t10 double precision
);
create generator gen_ch_teh_houlsby_id;

/* Dynamic probing corrections K1 by depth and equipment type, K2 by depth and soil class. */
create table dynamictest_k1 (
  mindepth double precision,
  maxdepth double precision,
  eqtype integer,
  k1 double precision
);
create generator gen_dynamictest_k1_id;

create table dynamictest_k2 (
  mindepth double precision,
  maxdepth double precision,
  soiltypeclass integer,
  k2 double precision
);
create generator gen_dynamictest_k2_id;

/* Frozen ground (SP 25.13330). Positional columns: see models/FreezeFound*.cs. */

/* Towns: [0] number, [1] region, [2] name, [3] latitude, [4] longitude, [5] coefficient. */
create table tablefdh_o (
  num integer,
  rgn varchar(255),
  name varchar(255),
  lat double precision,
  lon double precision,
  o double precision
);
create generator gen_tablefdh_o_id;

/* [1 + soil + k]: soil 0 clay, 1 sand, 2 limestone. */
create table tablefdh_raf (
  tc double precision,
  v1 double precision,
  v2 double precision,
  v3 double precision,
  v4 double precision,
  v5 double precision,
  v6 double precision
);
create generator gen_tablefdh_raf_id;

/* [4 .. 15]: the temperatures -0.3, -0.5, -1, -1.5, -2, -2.5, -3, -3.5, -4, -6, -8, -10 C. */
create table tablefdh_r (
  bool integer,
  ice integer,
  h double precision,
  type integer,
  t03 double precision,
  t05 double precision,
  t10 double precision,
  t15 double precision,
  t20 double precision,
  t25 double precision,
  t30 double precision,
  t35 double precision,
  t40 double precision,
  t60 double precision,
  t80 double precision,
  t100 double precision
);
create generator gen_tablefdh_r_id;

create table tablefdh_de (
  z double precision,
  d1 double precision,
  d2 double precision,
  d3 double precision,
  d4 double precision,
  d5 double precision,
  d6 double precision
);
create generator gen_tablefdh_de_id;

/* [2 .. 6]: the depths 1, 3, 5, 7, 10 m. */
create table tablefdh_tio (
  to_tbf double precision,
  b double precision,
  z1 double precision,
  z3 double precision,
  z5 double precision,
  z7 double precision,
  z10 double precision
);
create generator gen_tablefdh_tio_id;

/* [0] depth limit, [1 + kx]. */
create table tablefdh_zcflf (
  zmax integer,
  k0 double precision,
  k1 double precision,
  k2 double precision,
  k3 double precision,
  k4 double precision,
  k5 double precision
);
create generator gen_tablefdh_zcflf_id;

/* [3 .. 6]: l/b up to 1, 2, 3, 5. */
create table tablefdh_k (
  k integer,
  zb double precision,
  circ double precision,
  lb1 double precision,
  lb2 double precision,
  lb3 double precision,
  lb5 double precision
);
create generator gen_tablefdh_k_id;

/* [2 .. 5]: coarse, sand, loam, clay. */
create table tablefdh_kui (
  zb double precision,
  kh double precision,
  coarse double precision,
  sand double precision,
  loam double precision,
  clay double precision
);
create generator gen_tablefdh_kui_id;

/* [1 .. 7]: a/b up to 1, 1.4, 1.8, 2.4, 3.2, 5, 10. */
create table tablefdh_kab (
  zb double precision,
  ab10 double precision,
  ab14 double precision,
  ab18 double precision,
  ab24 double precision,
  ab32 double precision,
  ab50 double precision,
  ab100 double precision
);
create generator gen_tablefdh_kab_id;

/* [1] sand; [1 .. 9] clay by IL up to 0.2 ... 1. */
create table tablefdh_fni (
  h double precision,
  f1 double precision,
  f2 double precision,
  f3 double precision,
  f4 double precision,
  f5 double precision,
  f6 double precision,
  f7 double precision,
  f8 double precision,
  f9 double precision
);
create generator gen_tablefdh_fni_id;

/* ID00 is the depth (1-8, 10, 15 ... 40 m), [1 + il]. */
create table tablefdh_fi (
  id00 integer,
  f0 double precision,
  f1 double precision,
  f2 double precision,
  f3 double precision,
  f4 double precision,
  f5 double precision,
  f6 double precision,
  f7 double precision,
  f8 double precision
);
create generator gen_tablefdh_fi_id;

/* Row = soil group (0-2), column = jj - 1. */
create table tablefdh_tfh (
  c1 double precision,
  c2 double precision,
  c3 double precision
);
create generator gen_tablefdh_tfh_id;

/* [1] region, [2] town, [3] Mt (frost index). */
create table min_depth_default (
  id integer not null primary key,
  region varchar(255),
  city varchar(255),
  mt double precision
);
create generator gen_min_depth_default_id;

commit;

/* Id triggers: an insert without an id takes the next value of the table's generator, the
   same one the program reads with GetId, so client-side and trigger ids never collide. */

set term ^ ;

create trigger bedcoefficientcolor_bi for bedcoefficientcolor active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_bedcoefficientcolor_id, 1);
end^

create trigger buildings_bi for buildings active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_buildings_id, 1);
end^

create trigger buildings_plan_bi for buildings_plan active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_buildings_plan_id, 1);
end^

create trigger buildings_relief_bi for buildings_relief active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_buildings_relief_id, 1);
end^

create trigger buildingtypes_bi for buildingtypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_buildingtypes_id, 1);
end^

create trigger calcchars_bi for calcchars active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_calcchars_id, 1);
end^

create trigger calcmethods_bi for calcmethods active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_calcmethods_id, 1);
end^

create trigger calcpilemethods_bi for calcpilemethods active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_calcpilemethods_id, 1);
end^

create trigger calcplan_bi for calcplan active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_calcplan_id, 1);
end^

create trigger calcsettlements_bi for calcsettlements active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_calcsettlements_id, 1);
end^

create trigger calculations_bi for calculations active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_calculations_id, 1);
end^

create trigger chartypes_bi for chartypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_chartypes_id, 1);
end^

create trigger depthint_bi for depthint active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_depthint_id, 1);
end^

create trigger dictionary_bi for dictionary active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_dictionary_id, 1);
end^

create trigger dissipationtestdata_bi for dissipationtestdata active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_dissipationtestdata_id, 1);
end^

create trigger dissipationtests_bi for dissipationtests active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_dissipationtests_id, 1);
end^

create trigger eqfilestruct_bi for eqfilestruct active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_eqfilestruct_id, 1);
end^

create trigger eqfilestructdetl_bi for eqfilestructdetl active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_eqfilestructdetl_id, 1);
end^

create trigger eqparamtypes_bi for eqparamtypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_eqparamtypes_id, 1);
end^

create trigger eqtypes_dynamic_bi for eqtypes_dynamic active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_eqtypes_dynamic_id, 1);
end^

create trigger equipment_bi for equipment active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_equipment_id, 1);
end^

create trigger equipparams_bi for equipparams active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_equipparams_id, 1);
end^

create trigger equiptypes_bi for equiptypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_equiptypes_id, 1);
end^

create trigger fem_task_info_bi for fem_task_info active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_fem_task_info_id, 1);
end^

create trigger foundationtypes_bi for foundationtypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_foundationtypes_id, 1);
end^

create trigger gensoiltypes_bi for gensoiltypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_gensoiltypes_id, 1);
end^

create trigger geometrization_bi for geometrization active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_geometrization_id, 1);
end^

create trigger geometrizationcolor_bi for geometrizationcolor active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_geometrizationcolor_id, 1);
end^

create trigger geomodels_bi for geomodels active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_geomodels_id, 1);
end^

create trigger geoplans_bi for geoplans active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_geoplans_id, 1);
end^

create trigger geosection_bi for geosection active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_geosection_id, 1);
end^

create trigger geosection_tp_info_bi for geosection_tp_info active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_geosection_tp_info_id, 1);
end^

create trigger gost_soiltypes_bi for gost_soiltypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_gost_soiltypes_id, 1);
end^

create trigger groundwaters_bi for groundwaters active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_groundwaters_id, 1);
end^

create trigger ige_chars_bi for ige_chars active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_ige_chars_id, 1);
end^

create trigger ige_chartypes_bi for ige_chartypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_ige_chartypes_id, 1);
end^

create trigger ige_table_bi for ige_table active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_ige_table_id, 1);
end^

create trigger languages_bi for languages active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_languages_id, 1);
end^

create trigger layers_bi for layers active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_layers_id, 1);
end^

create trigger liquifaction_bi for liquifaction active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_liquifaction_id, 1);
end^

create trigger litologic_column_bi for litologic_column active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_litologic_column_id, 1);
end^

create trigger min_depth_default_bi for min_depth_default active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_min_depth_default_id, 1);
end^

create trigger paramtypes_bi for paramtypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_paramtypes_id, 1);
end^

create trigger pileinfo_bi for pileinfo active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_pileinfo_id, 1);
end^

create trigger piletypes_bi for piletypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_piletypes_id, 1);
end^

create trigger projects_bi for projects active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_projects_id, 1);
end^

create trigger rasterimg_bi for rasterimg active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rasterimg_id, 1);
end^

create trigger regoptions_bi for regoptions active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_regoptions_id, 1);
end^

create trigger report_fem_bi for report_fem active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_report_fem_id, 1);
end^

create trigger report_groups_bi for report_groups active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_report_groups_id, 1);
end^

create trigger report_pages_bi for report_pages active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_report_pages_id, 1);
end^

create trigger rmm_eqtypes_calcmethods_bi for rmm_eqtypes_calcmethods active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_eqtypes_calcmethods_id, 1);
end^

create trigger rmm_eqtypes_eqptypes_bi for rmm_eqtypes_eqptypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_eqtypes_eqptypes_id, 1);
end^

create trigger rmm_eqtypes_paramtypes_bi for rmm_eqtypes_paramtypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_eqtypes_paramtypes_id, 1);
end^

create trigger rmm_geosection_buildings_bi for rmm_geosection_buildings active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_geosection_buildings_id, 1);
end^

create trigger rmm_geosection_geoplans_bi for rmm_geosection_geoplans active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_geosection_geoplans_id, 1);
end^

create trigger rmm_piletypes_cpm_bi for rmm_piletypes_calcpilemethods active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_piletypes_cpm_id, 1);
end^

create trigger rmm_rpg_rp_bi for rmm_rpg_rp active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_rpg_rp_id, 1);
end^

create trigger rmm_rpg_testtypes_bi for rmm_rpg_testtypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_rpg_testtypes_id, 1);
end^

create trigger rmm_stc_calcmethods_bi for rmm_stc_calcmethods active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_stc_calcmethods_id, 1);
end^

create trigger rmm_tp_calcmethods_bi for rmm_tp_calcmethods active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_rmm_tp_calcmethods_id, 1);
end^

create trigger sampledata_bi for sampledata active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_sampledata_id, 1);
end^

create trigger samples_bi for samples active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_samples_id, 1);
end^

create trigger sectiontype_bi for sectiontype active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_sectiontype_id, 1);
end^

create trigger settinggroup_bi for settinggroup active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_settinggroup_id, 1);
end^

create trigger settings_bi for settings active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_settings_id, 1);
end^

create trigger settlements_bi for settlements active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_settlements_id, 1);
end^

create trigger shallowcapacityinfo_bi for shallowcapacityinfo active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_shallowcapacityinfo_id, 1);
end^

create trigger shallowfoundation_rep_bi for shallowfoundation_rep active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_shallowfoundation_rep_id, 1);
end^

create trigger soiltypeclasses_bi for soiltypeclasses active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_soiltypeclasses_id, 1);
end^

create trigger soiltypes_bi for soiltypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_soiltypes_id, 1);
end^

create trigger sp4713330_bi for sp4713330 active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_sp4713330_id, 1);
end^

create trigger stamptestdata_bi for stamptestdata active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stamptestdata_id, 1);
end^

create trigger stamptests_bi for stamptests active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stamptests_id, 1);
end^

create trigger stamp_lithologic_bi for stamp_lithologic active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stamp_lithologic_id, 1);
end^

create trigger stat_column_bi for stat_column active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_column_id, 1);
end^

create trigger stat_filter_bi for stat_filter active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_filter_id, 1);
end^

create trigger stat_ige_bi for stat_ige active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_ige_id, 1);
end^

create trigger stat_inpdata_bi for stat_inpdata active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_inpdata_id, 1);
end^

create trigger stat_inpmapping_bi for stat_inpmapping active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_inpmapping_id, 1);
end^

create trigger stat_inpmappingdetl_bi for stat_inpmappingdetl active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_inpmappingdetl_id, 1);
end^

create trigger stat_model_bi for stat_model active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_model_id, 1);
end^

create trigger stat_row_bi for stat_row active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_row_id, 1);
end^

create trigger stat_varcrit_bi for stat_varcrit active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_varcrit_id, 1);
end^

create trigger stat_varpredict_bi for stat_varpredict active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_varpredict_id, 1);
end^

create trigger stat_dependency_bi for stat_dependency active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_dependency_id, 1);
end^

create trigger stat_modelmember_bi for stat_modelmember active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_modelmember_id, 1);
end^

create trigger stat_project_bi for stat_project active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_stat_project_id, 1);
end^

create trigger surface_faces_bi for surface_faces active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_surface_faces_id, 1);
end^

create trigger temptests_bi for temptests active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_temptests_id, 1);
end^

create trigger temptestsdata_bi for temptestsdata active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_temptestsdata_id, 1);
end^

create trigger testparams_bi for testparams active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_testparams_id, 1);
end^

create trigger testplaces_bi for testplaces active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_testplaces_id, 1);
end^

create trigger tests_bi for tests active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_tests_id, 1);
end^

create trigger testtypes_bi for testtypes active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_testtypes_id, 1);
end^

create trigger units_bi for units active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_units_id, 1);
end^

create trigger vstestdata_bi for vstestdata active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_vstestdata_id, 1);
end^

create trigger vstests_bi for vstests active before insert position 0 as
begin
  if (new.id is null) then new.id = gen_id(gen_vstests_id, 1);
end^

/* DATE_UPDATE follows every change of a project (the start opens the latest one). */
create trigger projects_bu for projects active before update position 0 as
begin
  new.date_update = current_timestamp;
end^

set term ; ^

commit;

/* Stored procedures and functions */

create exception e_dorvatra 'dorvatra: operation refused';

set term ^ ;

/* Stores the value of equipment parameter P_NM (EQPARAMTYPES.NM) of equipment P_EQUIPMENT:
   VAL, VAL_INT and VAL_STR are written as given (the datatype tells which one counts). Where
   several parameter kinds share the name, the one of the equipment's type is taken. */
create procedure epupd (p_equipment integer, p_nm varchar(50), p_dblval double precision,
  p_intval integer, p_strval varchar(1000))
as
declare variable ptid integer;
begin
  select first 1 pt.id from eqparamtypes pt where pt.nm = :p_nm
    order by case when exists (select 1 from rmm_eqtypes_eqptypes r join equipment e on e.link_equiptypes = r.link_eqtypes
                               where e.id = :p_equipment and r.link_eqptypes = pt.id) then 0 else 1 end, pt.id
    into :ptid;
  if (ptid is null) then
    exception e_dorvatra 'Unknown equipment parameter ' || coalesce(p_nm, '');
  update or insert into equipparams (link_equipment, link_eqparamtypes, val, val_int, val_str)
    values (:p_equipment, :ptid, :p_dblval, :p_intval, :p_strval)
    matching (link_equipment, link_eqparamtypes);
end^

/* Writes the value of setting P_MNEMO; the setting's datatype tells which value counts
   (colours come as "A|R|G|B" in P_STRVAL). */
create procedure setupd (p_mnemo varchar(100), p_dblval double precision, p_intval integer,
  p_strval varchar(2000))
as
begin
  update settings set val = :p_dblval, val_int = :p_intval, val_str = :p_strval where mnemo = :p_mnemo;
end^

/* Value of the measured or derived parameter P_NM (PARAMTYPES.NM, case-sensitive) of a layer. */
create function f_pv (p_layer integer, p_nm varchar(50)) returns double precision
as
declare variable v double precision;
begin
  select first 1 tp.val from testparams tp join paramtypes pt on pt.id = tp.link_paramtypes
    where tp.link_layers = :p_layer and pt.nm = :p_nm
    into :v;
  return v;
end^

/* Value of the computed characteristic P_NM (CHARTYPES.NM) of a layer: the result of the method
   chosen for the test place (RMM_TP_CALCMETHODS) first, else of a default method, else the first. */
create function f_cv (p_layer integer, p_nm varchar(50)) returns double precision
as
declare variable v double precision;
declare variable tpid integer;
begin
  select t.link_testplaces from layers l join tests t on t.id = l.link_tests where l.id = :p_layer into :tpid;
  select first 1 cc.val
    from calcplan cp
    join calculations c on c.link_calcplan = cp.id
    join chartypes ct on ct.id = c.link_chartypes
    join calcchars cc on cc.link_calculations = c.id
    left join calcmethods cm on cm.id = c.link_calcmethods
    where cp.link_layers = :p_layer and ct.nm = :p_nm
    order by case when exists (select 1 from rmm_tp_calcmethods r where r.link_testplaces = :tpid
                               and r.link_chartypes = c.link_chartypes and r.link_calcmethods = c.link_calcmethods) then 0 else 1 end,
             coalesce(cm.isdefault, 0) desc, c.id
    into :v;
  return v;
end^

/* Item P_IDX (from 0) of a combo datatype "I|KEY0|KEY1|...", or null. */
create function f_combo_item (p_list varchar(500), p_idx integer) returns varchar(100)
as
declare variable rest varchar(500);
declare variable i integer = -1;
declare variable p integer;
begin
  if (p_list is null or p_idx is null or p_idx < 0) then return null;
  rest = p_list || '|';
  p = position('|' in rest);
  while (p > 0) do
  begin
    if (i = p_idx) then return substring(rest from 1 for p - 1);
    rest = substring(rest from p + 1);
    i = i + 1;
    p = position('|' in rest);
  end
  return null;
end^

/* A layer's parameter P_NM, else its characteristic P_NM. */
create function f_lv (p_layer integer, p_nm varchar(50)) returns double precision
as
begin
  return coalesce(f_pv(p_layer, p_nm), f_cv(p_layer, p_nm));
end^

set term ; ^

commit;

/* 5. Views */

/* 5.A Plan */

create view v_buildings_plan (id, link_buildings, linenum, x1, y1, x2, y2, linelen) as
  select bp.id, bp.link_buildings, bp.linenum, bp.x1, bp.y1, bp.x2, bp.y2,
         sqrt(power(coalesce(bp.x2, 0) - coalesce(bp.x1, 0), 2) + power(coalesce(bp.y2, 0) - coalesce(bp.y1, 0), 2))
  from buildings_plan bp;

create view v_buildingtypes (id, mnemo, lng) as
  select bt.id, coalesce(d.shortname, bt.mnemo), lg.id
  from buildingtypes bt cross join languages lg
  left join dictionary d on d.mnemo = bt.mnemo and d.link_languages = lg.id;

create view v_foundationtypes (id, nm, lng, mnemo, def_tens_ratio) as
  select ft.id, coalesce(d.shortname, ft.mnemo), lg.id, ft.mnemo, ft.def_tens_ratio
  from foundationtypes ft cross join languages lg
  left join dictionary d on d.mnemo = ft.mnemo and d.link_languages = lg.id;

/* 5.D Classifiers */

create view v_testtypes (id, mnemo, cmtmnemo, calctypes, lng) as
  select tt.id, coalesce(d.shortname, tt.mnemo), coalesce(d2.shortname, tt.cmtmnemo), tt.calctypes, lg.id
  from testtypes tt cross join languages lg
  left join dictionary d on d.mnemo = tt.mnemo and d.link_languages = lg.id
  left join dictionary d2 on d2.mnemo = tt.cmtmnemo and d2.link_languages = lg.id;

create view v_soiltypes (id, mnemo, color, icmin, icmax, link_testtypes, num, link_soiltypeclasses, lng) as
  select st.id, coalesce(d.shortname, st.mnemo), st.color, st.icmin, st.icmax, st.link_testtypes, st.num,
         st.link_soiltypeclasses, lg.id
  from soiltypes st cross join languages lg
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id;

create view v_gensoiltypes (id, mnemo, code, lng) as
  select g.id, coalesce(d.shortname, g.mnemo), g.code, lg.id
  from gensoiltypes g cross join languages lg
  left join dictionary d on d.mnemo = g.mnemo and d.link_languages = lg.id;

create view v_paramtypeslist (id, charnm, charunt, utfnm, nm, unitsmnemo, geom_use, lng) as
  select pt.id, d.shortname, du.shortname, pt.utfnm, pt.nm, pt.unitsmnemo, pt.geom_use, lg.id
  from paramtypes pt cross join languages lg
  left join dictionary d on d.mnemo = pt.mnemo and d.link_languages = lg.id
  left join dictionary du on du.mnemo = pt.unitsmnemo and du.link_languages = lg.id;

create view v_chartypeslist (id, charnm, utfnm, nm, mnemo, unitsmnemo, user_char, geom_use, param_nm, lng, charunt) as
  select ct.id, coalesce(d.shortname, ct.mnemo), ct.utfnm, ct.nm, ct.mnemo, ct.unitsmnemo, ct.user_char, ct.geom_use,
         ct.param_nm, lg.id, du.shortname
  from chartypes ct cross join languages lg
  left join dictionary d on d.mnemo = ct.mnemo and d.link_languages = lg.id
  left join dictionary du on du.mnemo = ct.unitsmnemo and du.link_languages = lg.id;

create view v_sp4713330 (id, qc, depth, fs, pd, e, phi, c, il, source_id, soiltype, gensoiltype) as
  select id, qc, depth, fs, pd, e, phi, c, il, source_id, soiltype, gensoiltype from sp4713330;

/* Units a value can be shown in: every unit with the same root unit as UNT_MNEMO. */
create view v_units (unt_mnemo, unt_mnemolist, id, ratio_parent) as
  select u.mnemo, u2.mnemo, u2.id, u2.ratio_parent
  from units u
  join units u2 on coalesce(nullif(u2.parent, 0), u2.id) = coalesce(nullif(u.parent, 0), u.id);

/* 5.C Equipment */

create view v_equipparams (link_equipment, nm, val, val_int, val_str, datatype, id, link_eqparamtypes, mnemo, unitsmnemo) as
  select ep.link_equipment, pt.nm, ep.val, ep.val_int, ep.val_str, pt.datatype, ep.id, ep.link_eqparamtypes, pt.mnemo, pt.unitsmnemo
  from equipparams ep join eqparamtypes pt on pt.id = ep.link_eqparamtypes;

create view v_equiptypes (id, nm, testtype, mnemo, ord) as
  select et.id, et.nm, et.link_testtypes, et.mnemo, et.ord from equiptypes et;

create view v_equiptypesdynamic (id, mnemo, lng) as
  select ed.id, coalesce(d.shortname, ed.mnemo), lg.id
  from eqtypes_dynamic ed cross join languages lg
  left join dictionary d on d.mnemo = ed.mnemo and d.link_languages = lg.id;

/* Parameters an equipment type imports from its files. */
create view v_paramtypes (id, utfnm, unitsmnemo, nm, mnemo, link_eqtypes) as
  select pt.id, pt.utfnm, pt.unitsmnemo, pt.nm, pt.mnemo, r.link_eqtypes
  from paramtypes pt join rmm_eqtypes_paramtypes r on r.link_paramtypes = pt.id;

/* 5.D Calculation methods */

create view v_calcmethods (id, mnemo, isdefault, addprmnm, addprmval, eqtype, soiltypeclass, chartype, ord) as
  select cm.id, cm.mnemo, cm.isdefault, cm.addprmnm, cm.addprmval, e.link_eqtypes, s.link_soiltypeclasses, cm.link_chartypes, cm.calcorder
  from calcmethods cm
  join rmm_eqtypes_calcmethods e on e.link_calcmethods = cm.id
  join rmm_stc_calcmethods s on s.link_calcmethods = cm.id;

create view v_calcmethod (id, mnemo, calctypes, calcorder, link_chartypes, method, k1, k2, k3, k4, k5, k6, k7, k8, k9, k10, isdefault, lng) as
  select cm.id, coalesce(d.shortname, cm.mnemo), cm.calctypes, cm.calcorder, cm.link_chartypes, cm.method,
         cm.k1, cm.k2, cm.k3, cm.k4, cm.k5, cm.k6, cm.k7, cm.k8, cm.k9, cm.k10, cm.isdefault, lg.id
  from calcmethods cm cross join languages lg
  left join dictionary d on d.mnemo = cm.mnemo and d.link_languages = lg.id;

create view v_chartypes (id, mnemo, eqtype, soiltypeclass, ord) as
  select distinct ct.id, ct.mnemo, e.link_eqtypes, s.link_soiltypeclasses, ct.ord
  from chartypes ct
  join calcmethods cm on cm.link_chartypes = ct.id
  join rmm_eqtypes_calcmethods e on e.link_calcmethods = cm.id
  join rmm_stc_calcmethods s on s.link_calcmethods = cm.id;

create view v_calcmethstc (id, mnemo, eqtype, ord) as
  select distinct stc.id, stc.mnemo, e.link_eqtypes, stc.ord
  from soiltypeclasses stc
  join rmm_stc_calcmethods s on s.link_soiltypeclasses = stc.id
  join rmm_eqtypes_calcmethods e on e.link_calcmethods = s.link_calcmethods;

create view v_calcmetheqtypes (id, mnemo, link_testtypes, nm, ord) as
  select et.id, et.mnemo, et.link_testtypes, et.nm, et.ord
  from equiptypes et
  where exists (select 1 from rmm_eqtypes_calcmethods e where e.link_eqtypes = et.id);

/* Every method of an equipment type, once per soil-type class, in calculation order. */
create view v_all_cm (id, mnemo, chartype, method, addprmnm, addprmval, stclass, equation, eqtype, calcorder) as
  select cm.id, cm.mnemo, cm.link_chartypes, cm.method, cm.addprmnm, cm.addprmval, s.link_soiltypeclasses, cm.equation,
         e.link_eqtypes, cm.calcorder
  from calcmethods cm
  join rmm_eqtypes_calcmethods e on e.link_calcmethods = cm.id
  join rmm_stc_calcmethods s on s.link_calcmethods = cm.id
  order by cm.calcorder, cm.id;

/* Regional options: methods flagged REGOPTIONS = '1' per equipment type and soil-type class with
   their stored options (ROID 0 and zero coefficients where none is stored yet). Names are
   dictionary keys. Ordered by ETID, STID as RegOptions groups the rows. */
create view v_regoptions (etid, etnm, stid, stnm, ctid, ctnm, cmid, cmnm, equation, roid, ronm, rochkd, a, b, w, gammaz) as
  select et.id, et.mnemo, stc.id, stc.mnemo, coalesce(ct.id, 0), ct.mnemo, cm.id, cm.mnemo, cm.equation,
         coalesce(ro.id, 0), ro.nm, coalesce(ro.checked, '0'),
         coalesce(ro.a, 0), coalesce(ro.b, 0), coalesce(ro.w, 0), coalesce(ro.gammaz, 0)
  from calcmethods cm
  join rmm_eqtypes_calcmethods e on e.link_calcmethods = cm.id
  join equiptypes et on et.id = e.link_eqtypes
  join rmm_stc_calcmethods s on s.link_calcmethods = cm.id
  join soiltypeclasses stc on stc.id = s.link_soiltypeclasses
  left join chartypes ct on ct.id = cm.link_chartypes
  left join regoptions ro on ro.link_calcmethods = cm.id
  where cm.regoptions = '1'
  order by et.id, stc.id, cm.id, ro.id;

/* 5.B Test places, layers, test data */

/* One row per test of a test place (a place without a test gives one row with nulls). */
create view v_testplaces (id, nm, link_buildings, eqtypecode, link_equiptypes, link_testtypes, link_tests, link_equipment) as
  select tp.id, tp.nm, tp.link_buildings, et.nm, eq.link_equiptypes, t.link_testtypes, t.id, t.link_equipment
  from testplaces tp
  left join tests t on t.link_testplaces = tp.id
  left join equipment eq on eq.id = t.link_equipment
  left join equiptypes et on et.id = eq.link_equiptypes;

create view v_layers (id, lng, link_tests, depth, link_soiltypes, link_gensoiltypes, num, soiltype, link_soiltypes2010, num2010, color2010, color) as
  select l.id, lg.id, l.link_tests, l.depth, l.link_soiltypes, l.link_gensoiltypes, l.num,
         coalesce(d.shortname, st.mnemo), l.link_soiltypes2010, l.num2010, st2.color, st.color
  from layers l cross join languages lg
  left join soiltypes st on st.id = l.link_soiltypes
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id
  left join soiltypes st2 on st2.id = l.link_soiltypes2010;

/* Everything stored for the layers of a test: TP 'P' rows are parameters (TPID = TESTPARAMS.ID,
   LINK_PARAMTYPES = parameter type), TP 'C' rows are results (TPID = CALCCHARS.ID,
   LINK_PARAMTYPES = characteristic type, CM = method, CALCID = calculation); CPID is the layer's
   calculation plan. A layer without parameters still gives one row with TP null. */
create view v_testdetl (id, link_tests, depth, num, link_soiltypes, link_gensoiltypes, tpid, link_paramtypes, val, tp,
                        cm, cpid, calcid, lng, soiltype, color, val_str) as
  select l.id, l.link_tests, l.depth, l.num, l.link_soiltypes, l.link_gensoiltypes,
         p.id, p.link_paramtypes, p.val, cast(case when p.id is null then null else 'P' end as varchar(1)),
         cast(null as integer), (select first 1 cp.id from calcplan cp where cp.link_layers = l.id order by cp.id),
         cast(null as integer), lg.id, coalesce(d.shortname, st.mnemo), st.color, cast(null as varchar(1000))
  from layers l cross join languages lg
  left join testparams p on p.link_layers = l.id
  left join soiltypes st on st.id = l.link_soiltypes
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id
  union all
  select l.id, l.link_tests, l.depth, l.num, l.link_soiltypes, l.link_gensoiltypes,
         cc.id, c.link_chartypes, cc.val, 'C', c.link_calcmethods, cp.id, c.id, lg.id,
         coalesce(d.shortname, st.mnemo), st.color, cc.val_str
  from layers l cross join languages lg
  join calcplan cp on cp.link_layers = l.id
  join calculations c on c.link_calcplan = cp.id
  join calcchars cc on cc.link_calculations = c.id
  left join soiltypes st on st.id = l.link_soiltypes
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id;

/* Raw CPT readings of the layers of a test. */
create view v_readings (id, link_tests, depth, qc, fs, u) as
  select l.id, l.link_tests, l.depth, f_pv(l.id, 'qc'), f_pv(l.id, 'fs'), f_pv(l.id, 'u2')
  from layers l;

create view v_groundwaters (id, link_tests, initdepth, finaldepth, num, link_testplaces) as
  select g.id, t.id, g.initdepth, g.finaldepth, g.num, g.link_testplaces
  from groundwaters g join tests t on t.link_testplaces = g.link_testplaces;

create view v_otherparams (id, link_tests, depth, vs, temp, inclination) as
  select l.id, l.link_tests, l.depth, f_pv(l.id, 'Vs'), f_pv(l.id, 'temp'), f_pv(l.id, 'inclination')
  from layers l;

/* Static probing interpretation per layer; SOILTYPE is translated, COLOR is the soil type's. */
create view v_baseinterpretation (id, link_tests, link_languages, depth, qc, fs, u2, qt, bq, rf, qtn, soiltype, ic,
                                  gamma, sigmav, sigmav2, color, vs, temp, fr, u0, link_soiltypes) as
  select l.id, l.link_tests, lg.id, l.depth, f_pv(l.id, 'qc'), f_pv(l.id, 'fs'), f_pv(l.id, 'u2'), f_pv(l.id, 'qt'),
         f_pv(l.id, 'Bq'), f_pv(l.id, 'Rf'), f_pv(l.id, 'Qtn'), coalesce(d.shortname, st.mnemo), f_pv(l.id, 'Ic'),
         f_pv(l.id, 'Gamma'), f_pv(l.id, 'SigmaV'), f_pv(l.id, 'SigmaV2'), st.color, f_pv(l.id, 'Vs'), f_pv(l.id, 'temp'),
         f_pv(l.id, 'Fr'), f_pv(l.id, 'u0'), l.link_soiltypes
  from layers l cross join languages lg
  left join soiltypes st on st.id = l.link_soiltypes
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id;

/* Dynamic probing interpretation per layer; C is the product of the corrections Ce, Cb, Cs, Cr,
   NN the parameter n. */
create view v_baseinterpretation_dt (id, link_tests, link_languages, depth, n, n60, soiltype, color, c, ce, cb, cs, cr,
                                     a, k1, k2, pd, nn, link_soiltypes) as
  select x.id, x.link_tests, x.lng, x.depth, x.n, x.n60, x.soiltype, x.color, x.ce * x.cb * x.cs * x.cr,
         x.ce, x.cb, x.cs, x.cr, x.a, x.k1, x.k2, x.pd, x.nn, x.link_soiltypes
  from (select l.id, l.link_tests, lg.id lng, l.depth, f_pv(l.id, 'N') n, f_pv(l.id, 'N60') n60,
               coalesce(d.shortname, st.mnemo) soiltype, st.color, f_pv(l.id, 'Ce') ce, f_pv(l.id, 'Cb') cb,
               f_pv(l.id, 'Cs') cs, f_pv(l.id, 'Cr') cr, f_pv(l.id, 'A') a, f_pv(l.id, 'K1') k1, f_pv(l.id, 'K2') k2,
               f_pv(l.id, 'Pd') pd, f_pv(l.id, 'n') nn, l.link_soiltypes
        from layers l cross join languages lg
        left join soiltypes st on st.id = l.link_soiltypes
        left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id) x;

/* Drilling records per layer. */
create view v_baseinterpretation_drt (id, link_tests, link_languages, depth, force, moment, frequency, speed, soiltype, color, link_soiltypes) as
  select l.id, l.link_tests, lg.id, l.depth, f_pv(l.id, 'vforce'), f_pv(l.id, 'moment'), f_pv(l.id, 'freq'),
         f_pv(l.id, 'speed'), coalesce(d.shortname, st.mnemo), st.color, l.link_soiltypes
  from layers l cross join languages lg
  left join soiltypes st on st.id = l.link_soiltypes
  left join dictionary d on d.mnemo = st.mnemo and d.link_languages = lg.id;

/* Every layer parameter as a column named after PARAMTYPES.NM (names that differ only in case:
   QT is 'qt', QTN 'Qtn', A 'A', N 'N', NN 'n'; 'time' is a reserved word and has none); the report selects the columns of an equipment
   type by RMM_EQTYPES_PARAMTYPES.REP_ORD. TPID is the test place, STCLASS the soil-type class. */
create view v_baseparams (id, link_tests, tpid, stclass, depth, qc, fs, fr, rf, sigmav, sigmav2, u0, u2, qt, qtn, bq,
                          n, n60, nspt, nn, ic, ic1, ic2, ic2010, gamma, vs, a, cb, ce, cr, cs, k1, k2, pd, pdavg,
                          d, freq, moment, speed, vforce, temp, v) as
  select l.id, l.link_tests, t.link_testplaces, st.link_soiltypeclasses, l.depth,
         f_pv(l.id, 'qc'), f_pv(l.id, 'fs'), f_pv(l.id, 'Fr'), f_pv(l.id, 'Rf'), f_pv(l.id, 'SigmaV'), f_pv(l.id, 'SigmaV2'),
         f_pv(l.id, 'u0'), f_pv(l.id, 'u2'), f_pv(l.id, 'qt'), f_pv(l.id, 'Qtn'), f_pv(l.id, 'Bq'),
         f_pv(l.id, 'N'), f_pv(l.id, 'N60'), f_pv(l.id, 'Nspt'), f_pv(l.id, 'n'),
         f_pv(l.id, 'Ic'), f_pv(l.id, 'Ic1'), f_pv(l.id, 'Ic2'), f_pv(l.id, 'Ic2010'), f_pv(l.id, 'Gamma'), f_pv(l.id, 'Vs'),
         f_pv(l.id, 'A'), f_pv(l.id, 'Cb'), f_pv(l.id, 'Ce'), f_pv(l.id, 'Cr'), f_pv(l.id, 'Cs'), f_pv(l.id, 'K1'),
         f_pv(l.id, 'K2'), f_pv(l.id, 'Pd'), f_pv(l.id, 'Pdavg'), f_pv(l.id, 'd'), f_pv(l.id, 'freq'), f_pv(l.id, 'moment'),
         f_pv(l.id, 'speed'), f_pv(l.id, 'vforce'), f_pv(l.id, 'temp'), f_pv(l.id, 'v')
  from layers l
  join tests t on t.id = l.link_tests
  left join soiltypes st on st.id = l.link_soiltypes;

create view v_baseparams_dt as
  select * from v_baseparams;

/* Result VAL of method CMID for layer LID. */
create view v_basecharslite (lid, cmid, val, ctid, link_tests) as
  select l.id, c.link_calcmethods, cc.val, c.link_chartypes, l.link_tests
  from layers l
  join calcplan cp on cp.link_layers = l.id
  join calculations c on c.link_calcplan = cp.id
  join calcchars cc on cc.link_calculations = c.id;

/* For a requested method OCMID: the layer's result of the method chosen for the same
   characteristic at the test place and soil-type class (RMM_TP_CALCMETHODS). */
create view v_basecharsel (lid, link_testplaces, link_soiltypeclasses, ocmid, val, cmid) as
  select l.id, r.link_testplaces, r.link_soiltypeclasses, ocm.id, cc.val, c.link_calcmethods
  from rmm_tp_calcmethods r
  join calcmethods ocm on ocm.link_chartypes = r.link_chartypes
  join tests t on t.link_testplaces = r.link_testplaces
  join layers l on l.link_tests = t.id
  join calcplan cp on cp.link_layers = l.id
  join calculations c on c.link_calcplan = cp.id and c.link_calcmethods = r.link_calcmethods
  join calcchars cc on cc.link_calculations = c.id;

/* The rows of a test place's lithological column with the values of its IGE (IGE_CHARS.XH, the
   normative value, by IGE_CHARTYPES.NUM: 2 geological index, 3 description, 22 density, 17 moisture, 26 void ratio,
   61 friction angle, 62 cohesion, 21 liquidity index, 48 degree of density). */
create view lithologic_column (id, link_testplaces, link_ige, depth, z, h, geo, lithology, description,
                               gamma, w, e, phi, c, il, idc) as
  select lc.id, lc.link_testplaces, lc.link_ige, lc.depth, lc.z, lc.h,
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 2), ig.lithology,
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 3),
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 22),
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 17),
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 26),
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 61),
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 62),
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 21),
         (select ch.xh from ige_chars ch where ch.link_ige = ig.id and ch.char_num = 48)
  from litologic_column lc
  join ige_table ig on ig.id = lc.link_ige;

/* 5.E Reports */

/* One row per test place of a building and language; both naming sets are given. */
create view v_reportmain (bld, lng, tpid, tpnm, tpcoords, tpheight, testdepth, testdate, eqtp, hc, s, k, r,
                          nm, coords, height, infinalrep) as
  select tp.link_buildings, lg.id, tp.id, tp.nm,
         cast(round(coalesce(tp.x, 0), 2) as varchar(30)) || '; ' || cast(round(coalesce(tp.y, 0), 2) as varchar(30)),
         tp.z,
         (select max(l.depth) from layers l join tests t2 on t2.id = l.link_tests where t2.link_testplaces = tp.id),
         t.dt, coalesce(d.shortname, et.mnemo, eq.nm), tp.hc, tp.s, tp.k, tp.r,
         tp.nm,
         cast(round(coalesce(tp.x, 0), 2) as varchar(30)) || '; ' || cast(round(coalesce(tp.y, 0), 2) as varchar(30)),
         tp.z, tp.infinalrep
  from testplaces tp cross join languages lg
  left join tests t on t.id = (select first 1 t3.id from tests t3 where t3.link_testplaces = tp.id order by t3.id)
  left join equipment eq on eq.id = t.link_equipment
  left join equiptypes et on et.id = eq.link_equiptypes
  left join dictionary d on d.mnemo = et.mnemo and d.link_languages = lg.id;

create view v_reportobject (id, lng, nm, length, width, height, embedment, avgload, btype, ftype) as
  select b.id, lg.id, b.nm, b.length, b.width, b.height, b.embedment, b.avgload,
         coalesce(d1.shortname, bt.mnemo), coalesce(d2.shortname, ft.mnemo)
  from buildings b cross join languages lg
  left join buildingtypes bt on bt.id = b.link_buildingtypes
  left join dictionary d1 on d1.mnemo = bt.mnemo and d1.link_languages = lg.id
  left join foundationtypes ft on ft.id = b.link_foundationtypes
  left join dictionary d2 on d2.mnemo = ft.mnemo and d2.link_languages = lg.id;

/* Latest settlement run of each kind N of a building: L longitudinal and T transverse tilt,
   S average settlement; SP and SPS the limit settlement and tilt of the building type. */
create view v_reportfinal (bld, n, l, t, s, sp, sps) as
  select s.link_buildings, s.n, s.longitudinal, s.transverse, s.average, bt.su_max, bt.iu_max
  from settlements s
  join buildings b on b.id = s.link_buildings
  left join buildingtypes bt on bt.id = b.link_buildingtypes
  where s.num = (select max(s2.num) from settlements s2 where s2.link_buildings = s.link_buildings and s2.n = s.n);

/* Per layer of a test place: E, phi, c and the stresses SigmaZP, SigmaZG. */
create view v_reportsettl (tp, depth, e, phi, c, sigmazp, sigmazg, lid) as
  select t.link_testplaces, l.depth, f_lv(l.id, 'E'), f_lv(l.id, 'phi'), f_lv(l.id, 'c'),
         f_lv(l.id, 'SigmaZP'), f_lv(l.id, 'SigmaZG'), l.id
  from layers l join tests t on t.id = l.link_tests;

/* Every result of every layer of the test places of a building, names translated. */
create view v_reportchars (bld, link_languages, tp_nm, tpid, depth, qc, fs, sigmav, sigmav2, method, val, chartype, unit,
                           soiltype, ord) as
  select tp.link_buildings, lg.id, tp.nm, tp.id, l.depth, f_pv(l.id, 'qc'), f_pv(l.id, 'fs'), f_pv(l.id, 'SigmaV'),
         f_pv(l.id, 'SigmaV2'), coalesce(dm.shortname, cm.mnemo), cc.val, coalesce(dc.shortname, ct.mnemo),
         du.shortname, coalesce(ds.shortname, st.mnemo), coalesce(ct.ord, ct.id)
  from testplaces tp cross join languages lg
  join tests t on t.link_testplaces = tp.id
  join layers l on l.link_tests = t.id
  join calcplan cp on cp.link_layers = l.id
  join calculations c on c.link_calcplan = cp.id
  join calcchars cc on cc.link_calculations = c.id
  left join calcmethods cm on cm.id = c.link_calcmethods
  left join dictionary dm on dm.mnemo = cm.mnemo and dm.link_languages = lg.id
  left join chartypes ct on ct.id = c.link_chartypes
  left join dictionary dc on dc.mnemo = ct.mnemo and dc.link_languages = lg.id
  left join dictionary du on du.mnemo = ct.unitsmnemo and du.link_languages = lg.id
  left join soiltypes st on st.id = l.link_soiltypes
  left join dictionary ds on ds.mnemo = st.mnemo and ds.link_languages = lg.id;

/* Default methods of each equipment type and test type with translated names. */
create view v_reportcmlist (cmid, method, charnm, unitnm, mnemo, ctid, lng, link_testtypes, link_eqtypes) as
  select cm.id, coalesce(dm.shortname, cm.mnemo), coalesce(dc.shortname, ct.mnemo), du.shortname, cm.mnemo, cm.link_chartypes,
         lg.id, et.link_testtypes, et.id
  from calcmethods cm cross join languages lg
  join rmm_eqtypes_calcmethods e on e.link_calcmethods = cm.id
  join equiptypes et on et.id = e.link_eqtypes
  left join chartypes ct on ct.id = cm.link_chartypes
  left join dictionary dm on dm.mnemo = cm.mnemo and dm.link_languages = lg.id
  left join dictionary dc on dc.mnemo = ct.mnemo and dc.link_languages = lg.id
  left join dictionary du on du.mnemo = ct.unitsmnemo and du.link_languages = lg.id
  where cm.isdefault = 1;

/* Equipment parameters as text: PARAM the translated name (with unit), VAL the value by datatype
   (a combo gives its translated item). */
create view v_reportequip (link_equipment, link_languages, param, val, ord) as
  select ep.link_equipment, lg.id,
         coalesce(dp.shortname, pt.mnemo, pt.nm) || coalesce(', ' || du.shortname, ''),
         case
           when pt.datatype starting with 'I|' then
             coalesce((select d3.shortname from dictionary d3 where d3.link_languages = lg.id
                         and d3.mnemo = f_combo_item(pt.datatype, ep.val_int)),
                      f_combo_item(pt.datatype, ep.val_int))
           when pt.datatype = 'I' then cast(ep.val_int as varchar(30))
           when pt.datatype = 'F' and abs(ep.val) < 1e12 then
             trim(trailing '.' from trim(trailing '0' from cast(cast(ep.val as decimal(18, 6)) as varchar(30))))
           when pt.datatype = 'F' then cast(ep.val as varchar(30))
           else ep.val_str
         end,
         pt.ord
  from equipparams ep cross join languages lg
  join eqparamtypes pt on pt.id = ep.link_eqparamtypes
  left join dictionary dp on dp.mnemo = pt.mnemo and dp.link_languages = lg.id
  left join dictionary du on du.mnemo = pt.unitsmnemo and du.link_languages = lg.id;

create view v_reportpages (id, mnemo, checked, main, ord, rgmnemo, link_report_groups) as
  select r.id, p.mnemo, r.checked, r.main, r.ord, g.mnemo, g.id
  from rmm_rpg_rp r
  join report_groups g on g.id = r.link_report_groups
  join report_pages p on p.id = r.link_report_pages;

create view v_rpgtesttypes (testtype, mnemo, link_report_groups) as
  select rt.link_testtypes, g.mnemo, g.id
  from rmm_rpg_testtypes rt join report_groups g on g.id = rt.link_report_groups;

commit;

/* 5.F Export views: the columns of the table (same names and order) plus the project id as
   LINK_PROJECTS, reached through the parent chain (Projects.Export / Projects.Open). */

create view v_exp_buildings_plan as
  select x.*, b.link_projects from buildings_plan x join buildings b on b.id = x.link_buildings;

create view v_exp_buildings_relief as
  select x.*, b.link_projects from buildings_relief x join buildings b on b.id = x.link_buildings;

create view v_exp_settlements as
  select x.*, b.link_projects from settlements x join buildings b on b.id = x.link_buildings;

create view v_exp_bedcoefficientcolor as
  select x.*, b.link_projects from bedcoefficientcolor x join buildings b on b.id = x.link_buildings;

create view v_exp_testplaces as
  select x.*, b.link_projects from testplaces x join buildings b on b.id = x.link_buildings;

create view v_exp_rmm_tp_calcmethods as
  select x.*, b.link_projects from rmm_tp_calcmethods x
  join testplaces tp on tp.id = x.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_samples as
  select x.*, b.link_projects from samples x
  join testplaces tp on tp.id = x.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_sampledata as
  select x.*, b.link_projects from sampledata x join samples sm on sm.id = x.link_samples
  join testplaces tp on tp.id = sm.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_depthint as
  select x.*, b.link_projects from depthint x
  join testplaces tp on tp.id = x.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_groundwaters as
  select x.*, b.link_projects from groundwaters x
  join testplaces tp on tp.id = x.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_liquifaction as
  select x.*, b.link_projects from liquifaction x
  join testplaces tp on tp.id = x.link_testplaces join buildings b on b.id = tp.link_buildings;

/* Equipment used by the project's tests, once per project. */
create view v_exp_equipment as
  select x.*, p.id link_projects from equipment x cross join projects p
  where exists (select 1 from tests t join testplaces tp on tp.id = t.link_testplaces
                join buildings b on b.id = tp.link_buildings
                where t.link_equipment = x.id and b.link_projects = p.id);

create view v_exp_equipparams as
  select x.*, p.id link_projects from equipparams x cross join projects p
  where exists (select 1 from tests t join testplaces tp on tp.id = t.link_testplaces
                join buildings b on b.id = tp.link_buildings
                where t.link_equipment = x.link_equipment and b.link_projects = p.id);

create view v_exp_tests as
  select x.*, b.link_projects from tests x
  join testplaces tp on tp.id = x.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_dissipationtests as
  select x.*, b.link_projects from dissipationtests x join tests t on t.id = x.link_tests
  join testplaces tp on tp.id = t.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_dissipationtestdata as
  select x.*, b.link_projects from dissipationtestdata x join dissipationtests dt on dt.id = x.link_dissipationtests
  join tests t on t.id = dt.link_tests
  join testplaces tp on tp.id = t.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_layers as
  select x.*, b.link_projects from layers x join tests t on t.id = x.link_tests
  join testplaces tp on tp.id = t.link_testplaces join buildings b on b.id = tp.link_buildings;

/* ID, LINK_LAYERS, LINK_PARAMTYPES, VAL in this order: the import inserts them in batches. */
create view v_exp_testparams (id, link_layers, link_paramtypes, val, link_projects) as
  select x.id, x.link_layers, x.link_paramtypes, x.val, b.link_projects from testparams x
  join layers l on l.id = x.link_layers join tests t on t.id = l.link_tests
  join testplaces tp on tp.id = t.link_testplaces join buildings b on b.id = tp.link_buildings;

create view v_exp_geosection_tp_info as
  select x.*, g.link_projects from geosection_tp_info x join geosection g on g.id = x.link_geosection;

create view v_exp_rmm_geosection_buildings as
  select x.*, g.link_projects from rmm_geosection_buildings x join geosection g on g.id = x.link_geosection;

create view v_exp_rmm_geosection_geoplans as
  select x.*, g.link_projects from rmm_geosection_geoplans x join geosection g on g.id = x.link_geosection;

create view v_exp_geometrization as
  select x.*, g.link_projects from geometrization x join geosection g on g.id = x.link_geosection;

create view v_exp_geometrizationcolor as
  select x.*, g.link_projects from geometrizationcolor x join geometrization gm on gm.id = x.link_geometrization
  join geosection g on g.id = gm.link_geosection;

create view v_exp_ige_chars as
  select x.*, i.link_projects from ige_chars x join ige_table i on i.id = x.link_ige;

create view v_exp_litologic_column as
  select x.*, i.link_projects from litologic_column x join ige_table i on i.id = x.link_ige;

commit;

/* 7. Reference rows. Ids are fixed: the project import copies reference ids verbatim, so they
   must be the same in every database. Normative tables named after a standard stay empty here;
   their rows come with the calculations that use them. */

/* 7.1 Languages */
insert into languages (id, locale, nm) values (1, 'ru-RU', 'Русский');
insert into languages (id, locale, nm) values (2, 'en-US', 'English');

/* Units (UNT_* of the code): PARENT and RATIO_PARENT convert to the root unit. */
insert into units (id, mnemo, parent, ratio_parent) values (1, 'UNT_M', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (2, 'UNT_MM', 1, 0.001);
insert into units (id, mnemo, parent, ratio_parent) values (3, 'UNT_CM', 1, 0.01);
insert into units (id, mnemo, parent, ratio_parent) values (4, 'UNT_SM', 1, 0.01);
insert into units (id, mnemo, parent, ratio_parent) values (10, 'UNT_KPA', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (11, 'UNT_MPA', 10, 1000);
insert into units (id, mnemo, parent, ratio_parent) values (20, 'UNT_S', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (21, 'UNT_MINUTE', 20, 60);
insert into units (id, mnemo, parent, ratio_parent) values (30, 'UNT_GRADC', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (40, 'UNT_GRAD', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (50, 'UNT_KNM3', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (51, 'UNT_TM3', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (60, 'UNT_MS2', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (70, 'UNT_N', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (71, 'UNT_NCM', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (80, 'UNT_KG', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (90, 'UNT_CM2', null, null);
insert into units (id, mnemo, parent, ratio_parent) values (100, 'UNT_UNT', null, null);

/* Soil-type classes: 1 cohesive, 2 non-cohesive, 3 frozen (ids used by the code). */
insert into soiltypeclasses (id, mnemo, ord) values (1, 'STC_COHESIVE', 1);
insert into soiltypeclasses (id, mnemo, ord) values (2, 'STC_NONCOHESIVE', 2);
insert into soiltypeclasses (id, mnemo, ord) values (3, 'STC_FROZEN', 3);

/* Test types 1-7 (ids used by the code). */
insert into testtypes (id, mnemo) values (1, 'TT_STATIC_PROBE');
insert into testtypes (id, mnemo) values (2, 'TT_DYNAMIC_PROBE');
insert into testtypes (id, mnemo) values (3, 'TT_DRILLING');
insert into testtypes (id, mnemo) values (4, 'TT_STAMP');
insert into testtypes (id, mnemo) values (5, 'TT_VANE');
insert into testtypes (id, mnemo) values (6, 'TT_TEMPWELL');
insert into testtypes (id, mnemo) values (7, 'TT_LAB');

/* Equipment types (ids and codes used by the code: DRILL boreholes, TCPT thermo-CPT;
   5 is SPT to ASTM D 1586, 6 dynamic probing to GOST 19912, 10 a plate in a borehole). */
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (1, 'CPT', 'ET_CPT', 1, 1);
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (3, 'CPTU', 'ET_CPTU', 1, 2);
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (7, 'SCPTU', 'ET_SCPTU', 1, 3);
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (5, 'SPT', 'ET_SPT', 2, 4);
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (6, 'DP', 'ET_DP', 2, 5);
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (9, 'DRILL', 'ET_DRILL', 3, 6);
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (10, 'BP', 'ET_BP', 4, 7);
insert into equiptypes (id, nm, mnemo, link_testtypes, ord) values (12, 'TCPT', 'ET_TCPT', 6, 8);

/* Equipment parameters read by id: 6 the tip area (eqd), 45 the probe diameter. */
insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (6, 'EqD', 'EPR_POINT_AREA', 'UNT_CM2', 'F', 1, 1);
insert into eqparamtypes (id, nm, mnemo, unitsmnemo, datatype, link_testtypes, ord) values (45, 'ProbeDiameter', 'EPR_PROBE_DIAMETER', 'UNT_MM', 'F', 3, 1);
insert into rmm_eqtypes_eqptypes (link_eqtypes, link_eqptypes) values (1, 6);
insert into rmm_eqtypes_eqptypes (link_eqtypes, link_eqptypes) values (3, 6);
insert into rmm_eqtypes_eqptypes (link_eqtypes, link_eqptypes) values (7, 6);
insert into rmm_eqtypes_eqptypes (link_eqtypes, link_eqptypes) values (9, 45);

/* Soil type 31: the layers of a drilling record (test.cs). */
insert into soiltypes (id, mnemo, color, link_testtypes, num) values (31, 'ST_DRILLING', '255|192|192|192', 3, 1);

/* Parameter names the code uses as keys (App.ParamTypes[nm]); id 18 is left free, the import
   form treats it specially for equipment type 7. Units are set with the equipment data. */
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (1, 'qc', 'PRM_QC', 'qc', 1);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (2, 'fs', 'PRM_FS', 'fs', 2);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (3, 'u0', 'PRM_U0', 'u0', 3);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (4, 'u2', 'PRM_U2', 'u2', 4);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (5, 'qt', 'PRM_QT', 'qt', 5);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (6, 'Qt', 'PRM_QT_NORM', 'Qt', 6);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (7, 'Qtn', 'PRM_QTN', 'Qtn', 7);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (8, 'Fr', 'PRM_FR', 'Fr', 8);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (9, 'Rf', 'PRM_RF', 'Rf', 9);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (10, 'Bq', 'PRM_BQ', 'Bq', 10);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (11, 'Ic', 'PRM_IC', 'Ic', 11);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (12, 'Ic1', 'PRM_IC1', 'Ic1', 12);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (13, 'Ic2', 'PRM_IC2', 'Ic2', 13);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (14, 'Ic2010', 'PRM_IC2010', 'Ic2010', 14);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (15, 'Gamma', 'PRM_GAMMA', 'Gamma', 15);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (16, 'SigmaV', 'PRM_SIGMAV', 'SigmaV', 16);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (17, 'SigmaV2', 'PRM_SIGMAV2', 'SigmaV2', 17);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (19, 'Vs', 'PRM_VS', 'Vs', 19);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (20, 'temp', 'PRM_TEMPERATURE', 'temp', 20);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (21, 'N', 'PRM_N', 'N', 21);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (22, 'N60', 'PRM_N60', 'N60', 22);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (23, 'Nspt', 'PRM_NSPT', 'Nspt', 23);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (24, 'n', 'PRM_NN', 'n', 24);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (25, 'A', 'PRM_A', 'A', 25);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (26, 'a', 'PRM_A_NET', 'a', 26);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (27, 'Ce', 'PRM_CE', 'Ce', 27);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (28, 'Cb', 'PRM_CB', 'Cb', 28);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (29, 'Cs', 'PRM_CS', 'Cs', 29);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (30, 'Cr', 'PRM_CR', 'Cr', 30);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (31, 'K1', 'PRM_K1', 'K1', 31);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (32, 'K2', 'PRM_K2', 'K2', 32);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (33, 'Pd', 'PRM_PD', 'Pd', 33);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (34, 'Pdavg', 'PRM_PDAVG', 'Pdavg', 34);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (35, 'd', 'PRM_D', 'd', 35);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (36, 'vforce', 'PRM_VERTICAL_FORCE', 'vforce', 36);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (37, 'moment', 'PRM_MOMENT', 'moment', 37);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (38, 'freq', 'PRM_FREQUENCY', 'freq', 38);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (39, 'speed', 'PRM_SPEED', 'speed', 39);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (40, 'time', 'PRM_TIME', 'time', 40);
insert into paramtypes (id, nm, mnemo, utfnm, ord) values (41, 'v', 'PRM_V', 'v', 41);

/* Characteristic names the code uses: 17 phi, 20 c, 26 IL, 30 Cu are ids read by the code
   (GetTPCM); E, v, cIc, SigmaZP, SigmaZG are looked up by name. */
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (1, 'E', 'CHR_E', 'UNT_MPA', 'E', 'F', '0', 1);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (2, 'v', 'CHR_V', null, 'v', 'F', '0', 2);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (3, 'cIc', 'CHR_CIC', 'UNT_KPA', 'cIc', 'F', '0', 3);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (37, 'SigmaZP', 'CHR_SIGMAZP', 'UNT_KPA', 'SigmaZP', 'F', '0', 37);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (38, 'SigmaZG', 'CHR_SIGMAZG', 'UNT_KPA', 'SigmaZG', 'F', '0', 38);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (17, 'phi', 'CHR_PHI', 'UNT_GRAD', 'phi', 'F', '0', 17);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (20, 'c', 'CHR_C', 'UNT_KPA', 'c', 'F', '0', 20);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (26, 'IL', 'CHR_IL', null, 'IL', 'F', '0', 26);
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) values (30, 'Cu', 'CHR_CU', 'UNT_KPA', 'Cu', 'F', '0', 30);

/* 7.2 Preference groups and settings (plain defaults; colours "A|R|G|B"; paths empty). */
insert into settinggroup (id, mnemo, parent, ord) values (1, 'STG_OPTIONS', null, 1);
insert into settinggroup (id, mnemo, parent, ord) values (2, 'STG_DISPLAY', 1, 1);
insert into settinggroup (id, mnemo, parent, ord) values (3, 'STG_CORNER_MARKERS', 2, 1);
insert into settinggroup (id, mnemo, parent, ord) values (4, 'STG_WWW', null, 2);
insert into settinggroup (id, mnemo, parent, ord) values (5, 'STG_API_YANDEX', 4, 1);
insert into settinggroup (id, mnemo, parent, ord) values (6, 'STG_API_GOOGLE', 4, 2);
insert into settinggroup (id, mnemo, parent, ord) values (7, 'STG_REPORT', null, 3);
insert into settinggroup (id, mnemo, parent, ord) values (8, 'STG_OUTPUT', 7, 1);
insert into settinggroup (id, mnemo, parent, ord) values (9, 'STG_FONT', 7, 2);
insert into settinggroup (id, mnemo, parent, ord) values (10, 'STG_COMPDATA', 7, 3);
insert into settinggroup (id, mnemo, parent, ord) values (11, 'STG_GRAPHIC', null, 4);
insert into settinggroup (id, mnemo, parent, ord) values (12, 'STG_LINE_COLOR_STYLE', 11, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_PROJECTPATH', 'P', null, null, '', null, 1, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_IMPORTPATH', 'P', null, null, '', null, 1, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_REPORTPATH', 'P', null, null, '', null, 1, 3);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_LINETHICKNESS', 'F', 1, null, null, null, 2, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_LAYER_THICKNESS', 'F', 0, null, null, 'UNT_M', 2, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_CORNER_MARKERS_SIZE', 'I', null, 6, null, null, 3, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_CORNER_MARKERS_COLOR', 'C', null, null, '255|255|0|0', null, 3, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_MAPPROV', 'I|SET_YANDEX|SET_GOOGLE', null, 0, null, null, 4, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_MAPTYPE', 'I|SET_SCHEMA|SET_HYBRID|SET_SATELLITE', null, 0, null, null, 4, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_YANDEX_MAPSIZE', 'S', null, null, '600:400', null, 5, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_YANDEX_MAPWIDTH', 'S', null, null, '16:0.0128746', null, 5, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_GOOGLE_MAPSIZE', 'S', null, null, '600:400', null, 6, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_GOOGLE_MAPWIDTH', 'S', null, null, '16:0.0128746', null, 6, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_LEFTMARGIN', 'F', 20, null, null, 'UNT_MM', 8, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_RIGHTMARGIN', 'F', 10, null, null, 'UNT_MM', 8, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_TOPMARGIN', 'F', 10, null, null, 'UNT_MM', 8, 3);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_BOTMARGIN', 'F', 10, null, null, 'UNT_MM', 8, 4);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FRAMECELL', 'I|SET_NO|SET_YES', null, 1, null, null, 8, 5);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_PAGECELL', 'I|SET_NO|SET_YES', null, 1, null, null, 8, 6);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_BEDCOEFSTEP', 'F', 1, null, null, null, 8, 7);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT1', 'S', null, null, 'Arial, 14pt, style=Bold', null, 9, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT2', 'S', null, null, 'Arial, 12pt, style=Bold', null, 9, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT3', 'S', null, null, 'Arial, 10pt, style=Bold', null, 9, 3);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT4', 'S', null, null, 'Arial, 10pt', null, 9, 4);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT5', 'S', null, null, 'Arial, 9pt', null, 9, 5);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT6', 'S', null, null, 'Arial, 8pt', null, 9, 6);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT7', 'S', null, null, 'Arial, 8pt, style=Italic', null, 9, 7);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT8', 'S', null, null, 'Arial, 7pt', null, 9, 8);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_FONT9', 'S', null, null, 'Arial, 6pt', null, 9, 9);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_CD_LOGO', 'B', null, null, null, null, 10, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_QC_COLOR', 'C', null, null, '255|255|0|0', null, 12, 1);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_FS_COLOR', 'C', null, null, '255|0|0|255', null, 12, 2);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_FR_COLOR', 'C', null, null, '255|0|128|0', null, 12, 3);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_IC_COLOR', 'C', null, null, '255|128|0|128', null, 12, 4);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_BQ_COLOR', 'C', null, null, '255|255|165|0', null, 12, 5);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_U2_COLOR', 'C', null, null, '255|0|0|139', null, 12, 6);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_N_COLOR', 'C', null, null, '255|255|0|0', null, 12, 7);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_N60_COLOR', 'C', null, null, '255|0|0|255', null, 12, 8);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_C_COLOR', 'C', null, null, '255|0|128|0', null, 12, 9);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_PD_COLOR', 'C', null, null, '255|128|0|128', null, 12, 10);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_DE_NN_COLOR', 'C', null, null, '255|0|128|128', null, 12, 11);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_NN_PD_COLOR', 'C', null, null, '255|255|0|255', null, 12, 12);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_VS_QC_COLOR', 'C', null, null, '255|139|69|19', null, 12, 13);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_VS_QT_COLOR', 'C', null, null, '255|0|100|0', null, 12, 14);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_CCOLOR', 'C', null, null, '255|0|128|0', null, 12, 15);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_PHICOLOR', 'C', null, null, '255|0|0|255', null, 12, 16);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_ECOLOR', 'C', null, null, '255|255|0|0', null, 12, 17);
insert into settings (mnemo, datatype, val, val_int, val_str, unt_mnemo, link_settinggroup, ord) values ('SET_GAMMACOLOR', 'C', null, null, '255|128|0|128', null, 12, 18);

/* 7.3 Report groups and pages (page mnemos read by IsPageChecked). */
insert into report_groups (id, mnemo, ord) values (1, 'RPG_COMMON', 1);
insert into report_groups (id, mnemo, ord) values (2, 'RPG_STATIC', 2);
insert into report_groups (id, mnemo, ord) values (3, 'RPG_DYNAMIC', 3);
insert into report_groups (id, mnemo, ord) values (4, 'RPG_STAMP', 4);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (1, 1);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (1, 2);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (1, 3);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (1, 4);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (1, 5);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (1, 6);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (1, 7);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (2, 1);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (3, 2);
insert into rmm_rpg_testtypes (link_report_groups, link_testtypes) values (4, 4);
insert into report_pages (id, mnemo) values (1, 'RPF_COMMON');
insert into report_pages (id, mnemo) values (2, 'RPF_PLAN');
insert into report_pages (id, mnemo) values (3, 'RPF_TESTPARAMS');
insert into report_pages (id, mnemo) values (4, 'RPF_TESTPARAMS_DT');
insert into report_pages (id, mnemo) values (5, 'RPF_TESTPARAMS_STAMP');
insert into report_pages (id, mnemo) values (6, 'RPF_SOILTYPE');
insert into report_pages (id, mnemo) values (7, 'RPF_CALCCHARS');
insert into report_pages (id, mnemo) values (8, 'RPF_LIQUEFACTION');
insert into report_pages (id, mnemo) values (9, 'RPF_LITHOLOGICCOLUMN');
insert into report_pages (id, mnemo) values (10, 'RPF_SETTLEMENT');
insert into report_pages (id, mnemo) values (11, 'RPF_BEDCOEFF');
insert into report_pages (id, mnemo) values (12, 'RPF_GEOMETRIZATION');
insert into report_pages (id, mnemo) values (13, 'RPF_FEM');
insert into report_pages (id, mnemo) values (14, 'RPF_SHALLOWCAPACITY');
insert into report_pages (id, mnemo) values (15, 'RPF_PILECAPACITY');
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (1, 1, 1, '1', 1, 1);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (2, 1, 2, '1', 0, 2);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (3, 1, 9, '1', 0, 3);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (4, 1, 10, '1', 0, 4);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (5, 1, 11, '1', 0, 5);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (6, 1, 12, '1', 0, 6);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (7, 1, 13, '1', 0, 7);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (8, 1, 14, '1', 0, 8);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (9, 1, 15, '1', 0, 9);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (10, 2, 3, '1', 0, 1);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (11, 2, 6, '1', 0, 2);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (12, 2, 7, '1', 0, 3);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (13, 2, 8, '1', 0, 4);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (14, 3, 4, '1', 0, 1);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (15, 3, 7, '1', 0, 2);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (16, 3, 8, '1', 0, 3);
insert into rmm_rpg_rp (id, link_report_groups, link_report_pages, checked, main, ord) values (17, 4, 5, '1', 0, 1);

/* IGE characteristics offered by the IGE settings tree (numbers and names as the tree has
   them); 0 is the comment column, 5 the grain-size header, 2 and 3 the geological index and the
   description the lithological column shows (DisperseLitColRow). */
insert into ige_chartypes (num, name, unitname, isdefault) values (0, 'Комментарий', null, 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (2, 'Геологический индекс', null, 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (3, 'Описание', null, 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (5, 'Гранулометрический состав', null, 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (17, 'Природная влажность', 'UNT_DE', 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (18, 'Влажность на границе текучести', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (19, 'Влажность на границе раскатывания', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (20, 'Число пластичности', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (21, 'Показатель текучести', 'UNT_DE', 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (22, 'Плотность влажного грунта', 'UNT_GCM3', 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (23, 'Плотность сухого грунта', 'UNT_GCM3', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (24, 'Плотность частиц грунта', 'UNT_GCM3', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (25, 'Пористость', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (26, 'Коэффициент пористости', 'UNT_DE', 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (27, 'Степень влажности', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (28, 'в сухом состоянии', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (29, 'под водой', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (30, 'Коэффициент фильтрации', 'UNT_MSEC', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (31, 'Содержание карбонатов', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (32, 'Коэффициент выветрелости крупнообломочного грунта', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (33, 'Коэффициент истираемости крупнообломочных грунтов', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (34, 'Диаметр частиц (или граничное значение размера фракции грунта)', 'UNT_MM', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (35, 'Загипсованность грунта (Засоленность)', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (36, 'Коэффициент переуплотнения', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (37, 'Коэффициент пористости песка в предельно рыхлом (плотном) состоянии', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (38, 'Коэффициент трещинной пустотности', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (39, 'Липкость', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (40, 'Модуль общей деформации', 'UNT_MPA', 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (41, 'Относительная деформация набухания без нагрузки', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (42, 'Относительная деформация просадочности', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (43, 'Показатель чувствительности', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (44, 'Потенциал разжижения грунта', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (45, 'Предел прочности грунта на одноосное сжатие', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (46, 'Сопротивление недренированному сдвигу грунтов нарушенного (ненарушенного) сложения', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (47, 'Степень неоднородности гранулометрического состава', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (48, 'Степень плотности песка', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (49, 'Степень разложения торфа', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (50, 'Температура грунта', 'UNT_GRADC', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (51, 'Коэффициент фильтрации', 'UNT_MDAY', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (52, 'Относительное содержание органического вещества', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (61, 'Угол внутреннего трения', 'UNT_GRAD', 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (62, 'Удельное сцепление', 'UNT_KPA', 1);
insert into ige_chartypes (num, name, unitname, isdefault) values (63, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (64, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (65, 'Остаточный угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (66, 'Остаточное удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (67, 'Угол дилатансии', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (68, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (69, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (70, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (71, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (72, 'Остаточный угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (73, 'Остаточное удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (74, 'Угол дилатансии', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (75, 'Сопротивление недренированному сдвигу', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (76, 'Эффективный угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (77, 'Эффективное удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (78, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (79, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (80, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (81, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (82, 'Коэффициент бокового давления', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (83, 'Сопротивление недренированному сдвигу', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (84, 'Эффективный угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (85, 'Эффективное удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (86, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (87, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (88, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (89, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (90, 'Коэффициент бокового давления', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (91, 'Угол дилатансии', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (92, 'Сопротивление недренированному сдвигу', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (93, 'Сопротивление недренированному сдвигу', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (94, 'Эффективный угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (95, 'Эффективное удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (96, 'Эффективный угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (97, 'Эффективное удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (98, 'Одометрический модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (99, 'Касательный одометрический модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (100, 'Модуль повторного нагружения', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (101, 'Коэффициент фильтрационной консолидации', 'UNT_CM2S', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (102, 'Коэффициент вторичной консолидации', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (103, 'Коэффициент анизотропии', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (104, 'Напряжение предварительного уплотнения', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (105, 'Коэффициент переуплотнения', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (106, 'Напряжение переуплотнения', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (107, 'Коэффициент релаксациии', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (108, 'Начальное напряжение релаксации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (109, 'Модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (110, 'Коэффициент поперечной деформации', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (111, 'Секущий модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (112, 'Модуль сдвига', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (113, 'Модуль объемной деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (114, 'Модуль деформации повторного нагружения', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (115, 'Модуль сдвига', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (116, 'Угол дилатансии', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (127, 'Модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (128, 'Коэффициент поперечной деформации', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (129, 'Модуль упругости', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (130, 'Коэффициент Пуассона', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (131, 'Предел прочности при одноосном сжатии', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (132, 'Модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (133, 'Временное сопротивление при одноосном сжатии', 'UNT_KGFCM2', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (134, 'Предел прочности при одноосном растяжении', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (135, 'Статический контактный остаточный модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (136, 'Коэффициент размягчаемости', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (137, 'Коэффициент растворимости', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (138, 'Коэффициент выветрелости скального грунта', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (139, 'Коэффициент размягчаемое скального грунта в воде', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (140, 'Показатель качества скального грунта', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (141, 'Предел прочности скального грунта на одноосное сжатие в воздушно-сухом состоянии', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (142, 'Растворимость скального грунта в воде', 'UNT_GL', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (153, 'Плотность мерзлого грунта', 'UNT_GCM3', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (154, 'Суммарная льдистость мерзлого грунта', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (155, 'Суммарная влажность мерзлого грунта', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (156, 'Влажность мерзлого грунта, расположенного между ледяными включениями', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (157, 'Влажность мерзлого грунта за счет незамерзшей воды', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (158, 'Влажность мерзлого грунта за счет порового льда', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (159, 'Влажность мерзлого грунта, расположенного между ледяными включениями', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (160, 'Коэффициент пористости грунта (мерзлого грунта)', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (161, 'Льдистость за счет видимых включений льда', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (162, 'Относительная деформация морозного пучения', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (163, 'Степень заполнения пор льдом и незамерзшей водой', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (164, 'Температура начала замерзания', 'UNT_GRADC', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (165, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (166, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (167, 'Сопротивление срезу мерзлого грунта, грунтового раствора и льда по поверхности смерзания с материалом фундамента', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (168, 'Сопротивление срезу мерзлого грунта по поверхности смерзания с грунтом или грунтовым раствором', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (169, 'Сопротивление срезу льда по поверхности смерзания с грунтом или грунтовым раствором', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (170, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (171, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (172, 'Модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (173, 'Коэффициент поперечного расширения', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (174, 'Условно мгновенное сопротивление одноосному сжатию', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (175, 'Предельно длительное сопротивление нормальному давлению', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (176, 'Модуль линейной деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (177, 'Коэффициент поперечного расширения', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (178, 'Коэффициент нелинейной деформации', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (179, 'Коэффициент вязкости сильнольдистых грунтов', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (180, 'Коэффициент сжимаемости пластично-мерзлых грунтов', 'UNT_KPA_1', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (181, 'Коэффициент сжимаемости при оттаивании', 'UNT_KPA_1', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (182, 'Коэффициент оттаивания', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (183, 'Условное восьмичасовое значение эквивалентного сцепления', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (184, 'Предельно длительное значение эквивалентного сцепления', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (185, 'Относительная деформация морозного пучения', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (196, 'Давление набухания', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (197, 'Влажность на пределе усадки', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (198, 'Влажность грунта после набухания', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (199, 'Свободное набухание', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (200, 'Набухание под нагрузкой', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (201, 'Относительная усадка при высыхании', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (212, 'Относительное суффозионное сжатие при наличии просадочных деформаций', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (213, 'Степень засоленности грунта', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (214, 'Начальное давление суффозионного сжатия', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (225, 'Степень разложения', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (226, 'Модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (227, 'Прочность на одноосное сжатие', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (228, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (229, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (230, 'Сопротивление недренированному сдвигу', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (231, 'Коэффициент бокового давления', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (232, 'Коэффициент фильтрационной консолидации', 'UNT_CM2S', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (243, 'Коэффициент выветрелости', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (244, 'Коэффициент истираемости', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (255, 'Плотность влажного грунта', 'UNT_GCM3', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (256, 'Плотность сухого грунта', 'UNT_GCM3', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (257, 'Плотность частиц грунта', 'UNT_GCM3', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (258, 'Природная влажность', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (259, 'Влажность на границе текучести', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (260, 'Влажность на границе раскатывания', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (271, 'Нормативное значение модула деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (272, 'Значение нормативного удельного оцепления', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (273, 'Нормативный угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (274, 'Относительное содержание растительных остатков', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (275, 'Cтепень разложения органических веществ', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (276, 'Коэффициент консолидации грунта', 'UNT_M2Y', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (277, 'Коэффициент неоднородности', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (278, 'Степень влажности', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (279, 'Коэффициент фильтрации', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (290, 'Абсолютная деформация морозного пучения', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (291, 'Относительная деформация морозного пучения', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (292, 'Вертикальное давление морозного пучения', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (293, 'Горизонтальное давление морозного пучения', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (294, 'Удельные касательные силы морозного пучения', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (305, 'Относительная просадочность по схеме «одной кривой»', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (306, 'Относительная просадочность по схеме «двух кривых»', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (307, 'Начальная просадочная влажность', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (308, 'Начальная просадочная влажность', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (319, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (320, 'Угол внутреннего трения в системе «грунт-геосинтетический материал-грунт»', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (321, 'Коэффициент влияния материала', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (322, 'Сопротивление вытягиванию', 'UNT_KN', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (323, 'Касательное напряжение в образце материала', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (334, 'Угол внутреннего трения', 'UNT_GRAD', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (335, 'Удельное сцепление', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (336, 'Относительная деформация', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (337, 'Модуль осадки', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (338, 'Модуль деформации', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (339, 'Структурная прочность грунта на сжатие', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (340, 'Консолидационный параметр', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (341, 'Параметр объемной ползучести', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (342, 'Коэффициент фильтрационной консолидации', 'UNT_CM2S', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (343, 'Показатель степени консолидации', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (344, 'Обобщенный консолидационный параметр', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (355, 'Модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (356, 'Динамический модуль упругости', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (357, 'Динамический модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (358, 'Приведенное поровое давление', 'UNT_DE', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (359, 'Крутильный модуль сдвига', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (360, 'Крутильный коэффициент поглощения энергии', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (361, 'Логарифмический декремент затухания', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (362, 'Скорость поперечных волн', 'UNT_MSEC', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (363, 'Динамический коэффициент поглощения энергии', 'UNT_PERCENT', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (364, 'Динамический модуль сдвига', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (365, 'Деформация виброползучести', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (366, 'Уменьшенный модуль деформации', 'UNT_MPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (367, 'Удельная рассеянная энергия', 'UNT_KJM3', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (378, 'Расчетное сопротивление грунта', 'UNT_KPA', 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (389, 'Порядковый номер грунта (вращательное бурение)', null, 0);
insert into ige_chartypes (num, name, unitname, isdefault) values (390, 'Порядковый номер грунта (одноковшовый экскаватор)', null, 0);

/* Dictionary (ru-RU) for the menu keys and for the mnemos of the rows above. */
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_M', 1, 'м');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_MM', 1, 'мм');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_CM', 1, 'см');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_SM', 1, 'см');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_KPA', 1, 'кПа');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_MPA', 1, 'МПа');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_S', 1, 'с');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_MINUTE', 1, 'мин');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_GRADC', 1, '°C');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_GRAD', 1, '°');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_KNM3', 1, 'кН/м³');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_TM3', 1, 'т/м³');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_MS2', 1, 'м/с²');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_N', 1, 'Н');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_NCM', 1, 'Н·см');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_KG', 1, 'кг');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_CM2', 1, 'см²');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_UNT', 1, 'ед.');
insert into dictionary (mnemo, link_languages, shortname) values ('STC_COHESIVE', 1, 'Связные грунты');
insert into dictionary (mnemo, link_languages, shortname) values ('STC_NONCOHESIVE', 1, 'Несвязные грунты');
insert into dictionary (mnemo, link_languages, shortname) values ('STC_FROZEN', 1, 'Мёрзлые грунты');
insert into dictionary (mnemo, link_languages, shortname) values ('TT_STATIC_PROBE', 1, 'Статическое зондирование');
insert into dictionary (mnemo, link_languages, shortname) values ('TT_DYNAMIC_PROBE', 1, 'Динамическое зондирование');
insert into dictionary (mnemo, link_languages, shortname) values ('TT_DRILLING', 1, 'Бурение');
insert into dictionary (mnemo, link_languages, shortname) values ('TT_STAMP', 1, 'Штамповые испытания');
insert into dictionary (mnemo, link_languages, shortname) values ('TT_VANE', 1, 'Вращательный срез и прочие испытания');
insert into dictionary (mnemo, link_languages, shortname) values ('TT_TEMPWELL', 1, 'Термометрическая скважина');
insert into dictionary (mnemo, link_languages, shortname) values ('TT_LAB', 1, 'Лабораторные испытания');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_CPT', 1, 'Статическое зондирование (CPT)');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_CPTU', 1, 'Пьезоконус (CPTU)');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_SCPTU', 1, 'Сейсмический пьезоконус (SCPTU)');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_SPT', 1, 'Стандартная пенетрация (SPT, ASTM D 1586)');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_DP', 1, 'Динамическое зондирование (ГОСТ 19912)');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_DRILL', 1, 'Бурение');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_BP', 1, 'Штамп в скважине');
insert into dictionary (mnemo, link_languages, shortname) values ('ET_TCPT', 1, 'Термозондирование (TCPT)');
insert into dictionary (mnemo, link_languages, shortname) values ('EPR_POINT_AREA', 1, 'Площадь наконечника');
insert into dictionary (mnemo, link_languages, shortname) values ('EPR_PROBE_DIAMETER', 1, 'Диаметр зонда');
insert into dictionary (mnemo, link_languages, shortname) values ('ST_DRILLING', 1, 'Грунт по данным бурения');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_QC', 1, 'Сопротивление конуса qc');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_FS', 1, 'Трение по муфте fs');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_U0', 1, 'Гидростатическое давление u0');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_U2', 1, 'Поровое давление u2');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_QT', 1, 'Скорректированное сопротивление конуса qt');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_QT_NORM', 1, 'Нормализованное сопротивление конуса Qt');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_QTN', 1, 'Нормализованное сопротивление конуса Qtn');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_FR', 1, 'Нормализованное отношение трения Fr');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_RF', 1, 'Отношение трения Rf');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_BQ', 1, 'Параметр порового давления Bq');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_IC', 1, 'Индекс типа грунта Ic');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_IC1', 1, 'Индекс типа грунта Ic1');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_IC2', 1, 'Индекс типа грунта Ic2');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_IC2010', 1, 'Индекс типа грунта Ic (2010)');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_GAMMA', 1, 'Удельный вес грунта');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_SIGMAV', 1, 'Полное вертикальное напряжение');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_SIGMAV2', 1, 'Эффективное вертикальное напряжение');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_VS', 1, 'Скорость поперечных волн Vs');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_TEMPERATURE', 1, 'Температура');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_N', 1, 'Число ударов N');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_N60', 1, 'Число ударов N60');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_NSPT', 1, 'Число ударов Nspt');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_NN', 1, 'Число ударов на интервал n');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_A', 1, 'Условное динамическое сопротивление A');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_A_NET', 1, 'Коэффициент площади a');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_CE', 1, 'Поправка Ce');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_CB', 1, 'Поправка Cb');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_CS', 1, 'Поправка Cs');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_CR', 1, 'Поправка Cr');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_K1', 1, 'Коэффициент K1');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_K2', 1, 'Коэффициент K2');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_PD', 1, 'Динамическое сопротивление Pd');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_PDAVG', 1, 'Среднее динамическое сопротивление Pd');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_D', 1, 'Диаметр d');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_VERTICAL_FORCE', 1, 'Осевое усилие');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_MOMENT', 1, 'Крутящий момент');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_FREQUENCY', 1, 'Частота вращения');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_SPEED', 1, 'Скорость проходки');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_TIME', 1, 'Время');
insert into dictionary (mnemo, link_languages, shortname) values ('PRM_V', 1, 'Скорость v');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_E', 1, 'Модуль деформации E');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_V', 1, 'Коэффициент Пуассона');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_CIC', 1, 'Удельное сцепление по Ic');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_SIGMAZP', 1, 'Дополнительное вертикальное напряжение');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_SIGMAZG', 1, 'Вертикальное напряжение от собственного веса');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_PHI', 1, 'Угол внутреннего трения');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_C', 1, 'Удельное сцепление');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_IL', 1, 'Показатель текучести');
insert into dictionary (mnemo, link_languages, shortname) values ('CHR_CU', 1, 'Сопротивление недренированному сдвигу');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_OPTIONS', 1, 'Общие');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_DISPLAY', 1, 'Отображение');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_CORNER_MARKERS', 1, 'Угловые маркеры');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_WWW', 1, 'Карты');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_API_YANDEX', 1, 'Яндекс');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_API_GOOGLE', 1, 'Google');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_REPORT', 1, 'Отчёт');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_OUTPUT', 1, 'Страница');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_FONT', 1, 'Шрифты');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_COMPDATA', 1, 'Данные организации');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_GRAPHIC', 1, 'Графики');
insert into dictionary (mnemo, link_languages, shortname) values ('STG_LINE_COLOR_STYLE', 1, 'Цвета линий');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_PROJECTPATH', 1, 'Папка проектов');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_IMPORTPATH', 1, 'Папка импорта');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_REPORTPATH', 1, 'Папка отчётов');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_LINETHICKNESS', 1, 'Толщина линий плана');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_LAYER_THICKNESS', 1, 'Минимальная мощность слоя');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_CORNER_MARKERS_SIZE', 1, 'Размер угловых маркеров');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_CORNER_MARKERS_COLOR', 1, 'Цвет угловых маркеров');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_MAPPROV', 1, 'Поставщик карт');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_MAPTYPE', 1, 'Вид карты');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_YANDEX_MAPSIZE', 1, 'Размер фрагмента карты, пикс. (ширина:высота)');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_YANDEX_MAPWIDTH', 1, 'Масштаб и ширина фрагмента, град. (масштаб:ширина;...)');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_GOOGLE_MAPSIZE', 1, 'Размер фрагмента карты, пикс. (ширина:высота)');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_GOOGLE_MAPWIDTH', 1, 'Масштаб и ширина фрагмента, град. (масштаб:ширина;...)');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_LEFTMARGIN', 1, 'Левое поле');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_RIGHTMARGIN', 1, 'Правое поле');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_TOPMARGIN', 1, 'Верхнее поле');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_BOTMARGIN', 1, 'Нижнее поле');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FRAMECELL', 1, 'Рамка страницы');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_PAGECELL', 1, 'Штамп страницы');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_BEDCOEFSTEP', 1, 'Шаг шкалы коэффициента постели');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT1', 1, 'Шрифт 1');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT2', 1, 'Шрифт 2');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT3', 1, 'Шрифт 3');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT4', 1, 'Шрифт 4');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT5', 1, 'Шрифт 5');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT6', 1, 'Шрифт 6');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT7', 1, 'Шрифт 7');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT8', 1, 'Шрифт 8');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_FONT9', 1, 'Шрифт 9');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_CD_LOGO', 1, 'Логотип организации');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_QC_COLOR', 1, 'Цвет qc');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_FS_COLOR', 1, 'Цвет fs');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_FR_COLOR', 1, 'Цвет Fr');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_IC_COLOR', 1, 'Цвет Ic');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_BQ_COLOR', 1, 'Цвет Bq');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_U2_COLOR', 1, 'Цвет u2');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_N_COLOR', 1, 'Цвет N');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_N60_COLOR', 1, 'Цвет N60');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_C_COLOR', 1, 'Цвет C');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_PD_COLOR', 1, 'Цвет Pd');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_DE_NN_COLOR', 1, 'Цвет n');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_NN_PD_COLOR', 1, 'Цвет n и Pd');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_VS_QC_COLOR', 1, 'Цвет Vs и qc');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_VS_QT_COLOR', 1, 'Цвет Vs и qt');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_CCOLOR', 1, 'Цвет c');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_PHICOLOR', 1, 'Цвет φ');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_ECOLOR', 1, 'Цвет E');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_GAMMACOLOR', 1, 'Цвет γ');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_YES', 1, 'Да');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_NO', 1, 'Нет');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_YANDEX', 1, 'Яндекс');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_GOOGLE', 1, 'Google');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_SCHEMA', 1, 'Схема');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_HYBRID', 1, 'Гибрид');
insert into dictionary (mnemo, link_languages, shortname) values ('SET_SATELLITE', 1, 'Спутник');
insert into dictionary (mnemo, link_languages, shortname) values ('RPG_COMMON', 1, 'Общие разделы');
insert into dictionary (mnemo, link_languages, shortname) values ('RPG_STATIC', 1, 'Статическое зондирование');
insert into dictionary (mnemo, link_languages, shortname) values ('RPG_DYNAMIC', 1, 'Динамическое зондирование');
insert into dictionary (mnemo, link_languages, shortname) values ('RPG_STAMP', 1, 'Штамповые испытания');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_COMMON', 1, 'Общие сведения');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_PLAN', 1, 'План испытаний');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_TESTPARAMS', 1, 'Графики испытаний');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_TESTPARAMS_DT', 1, 'Графики динамического зондирования');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_TESTPARAMS_STAMP', 1, 'Штамповые испытания');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_SOILTYPE', 1, 'Типы грунтов');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_CALCCHARS', 1, 'Расчётные характеристики');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_LIQUEFACTION', 1, 'Разжижение');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_LITHOLOGICCOLUMN', 1, 'Литологическая колонка');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_SETTLEMENT', 1, 'Осадки');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_BEDCOEFF', 1, 'Коэффициент постели');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_GEOMETRIZATION', 1, 'Геометризация');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_FEM', 1, 'Расчёт МКЭ');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_SHALLOWCAPACITY', 1, 'Несущая способность фундамента');
insert into dictionary (mnemo, link_languages, shortname) values ('RPF_PILECAPACITY', 1, 'Несущая способность свай');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_DE', 1, 'д.е.');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_GCM3', 1, 'г/см³');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_MSEC', 1, 'м/с');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_PERCENT', 1, '%');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_MDAY', 1, 'м/сут');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_CM2S', 1, 'см²/с');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_KGFCM2', 1, 'кгс/см²');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_GL', 1, 'г/л');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_KPA_1', 1, 'кПа⁻¹');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_M2Y', 1, 'м²/год');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_KN', 1, 'кН');
insert into dictionary (mnemo, link_languages, shortname) values ('UNT_KJM3', 1, 'кДж/м³');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_ABOUT', 1, 'О программе');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_ADDCORNER', 1, 'Добавить угол');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_ADDMODEL', 1, 'Добавить модель');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_ADDSECTION', 1, 'Добавить разрез');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_ADDTESTPLACES', 1, 'Добавить точки испытаний');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_BUILDING', 1, 'Объект');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_CALCMETHODS', 1, 'Методы расчёта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_CHARTYPES', 1, 'Характеристики');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_CORRELATIONS', 1, 'Корреляции');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_DELCORNER', 1, 'Удалить угол');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_DELETE', 1, 'Удалить');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_EDIT', 1, 'Правка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_EDITMODEL', 1, 'Изменить модель');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_EQUIPMENT', 1, 'Оборудование');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_EXIT', 1, 'Выход');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_EXPORTPROJECT', 1, 'Экспорт проекта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_EXPTOEXCEL', 1, 'Экспорт в Excel');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FILE', 1, 'Файл');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FINDONPLAN', 1, 'Найти на плане');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FREEMODELBOUNDS', 1, 'Свободные границы модели');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FREEZEBEAR', 1, 'Несущая способность мёрзлых грунтов');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FREEZEHEAVE', 1, 'Морозное пучение');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FREEZEMINDEPTH', 1, 'Глубина заложения фундамента');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FREEZESETTL', 1, 'Осадка оттаивающих грунтов');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FREEZESTAT', 1, 'Статистика термозондирования');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_FROZEN', 1, 'Мёрзлые грунты');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_GAUSSIANFIELD', 1, 'Гауссово поле');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_GENSOILTYPES', 1, 'Генетические типы грунтов');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_GEORADAR', 1, 'Георадар');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_GRAPHICREPOPT', 1, 'Настройки графиков отчёта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_HEIGHTMARK', 1, 'Высотная отметка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_HEIGHTMARKS', 1, 'Высотные отметки');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_IGE', 1, 'ИГЭ');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_IMAGECALIBRATION', 1, 'Привязка подложки');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_IMPORTDATA', 1, 'Импорт данных');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_IMPORTDATA_GOST', 1, 'Импорт данных (ГОСТ)');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_IMPORTDATA_SPT', 1, 'Импорт данных (SPT)');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_IMPORTPROJECT', 1, 'Импорт проекта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUT', 1, 'Ввод данных');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTBUILDINGPLAN', 1, 'План объекта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTDRT', 1, 'Данные бурения');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTDT', 1, 'Динамическое зондирование');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTDTCORRELATIONTOUSE', 1, 'Корреляции динамического зондирования');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTDTDATA', 1, 'Данные динамического зондирования');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTGPR', 1, 'Данные георадара');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTST', 1, 'Статическое зондирование');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTSTAMP', 1, 'Штамповые испытания');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTSTCORRELATIONTOUSE', 1, 'Корреляции статического зондирования');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTSTDATA', 1, 'Данные статического зондирования');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTTESTPLACES', 1, 'Точки испытаний');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_INPUTTMP', 1, 'Термометрия');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_LANGUAGE', 1, 'Язык');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_LAYERS', 1, 'Слои');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_LIQUEFACTION', 1, 'Разжижение');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_MAP', 1, 'Карта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_MODELBOUNDS', 1, 'Границы модели');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_MODELDATA', 1, 'Данные модели');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_MODELS', 1, 'Модели');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_NEW', 1, 'Создать');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_NEWPROJECT', 1, 'Новый проект');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_OPENPROJECT', 1, 'Открыть проект');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_OPTIMALDISTANCE', 1, 'Оптимальное расстояние');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PILE', 1, 'Сваи');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PLAN', 1, 'План');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PLANDRAW', 1, 'Рисование');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PLANSELECT', 1, 'Выбор');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PLANVIEW', 1, 'Просмотр');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PREFERENCES', 1, 'Настройки');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PRINTPREFERENCES', 1, 'Параметры печати');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PROCESS', 1, 'Обработка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PROCESSAUTH', 1, 'Автоматическая обработка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PROGRAM', 1, 'Программа');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PROJECT', 1, 'Проект');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_PROPERTYPROJECT', 1, 'Свойства проекта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_Pile', 1, 'Сваи');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_RASTER', 1, 'Подложка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_READINGS', 1, 'Показания');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_REFERENCES', 1, 'Справочники');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_REFRESH', 1, 'Обновить');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_REGISTER', 1, 'Регистрация');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_REPOPTIONS', 1, 'Параметры отчёта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_REPOPTS', 1, 'Настройки отчёта');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_REPORT', 1, 'Отчёт');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_REPPREFERENCES', 1, 'Настройки отчётов');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_RULER', 1, 'Линейка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SELECT', 1, 'Выбрать');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SETTINGS', 1, 'Настройки');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SETTLEMENTS', 1, 'Осадки');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SHALLOWFOUNDATION', 1, 'Фундамент мелкого заложения');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SLOPE', 1, 'Откос');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SLOPESTABILITY', 1, 'Устойчивость откоса');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SOILTYPES', 1, 'Типы грунтов');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SP47', 1, 'Таблицы СП 47.13330');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_STATISTICS', 1, 'Статистика');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SURFACE', 1, 'Поверхность');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_SURFACEGRID', 1, 'Сетка поверхности');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_TEST', 1, 'Испытание');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_TESTPLACE', 1, 'Точка испытания');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_TESTTYPES', 1, 'Виды испытаний');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_TOOLS', 1, 'Сервис');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_TPCALCMETHODS', 1, 'Методы расчёта точки');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_TTSETTINGS', 1, 'Настройки видов испытаний');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_UNDERLAY', 1, 'Подложка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_VIRTUALTESTPLACE', 1, 'Виртуальная точка');
insert into dictionary (mnemo, link_languages, shortname) values ('MM_VISUALIZATION', 1, 'Визуализация');

/* Dictionary (ru-RU, en-US) of the plan, the building and the project windows (PlanCanvas,
   Buildings_Form, Project_FormList, ProjectProperty_Form). */
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_LINE', 1, 'Линия');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_LINE', 2, 'Line');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_LINELEN', 1, 'Длина линии');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_LINELEN', 2, 'Line length');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_LINEANGLE', 1, 'Угол линии, °');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_LINEANGLE', 2, 'Line angle, °');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_VERTNUM', 1, '№ вершины');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_VERTNUM', 2, 'Vertex No.');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_Z', 1, 'Отметка устья');
insert into dictionary (mnemo, link_languages, shortname) values ('LBL_Z', 2, 'Collar elevation');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_DISTANCE', 1, 'Расстояние:');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_DISTANCE', 2, 'Distance:');
insert into dictionary (mnemo, link_languages, shortname) values ('TPI_METHOD', 1, 'Оборудование:');
insert into dictionary (mnemo, link_languages, shortname) values ('TPI_METHOD', 2, 'Equipment:');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_INCORRECTLOAD', 1, 'Средняя нагрузка не может быть отрицательной');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_INCORRECTLOAD', 2, 'The average load cannot be negative');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_DEL_PROJECT_DENY', 1, 'Открытый проект удалить нельзя');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_DEL_PROJECT_DENY', 2, 'The open project cannot be deleted');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_WRONG_COORDS', 1, 'Широта и долгота должны быть числами');
insert into dictionary (mnemo, link_languages, shortname) values ('MSG_WRONG_COORDS', 2, 'Latitude and longitude must be numbers');

/* Generators past the fixed ids given above. */
set generator gen_languages_id to 2;
set generator gen_units_id to 100;
set generator gen_soiltypeclasses_id to 3;
set generator gen_testtypes_id to 7;
set generator gen_equiptypes_id to 12;
set generator gen_eqparamtypes_id to 45;
set generator gen_soiltypes_id to 31;
set generator gen_paramtypes_id to 41;
set generator gen_chartypes_id to 30;
set generator gen_settinggroup_id to 12;
set generator gen_report_groups_id to 4;
set generator gen_report_pages_id to 15;
set generator gen_rmm_rpg_rp_id to 17;

commit;

