/* Geo models, geometrization, slope stability and random Gaussian fields.
   Their tables (geomodels, geosection, geosection_tp_info, rmm_geosection_*, geometrization,
   geometrizationcolor) are in dorvatra.sql. Here: the Russian texts of these windows that the
   code reads from DICTIONARY without a default (an absent key shows as an empty text). */

update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_CALC_METHOD0', 1, 'Метод Феллениуса-Петтерсона') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_CALC_METHOD1', 1, 'Упрощённый метод Бишопа') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_CALC_METHOD2', 1, 'Метод Спенсера') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_CALC_METHOD3', 1, 'Метод Янбу') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_CALC_METHOD4', 1, 'Метод Моргенштерна-Прайса') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_CALC_METHOD5', 1, 'Метод Шахунянца') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_CALC_METHOD6', 1, 'Метод неуравновешенных сил (ITF)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_HALFPROB', 1, 'Полувероятностный') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_DETERM', 1, 'Детерминированный') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_NEAR0', 1, 'Метод, ближайший к целевому значению') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_NEAR1', 1, 'По каждому методу') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('SLP_NEAR2', 1, 'По каждому расчёту') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_CALCALL', 1, 'Все') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_C', 1, 'c') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_PHI', 1, 'φ') matching (mnemo, link_languages);

update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_TYPE_SHEPARD_3D', 1, 'Шепард 3D') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_TYPE_SHEPARD_2D', 1, 'Шепард 2D') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_TYPE_TRIANGLE', 1, 'Треугольники') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_VARTYPE_SPHERICAL', 1, 'Сферическая') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_VARTYPE_EXPONENTIAL', 1, 'Экспоненциальная') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_VARTYPE_GAUSSIAN', 1, 'Гауссова') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_VARTYPE_QUADRATIC', 1, 'Рациональная квадратичная') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_VARTYPE_CIRCULAR', 1, 'Круговая') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('APPR_VARTYPE_POWER', 1, 'Степенная') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('GEOM_VAR_REAL', 1, 'Экспериментальная') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('GEOM_VAR_H', 1, 'h, м') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('GEOM_VAR_VARIANCE', 1, 'γ(h)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_VARIOGRAM', 1, 'Вариограмма') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_NO_CALC', 1, 'Нет расчётных данных') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MFC_TAB10', 1, 'Статистика') matching (mnemo, link_languages);

commit;
