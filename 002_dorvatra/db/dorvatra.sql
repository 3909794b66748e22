/* dorvatra database schema (Firebird 3, UTF8).
   Run after a CREATE DATABASE or CONNECT statement, e.g. by run-tests.sh.
   Conventions of DBUtil.Db: every table has the generator GEN_<TABLE>_ID,
   parameters are @p1..@pN, and ids are mostly taken by the program. */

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
  x double precision,
  y double precision,
  angle double precision,
  scale double precision
);
create generator gen_rasterimg_id;

create table geoplans (
  id integer not null primary key,
  link_projects integer not null references projects(id) on delete cascade,
  name varchar(255),
  comment varchar(2000),
  x double precision,
  y double precision,
  z double precision,
  angle double precision,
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
