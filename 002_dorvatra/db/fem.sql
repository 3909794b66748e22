/* Finite-element analysis of geo models (Fea_Form). Runs after dorvatra.sql, which
   creates REPORT_FEM and FEM_TASK_INFO (TableReportFEM, ReportBuilder). */

/* The FEA tasks read Poisson's ratio (characteristic 'v') under the mnemonic CHR_P
   ("inpCHR_P" in FemCalcSmithP63 and FemCalcClFeaElastic). */
update chartypes set mnemo = 'CHR_P' where nm = 'v' and mnemo = 'CHR_V';
update dictionary set mnemo = 'CHR_P' where mnemo = 'CHR_V'
  and not exists (select 1 from dictionary d where d.mnemo = 'CHR_P' and d.link_languages = dictionary.link_languages);

/* Captions of the FEA window, its tasks and result values (the code reads them without a
   fallback text). */
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_ELASTICFOUNDATIONTASK', 1, 'Упругое основание фундамента') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_ELASTICFOUNDATIONTASK', 2, 'Elastic foundation') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SLOPESTABILITYTASK', 1, 'Устойчивость склона') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SLOPESTABILITYTASK', 2, 'Slope stability') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_NONLINEARFOUNDATIONTASK', 1, 'Несущая способность жёсткого фундамента (нелинейная задача)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_NONLINEARFOUNDATIONTASK', 2, 'Bearing capacity of a rigid footing (non-linear)') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_THERMOTASK', 1, 'Теплотехническая задача') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_THERMOTASK', 2, 'Heat transfer') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTMOVE', 1, 'Вертикальное перемещение') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTMOVE', 2, 'Vertical displacement') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZMOVE', 1, 'Горизонтальное перемещение') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZMOVE', 2, 'Horizontal displacement') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZSTRESS', 1, 'Горизонтальное напряжение') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZSTRESS', 2, 'Horizontal stress') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTRESS', 1, 'Вертикальное напряжение') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTRESS', 2, 'Vertical stress') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_SHEARRESS', 1, 'Касательное напряжение') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_SHEARRESS', 2, 'Shear stress') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZFORCE', 1, 'Горизонтальная узловая сила') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZFORCE', 2, 'Horizontal nodal force') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTFORCE', 1, 'Вертикальная узловая сила') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTFORCE', 2, 'Vertical nodal force') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_KU', 1, 'Коэффициент устойчивости') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_KU', 2, 'Stability factor') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZSTRAIN', 1, 'Горизонтальная деформация') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_HORIZSTRAIN', 2, 'Horizontal strain') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTSTRAIN', 1, 'Вертикальная деформация') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_VERTSTRAIN', 2, 'Vertical strain') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_SHEARSTRAIN', 1, 'Сдвиговая деформация') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_SHEARSTRAIN', 2, 'Shear strain') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_GRAPHLOAD', 1, 'Дополнительная нагрузка') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_GRAPHLOAD', 2, 'Extra load') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_NUMCOL', 1, 'Номер узла') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_NUMCOL', 2, 'Node') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_KUVAL', 1, 'Коэффициент устойчивости') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('FEA_KUVAL', 2, 'Stability factor') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SCALE', 1, 'Масштаб') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SCALE', 2, 'Scale') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SETTLEMENT', 1, 'Осадка') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('LBL_SETTLEMENT', 2, 'Settlement') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_FEASECTIONNEEDED', 1, 'Покажите направление разреза на ситуационном плане') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_FEASECTIONNEEDED', 2, 'Draw the section line on the site plan') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_FEASECTIONNOTVIS', 1, 'Разрез вне области модели') matching (mnemo, link_languages);
update or insert into dictionary (mnemo, link_languages, shortname) values ('MSG_FEASECTIONNOTVIS', 2, 'The section lies outside the model') matching (mnemo, link_languages);

commit;
