/*
 * Loads one test hole and its related data from a Firebird database into memory, derives per-layer
 * values from it, and writes it back. getData fills the shared lists: groundwater intervals by
 * test place, and layers, with their parameters and calculation plans, from the v_testdetl view.
 * The calculation methods (CalcIcs, CalcPds, CalcDrs) add derived parameters to each layer, while
 * the averaging methods replace the layer list with new layers. New layers, parameters, plans and
 * calculations receive ids only in GetAllIds, so it runs before the save methods when such objects
 * exist. The save methods then write layers, parameters and characteristics inside transactions on
 * the shared connection.
 */
using DBUtil;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using FirebirdSql.Data.FirebirdClient;
using dorvatra.forms;
using dorvatra.common;
using dorvatra.models;
using System.Linq;

using String = System.String;

namespace dorvatra.models
{
    // класс для точки (отверстия) испытаний
    public class Test {

        // идентификатор отверстия
        public int id { get; set; }
       
        // внешний ключ на точку
        public int? link_testplaces { get; set; }

        // внешний ключ на тип отверстия
        public int? link_testtypes { get; set; }

        // внешний ключ на оборудование
        public int? link_equipment { get; set; }

        // эквивалентная площадь наконечника
        public double eqd { get; set; }

        // диаметр прибора
        public double probediameter { get; set; }

        /// <summary>
        /// Read from and written to the tests row alongside the other columns; the code here only
        /// loads and saves it.
        /// </summary>
        public double gamma { get; set; }

        /// <summary>
        /// c1, c2 and c3 are copied onto every layer by CalcPds as the parameters Ce, Cb and Cs and
        /// multiplied into that method's N60.
        /// </summary>
        public double c1 { get; set; }

        public double c2 { get; set; }

        public double c3 { get; set; }

        /// <summary>
        /// CalcPds overwrites this field for every layer with the depth factor from GetC4, so after
        /// that loop it holds the factor of the last layer.
        /// </summary>
        public double c4 { get; set; }

        public double c5 { get; set; }

        public double c6 { get; set; }

        /// <summary>
        /// Parsed with Helper.getInt in getData and stored back unchanged by the save methods.
        /// </summary>
        public int k2st { get; set; }

        /// <summary>
        /// Not a column of tests: getData loads it from the testplaces row, and CalcIcs copies it
        /// onto every layer.
        /// </summary>
        public int gensoiltype { get; set; }

        // поле "дата проведения исследования" 
        public DateTime dt { get; set; }

        // список слоев по отверстию
        public List<Layer> layers { get; set; }
        // список УГВ по тестовой точке
        public List<GroundWater> groundwaters { get; set; }

        // список данных температурных испытаний
        public List<TempStabTest> tempstabtests { get; set; }

        // конструктор без параметров
        public Test() { }

        // конструктор для создания отверстия
        public Test(int pid, int ptpid = 0)
        {
            // A pid of 0 means a new record, so the next id of the tests table is taken. The later
            // Select then finds no row and the fields keep their defaults, but the lists are still
            // built.
            if (pid != 0)
                this.id = pid;
            else
                this.id = App.db.GetId("tests", false, true);
            // The place link is set before Select because getData loads groundwater by this link.
            if (ptpid > 0)
                this.link_testplaces = ptpid;
            // Both are zeroed because GetEqD and GetProbeD, called from Select, query the
            // equipment only while their value is 0.
            this.eqd = 0;
            this.probediameter = 0;
            Select(id);
        }

        // Получить данные по точке (отверстию) испытаний
        public void SelectByPlace(int pidPlace)
        {
            // Firebird "first 1" returns a single row without an ORDER BY, so no particular row is
            // chosen when a place has several tests. Save removes the other tests of a place,
            // which leaves one.
            ResultData res = App.db.OpenSQLP(@"select first 1 * from tests where link_testplaces = @p1", new object[] { pidPlace });
            getData(res);
            GetEqD();
            GetProbeD();
        }


        // Получить данные по точке (отверстию) испытаний
        public void Select(int pid)
        {
            // id is set before the query so that the layer query in getData uses it even when no
            // tests row matches.
            this.id = pid;
            ResultData res = App.db.OpenSQLP("select * from tests where id = @p1", new object[] { id });
            getData(res);
            GetEqD();
            GetProbeD();
        }

        /// <summary>
        /// Copies the columns of each returned row into the fields, then rebuilds groundwaters and
        /// layers and reads gensoiltype. A NULL column gives an empty string from ToString, so that
        /// field keeps its previous value. If several rows arrive, the last one wins.
        /// </summary>
        public void getData(ResultData res)
        {
            foreach (DataRow rd in res.Data.Rows)
            {
                if (rd["id"].ToString() != "")
                    this.id = int.Parse(rd["id"].ToString());
                if (rd["link_testplaces"].ToString() != "")
                    this.link_testplaces = int.Parse(rd["link_testplaces"].ToString());
                if (rd["link_testtypes"].ToString() != "")
                    this.link_testtypes = int.Parse(rd["link_testtypes"].ToString());
                if (rd["link_equipment"].ToString() != "")
                    this.link_equipment = int.Parse(rd["link_equipment"].ToString());
                if (rd["gamma"].ToString() != "")
                    this.gamma = Helper.getDbl(rd["gamma"].ToString());
                if (rd["c1"].ToString() != "")
                    this.c1 = Helper.getDbl(rd["c1"].ToString());
                if (rd["c2"].ToString() != "")
                    this.c2 = Helper.getDbl(rd["c2"].ToString());
                if (rd["c3"].ToString() != "")
                    this.c3 = Helper.getDbl(rd["c3"].ToString());
                if (rd["c4"].ToString() != "")
                    this.c4 = Helper.getDbl(rd["c4"].ToString());
                if (rd["c5"].ToString() != "")
                    this.c5 = Helper.getDbl(rd["c5"].ToString());
                if (rd["c6"].ToString() != "")
                    this.c6 = Helper.getDbl(rd["c6"].ToString());
                if (rd["k2st"].ToString() != "")
                    this.k2st = Helper.getInt(rd["k2st"].ToString());
            }

            // Groundwater intervals belong to the test place rather than to the test, so they are
            // read by link_testplaces.
            groundwaters = new List<GroundWater>();
            {
                // Each row becomes one GroundWater built from its initial and final depth, in the
                // order the query returns them.
                ResultData wres = App.db.OpenSQLP("select gwt.initdepth, gwt.finaldepth from groundwaters gwt where link_testplaces = @p1", new object[] { link_testplaces });
                foreach (DataRow rd in wres.Data.Rows)
                {
                    GroundWater gw = new GroundWater(Helper.getDbl(rd["initdepth"].ToString()), Helper.getDbl(rd["finaldepth"].ToString()));
                    groundwaters.Add(gw);
                }
            }

            // The view returns several rows for each layer, one per parameter or calculation
            // value. A new Layer starts whenever the layer id differs from the previous row. Rows
            // of one layer must therefore be adjacent, which the depth ordering gives when each
            // layer has its own depth.
            layers = new List<Layer>();
            //получаем параметры слоя и расчеты из БД
            int lid = 0;
            int clid;
            // cpid remembers the last calculation plan id seen, so repeated rows of the same plan
            // reuse one CalcPlan object.
            int cpid = 0;
            {
                // The second parameter limits rows to App.idLng, so only one language version of
                // each row is read.
                ResultData lres = App.db.OpenSQLP(@"select td.id, td.link_tests, td.depth, td.num, td.link_soiltypes, td.link_gensoiltypes, td.tpid, td.link_paramtypes, td.val, td.tp, td.cm, td.cpid, td.calcid, td.lng, td.soiltype, td.color, td.val_str from v_testdetl td where td.link_tests = @p1 and td.lng=@p2 order by td.depth", new object[] { id, App.idLng });
                Layer l = null;
                CalcPlan calcplan = null;
                foreach (DataRow rd in lres.Data.Rows)
                {
                    int ld = int.Parse(rd["id"].ToString());
                    clid = Helper.getInt(rd["cpid"].ToString());
                    //если начинается новый слой
                    if (ld != lid)
                    {
                        lid = ld;
                        // The Layer takes its id, depth, number, soil type, general soil type,
                        // soil type text and colour from the first row of that layer.
                        // link_testplaces.Value needs a place link whenever a layer row exists.
                        l = new Layer(int.Parse(rd["id"].ToString()), link_testplaces.Value, id, Helper.getDbl(rd["depth"].ToString()), Helper.getInt(rd["num"].ToString()), Helper.getInt(rd["link_soiltypes"].ToString()), Helper.getInt(rd["link_gensoiltypes"].ToString()), rd["soiltype"].ToString(), rd["color"].ToString());
                        layers.Add(l);
                    }
                    //если есть информация по расчетам
                    if (clid > 0 && clid != cpid)
                    {
                        // The plan is created with the id of the current layer and attached to it.
                        // The calcplan variable keeps pointing at it for the following "C" rows.
                        cpid = clid;
                        calcplan = new CalcPlan(cpid, lid);
                        l.calcplan = calcplan;
                    }
                    //если данные по параметрам испытаний
                    if (l != null && rd["tp"].ToString() == "P")
                    {
                        // Rows of kind "P" become test parameters of the current layer: row id,
                        // parameter type and numeric value.
                        l.AddParam(int.Parse(rd["tpid"].ToString()), int.Parse(rd["link_paramtypes"].ToString()),
                            Helper.getDbl(rd["val"].ToString()));
                    }
                    //если данные по расчетам
                    if (calcplan != null && rd["tp"].ToString() == "C")
                        calcplan.calculations.Add(new Calculation(int.Parse(rd["calcid"].ToString()), calcplan.id, int.Parse(rd["link_paramtypes"].ToString()),
                            int.Parse(rd["cm"].ToString()), int.Parse(rd["tpid"].ToString()), Helper.getDbl(rd["val"].ToString()), rd["val_str"].ToString()));
                }
            }
            {
                // The general soil type of the place is stored on the test. If the query returns
                // several rows, the last one is kept.
                ResultData lres = App.db.OpenSQLP("select link_gensoiltypes from testplaces where id = @p1", new object[] { link_testplaces });
                foreach (DataRow rd in lres.Data.Rows)
                {
                    gensoiltype = Helper.getInt(rd["link_gensoiltypes"].ToString());
                }
            }
        }

        // создание новой записи
        public void Create()
        {
            // A fresh id is taken on every call, so calling Create on an already saved object
            // inserts a second tests row.
            id = App.db.GetId("tests", false, true);

            // The insert writes the current field values, including dt.
            App.db.ExecSQLP("insert into tests (id, link_testplaces, link_testtypes, link_equipment, gamma, c1, c2, c3, c4, c5, c6, k2st, dt) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)", new object[] { id, link_testplaces, link_testtypes, link_equipment, gamma, c1, c2, c3, c4, c5, c6, k2st, dt });

            // The lists are replaced with empty ones, so any layers or groundwater loaded earlier
            // are dropped from memory but not from the database.
            layers = new List<Layer>();
            groundwaters = new List<GroundWater>();
        }

        // сохранение отверстия
        public void Save()
        {
            // Every other test of the same place is deleted first, which keeps one test per place.
            // Firebird's "update or insert" then matches on the primary key, updating the row with
            // this id or inserting it.
            App.db.ExecSQLP("delete from tests where link_testplaces = @p1 and id <> @p2", new object[] { link_testplaces, id });
            App.db.ExecSQLP("update or insert into tests (id, link_testplaces, link_testtypes, link_equipment, gamma, c1, c2, c3, c4, c5, c6, k2st, dt) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)", new object[] { id, link_testplaces, link_testtypes, link_equipment, gamma, c1, c2, c3, c4, c5, c6, k2st, dt });
        }

        /// <summary>
        /// Writes the values of one parameter type, named by pnm and mapped to its id through
        /// App.ParamTypes. The old values of that type for all layers of this test are deleted
        /// first, outside the transaction. The current in-memory values are then upserted inside
        /// one transaction.
        /// </summary>
        public void SaveParams(string pnm)
        {
            int pidParamType = App.ParamTypes[pnm];
            App.db.ExecSQLP("delete from testparams where link_paramtypes = @p1 and link_layers in (select id from layers where link_tests = @p2)", new object[] { pidParamType, id });
            // The transaction is opened on the shared connection and bound to the command below,
            // so all upserts commit together at Commit.
            FbTransaction fbt = App.db.conn.getConnection().BeginTransaction();
            FbCommand fbs = new FbCommand(
                @"update or insert into testparams (id, link_layers, link_paramtypes, val) values(@p1, @p2, @p3, @p4)",
                App.db.conn.getConnection());
            fbs.Transaction = fbt;
            foreach (Layer l in layers)
            {
                foreach (TestParam tp in l.TestParams)
                {
                    // Only parameters whose type matches the requested one are written. Their ids
                    // and layer links must already be set, for example by GetAllIds.
                    if (pidParamType == tp.paramtype)
                    {
                        // One command object is reused, so its parameters are cleared before each
                        // row.
                        fbs.Parameters.Clear();
                        fbs.Parameters.AddWithValue("@p1", tp.id);
                        fbs.Parameters.AddWithValue("@p2", tp.layer);
                        fbs.Parameters.AddWithValue("@p3", tp.paramtype);
                        fbs.Parameters.AddWithValue("@p4", tp.val);
                        fbs.ExecuteNonQuery();
                    }
                }
            }
            fbt.Commit();
            fbs.Dispose();
            fbt.Dispose();

        }

        /// <summary>
        /// Saves the test row, every layer and every layer parameter. The delete and the test
        /// upsert run outside the transaction. The layer and parameter upserts share one
        /// transaction, so a failure there rolls back only those.
        /// </summary>
        public void SaveParams()
        {
            // Like Save, this keeps one test per place by deleting its other tests.
            App.db.ExecSQLP("delete from tests where link_testplaces = @p1 and id <> @p2", new object[] { link_testplaces, id });
            // The column list places dt sixth here, and the values follow that same order.
            App.db.ExecSQLP("update or insert into tests (id, link_testplaces, link_testtypes, link_equipment, gamma, dt, c1, c2, c3, c4, c5, c6, k2st) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)", new object[] { id, link_testplaces, link_testtypes, link_equipment, gamma, dt, c1, c2, c3, c4, c5, c6, k2st });
            FbTransaction fbt = null;
            try
            {
                FbCommand fbs = new FbCommand(
                    @"update or insert into layers (id, link_tests, depth, link_soiltypes, link_gensoiltypes, num, link_soiltypes2010, num2010) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    App.db.conn.getConnection());
                fbt = App.db.conn.getConnection().BeginTransaction();
                fbs.Transaction = fbt;
                foreach (Layer l in layers)
                {
                    fbs.Parameters.Clear();
                    fbs.Parameters.AddWithValue("@p1", l.id);
                    fbs.Parameters.AddWithValue("@p2", l.test);
                    fbs.Parameters.AddWithValue("@p3", l.depth);
                    // A zero soil type, general soil type or layer number is sent as null rather
                    // than 0. The same applies to the 2010 variants at @p7 and @p8.
                    if (l.soiltype != 0)
                        fbs.Parameters.AddWithValue("@p4", l.soiltype);
                    else
                        fbs.Parameters.AddWithValue("@p4", null);
                    if (l.soiltype2010 != 0)
                        fbs.Parameters.AddWithValue("@p7", l.soiltype2010);
                    else
                        fbs.Parameters.AddWithValue("@p7", null);
                    if (l.gensoiltype != 0)
                        fbs.Parameters.AddWithValue("@p5", l.gensoiltype);
                    else
                        fbs.Parameters.AddWithValue("@p5", null);
                    if (l.num != 0)
                        fbs.Parameters.AddWithValue("@p6", l.num);
                    else
                        fbs.Parameters.AddWithValue("@p6", null);
                    if (l.num2010 != 0)
                        fbs.Parameters.AddWithValue("@p8", l.num2010);
                    else
                        fbs.Parameters.AddWithValue("@p8", null);
                    string fbres = fbs.ExecuteNonQuery().ToString();
                }

                // The parameter upsert uses the same transaction as the layer upsert.
                FbCommand fbsp = new FbCommand(
                    @"update or insert into testparams (id, link_layers, link_paramtypes, val) values(@p1, @p2, @p3, @p4)",
                    App.db.conn.getConnection());
                fbsp.Transaction = fbt;
                foreach (Layer l in layers)
                {
                    foreach (TestParam tp in l.TestParams)
                    {
                        fbsp.Parameters.Clear();
                        fbsp.Parameters.AddWithValue("@p1", tp.id);
                        fbsp.Parameters.AddWithValue("@p2", tp.layer);
                        fbsp.Parameters.AddWithValue("@p3", tp.paramtype);
                        fbsp.Parameters.AddWithValue("@p4", tp.val);
                        fbsp.ExecuteNonQuery();
                    }
                }
                // Commit happens only after all layers and parameters are written. Any exception
                // goes to the catch, which logs it, rolls the transaction back and rethrows.
                fbt.Commit();
                fbs.Dispose();
                fbsp.Dispose();
                fbt.Dispose();

            }
            catch (Exception ex)
            {
                // The message is logged before rollback and rethrow, so the caller still receives
                // the original exception.
                SYSTEM_Logging.ErrorLog(ex.Message);
                if (fbt != null)
                    fbt.Rollback();
                throw;
            }

        }
        /// <summary>
        /// Upserts the test row and then every layer inside one transaction, without deleting other
        /// tests of the place. The 2010 soil columns and the layer parameters are not written here.
        /// </summary>
        public void SaveLayers()
        {
            App.db.ExecSQLP("update or insert into tests (id, link_testplaces, link_testtypes, link_equipment, gamma, dt, c1, c2, c3, c4, c5, c6, k2st) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)", new object[] { id, link_testplaces, link_testtypes, link_equipment, gamma, dt, c1, c2, c3, c4, c5, c6, k2st });
            FbTransaction fbt = null;
            try
            {
                FbCommand fbs = new FbCommand(
                    @"update or insert into layers (id, link_tests, depth, link_soiltypes, link_gensoiltypes, num) values(@p1, @p2, @p3, @p4, @p5, @p6)",
                    App.db.conn.getConnection());
                fbt = App.db.conn.getConnection().BeginTransaction();
                fbs.Transaction = fbt;
                foreach (Layer l in layers)
                {
                    fbs.Parameters.Clear();
                    fbs.Parameters.AddWithValue("@p1", l.id);
                    fbs.Parameters.AddWithValue("@p2", l.test);
                    fbs.Parameters.AddWithValue("@p3", l.depth);
                    // As in SaveParams, zero values for soil type, general soil type and number
                    // become null.
                    if (l.soiltype != 0)
                        fbs.Parameters.AddWithValue("@p4", l.soiltype);
                    else
                        fbs.Parameters.AddWithValue("@p4", null);
                    if (l.gensoiltype != 0)
                        fbs.Parameters.AddWithValue("@p5", l.gensoiltype);
                    else
                        fbs.Parameters.AddWithValue("@p5", null);
                    if (l.num != 0)
                        fbs.Parameters.AddWithValue("@p6", l.num);
                    else
                        fbs.Parameters.AddWithValue("@p6", null);
                    string fbres = fbs.ExecuteNonQuery().ToString();
                }
                // Rollback in the catch undoes only the layer upserts; the test row upsert above
                // is not part of the transaction.
                fbt.Commit();
                fbs.Dispose();
                fbt.Dispose();

            }
            catch (Exception ex)
            {
                SYSTEM_Logging.ErrorLog(ex.Message);
                if (fbt != null)
                    fbt.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Writes each layer's calculation plan, then its calculations and their characteristic
        /// values, in one transaction. pcharIds limits which characteristic types are written; null
        /// writes all of them. Every layer needs a calcplan, and each written calculation needs a
        /// calcchar, because their fields are read directly.
        /// </summary>
        public void SaveChars(int[] pcharIds = null)
        {
            FbTransaction fbt = null;
            try
            {
                FbCommand fbs = new FbCommand(
                    @"update or insert into calcplan (id, link_layers) values (@p1, @p2)",
                    App.db.conn.getConnection());
                fbt = App.db.conn.getConnection().BeginTransaction();
                fbs.Transaction = fbt;
                foreach (Layer l in layers)
                {
                    fbs.Parameters.Clear();
                    // The plan row links the plan id to its layer id. GetAllIds gives new plans
                    // the id of their layer.
                    fbs.Parameters.AddWithValue("@p1", l.calcplan.id);
                    fbs.Parameters.AddWithValue("@p2", l.id);
                    string fbres = fbs.ExecuteNonQuery().ToString();
                }

                FbCommand fbsc = new FbCommand(
                    @"update or insert into calculations (id, link_calcplan, link_chartypes, link_calcmethods) values (@p1, @p2, @p3, @p4)",
                    App.db.conn.getConnection());
                fbsc.Transaction = fbt;
                {
                    // The CALCCHARS upsert shares the transaction, so a calculation and its value
                    // row commit or roll back together.
                    FbCommand fbsx = new FbCommand(
                        @"update or insert into CALCCHARS (id, link_calculations, val, val_str) values (@p1, @p2, @p3, @p4)",
                        App.db.conn.getConnection());
                    fbsx.Transaction = fbt;
                    foreach (Layer l in layers)
                    {
                        foreach (Calculation ch in l.calcplan.calculations)
                        {
                            // Array.IndexOf returns -1 when the type is absent. For example, with
                            // pcharIds {5, 7} a calculation of chartype 7 is written and one of
                            // chartype 3 is skipped.
                            if (pcharIds == null || Array.IndexOf(pcharIds, ch.chartype) > -1)
                            {
                                fbsc.Parameters.Clear();
                                fbsc.Parameters.AddWithValue("@p1", ch.id);
                                fbsc.Parameters.AddWithValue("@p2", ch.calcplan);
                                fbsc.Parameters.AddWithValue("@p3", ch.chartype);
                                fbsc.Parameters.AddWithValue("@p4", ch.calcmethod);
                                fbsc.ExecuteNonQuery();

                                fbsx.Parameters.Clear();
                                // The calcchar row is linked to its calculation through
                                // calcchar.calculation, which GetAllIds fills for new
                                // characteristics.
                                fbsx.Parameters.AddWithValue("@p1", ch.calcchar.id);
                                fbsx.Parameters.AddWithValue("@p2", ch.calcchar.calculation);
                                fbsx.Parameters.AddWithValue("@p3", ch.calcchar.val);
                                fbsx.Parameters.AddWithValue("@p4", ch.calcchar.valstr);
                                fbsx.ExecuteNonQuery();
                            }
                        }
                    }
                    // One commit covers plans, calculations and characteristic values together.
                    fbt.Commit();
                    fbs.Dispose();
                    fbsc.Dispose();
                    fbt.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The log text is prefixed so that these failures can be told apart from the other
                // save errors, and the exception is rethrown after rollback.
                SYSTEM_Logging.ErrorLog("Saving chars error " + ex.Message);
                if (fbt != null)
                    fbt.Rollback();
                throw;
            }
        }

        //удаление отверстия
        public void Delete(int id)
        {
            // The row removed is the one whose id is passed in, not necessarily this object's id.
            App.db.ExecSQLP("delete from tests where id = @p1", new object[] { id });
        }


        //Импорт данных из файла
        public void ImportData(string fn, Test t, TestPlace tp)
        {
            // Import needs the test's equipment. With it, a modal ImportData_Form gets the file
            // name, place, test and equipment; without it, a localized message from App.Dict is
            // shown.
            if (link_equipment != null)
            {
                Equipment eq = Equipment.Select(link_equipment.Value.ToString());
                ImportData_Form id = new ImportData_Form(fn, tp, t, eq);
                id.ShowDialog();
            }
            else
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_EQUIP_FOR_TP", "", false).ToString());
            }
        }

        // получить эквивалентную площадь наконечника
        public void GetEqD()
        {
            // The value is cached: the query runs only while eqd is 0, and it stays 0 when there
            // is no equipment or no matching parameter row.
            if (eqd == 0)
            {
                if (link_equipment != null)
                {
                    // The first returned value is parsed with Helper.getInt before being stored in
                    // the double field.
                    ResultData res = App.db.OpenSQLP("select val from equipparams where link_equipment = @p1 and link_eqparamtypes = 6", new object[] { link_equipment });
                    if (res.Data.Rows.Count > 0)
                        eqd = Helper.getInt(res.Data.Rows[0].ItemArray[0].ToString());
                }
            }
        }

        // получить диаметр прибора
        public void GetProbeD()
        {
            // Same pattern as GetEqD, for a different equipment parameter type; a zero result
            // leaves the next call free to query again.
            if (probediameter == 0)
            {
                if (link_equipment != null)
                {
                    ResultData res = App.db.OpenSQLP("select val from equipparams where link_equipment = @p1 and link_eqparamtypes = 45", new object[] { link_equipment });
                    if (res.Data.Rows.Count > 0)
                        probediameter = Helper.getInt(res.Data.Rows[0].ItemArray[0].ToString());
                }
            }
        }

        // очистка слоев
        public void ClearData()
        {
            // Layer rows of this test are deleted by test id and the in-memory list is emptied.
            // The list object stays the same instance.
            App.db.ExecSQLP("delete from layers where link_tests = @p1", new object[] { this.id });
            layers.Clear();
        }
        // Создание нового слоя
        public Layer AddLayer(double depth)
        {
            // The layer exists only in memory until a save method writes it; GetAllIds gives it an
            // id if it has none.
            Layer el = new Layer(link_testplaces.Value, id, depth);
            layers.Add(el);
            return el;
        }

        /// <summary>
        /// Creates a layer with the given id and depth, with layer number, soil type and general
        /// soil type set to 0. It is added to memory only.
        /// </summary>
        public Layer AddLayer(int pid, double depth)
        {
            Layer el = new Layer(pid, link_testplaces.Value, id, depth, 0, 0, 0);
            layers.Add(el);
            return el;
        }

        // получить идентификаторы для слоев
        public void GetAllIds(bool ForceCalcPlan = false)
        {
            // Reads the next free id of each table as the start of a block. GetIdS is then called
            // with the number of ids the layers need.
            int layer_id = App.db.GetId("layers", false, true);
            int param_id = App.db.GetId("testparams", false, true);
            int calcplan_id = App.db.GetId("calcplan", false, true);
            int calc_id = App.db.GetId("calculations", false, true);
            int char_id = App.db.GetId("calcchars", false, true);

            int layercount = layers.Count();
            int parcount = 0;
            int calccount = 0;
            int newcalccount = 0;
            if (layercount > 0)
            {
                // The parameter block is sized from the parameters of all layers. For example, 50
                // layers with 6 parameters each reserve 300 ids.
                parcount = layers.Sum(x => x.TestParams.Count());
                // The calculation block is estimated from the first layer only. For example, 10
                // layers with 4 calculations on the first layer reserve 40 ids.
                if (layers[0].calcplan != null && layers[0].calcplan.calculations != null)
                    calccount = layercount * layers[0].calcplan.calculations.Count();
            }
            App.db.GetIdS("layers", layercount, false, true);
            App.db.GetIdS("testparams", parcount, false, true);
            App.db.GetIdS("calcplan", layercount, false, true);
            App.db.GetIdS("calculations", calccount, false, true);
            App.db.GetIdS("calcchars", calccount, false, true);
            // Layer and parameter counters advance for every object, even ones that already have
            // an id. Ids are therefore assigned by position. With a start of 100 and three layers
            // where the second already has an id, the first gets 100, the second keeps its own,
            // and the third gets 102.
            foreach (Layer l in layers)
            {
                if (l.id == 0)
                {
                    l.id = layer_id;
                }
                layer_id = layer_id + 1;
                foreach (TestParam tp in l.TestParams)
                {
                    if (tp.id == 0)
                    {
                        tp.id = param_id;
                        // Only parameters that receive a new id are relinked to their layer;
                        // existing parameters keep their stored layer link.
                        tp.layer = l.id;
                    }
                    param_id = param_id + 1;
                }

                if (l.calcplan != null)
                {
                    // ForceCalcPlan lets existing plans pass this check so that their calculations
                    // with id 0 also get ids.
                    if (l.calcplan.id == 0 || ForceCalcPlan)
                    {
                        if (l.calcplan.id == 0)
                        {
                            // A new plan takes its layer's id as its own id, so plan and layer ids
                            // match.
                            l.calcplan.id = l.id;
                            l.calcplan.layer = l.id;
                        }

                        if (l.calcplan.calculations != null)
                        {
                            foreach (Calculation cm in l.calcplan.calculations)
                            {
                                // Unlike layers and parameters, calculation and characteristic
                                // counters advance only for objects that receive a new id.
                                // newcalccount counts these.
                                if (cm.id == 0)
                                {
                                    cm.id = calc_id;
                                    cm.calcplan = l.calcplan.id;
                                    if (cm.calcchar != null && cm.calcchar.id == 0)
                                    {
                                        cm.calcchar.id = char_id;
                                        cm.calcchar.calculation = cm.id;
                                        char_id++;
                                    }

                                    calc_id++;
                                    newcalccount++;
                                }
                            }
                        }
                        calcplan_id++;
                    }
                }
            }
            // If more calculations got new ids than the estimate reserved, the difference is
            // reserved as well. For example, an estimate of 40 with 45 new calculations reserves 5
            // more in each table.
            if (newcalccount > calccount)
            {
                App.db.GetIdS("calculations", (newcalccount - calccount), false, true);
                App.db.GetIdS("calcchars", (newcalccount - calccount), false, true);
            }
        }

        // возвращает давление воды на глубине h по интервалам УГВ
        public double GetU0(double h, double Gammaw)
        {
            // Each interval is first normalized so that ins is its upper depth and fns its lower
            // one, whatever order the two depths were stored in.
            double fns, ins;
            double U0 = 0;
            foreach (GroundWater gw in groundwaters)
            {
                if (gw.initdepth < gw.finaldepth)
                {
                    fns = gw.finaldepth;
                    ins = gw.initdepth;
                }
                else
                {
                    ins = gw.finaldepth;
                    fns = gw.initdepth;
                }
                // Below an interval the full water column counts; inside it only the part down to
                // h counts. With an interval 2..5 and Gammaw 10, h=4 gives 20, h=7 gives 30, and
                // h=5 gives 30 through the second branch only. Separate intervals add up.
                if (h > fns)
                {
                    U0 += (fns - ins) * Gammaw;
                }
                if(h>=ins && h<=fns)
                {
                    U0 += (h - ins) * Gammaw;
                }
            }
            return U0;
        }
        /// <summary>
        /// Returns the shallowest boundary of all groundwater intervals, or 0 when there are none.
        /// The value 0 means not set, so a boundary at depth 0 is replaced by the next value
        /// compared. For example, intervals (3, 6) and (1.5, 2) give 1.5.
        /// </summary>
        public double GetGwLevel()
        {
            double ur = 0;
            foreach (GroundWater gw in groundwaters)
            {
                if (ur == 0 || gw.initdepth < ur)
                    ur = gw.initdepth;
                if (ur == 0 || gw.finaldepth < ur)
                    ur = gw.finaldepth;
            }
            return ur;
        }
        /// <summary>
        /// Returns both boundaries of each interval, in interval order and unsorted; two intervals
        /// give four values.
        /// </summary>
        public List<double> GetGwLevels()
        {
            List<double> ur = new List<double>();
            foreach (GroundWater gw in groundwaters)
            {
                ur.Add(gw.initdepth);
                ur.Add(gw.finaldepth);
            }
            return ur;
        }

        /// <summary>
        /// Averages the parameters of all layers whose depth lies in [minDepth, maxDepth], both
        /// ends included, into l. That new layer has id 0 and depth Depth rounded to 2 places. The
        /// first matching layer defines the parameter types, and later layers add to them. Each sum
        /// is divided by the count and rounded to 3 places, so qc values 4 and 6 give 5. The return
        /// value is the number of layers averaged.
        /// </summary>
        public int GetAvgLayer(double Depth, double minDepth, double maxDepth, out Layer l)
        {
            int i = 0;
            l = new Layer(0, link_testplaces.Value, id, Math.Round(Depth, 2), 0, 0, 0);
            Dictionary<int, double> pvals = new Dictionary<int, double>();
            foreach (Layer wl in layers)
            {
                if (wl.depth <= maxDepth && wl.depth >= minDepth)
                {
                    i++;
                    if (pvals.Count == 0)
                    {
                        foreach (TestParam tp in wl.TestParams)
                        {
                            pvals.Add(tp.paramtype, tp.val);
                        }
                    }
                    else
                    {
                        foreach (TestParam tp in wl.TestParams)
                        {
                            pvals[tp.paramtype] = pvals[tp.paramtype] + tp.val;
                        }
                    }
                }
            }
            if (i > 0)
            {
                foreach (KeyValuePair<int, double> kvp in pvals)
                {
                    l.AddParam(0, kvp.Key, Math.Round(kvp.Value / i, 3));
                }
            }
            return i;
        }

        //усредняет данные слоев по интервалам с шагом DepthStep
        public void GetAvgVals(double DepthStep)
        {
            // The first window runs from 0 to 1.5 steps. Each later window is centred on d and
            // spans half a step on each side. With a step of 0.2, d=0.2 uses 0..0.3, d=0.4 uses
            // 0.3..0.5, and so on until d passes the deepest layer.
            double mind = 0, maxd = Math.Round(DepthStep * 1.5, 3), d = DepthStep, Depth = 0;
            foreach (Layer l in layers)
            {
                if (l.depth > Depth)
                    Depth = l.depth;
            }

            Layer nl;
            List<Layer> nlayers = new List<Layer>();
            while (d <= Depth)
            {
                // A window with no layers adds nothing, so gaps in the data leave gaps in the
                // result. Because both ends are inclusive, a layer exactly on a boundary is
                // averaged into two windows.
                if (GetAvgLayer(d, mind, maxd, out nl) > 0)
                    nlayers.Add(nl);
                // Rounding d and the bounds to 3 places keeps repeated addition of DepthStep from
                // drifting.
                d = Math.Round(d + DepthStep, 3);
                mind = Math.Round(d - DepthStep / 2d, 3);
                maxd = Math.Round(d + DepthStep / 2d, 3);
            }

            // The list is replaced by averaged layers with id 0 and zero soil type, general soil
            // type and number, so the original layers and their ids are no longer in memory.
            layers.Clear();
            layers = nlayers;
        }

        //Скользящее среднее n слоев, шаг интегрирования в этом случае значения не имеет и 
        //располагается рядом со значением соответствующего слоя
        public void GetAvgInt(int avgint)
        {
            Dictionary<int, double> pvals = new Dictionary<int, double>();
            int i = 0;
            List<Layer> nlayers = new List<Layer>();
            for (int j = 0; j < layers.Count; j++)
            {
                // Each new layer keeps the centre layer's depth, number, soil type and general
                // soil type, but has id 0.
                Layer l = new Layer(0, link_testplaces.Value, id, layers[j].depth, layers[j].num, layers[j].soiltype, layers[j].gensoiltype);
                pvals.Clear();
                i = 0;
                // The window reaches (avgint - 1) / 2 layers on each side, using integer division.
                // avgint 5 gives j-2..j+2; at j=0 only indexes 0..2 exist, so i is 3. An even
                // avgint of 4 also reaches one layer per side, giving 3 layers.
                for (int k = j - (avgint - 1) / 2; k <= j + (avgint - 1) / 2; k++)
                {
                    if (k >= 0 && k < layers.Count)
                    {
                        i++;
                        if (pvals.Count == 0)
                        {
                            foreach (TestParam tp in layers[k].TestParams)
                            {
                                pvals.Add(tp.paramtype, tp.val);
                            }
                        }
                        else
                        {
                            foreach (TestParam tp in layers[k].TestParams)
                            {
                                // A parameter type missing from the first layer in the window
                                // starts from 0 here.
                                pvals[tp.paramtype] = (pvals.ContainsKey(tp.paramtype) ? pvals[tp.paramtype] : 0) + tp.val;
                            }
                        }
                    }
                }
                if (i > 0)
                {
                    foreach (KeyValuePair<int, double> kvp in pvals)
                    {
                        l.AddParam(0, kvp.Key, Math.Round(kvp.Value / i, 3));
                    }
                    nlayers.Add(l);
                }
            }
            layers.Clear();
            layers = nlayers;
        }

        //возвратить слой по глубине (первый слой, который глубже данной глубины)
        public Layer GetLayerByDepth(double depth, bool returnNullIfNotFound = false)
        {
            // Layers are searched in ascending depth, and the first one at or below the given
            // depth is returned. For example, layers at 1.0, 1.1 and 1.2 with a query of 1.05 give
            // the layer at 1.1.
            foreach (Layer l in layers.OrderBy(x => x.depth))
            {
                if (l.depth >= depth)
                    return l;
            }
            // When nothing is that deep, either null is returned or the last element of the list
            // as stored. Last throws InvalidOperationException on an empty list.
            if (returnNullIfNotFound)
                return null;
            else
                return layers.Last();

        }

        /// <summary>
        /// Linear search returning the first layer with the given id, or null if none has it.
        /// </summary>
        public Layer GetLayerById(int pid)
        {
            foreach (Layer l in layers)
            {
                if (l.id == pid)
                    return l;
            }
            return null;
        }

        //перенос значений трения по муфте на высоту муфты прибора
        public void MoveFs(double DepthStep)
        {
            // The sleeve offset is the equipment's SlHeight divided by 100. Each layer takes the
            // fs value of the first layer at least that much deeper. With an offset of 0.1, the
            // layer at 1.0 takes fs from the layer at 1.1.
            Equipment eq = Equipment.Select(link_equipment.Value.ToString());
            double slvh = Helper.getDbl(eq.GetParamVal("SlHeight")) / 100;
            foreach (Layer l in layers)
            {
                // Near the bottom there is no deeper layer, so GetLayerByDepth falls back to the
                // last layer and those layers take its fs. When the list is in ascending depth
                // order, each layer reads from a deeper layer that has not been rewritten yet.
                Layer dl = GetLayerByDepth(l.depth + slvh);
                if (dl != null)
                {
                    l.SetParamVal("fs", dl.GetParamVal("fs"));
                }
            }
        }

        /// <summary>
        /// Merges thin soil groups into the group above them, then renumbers groups in sequence;
        /// the whole pass runs twice. The first loop measures each group's thickness as the depth
        /// of its last layer minus the last depth of the previous group. Layers depths 0.1 and 0.2
        /// with num 1, then 0.3 to 0.5 with num 2, give thicknesses 0.2 and 0.3.
        /// </summary>
        public void FilterLayersST()
        {
            Dictionary<int, double> nums = new Dictionary<int, double>();
            for (int k = 1; k <= 2; k++)
            {
                nums.Clear();
                int lnum = 1;
                double dprev = 0;
                int maxnum = 0;
                double cd = 0;
                foreach (Layer l in layers)
                {
                    if (lnum != l.num)
                    {
                        nums.Add(lnum, dprev - cd);
                        cd = dprev;
                        lnum = l.num;
                    }
                    dprev = l.depth;
                    maxnum = l.num;
                }
                nums.Add(maxnum, dprev - cd);

                int cnum = 1;
                int ctype = 0;
                foreach (Layer l in layers)
                {
                    if (ctype == 0)
                    {
                        ctype = l.soiltype;
                    }
                    // A group thinner than App.MinLayerThickness, compared at 2 decimals, takes
                    // the current soil type and stays in the current group. Only a thick enough
                    // group with a different type opens a new number.
                    if (Math.Round(nums[l.num], 2) < Math.Round(App.MinLayerThickness, 2))
                    {
                        l.soiltype = ctype;
                    }
                    else
                    {
                        if (l.soiltype != ctype)
                        {
                            cnum = cnum + 1;
                            ctype = l.soiltype;
                        }
                    }
                    // Numbers are rewritten after each pass, so the second pass measures thickness
                    // with groups already merged by the first.
                    l.num = cnum;
                }
            }
        }

        //функция определения типа грунта по значению Ic
        public int GetSoilType(double Ic, double Qt, double Fr)
        {
            // Returns the id of the first entry of App.soiltypes.st whose half-open range [icmin,
            // icmax) contains Ic, or 0 when none does.
            foreach (SoilTypes s in App.soiltypes.st)
            {
                if (Ic >= s.icmin && Ic < s.icmax)
                    return s.id;

            }
            return 0;
        }

        /// <summary>
        /// Same lookup for the count N over App.soiltypes.std with ranges [nmin, nmax); 0 means no
        /// match, and CalcPds then keeps the layer's soil type.
        /// </summary>
        public int GetSTD(double N)
        {
            foreach (SoilTypes s in App.soiltypes.std)
            {
                if (N >= s.nmin && N < s.nmax)
                    return s.id;
            }
            return 0;
        }

        //Функция расчета Ic
        public void CalcIcs()
        {
            double Ugw = 10; // удельный вес воды
            Equipment eq = Equipment.Select(link_equipment.Value.ToString());
            // The equipment parameter a weights u2 in the qt correction below.
            double a = Helper.getDbl(eq.GetParamVal("a"));
            // pa and pae are the reference values that qt and the stresses are divided by in the
            // normalizations below.
            double pa = 100;
            double pae = 100;
            int num = 1;
            int num2010 = 1;
            int sts = 0;
            int sts2010 = 0;
            double lastdepth = 0;
            double h;
            double s = 0;
            double qc, u2, fs, vs, qt, gammat, gamap, sigmav, u0, sigmav2, Qt, bq, fr, rf, ic1, ic2, ic, ic2010, qtn, won, qtnn, n60;
            // Layers are processed in list order while stress accumulates. h is the difference
            // from the previous layer's depth, so the list has to be in ascending depth for
            // thicknesses to be positive.
            foreach (Layer l in layers)
            {
                // A depth at or below 0 is set to 0.005 on the layer itself, so that Log10(depth)
                // in the gammat formula stays defined.
                if (l.depth <= 0) l.depth = 0.005;
                h = l.depth - lastdepth;
                lastdepth = l.depth;
                qc = l.GetParamVal("qc");
                // qc and fs below or at 0 are floored to 0.1 and written back, keeping the
                // logarithms and divisions finite.
                if (qc <= 0) { qc = 0.1; l.SetParamVal("qc", qc); }
                u2 = l.GetParamVal("u2");
                fs = l.GetParamVal("fs");
                if (fs <= 0) { fs = 0.1; l.SetParamVal("fs", fs); }
                vs = l.GetParamVal("Vs");

                // u2 is divided by 1000 before the correction, and the result is multiplied by
                // 1000. With qc 5, u2 200 and a 0.8, qt = 5 + 0.2 * 0.2 = 5.04, then 5040.
                qt = qc + (1 - a) * (u2 / 1000d);
                qt = qt * 1000;
                l.AddParam(0, "qt", qt);
                // Vs is estimated from qc, fs and qt only when the layer has no positive value.
                if (vs <= 0)
                {
                    vs = Math.Pow(10.1 * Math.Log10(qc * 1000d) - 11.4, 1.67) * Math.Pow(100d * fs / qt, 0.3);
                    l.AddParam(0, "Vs", vs);
                }

                // The stored Gamma is the mean of two estimates, but only gammat feeds the stress
                // sum. Two layers with gammat 18 and 19 and thickness 0.5 each give SigmaV 9 and
                // then 18.5.
                gammat = 8.32 * Math.Log10(vs) - 1.61 * Math.Log10(l.depth);
                gamap = 26d - 14d / (1d + Math.Pow(0.65 * Math.Log10(fs + 1d), 2));
                l.AddParam(0, "Gamma", (gammat + gamap) / 2);
                s += gammat * h;
                sigmav = s;
                l.AddParam(0, "SigmaV", sigmav);
                u0 = GetU0(l.depth, Ugw);
                l.AddParam(0, "u0", u0);
                // Effective stress subtracts the water pressure from GetU0, with a unit weight of
                // 10 for water.
                sigmav2 = sigmav - u0;
                l.AddParam(0, "SigmaV2", sigmav2);

                Qt = qt;
                // When the effective stress is 0, Qt keeps the raw qt instead of dividing by zero.
                if (sigmav2 != 0)
                    Qt = (qt - sigmav) / sigmav2;
                l.AddParam(0, "Qt", Qt);
                fr = 0;
                // Bq and Fr are added only when qt minus stress is nonzero. Otherwise fr stays 0,
                // and ic1 below stays 0.
                if (qt - sigmav != 0)
                {
                    bq = (u2 - u0) / (qt - sigmav);
                    l.AddParam(0, "Bq", bq);
                    fr = fs / (qt - sigmav) * 100d;
                    l.AddParam(0, "Fr", fr);
                }
                rf = 0;
                if (qt != 0)
                {
                    rf = fs / qt * 100d;
                    l.AddParam(0, "Rf", rf);
                }

                ic1 = 0;
                ic2 = 0;
                ic = 0;
                ic2010 = 0;
                qtn = 0;
                // Ic2010 uses raw qt over pa and Rf, not the stress-normalized values.
                if (qt > 0 && rf > 0)
                {
                    ic2010 = Math.Sqrt(Math.Pow(3.47 - Math.Log10(qt / pa), 2) + Math.Pow(Math.Log10(rf) + 1.22, 2));
                    l.AddParam(0, "Ic2010", ic2010);
                }
                if (Qt > 0 && fr > 0)
                    ic1 = Math.Sqrt(Math.Pow(3.47 - Math.Log10(Qt), 2) + Math.Pow(Math.Log10(fr) + 1.22, 2));
                l.AddParam(0, "Ic1", ic1);

                // An Ic1 above 2.6 is taken as is. Otherwise Ic is recomputed with stress exponent
                // 0.5, and kept if that result is at most 2.6; if not, it is recomputed with
                // exponent 0.75. For example, ic1 2.4 and ic2 2.7 lead to the 0.75 result. If qtn
                // or fr is not positive, ic2 stays 0 and so Ic becomes 0.
                if (ic1 > 2.6)
                    ic = ic1;
                else
                {
                    qtn = qt / pae * Math.Pow(pa / sigmav2, 0.5);
                    if (qtn > 0 && fr > 0)
                        ic2 = Math.Sqrt(Math.Pow(3.47 - Math.Log10(qtn), 2) + Math.Pow(Math.Log10(fr) + 1.22, 2));
                    if (ic2 <= 2.6)
                        ic = ic2;
                    else
                    {
                        qtn = qt / pae * Math.Pow(pa / sigmav2, 0.75);
                        if (qtn > 0 && fr > 0)
                            ic = Math.Sqrt(Math.Pow(3.47 - Math.Log10(qtn), 2) + Math.Pow(Math.Log10(fr) + 1.22, 2));
                    }
                }
                l.AddParam(0, "Ic2", ic2);
                l.AddParam(0, "Ic", ic);
                // The exponent won grows with Ic and with the effective stress relative to pa, and
                // drives the normalization of net qt into Qtn.
                won = 0.38 * ic + 0.05 * (sigmav2 / pa) - 0.15;
                qtnn = (qt - sigmav) / pa * Math.Pow(pa / sigmav2, won);
                n60 = 0;
                l.AddParam(0, "Qtn", qtnn);
                // N60 is derived only for ic1 below 4.75, where the divisor stays positive;
                // otherwise it is 0.
                if (ic1 < 4.75)
                {
                    n60 = qc / (0.85 * (1 - (ic1 / 4.75)));
                }
                l.AddParam(0, "N60", n60);
                // Soil type is looked up from Ic, and the 2010 type from Ic2010. Each numbering
                // starts a new group whenever the type differs from the previous layer's. Types 3,
                // 3, 4, 4, 3 give numbers 1, 1, 2, 2, 3. A type of 0 on the first layers leaves
                // the tracker unset until a nonzero type appears.
                l.soiltype = GetSoilType(ic, Qt, fr);
                l.soiltype2010 = GetSoilType(ic2010, qt, rf);
                l.gensoiltype = gensoiltype;
                if (sts == 0)
                    sts = l.soiltype;
                if (l.soiltype != sts)
                {
                    sts = l.soiltype;
                    num = num + 1;
                }
                if (sts2010 == 0)
                    sts2010 = l.soiltype2010;
                if (l.soiltype2010 != sts2010)
                {
                    sts2010 = l.soiltype2010;
                    num2010 = num2010 + 1;
                }
                l.num = num;
                l.num2010 = num2010;
            }

        }

        /// <summary>
        /// Builds points of the K1 table for the given equipment type, each placed at the middle of
        /// its depth range, and interpolates at pdepth with GeoUtils.GetLinear. A row for 2 to 4 m
        /// becomes the point (3, its k1). The first table row is read before that, so App.TableK1
        /// must not be empty.
        /// </summary>
        private double GetK1(double pdepth, int peqtype)
        {
            List<TableXY> lxy = new List<TableXY>();
            double k1 = App.TableK1[0].k1;
            foreach (DynamicTestK1 dtk1 in App.TableK1)
            {
                if (dtk1.eqtype == peqtype)
                    lxy.Add(new TableXY((dtk1.maxdepth + dtk1.mindepth) / 2, dtk1.k1));
            }

            k1 = GeoUtils.GetLinear(lxy, pdepth);
            return k1;
        }

        /// <summary>
        /// Same interpolation over App.TableK2, selecting rows by soil type class instead of
        /// equipment type; App.TableK2 must not be empty.
        /// </summary>
        private double GetK2(double pdepth, int psoiltypeclass)
        {
            List<TableXY> lxy = new List<TableXY>();
            double k2 = App.TableK2[0].k2;
            foreach (DynamicTestK2 dtk2 in App.TableK2)
            {
                if (dtk2.soiltypeclass == psoiltypeclass)
                    lxy.Add(new TableXY((dtk2.maxdepth + dtk2.mindepth) / 2, dtk2.k2));
            }

            k2 = GeoUtils.GetLinear(lxy, pdepth);
            return k2;
        }

        /// <summary>
        /// A step factor by depth: below 3.9 gives 0.75, below 6 gives 0.85, below 9 gives 0.95,
        /// and anything deeper gives 1. A depth of 5 gives 0.85.
        /// </summary>
        private double GetC4(double depth)
        {
            double r4 = 1;
            if (depth < 3.9)
                r4 = 0.75;
            else if (depth < 6)
                r4 = 0.85;
            else if (depth < 9)
                r4 = 0.95;
            return r4;
        }


        //Функция расчета Pd
        public void CalcPds()
        {
            Equipment eq = Equipment.Select(link_equipment.Value.ToString());
            double a = Helper.getDbl(eq.GetParamVal("A"));
            double rc = Helper.getDbl(eq.GetParamVal("CorrelationCoef"));
            double TipArea = Helper.getDbl(eq.GetParamVal("TipArea"));
            // d is the diameter of a circle with area TipArea. TipArea 10 gives sqrt(10/π) * 2 ≈
            // 3.57.
            double d = Math.Sqrt(TipArea / Math.PI) * 2;
            double n = 0;
            int pi = Helper.getInt(eq.GetParamVal("TypeEquip"));

            int cg = 1;
            int stcur = 0;
            double Ugw = 10; // удельный вес воды
            // Unlike CalcIcs, unit weight is fixed at 18 for every layer, so SigmaV is 18 times
            // the depth when the list is in ascending order from the surface.
            double gammat = 18;
            double depthprev = 0;
            double h;
            double s = 0;
            double sigmav, u0, sigmav2, nval, speed, nspt;
            int pstn;
            double k1, k2, pd, n60;
            foreach (Layer l in layers)
            {
                h = l.depth - depthprev;
                depthprev = l.depth;
                s += gammat * h;
                sigmav = s;
                l.AddParam(0, "SigmaV", sigmav);
                l.AddParam(0, "Gamma", gammat);
                u0 = GetU0(l.depth, Ugw);
                l.AddParam(0, "u0", u0);
                l.AddParam(0, "d", d);
                sigmav2 = sigmav - u0;
                l.AddParam(0, "SigmaV2", sigmav2);

                nval = l.GetParamVal("N");
                // speed is thickness over count times 1000. A zero N gives an infinite or NaN
                // double here rather than an exception.
                speed = h / nval * 1000;
                l.AddParam(0, "v", speed);
                // n accumulates N over all layers processed so far, so each layer stores a running
                // total.
                n += nval;
                l.AddParam(0, "n", n);
                l.AddParam(0, "A", a);
                nspt = nval * rc;
                l.AddParam(0, "Nspt", nspt);

                // A matching range replaces the layer's soil type; with no match, the type from
                // earlier processing is kept.
                pstn = GetSTD(nval);
                if (pstn > 0)
                    l.soiltype = pstn;

                // The counter moves before the layer takes its group number, so a changed type
                // starts a new group at that layer. The first layer does not raise cg, because
                // stcur starts at 0.
                if (stcur != 0 && l.soiltype != stcur)
                    cg++;
                stcur = l.soiltype;
                l.num = cg;

                // K1 depends on depth and equipment type; K2 on depth and the class of the soil
                // type just set.
                k1 = GetK1(l.depth, pi);
                l.AddParam(0, "K1", k1);
                k2 = GetK2(l.depth, App.soiltypes.GetSoilTypeClass(l.soiltype));
                l.AddParam(0, "K2", k2);

                pd = 0;
                // With a = 100, K1 = K2 = 1, N = 10 and h = 0.1, pd = 100 * 10 / 10 / 100 = 1. A
                // layer at depth 0 keeps Pd at 0.
                if (l.depth != 0)
                    pd = a * k1 * k2 * nval / (h * 100) / 100;
                l.AddParam(0, "Pd", pd);

                c4 = GetC4(l.depth);

                l.AddParam(0, "Ce", c1);
                l.AddParam(0, "Cb", c2);
                l.AddParam(0, "Cs", c3);
                l.AddParam(0, "Cr", c4);
                // The product is rounded with Math.Round, which rounds halves to even, so 12.5
                // becomes 12. When Pd is positive, the rounded Nspt replaces it.
                n60 = Math.Round(c1 * c2 * c3 * c4 * nval);
                if (pd > 0)
                    n60 = Math.Round(nspt);
                l.AddParam(0, "N60", n60);
            }
        }

        /// <summary>
        /// Computes a penetration speed per layer from depth and the "time" parameter, and sets
        /// every layer's soil type to 31. The list must not be empty, because the first layer is
        /// read before the loop.
        /// </summary>
        public void CalcDrs()
        {
            double prev_depth = 0;
            // Starting one time unit before the first layer makes its speed equal to its depth.
            // Depth 0.5 at time 10 gives 0.5; the next layer at 1.0 and time 12 gives 0.25.
            double prev_time = layers[0].GetParamVal("time") - 1;
            double speed;
            foreach (Layer l in layers)
            {
                speed = (l.depth - prev_depth) / (l.GetParamVal("time") - prev_time);
                l.AddParam(0, "speed", speed);
                prev_depth = l.depth;
                prev_time = l.GetParamVal("time");
                l.soiltype = 31;
            }
        }

        //удаление данных расчетов по этому отверстию из БД
        public void ClearCalcData()
        {
            // In-memory calculations are cleared and the plan rows of this test's layers are
            // deleted. The CalcPlan objects stay attached to the layers with their ids. Every
            // layer needs a calcplan here.
            foreach (Layer l in layers)
            {
                l.calcplan.calculations.Clear();
            }
            App.db.ExecSQLP("delete from calcplan cp where cp.link_layers in (select id from layers where link_tests = @p1)", new object[] { id });
        }

        /// <summary>
        /// Chooses an equipment type string, loads the calculation methods for that type, clears
        /// existing calculations and runs each layer's Process with the full method list.
        /// </summary>
        public void Process()
        {
            List<CalcMethods> PointCalcList = new List<CalcMethods>();
            List<CalcMethods> IntCalcList = new List<CalcMethods>();
            List<CalcMethods> calclist = new List<CalcMethods>();
            Equipment eq = null;
            if (link_equipment != null)
            {
                eq = Equipment.Select(link_equipment.Value.ToString());
            }

            // The type comes from the linked equipment when there is one. Otherwise test type 1
            // maps to "1", test type 2 maps to "5", and anything else stays "0".
            string equipmentType = "0";
            if (eq != null)
                equipmentType = eq.equiptype;
            else if (link_testtypes == 1 && link_testtypes != null)
                equipmentType = "1";
            else if (link_testtypes == 2 && link_testtypes != null)
                equipmentType = "5";


            ResultData cmres = App.db.OpenSQLP("select cm.id, cm.mnemo, cm.chartype, cm.method, cm.addprmnm, cm.addprmval, cm.stclass, cm.equation from v_all_cm cm where cm.eqtype = @p1", new object[] { equipmentType });
            foreach (DataRow cmr in cmres.Data.Rows)
            {
                calclist.Add(new CalcMethods(Helper.getInt(cmr["id"].ToString()), cmr["mnemo"].ToString(), Helper.getInt(cmr["chartype"].ToString()), cmr["method"].ToString(), cmr["addprmnm"].ToString(), Helper.getDbl(cmr["addprmval"].ToString()), Helper.getInt(cmr["stclass"].ToString()), cmr["equation"].ToString()));
            }

            // Old calculations are removed before the layers recompute, so each run starts from
            // empty calculation lists.
            ClearCalcData();
            foreach (Layer l in layers)
            {
                l.Process(calclist);
            }
        }

        /// <summary>
        /// Deletes all groundwater rows of the place and saves each in-memory interval again with
        /// the place link set. These statements are not wrapped in one transaction.
        /// </summary>
        public void SaveGwt()
        {
            App.db.ExecSQLP("delete from groundwaters where link_testplaces = @p1", new object[] { link_testplaces });
            foreach (GroundWater gw in groundwaters)
            {
                gw.link_testplaces = link_testplaces;
                gw.Save();
            }
        }

        /// <summary>
        /// Returns the greatest layer depth, or 0 when the list is null or empty; list order does
        /// not matter.
        /// </summary>
        public double GetTestDepth()
        {
            double retval = 0;
            if (this.layers != null)
                foreach (Layer l in layers)
                {
                    if (retval < l.depth)
                        retval = l.depth;
                }
            return retval;
        }

        /// <summary>
        /// Deletes calculations of the given characteristic types for all tests of this place, then
        /// removes the same types from each layer in memory through DelCharData.
        /// </summary>
        public void ClearChars(int[] pcharIds)
        {
            // The ids are joined into the IN list, so {3, 8} becomes "3, 8". An empty array
            // becomes "0" to keep the SQL valid.
            string chids = "";
            for (int k = 0; k < pcharIds.Length; k++)
            {
                if (chids == "")
                    chids = pcharIds[k].ToString();
                else
                    chids = chids + ", " + pcharIds[k].ToString();
            }
            if (chids == "") chids = "0";
            App.db.ExecSQLP(@"delete from calculations where id in (
select c.id from calculations c join calcplan cp on c.link_calcplan = cp.id join layers l on cp.link_layers=l.id join tests t on l.link_tests = t.id
where t.link_testplaces = @p1 and c.link_chartypes in (" + chids + "))", new object[] { link_testplaces });
            foreach (Layer l in layers)
            {
                for (int k = 0; k < pcharIds.Length; k++)
                    l.DelCharData(pcharIds[k]);
            }
        }

        /// <summary>
        /// Averages Pd per layer number in depth order and writes the group's average to each layer
        /// as Pdavg. Only layers of soil type class 2 add their Pd, but every layer counts. A group
        /// of four layers with two class 2 layers at Pd 1 and 3 gives (1 + 3) / 4 = 1.
        /// </summary>
        public void GetPdavg()
        {
            double s = 0;
            int c = 0; int sn = 0;
            Dictionary<int, double> davg = new Dictionary<int, double>();
            foreach (Layer l in layers.OrderBy(x => x.depth))
            {
                if (sn == 0)
                {
                    sn = l.num;
                }
                // A change of number closes the previous group. The final group is added after the
                // loop.
                if (sn != l.num)
                {
                    if (c != 0) davg.Add(sn, s / c);
                    s = 0;
                    c = 0;
                    sn = l.num;
                }
                if (l.soiltypeclass == 2)
                    s += l.GetParamVal("Pd");
                c++;
            }
            if (c != 0) davg.Add(sn, s / c);
            foreach (Layer l in layers.OrderBy(x => x.depth))
            {
                l.SetParamVal("Pdavg", davg[l.num]);
            }
        }

        /// <summary>
        /// Returns the temperature test nearest to the given depth. Ties keep the earlier entry, so
        /// depths 1 and 3 with a query of 2.2 give the one at 3. Entries 1000 or more away are
        /// ignored, and if none is nearer the first entry is returned. The list must not be empty.
        /// </summary>
        public TempStabTest getTempStabTestByDepth(double depth)
        {
            TempStabTest rv = null;
            double dist = 1000;
            for (int k = 0; k < tempstabtests.Count; k++)
            {
                if (Math.Abs(depth - tempstabtests[k].depth) < dist)
                {
                    rv = tempstabtests[k];
                    dist = Math.Abs(depth - tempstabtests[k].depth);
                }
            }
            if (rv == null)
                rv = tempstabtests[0];
            return rv;
        }
    }
}
