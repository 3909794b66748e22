/* Liquefaction and lateral spreading: Liquifaction_Form, LiquefactionDiagram_Form,
   HorizontalMove_Form. The tables LIQUIFACTION (M and a/g of a test place) and TABLETOKIMATSU
   are in dorvatra.sql. Rows go in only where they are missing. */

/* Calculation methods. models.Liquifaction looks its methods up by METHOD (CalcRDIdriss1999,
   CalcRDRobertson1998, CalcMSF, CalcCSRIdriss1999, CalcCSRRobertson1998, Calcqc1nCPT,
   CalcN60csSPT, CalcN60csIdriss2004SPT, CalcFS, CalcPSandLiqMin/Avg and the CRR methods);
   testdata.sql gives every Calculation method its row. The CRR method with id 263 is the one
   whose curve takes qc1N as the clean-sand value (CalcCRRNCEERCPT, Idriss-Boulanger): the
   liquefaction window then heads the qc1N and CRR columns LBL_QC1N_SAND / LBL_CRR_SAND. Its
   characteristic CRR is given here with the id and name testdata.sql gives it, because this
   file runs first. The CRR methods stay unlinked to equipment types (RMM_EQTYPES_CALCMETHODS):
   Test.Process would otherwise run them without the earthquake inputs; Liquifaction offers
   the CRR methods of its procedure by name (CPT: Youd 2001, NCEER/I-B; SCPTU: Andrus; SPT:
   NCEER, Idriss-Boulanger 2004, NCEER 7.5). */
insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, datatype, user_char, ord) select 32, 'CRR', 'CHR_CRR', null, 'CRR', 'F', '0', 32 from rdb$database where not exists (select 1 from chartypes where nm = 'CRR') and not exists (select 1 from chartypes where id = 32);
insert into calcmethods (id, mnemo, calctypes, calcorder, method, addprmnm, addprmval, equation, link_chartypes, isdefault, regoptions)
  select 263, 'CLM_CRRNCEERCPT', null, 50, 'CalcCRRNCEERCPT', null, null, null, (select first 1 id from chartypes where nm = 'CRR' order by id), 0, '0'
  from rdb$database where not exists (select 1 from calcmethods where id = 263 or method = 'CalcCRRNCEERCPT');

/* Names of the CRR methods in the method list of the liquefaction window (ru, en). */
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRYOUD2001CPT', 1, 'CRR: Робертсон, Райд (1998), Youd et al. (2001), CPT', 'Циклическая прочность CRR по CPT: Robertson, Wride (1998), Youd et al. (2001)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRYOUD2001CPT' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRYOUD2001CPT', 2, 'CRR: Robertson, Wride (1998), Youd et al. (2001), CPT', 'Cyclic resistance ratio CRR from CPT: Robertson, Wride (1998), Youd et al. (2001)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRYOUD2001CPT' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRNCEERCPT', 1, 'CRR: Идрисс, Буланже (2008), CPT, чистый песок', 'Циклическая прочность CRR по CPT: Idriss, Boulanger (2008), qc1N чистого песка' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRNCEERCPT' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRNCEERCPT', 2, 'CRR: Idriss, Boulanger (2008), CPT, clean sand', 'Cyclic resistance ratio CRR from CPT: Idriss, Boulanger (2008), clean-sand qc1N' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRNCEERCPT' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRANDRUS1997SCPTU', 1, 'CRR: Андрус, Стокое (1997), Vs', 'Циклическая прочность CRR по скорости поперечных волн: Andrus, Stokoe (1997)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRANDRUS1997SCPTU' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRANDRUS1997SCPTU', 2, 'CRR: Andrus, Stokoe (1997), Vs', 'Cyclic resistance ratio CRR from the shear wave velocity: Andrus, Stokoe (1997)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRANDRUS1997SCPTU' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRNCEERSPT', 1, 'CRR: NCEER, Youd et al. (2001), SPT', 'Циклическая прочность CRR по SPT: NCEER, Youd et al. (2001)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRNCEERSPT' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRNCEERSPT', 2, 'CRR: NCEER, Youd et al. (2001), SPT', 'Cyclic resistance ratio CRR from SPT: NCEER, Youd et al. (2001)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRNCEERSPT' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRIDRISS2004SPT', 1, 'CRR: Идрисс, Буланже (2004), SPT', 'Циклическая прочность CRR по SPT: Idriss, Boulanger (2004)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRIDRISS2004SPT' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRIDRISS2004SPT', 2, 'CRR: Idriss, Boulanger (2004), SPT', 'Cyclic resistance ratio CRR from SPT: Idriss, Boulanger (2004)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRIDRISS2004SPT' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRNCEER75SPT', 1, 'CRR: NCEER, M 7,5, SPT', 'Циклическая прочность CRR по SPT: NCEER для M 7,5' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRNCEER75SPT' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname, fullname) select 'CLM_CRRNCEER75SPT', 2, 'CRR: NCEER, M 7.5, SPT', 'Cyclic resistance ratio CRR from SPT: NCEER for M 7.5' from rdb$database where not exists (select 1 from dictionary where mnemo = 'CLM_CRRNCEER75SPT' and link_languages = 2);

/* TABLETOKIMATSU: the chart of Tokimatsu and Seed (1987), volumetric strain EV (%) of a
   saturated sand against CSR (M 7.5) and (N1)60, read by TableTokimatsu as points of the
   curves EV = 10, 5, 4, 3, 2, 1, 0.5, 0.2 and 0.1 %. The chart is given only as a figure; no
   digitised values of it are known here for certain, so the table stays empty and the
   Tokimatsu-Seed settlement gives 0 until the chart's points are entered. */

/* Texts of the liquefaction windows (ru, en). */
insert into dictionary (mnemo, link_languages, shortname) select 'LF_CPT', 1, 'Разжижение грунтов по данным CPT' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_CPT' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LF_CPT', 2, 'Liquefaction from CPT' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_CPT' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LF_SCPTU', 1, 'Разжижение грунтов по данным SCPTU' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_SCPTU' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LF_SCPTU', 2, 'Liquefaction from SCPTU' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_SCPTU' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LF_SPT', 1, 'Разжижение грунтов по данным SPT' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_SPT' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LF_SPT', 2, 'Liquefaction from SPT' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_SPT' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LF_GOST', 1, 'Разжижение песков по динамическому зондированию (ГОСТ)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_GOST' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LF_GOST', 2, 'Liquefaction of sands from dynamic probing (GOST)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LF_GOST' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_QC1N', 1, 'qc1N' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_QC1N' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_QC1N', 2, 'qc1N' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_QC1N' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_QC1N_SAND', 1, '(qc1N)cs' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_QC1N_SAND' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_QC1N_SAND', 2, '(qc1N)cs' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_QC1N_SAND' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_N160CS', 1, '(N1)60cs' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_N160CS' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_N160CS', 2, '(N1)60cs' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_N160CS' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_N60', 1, 'N60' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_N60' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_N60', 2, 'N60' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_N60' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_FC', 1, 'Содержание мелких частиц FC, %' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_FC' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_FC', 2, 'Fines content FC, %' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_FC' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_IC', 1, 'Ic' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_IC' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_IC', 2, 'Ic' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_IC' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_ID', 1, 'Относительная плотность Dr, %' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_ID' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_ID', 2, 'Relative density Dr, %' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_ID' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LGD_CSR', 1, 'CSR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LGD_CSR' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LGD_CSR', 2, 'CSR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LGD_CSR' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LGD_CRR', 1, 'CRR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LGD_CRR' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LGD_CRR', 2, 'CRR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LGD_CRR' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CRR', 1, 'CRR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CRR' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CRR', 2, 'CRR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CRR' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CRR_SAND', 1, 'CRR (чистый песок)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CRR_SAND' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CRR_SAND', 2, 'CRR (clean sand)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CRR_SAND' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CRR_CSR', 1, 'CSR, CRR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CRR_CSR' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CRR_CSR', 2, 'CSR, CRR' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CRR_CSR' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_LFFS', 1, 'Коэффициент запаса FS' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_LFFS' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_LFFS', 2, 'Factor of safety FS' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_LFFS' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_RD', 1, 'rd' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_RD' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_RD', 2, 'rd' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_RD' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_MSF', 1, 'MSF' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_MSF' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_MSF', 2, 'MSF' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_MSF' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_LFVS', 1, 'Vs, м/с' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_LFVS' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_LFVS', 2, 'Vs, m/s' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_LFVS' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_PD', 1, 'Pd, МПа' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_PD' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_PD', 2, 'Pd, MPa' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_PD' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_PDAVG', 1, 'Pd средн., МПа' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_PDAVG' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_PDAVG', 2, 'Pd mean, MPa' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_PDAVG' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_PSANDLIQ', 1, 'Разжижаемость песков' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_PSANDLIQ' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_PSANDLIQ', 2, 'Liquefaction of sands' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_PSANDLIQ' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'PSANDLIQ_IMPOSSIBLE_CLAY', 1, 'Невозможно (глинистый грунт)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'PSANDLIQ_IMPOSSIBLE_CLAY' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'PSANDLIQ_IMPOSSIBLE_CLAY', 2, 'Impossible (clay)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'PSANDLIQ_IMPOSSIBLE_CLAY' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_QC', 1, 'qc, МПа' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_QC' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_QC', 2, 'qc, MPa' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_QC' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_FS', 1, 'fs, кПа' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_FS' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_FS', 2, 'fs, kPa' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_FS' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_SIGMAV', 1, 'σv, кПа' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_SIGMAV' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_SIGMAV', 2, 'σv, kPa' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_SIGMAV' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_SIGMAV2', 1, 'σ''v, кПа' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_SIGMAV2' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_CHR_SIGMAV2', 2, 'σ''v, kPa' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_CHR_SIGMAV2' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_SIGMAV2', 1, 'σ''v, кПа' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_SIGMAV2' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_SIGMAV2', 2, 'σ''v, kPa' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_SIGMAV2' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_SOILTYPE', 1, 'Тип грунта' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_SOILTYPE' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_SOILTYPE', 2, 'Soil type' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_SOILTYPE' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'MSG_CALCFIRSTLIQ', 1, 'Сначала выполните расчет разжижения' from rdb$database where not exists (select 1 from dictionary where mnemo = 'MSG_CALCFIRSTLIQ' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'MSG_CALCFIRSTLIQ', 2, 'Calculate the liquefaction first' from rdb$database where not exists (select 1 from dictionary where mnemo = 'MSG_CALCFIRSTLIQ' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'MSG_SELECTTP', 1, 'Выберите точку испытания' from rdb$database where not exists (select 1 from dictionary where mnemo = 'MSG_SELECTTP' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'MSG_SELECTTP', 2, 'Select a test place' from rdb$database where not exists (select 1 from dictionary where mnemo = 'MSG_SELECTTP' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'HMS_STEEPSLOPE', 1, 'Свободная поверхность (L, H)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'HMS_STEEPSLOPE' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'HMS_STEEPSLOPE', 2, 'Free face (L, H)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'HMS_STEEPSLOPE' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'HMS_FLATSLOPE', 1, 'Пологий склон (S)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'HMS_FLATSLOPE' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'HMS_FLATSLOPE', 2, 'Gentle slope (S)' from rdb$database where not exists (select 1 from dictionary where mnemo = 'HMS_FLATSLOPE' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'RPT_LFMAGNUITUDE', 1, 'Магнитуда землетрясения M' from rdb$database where not exists (select 1 from dictionary where mnemo = 'RPT_LFMAGNUITUDE' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'RPT_LFMAGNUITUDE', 2, 'Earthquake magnitude M' from rdb$database where not exists (select 1 from dictionary where mnemo = 'RPT_LFMAGNUITUDE' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'RPT_LFAMAX', 1, 'Максимальное ускорение amax, g' from rdb$database where not exists (select 1 from dictionary where mnemo = 'RPT_LFAMAX' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'RPT_LFAMAX', 2, 'Peak ground acceleration amax, g' from rdb$database where not exists (select 1 from dictionary where mnemo = 'RPT_LFAMAX' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_EXCELSAVE', 1, 'Сохранить в Excel' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_EXCELSAVE' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_EXCELSAVE', 2, 'Save to Excel' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_EXCELSAVE' and link_languages = 2);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_EXCELFILTER', 1, 'Книга Excel (*.xlsx)|*.xlsx' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_EXCELFILTER' and link_languages = 1);
insert into dictionary (mnemo, link_languages, shortname) select 'LBL_EXCELFILTER', 2, 'Excel workbook (*.xlsx)|*.xlsx' from rdb$database where not exists (select 1 from dictionary where mnemo = 'LBL_EXCELFILTER' and link_languages = 2);

commit;
