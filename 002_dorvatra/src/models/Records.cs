/*
 * Holds plain data records for engineering calculations and lookup tables. Each record's
 * constructor copies its arguments one-to-one into public settable properties, with no checks and
 * no derived values. The regions group the records: circular foundation dynamics, an FEM report
 * row, bearing-capacity coefficient tables, pile tables and SP 22 soil tables. SoilTypeClasses
 * fills an observable collection of SoilTypeClass, either from the soiltypeclasses database table
 * in ord order or by copying another collection, and Check then marks items in it by id.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.models
{
    #region Динамика_кругового_фундамента

    /// <summary>
    /// Five doubles, T plus T0, T1, T5 and T10, set together by the constructor in that same order;
    /// nothing relates them to each other.
    /// </summary>
    public class RecCh
    {
        public double T { get; set; }
        public double T0 { get; set; }
        public double T1 { get; set; }
        public double T5 { get; set; }
        public double T10 { get; set; }


        public RecCh(double pT, double pT0, double pT1, double pT5, double pT10)
        {
            T = pT;
            T0 = pT0;
            T1 = pT1;
            T5 = pT5;
            T10 = pT10;
        }
    }
    #endregion

    #region Запись отчета из FEM
    /// <summary>
    /// The constructor stores the cut and section array references as given rather than copying
    /// them, so later changes made through the caller's arrays show up here, and null is accepted.
    /// </summary>
    public class RecReportFEM
    {
        public int id { get; set; }
        public string typenum { get; set;}
        public byte[] cut { get; set; }
        public double stepx { get; set; }
        public double stepy { get; set; }
        public double stepz { get; set; }
        public double marginx { get; set; }
        public double marginy { get; set; }
        public double marginz { get; set; }
        public byte[] section { get; set; }

        public RecReportFEM(int pid,
            string ptypenum,
            byte[] pcut,
            double pstepx,
            double pstepy,
            double pstepz,
            double pmarginx,
            double pmarginy,
            double pmarginz,
            byte[] psection)
        {
            id = pid;
            typenum = ptypenum;
            cut = pcut;
            stepx = pstepx;
            stepy = pstepy;
            stepz = pstepz;
            marginx = pmarginx;
            marginy = pmarginy;
            marginz = pmarginz;
            section = psection;
        }

    }
    #endregion

    /// <summary>
    /// Two constructors start abs at different values, so which one is used matters to any code
    /// that reads abs.
    /// </summary>
    public class RecTokimatsu
    {
		public double CSR { get; set; }
        public double N60 { get; set; }
        public double Ev { get; set; }
        public double abs { get; set; }

        /// <summary>
        /// Sets only CSR, N60 and Ev, so abs keeps the double default of 0.0 until a caller assigns
        /// it.
        /// </summary>
        public RecTokimatsu(double pCSR, double pN60, double pEv)
        {
            CSR = pCSR;
            N60 = pN60;
            Ev = pEv;
        }

        /// <summary>
        /// Zeroes CSR, N60 and Ev and starts abs at 999999.0 instead of 0.0.
        /// </summary>
        public RecTokimatsu()
		{
			CSR = 0.0;
			N60 = 0.0;
			Ev = 0.0;
			abs = 999999.0;
		}
    }

    #region Вводятся в калькуляторе несущей способности 
    //грунтов с использованием решения Мейерхофа
    //---------------------------------------------------
    public class RecShallowMeyerhof
    {
        /// <summary>
        /// The constructor takes values in the same order as these properties: nc, nq, ny, phi.
        /// </summary>
        public double nc { get; set; }
		public double nq { get; set; }
		public double ny { get; set; }
        public double phi { get; set; }

        public RecShallowMeyerhof(double pnc, double pnq, double pny, double pphi)
        {
            nc = pnc;
			nq = pnq;
            ny = pny;
            phi = pphi;
        }
    }
    //грунтов с использованием решения СП22.13330.2011
    //---------------------------------------------------
    public class RecShallowSP22
    {
        public double nc { get; set; }
        public double nq { get; set; }
        public double ny { get; set; }
        public double phi { get; set; }
        public double theta { get; set; }

        /// <summary>
        /// Parameter order is nc, nq, ny, theta, phi: theta comes fourth, ahead of phi, unlike the
        /// property order here and unlike the Meyerhof and Terzaghi records, so positional calls
        /// must pass theta before phi.
        /// </summary>
        public RecShallowSP22(double pnc, double pnq, double pny, double ptheta, double pphi)
        {
            theta = ptheta;
            nc = pnc;
            nq = pnq;
            ny = pny;
            phi = pphi;
        }
    }
    //грунтов с использованием решения Терзаги и Скемптона
    //---------------------------------------------------
    public class RecShallowTerzaghi
    {
		public double nc { get; set; }
		public double nq { get; set; }
		public double ny { get; set; }
        public double phi { get; set; }

        /// <summary>
        /// Same shape and argument order as RecShallowMeyerhof (nc, nq, ny, phi), kept as a
        /// separate type.
        /// </summary>
        public RecShallowTerzaghi(double pnc, double pnq, double pny, double pphi)
        {
            nc = pnc;
            nq = pnq;
            ny = pny;
            phi = pphi;
        }
    }
    #endregion

    #region Таблицы 5.8 и 5.7 из справочника Пека
    /// <summary>
    /// Both values are ints, so fractional table entries cannot be stored in this record.
    /// </summary>
    public class RecTablePeck58
    {
        public int N60 { get; set; }
        public int CU { get; set; }

        public RecTablePeck58(int pN60, int pCU)
        {
            N60 = pN60;
            CU = pCU;
        }
    }

    //---------------------------------------------------
    public class RecTablePeck57
    {
        public int N {get; set;}
        public int GAMMA {get; set;}
        public int ID {get; set;}
        public int PHI {get; set;}

        /// <summary>
        /// Arguments map by position to N, GAMMA, ID and PHI, all ints.
        /// </summary>
        public RecTablePeck57(int pN, int pGAMMA, int pID, int pPHI)
        {
            N     = pN;     
            GAMMA = pGAMMA; 
            ID    = pID;   
            PHI   = pPHI;  
        }
    }
    #endregion
    //--расчет работы забивной и набивной свай согласно СП24.13330.2010
    #region RecPileSP24710Lab
    internal class RecPileSP24710Lab
    {
        /// <summary>
        /// The class is internal, so it is visible only inside this assembly; the constructor takes
        /// a1, a2, phi in that order.
        /// </summary>
        public double a1 { get; set; }
        public double a2 { get; set; }
        public double phi { get; set; }
        public RecPileSP24710Lab(double pa1, double pa2, double pphi)
        {
            a1 = pa1; a2 = pa2; phi=pphi;
        }
    }
    #endregion

    #region RecPileSP2473Lab
    internal class RecPileSP2473Lab
    {
        public double il { get; set; }
        public double h { get; set; }
        public double fi { get; set; }
        /// <summary>
        /// Constructor order is il, h, fi, while RecPileSP2472Lab takes h before il, so the two
        /// records do not share positional argument order.
        /// </summary>
        public RecPileSP2473Lab(double pil, double ph, double pfi)
        {
            il = pil; h = ph; fi = pfi;
        }
    }
    #endregion

    #region RecPileSP2477Lab
    /// <summary>
    /// Seven doubles, set by the constructor in the order a1, a2, a3, a41, a42, del, phi.
    /// </summary>
    public class RecPileSP2477Lab
    {
        public double a1 { get; set; }
        public double a2 { get; set; }
        public double a3 { get; set; }
        public double a41 { get; set; }
        public double a42 { get; set; }
        public double del { get; set; }
        public double phi { get; set; }

        public RecPileSP2477Lab(double pa1, double pa2, double pa3,
                                            double pa41, double pa42,
                                            double pdel, double pphi)
        {
            a1 = pa1;
            a2 = pa2;
            a3 = pa3;
            a41 = pa41;
            a42 = pa42;
            del = pdel;
            phi = pphi;
        }
    }
    #endregion //RecPileSP2477Lab

    #region RecPileSP24T716
    /// <summary>
    /// qs and fs are ints while the four B values are doubles; the constructor takes qs, B1Sc,
    /// B1Dr, fs, BiS, BiC.
    /// </summary>
    public class RecPileSP24T716
    {
        public int qs { get; set; }
        public double B1Sc { get; set; }
        public double B1Dr { get; set; }
        public int fs { get; set; }
        public double BiS { get; set; }
        public double BiC { get; set; }

        public RecPileSP24T716(int pqs,
                                double pB1Sc, double pB1Dr,
                                int pfs, double pBiS, double pBiC)
        {
            qs = pqs;
            B1Sc = pB1Sc;
            B1Dr = pB1Dr;
            fs = pfs;
            BiS = pBiS;
            BiC = pBiC;
        }
    }
    #endregion //RecPileSP24T716

    #region Грунты Dekeulenaere van den Haute
    /// <summary>
    /// Min and max bounds for fs are doubles and those for qc are ints. The constructor stores each
    /// pair as passed and does not check that the min is not above the max.
    /// </summary>
    public class RecPileLCPC
    {
        public int soiltype { get; set; }
        public int a { get; set; }
        public double fsmin { get; set; }
        public double fsmax { get; set; }
        public int qcmin { get; set; }
        public int qcmax { get; set; }
        public double kc { get; set; }
        public int category { get; set; }
        public int groupA { get; set; }

        public RecPileLCPC(int psoiltype, int pa, double pfsmin, double pfsmax, int pqcmin, int pqcmax, double pkc, int pcategory, int pgroupA)
        {
            soiltype = psoiltype;
            a = pa;
            fsmin = pfsmin;
            fsmax = pfsmax;
            qcmin = pqcmin;
            qcmax = pqcmax;
            kc = pkc;
            category = pcategory;
            groupA = pgroupA;
        }
    }
    #endregion //Грунты Dekeulenaere van den Haute

    #region RecPileSP24T717
    public class RecPileSP24T717
    {
        /// <summary>
        /// All five values are ints, taken in the order qc, rs, rc, fs, fc.
        /// </summary>
        public int qc { get; set; }
        public int rs { get; set; }
        public int rc { get; set; }
        public int fs { get; set; }
        public int fc { get; set; }

        public RecPileSP24T717(int pqc,
                                int prs, int prc,
                                int pfs, int pfc)
        {
            qc = pqc;
            rs = prs;
            rc = prc;
            fs = pfs;
            fc = pfc;
        }
    }
    #endregion //RecPileSP24T717

    #region
    public class RecPileSP2472Lab
    {
        public double h { get; set; }
        public double il { get; set; }
        public double rsand { get; set; }
        public double rclay { get; set; }
        public RecPileSP2472Lab(double ph, double pil, double prsand, double prclay)
        {
            // Constructor order is h, il, rsand, rclay.
            h = ph; il = pil; rsand = prsand; rclay = prclay;
        }
    }
    #endregion

    #region Таблица решений API СвайГруппа
    //-- Методика API
    internal class RecTableAPImethod
    {
        /// <summary>
        /// The class is internal; it holds three doubles in the order phi, nq, pc.
        /// </summary>
        public double phi { get; set; }
        public double nq { get; set; }
        public double pc { get; set; }
        public RecTableAPImethod(double pphi, double pnq, double ppc)
        {
            phi = pphi; nq = pnq; pc = ppc;
        }
    }
    #endregion


    //-- Решения СП 22.13330.2011
    #region Табл. 5.4 чунт у основания фундамента
    public class RecTableSoilResistSp22T54
    {
        /// <summary>
        /// soil is an int while the three coefficients are doubles; the constructor takes soil,
        /// yc1, yc2lh4, yc2lh1_5.
        /// </summary>
        public int soil { get; set; }
        public double yc1 { get; set; }
        public double yc2lh4 { get; set; }
        public double yc2lh1_5 { get; set; }

        public RecTableSoilResistSp22T54(int psoil,
                                double pyc1,
                                double pyc2lh4,
                                double pyc2lh1_5)
        {
            soil = psoil;
            yc1 = pyc1;
            yc2lh4 = pyc2lh4;
            yc2lh1_5 = pyc2lh1_5;
        }
    }
    #endregion //Табл. 5.4 чунт у основания фундамента

    #region Табл. 5.5 Коэффициенты гy, nq и nс для z = 0
    /// <summary>
    /// Holds fi with my, mq and mc as doubles, in constructor order fi, my, mq, mc.
    /// </summary>
    public class RecTableSoilResistSP22T55
    {
        public double fi { get; set; }
        public double my { get; set; }
        public double mq { get; set; }
        public double mc { get; set; }

        public RecTableSoilResistSP22T55(double pfi,
                                        double pmy,
                                        double pmq,
                                        double pmc)
        {
            fi = pfi;
            my = pmy;
            mq = pmq;
            mc = pmc;
        }
    }
    #endregion


    //----- CLASS для отображения SoilTypeClass в CheckListBox в 
    //----- окне Калькулятор расчета механических свойств грунта
    //----- и в таблице БД в запросах
    public class SoilTypeClasses
    {
        /// <summary>
        /// Because this is an ObservableCollection, adds and removes raise CollectionChanged, so
        /// list controls bound to it follow those changes.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SoilTypeClass> items { get; set; }

        //*****Загрузка списка из БД****
        public SoilTypeClasses()
        {
            items = new System.Collections.ObjectModel.ObservableCollection<SoilTypeClass>();
            items.Clear();
            // The query runs inside the constructor, so every new instance reads the database
            // again; sorting by ord fixes the order of the items.
            DBUtil.ResultData dr = App.db.OpenSQLP("select * from soiltypeclasses order by ord", null, false,true);
            // Each row's id goes through Convert.ToInt32, which throws InvalidCastException on a
            // DBNull id, and mnemo goes through ToString.
            foreach (DataRow row in dr.Data.Rows)
            {
                items.Add(new dorvatra.models.SoilTypeClass(
                    Convert.ToInt32(row["id"]),
                    row["mnemo"].ToString()));
            }
        }

        //*****Копия переданного списка****
        public SoilTypeClasses(System.Collections.ObjectModel.ObservableCollection<SoilTypeClass> psoilTypes)
        {
            // Builds a new SoilTypeClass from each source item's id and mnemo, so checking items
            // in this copy leaves the source objects unchanged; a null source throws
            // NullReferenceException in the foreach.
            items = new System.Collections.ObjectModel.ObservableCollection<SoilTypeClass>();
            items.Clear();
            foreach (SoilTypeClass stc in psoilTypes)
            {
                items.Add(new SoilTypeClass(stc.id, stc.mnemo));
            }
        }
        //---- отметить грунт из БД
        public void Check(int pid)
        {
            // Sets chckd on every item whose id equals pid, so duplicate ids are all marked. An
            // unknown id changes nothing, and items that are already checked are never cleared
            // here.
            foreach (SoilTypeClass stc in items)
            {
                if (stc.id == pid)
                {
                    stc.chckd = true;
                }
            }
        }

    }
}
