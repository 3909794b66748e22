using System;
using System.Collections.Generic;
using System.Data;

namespace dorvatra.models
{
    /// <summary>
    /// Seasonal freezing depth Df and seasonal thawing depth Dth of the ground and the minimum
    /// foundation depths that follow from them (SP 22.13330 for frost, SP 25.13330 for
    /// permafrost), normative (Calc2) or calculated from the thermal properties of the soil
    /// (Calc), together with the thermal property functions that FreezeFoundBear and
    /// FreezeFoundHeave use. Units: temperatures °C, durations days, moisture and plasticity as
    /// fractions (values above 1 are read as percent), salinity Dsal %, dry density g/cm³,
    /// thermal conductivity W/(m·°C), volumetric heat capacity and latent heat kJ/m³.
    /// </summary>
    public class FreezeMinFoundDepth
    {
        private enum SoilKind { Sand, SandyLoam, Loam, Clay, Peat }

        /// <summary>
        /// Latent heat of water, kJ/kg.
        /// </summary>
        private const double L0 = 334.0;
        /// <summary>
        /// Specific heat of water and of ice, kJ/(kg·°C).
        /// </summary>
        private const double Cwater = 4.19;
        private const double Cice = 2.1;
        /// <summary>
        /// Constructive minimum foundation depth, m, where the depth does not depend on frost.
        /// </summary>
        private const double MinConstructive = 0.5;

        // Soils of the soil list of the form, in its order.
        private static readonly string[] SoilNames = { "Песок", "Супесь", "Глина", "Суглинок" };

        // SP 22.13330, table 5.2: kh of heated buildings by floor type (rows) and inside
        // temperature 0, 5, 10, 15, 20 °C and more (columns).
        private static readonly double[,] KhHeated =
        {
            { 0.9, 0.8, 0.7, 0.6, 0.5 },
            { 1.0, 0.9, 0.8, 0.7, 0.6 },
            { 1.0, 1.0, 0.9, 0.8, 0.7 },
            { 0.8, 0.7, 0.6, 0.5, 0.4 }
        };

        // kw of the unfrozen water content ww = kw·wp by temperature (SP 25.13330 appendix B);
        // rows: sandy loam Ip ≤ 0.07, loam Ip ≤ 0.13, loam Ip ≤ 0.17, clay Ip ≤ 0.27, clay
        // Ip > 0.27. 100 stands for "all water unfrozen".
        private static readonly double[] KwT = { -0.3, -0.5, -1, -2, -4, -6, -8, -10 };
        private static readonly double[,] KwTable =
        {
            { 0.60, 0.50, 0.40, 0.35, 0.33, 0.30, 0.28, 0.26 },
            { 0.70, 0.65, 0.60, 0.50, 0.48, 0.45, 0.43, 0.41 },
            { 100, 0.75, 0.65, 0.55, 0.53, 0.50, 0.48, 0.46 },
            { 100, 0.95, 0.90, 0.65, 0.63, 0.58, 0.56, 0.55 },
            { 100, 100, 1.00, 0.75, 0.73, 0.70, 0.68, 0.66 }
        };

        // Typical dry density, total moisture, plastic limit and plasticity index of the soils of
        // the soil list, used by the normative method, which has no laboratory data.
        private static readonly double[,] DefaultSoil =
        {
            { 1.60, 0.18, 0.00, 0.00 },
            { 1.65, 0.20, 0.15, 0.05 },
            { 1.40, 0.32, 0.22, 0.22 },
            { 1.55, 0.25, 0.18, 0.12 }
        };

        // Inputs (see the constructor).
        public double Tfm, tfm, Tf, tf, df, Mt, dw, af, Tthm, tthm, Tth, tth, dth, dsal;
        public double P, Ip, Wp, itot, wtot, wm, T0;
        public int constructType, foundationType, floorType, foundationSoil, insideTemp, climatRegion;
        public int result, method, sal, soil;
        public bool salinity;
        public DataTable dt;

        /// <summary>
        /// Design seasonal thawing depth and the minimum foundation depth below it, m.
        /// </summary>
        public double Dth { get; set; }
        public double Dthmin { get; set; }
        /// <summary>
        /// Design seasonal freezing depth and the minimum foundation depth for it, m.
        /// </summary>
        public double Df { get; set; }
        public double Dfmin { get; set; }

        /// <summary>
        /// For the thermal property functions only.
        /// </summary>
        public FreezeMinFoundDepth()
        {
            method = 1;
        }

        /// <summary>
        /// pmethod 0 (normative) reads prm as Tfm, tfm, Tf, tf, df, Mt, dw, af, Tthm, tthm, Tth,
        /// tth, dth, Dsal; pmethod 1 (calculated) as Tfm, tfm, Mt, dw, af, Tthm, tthm, dth, P (dry
        /// density), Ip, Wp, itot, wtot, wm, T0, Dsal. Tfm and tfm are the mean air temperature and
        /// the duration of the freezing season, Tthm and tthm those of the thaw season; Tf, tf,
        /// Tth and tth are design surface values that replace them when given; df and dth are
        /// observed normative depths; Mt is the frost index of SP 22.13330 (sum of the negative
        /// monthly mean temperatures); dw the groundwater depth; af the distance from the outer
        /// face of the wall to the edge of the foundation, m (SP 22.13330 table 5.2, note 1); T0
        /// the mean annual ground temperature.
        /// pconstructType 0 heated, 1 unheated; pfoundationType 0 strip, 1 column; pfloorType
        /// and pinsideTemp index SP 22.13330 table 5.2; pfoundationSoil 0 rock, 1 coarse, 2 sand,
        /// 3 clay; pclimatRegion 0..3 for I..IV; presult 0 thawing (Dth), 1 freezing (Df); psal
        /// 0 non-saline, 1 saline, 2 peaty soil; psoil indexes sand, sandy loam, clay, loam;
        /// pdt, when it has rows, holds the layers (columns as in FreezeFoundHeave: top depth,
        /// soil name, dry density, IL, itot, wtot, wp, wm, Ip, Sr, Dsal); psalinity takes Dsal
        /// into account.
        /// </summary>
        public FreezeMinFoundDepth(double[] prm, int pconstructType, int pfoundationType, int pfloorType, int pfoundationSoil, int pinsideTemp, int pclimatRegion,
            int presult, int pmethod, int psal, int psoil, DataTable pdt, bool psalinity)
        {
            constructType = pconstructType;
            foundationType = pfoundationType;
            floorType = pfloorType;
            foundationSoil = pfoundationSoil;
            insideTemp = pinsideTemp;
            climatRegion = pclimatRegion;
            result = presult;
            method = pmethod;
            sal = psal;
            soil = psoil;
            dt = pdt;
            salinity = psalinity;
            if (prm == null)
                prm = new double[0];
            Func<int, double> p = i => i < prm.Length ? prm[i] : 0;
            if (method == 0)
            {
                Tfm = p(0); tfm = p(1); Tf = p(2); tf = p(3); df = p(4); Mt = p(5); dw = p(6); af = p(7);
                Tthm = p(8); tthm = p(9); Tth = p(10); tth = p(11); dth = p(12); dsal = p(13);
            }
            else
            {
                Tfm = p(0); tfm = p(1); Mt = p(2); dw = p(3); af = p(4); Tthm = p(5); tthm = p(6); dth = p(7);
                P = p(8); Ip = p(9); Wp = p(10); itot = p(11); wtot = p(12); wm = p(13); T0 = p(14); dsal = p(15);
            }
        }

        /// <summary>
        /// Calculated method: the depth reached by the thaw (or frost) front during the design
        /// season by Stefan's solution with the heat capacity term, layer by layer (the front
        /// needs t = L'·(R·h + h²/(2λ))/ΔT to cross a layer of thickness h below the thermal
        /// resistance R, L' = Lv + C·ΔT/2), times the thermal influence coefficient of the
        /// building.
        /// </summary>
        public void Calc()
        {
            List<LayerProps> layers = LayersForCalc();
            if (result == 0)
            {
                // Design surface temperature and duration of the thaw season.
                double tsurf = Tth != 0 ? Tth : 1.4 * Tthm + 2.4;
                double days = tth > 0 ? tth : fttc0(tthm);
                double dthn = FrontDepth(layers, tsurf, days, true);
                if (dthn <= 0)
                    dthn = dth;
                SetThaw(dthn);
            }
            else
            {
                double tsurf, days;
                FreezingSeason(out tsurf, out days);
                double dfn = FrontDepth(layers, tsurf, days, false);
                if (dfn <= 0 && Mt > 0)
                    dfn = D0() * Math.Sqrt(Mt);
                SetFreeze(dfn);
            }
        }

        /// <summary>
        /// Normative method: the observed depth when given; otherwise frost after SP 22.13330
        /// (dfn = d0·√Mt, Mt from the freezing season when not given) and thaw by Stefan's
        /// solution with typical properties of the soil; without a thaw depth and thaw-season
        /// temperatures the thaw depth stays 0.
        /// </summary>
        public void Calc2()
        {
            if (result == 0)
            {
                double dthn = dth;
                if (dthn <= 0)
                {
                    double tsurf = Tth != 0 ? Tth : (Tthm != 0 ? 1.4 * Tthm + 2.4 : 0);
                    double days = tth > 0 ? tth : (tthm > 0 ? fttc0(tthm) : 0);
                    if (tsurf > 0 && days > 0)
                        dthn = FrontDepth(new List<LayerProps> { DefaultLayer() }, tsurf, days, true);
                }
                SetThaw(dthn);
            }
            else
            {
                double dfn = df;
                if (dfn <= 0)
                {
                    double mt = Mt;
                    if (mt <= 0)
                    {
                        double temp = Tf != 0 ? Tf : Tfm;
                        double days = tf > 0 ? tf : tfm;
                        // Sum of the monthly mean temperatures of the season, 30.4 days a month.
                        if (temp < 0 && days > 0)
                            mt = Math.Abs(temp) * days / 30.4;
                    }
                    dfn = mt > 0 ? D0() * Math.Sqrt(mt) : 0;
                }
                SetFreeze(dfn);
            }
        }

        /// <summary>
        /// Dth = kth·dthn (1.1 for unheated buildings, 1.2 for heated ones, which warm the ground);
        /// the foundation goes below it into permafrost: 1 m for column, 0.5 m for strip
        /// foundations, nothing on rock.
        /// </summary>
        private void SetThaw(double dthn)
        {
            double k = constructType == 0 ? 1.2 : 1.1;
            Dth = k * Math.Max(0, dthn);
            double margin = foundationSoil == 0 ? 0 : (foundationType == 1 ? 1.0 : 0.5);
            Dthmin = Math.Max(MinConstructive, Dth + margin);
        }

        /// <summary>
        /// Df = kh·dfn (SP 22.13330 table 5.2, 1.1 for unheated buildings; for heated ones kh
        /// rises by 0.1, at most to 1, as af goes from 0.5 to 1.5 m, note 1) and the minimum
        /// foundation depth of SP 22.13330 table 5.3 by the soil under the base and the
        /// groundwater depth dw (unknown dw counts as high water).
        /// </summary>
        private void SetFreeze(double dfn)
        {
            double kh = 1.1;
            if (constructType == 0)
            {
                kh = KhHeated[Clamp(floorType, 0, 3), Clamp(insideTemp, 0, 4)];
                kh = Math.Min(1.0, kh + 0.1 * Math.Max(0, Math.Min(1, af - 0.5)));
            }
            Df = kh * Math.Max(0, dfn);
            bool highWater = dw <= 0 || dw <= Df + 2;
            switch (foundationSoil)
            {
                case 0:
                case 1:
                    Dfmin = MinConstructive;
                    break;
                case 2:
                    Dfmin = highWater ? Df : MinConstructive;
                    break;
                default:
                    Dfmin = highWater ? Df : 0.5 * Df;
                    break;
            }
            Dfmin = Math.Max(MinConstructive, Dfmin);
        }

        /// <summary>
        /// SP 22.13330 coefficient d0: 0.23 for loams and clays, 0.28 for sandy loams and fine
        /// sands.
        /// </summary>
        private double D0()
        {
            return soil == 2 || soil == 3 ? 0.23 : 0.28;
        }

        private void FreezingSeason(out double tsurf, out double days)
        {
            tsurf = Tfm;
            days = tfm;
            if (days <= 0)
                days = 150;
            // Only the frost index is known: the same index spread over the season.
            if (tsurf >= 0 && Mt > 0)
                tsurf = -Mt * 30.4 / days;
        }

        private class LayerProps
        {
            public double Thickness;
            public string Type;
            public double P, Ip, Wp, Itot, Wtot, Wm, Dsal;
        }

        /// <summary>
        /// Layers of pdt, or one layer of unlimited thickness with the soil of the inputs.
        /// </summary>
        private List<LayerProps> LayersForCalc()
        {
            var list = new List<LayerProps>();
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow r = dt.Rows[i];
                    double top = Cell(r, 0);
                    double h = i < dt.Rows.Count - 1 ? Cell(dt.Rows[i + 1], 0) - top : double.PositiveInfinity;
                    if (h <= 0)
                        continue;
                    list.Add(new LayerProps
                    {
                        Thickness = h,
                        Type = r[1].ToString(),
                        P = Cell(r, 2),
                        Itot = Cell(r, 4),
                        Wtot = Cell(r, 5),
                        Wp = Cell(r, 6),
                        Wm = Cell(r, 7),
                        Ip = Cell(r, 8),
                        Dsal = salinity ? Cell(r, 10) : 0
                    });
                }
            }
            if (list.Count == 0)
            {
                list.Add(new LayerProps
                {
                    Thickness = double.PositiveInfinity,
                    Type = SoilNames[Clamp(soil, 0, 3)],
                    P = P,
                    Ip = Ip,
                    Wp = Wp,
                    Itot = itot,
                    Wtot = wtot,
                    Wm = wm,
                    Dsal = salinity ? dsal : 0
                });
            }
            return list;
        }

        private LayerProps DefaultLayer()
        {
            int s = Clamp(soil, 0, 3);
            return new LayerProps
            {
                Thickness = double.PositiveInfinity,
                Type = SoilNames[s],
                P = DefaultSoil[s, 0],
                Wtot = DefaultSoil[s, 1],
                Wp = DefaultSoil[s, 2],
                Ip = DefaultSoil[s, 3],
                Dsal = salinity ? dsal : 0
            };
        }

        /// <summary>
        /// Depth reached by the phase change front after the season (days) at the surface
        /// temperature tsurf; thawing of frozen ground when thaw is true, freezing otherwise.
        /// </summary>
        private double FrontDepth(List<LayerProps> layers, double tsurf, double days, bool thaw)
        {
            if (days <= 0)
                return 0;
            double remaining = days * 86400.0;
            double resistance = 0;
            double depth = 0;
            foreach (LayerProps l in layers)
            {
                double cps = fcps(l.Dsal, l.Itot, l.Wtot, l.Wm);
                double tbf = ftbf(l.Type, sal, cps);
                double dT = thaw ? tsurf - tbf : tbf - tsurf;
                if (dT <= 0)
                    return depth;
                // Temperature of the frozen soil for its unfrozen water content.
                double tfrozen;
                if (thaw)
                {
                    tfrozen = ft2(T0, tbf, fttc0(tthm)) / 2;
                    if (tfrozen >= tbf)
                        tfrozen = tbf - 0.5;
                }
                else
                    tfrozen = Math.Min(tsurf, tbf - 0.5) / 2;
                double n = fn(l.Type, sal, l.Ip, tfrozen);
                double kw = fkw(l.Type, l.Ip, tfrozen);
                double ww = fww(l.Wp, l.Dsal, kw, n, l.Wtot, tfrozen, tbf, l.Itot, l.Wm);
                double lambda = tabb8(l.Dsal, l.Wtot, l.P, l.Type, thaw ? 0 : 1);
                double c = thaw ? tabb8(l.Dsal, l.Wtot, l.P, l.Type, 2) : fcf(l.Type, l.P, tfrozen, ww, l.Wtot, fcw(cps, tfrozen, sal));
                double lv = L0 * Rho(l.P) * Math.Max(0, Frac(l.Wtot) - ww);
                // J/m³
                double heat = (lv + c * dT / 2) * 1000.0;
                if (lambda <= 0 || heat <= 0)
                    return depth;
                double full = heat * (resistance * l.Thickness + l.Thickness * l.Thickness / (2 * lambda)) / dT;
                if (full <= remaining)
                {
                    remaining -= full;
                    depth += l.Thickness;
                    resistance += l.Thickness / lambda;
                    continue;
                }
                double x = lambda * (-resistance + Math.Sqrt(resistance * resistance + 2 * remaining * dT / (lambda * heat)));
                return depth + x;
            }
            return depth;
        }

        /// <summary>
        /// Design duration of the thaw season, days, from its mean duration: 1.15·t + 15.
        /// </summary>
        public double fttc0(double tthm)
        {
            if (tthm <= 0)
                return 0;
            return 1.15 * tthm + 15;
        }

        /// <summary>
        /// Design temperature of the frozen ground during a warm season of ttc days: it warms
        /// from the mean annual temperature t0 towards the freezing point tbf in proportion to
        /// the share of the year the season lasts; never above tbf.
        /// </summary>
        public double ft2(double t0, double tbf, double ttc)
        {
            double share = Math.Max(0, Math.Min(1, ttc / 365.0));
            double t = t0 + (tbf - t0) * share;
            return Math.Min(t, tbf);
        }

        /// <summary>
        /// Thermal property of the soil after Kersten: k = 0 conductivity of thawed soil, 1 of
        /// frozen soil (W/(m·°C)), 2 volumetric heat capacity of thawed soil, 3 of frozen soil
        /// (kJ/(m³·°C), all water as ice). The salts keep part of the pore water liquid, which
        /// brings the frozen conductivity towards the thawed one (share 10·Cps, as at −6 °C).
        /// </summary>
        public double tabb8(double dsal, double wtot, double p, string type, int k)
        {
            SoilKind s = Kind(type);
            double w = Frac(wtot);
            double rho = Rho(p) / 1000.0;
            double wpct = Math.Max(1, w * 100);
            double cd = DrySpecificHeat(s);
            switch (k)
            {
                case 2:
                    return Rho(p) * (cd + Cwater * w);
                case 3:
                    return Rho(p) * (cd + Cice * w);
            }
            double thawed, frozen;
            if (s == SoilKind.Sand)
            {
                thawed = 0.1442 * (0.7 * Math.Log10(wpct) + 0.4) * Math.Pow(10, 0.6243 * rho);
                frozen = 0.01096 * Math.Pow(10, 0.8116 * rho) + 0.00461 * Math.Pow(10, 0.9115 * rho) * wpct;
            }
            else
            {
                thawed = 0.1442 * (0.9 * Math.Log10(wpct) - 0.2) * Math.Pow(10, 0.6243 * rho);
                frozen = 0.001442 * Math.Pow(10, 1.373 * rho) + 0.01226 * Math.Pow(10, 0.4994 * rho) * wpct;
            }
            if (s == SoilKind.Peat)
            {
                thawed *= 0.5;
                frozen *= 0.5;
            }
            thawed = Math.Max(0.1, thawed);
            frozen = Math.Max(thawed, frozen);
            if (k == 0)
                return thawed;
            double cps = fcps(dsal, 0, wtot, 0);
            double share = Math.Min(1, 10 * cps);
            return frozen - (frozen - thawed) * share;
        }

        /// <summary>
        /// Concentration of the pore solution Cps = Dsal / (Dsal + 100·w); w is the moisture of
        /// the mineral layers wm when the soil holds ice inclusions (itot &gt; 0), else wtot.
        /// </summary>
        public double fcps(double dsal, double itot, double wtot, double wm)
        {
            if (dsal <= 0)
                return 0;
            double w = itot > 0 && wm > 0 ? Frac(wm) : Frac(wtot);
            return dsal / (dsal + 100 * w);
        }

        /// <summary>
        /// Temperature of the beginning of freezing Tbf: −0.1 sand, −0.15 sandy loam, −0.2 loam,
        /// −0.25 clay, −0.3 peat; saline soils (sal 1) lower it by the freezing point of the pore
        /// solution, 63.7·Cps/(1 − Cps) (sodium chloride).
        /// </summary>
        public double ftbf(string type, int sal, double cps)
        {
            double tbf;
            switch (Kind(type))
            {
                case SoilKind.Sand: tbf = -0.1; break;
                case SoilKind.SandyLoam: tbf = -0.15; break;
                case SoilKind.Loam: tbf = -0.2; break;
                case SoilKind.Clay: tbf = -0.25; break;
                default: tbf = -0.3; break;
            }
            if (sal == 1 && cps > 0)
                tbf -= SolutionFreezing(cps);
            return tbf;
        }

        /// <summary>
        /// Exponent n of the share of unfrozen pore solution (Tbf/T)^n of saline soils (sal 1):
        /// 1 for sands as by the freezing point law, lower for plastic soils, n = 1 − 1.5·Ip, not
        /// below 0.5; 0 for other soils or above 0 °C.
        /// </summary>
        public double fn(string type, int sal, double ip, double t)
        {
            if (sal != 1 || t >= 0)
                return 0;
            if (Kind(type) == SoilKind.Sand)
                return 1;
            return Math.Max(0.5, Math.Min(1, 1 - 1.5 * Frac(ip)));
        }

        /// <summary>
        /// kw of the unfrozen water ww = kw·wp at temperature t (SP 25.13330 appendix B),
        /// interpolated in temperature; 0 for sands and peats, 100 where all water stays
        /// unfrozen.
        /// </summary>
        public double fkw(string type, double ip, double t)
        {
            SoilKind s = Kind(type);
            if (s == SoilKind.Sand || s == SoilKind.Peat || t >= 0)
                return t >= 0 ? 100 : 0;
            double ipf = Frac(ip);
            int row;
            if (ipf <= 0.07) row = 0;
            else if (ipf <= 0.13) row = 1;
            else if (ipf <= 0.17) row = 2;
            else if (ipf <= 0.27) row = 3;
            else row = 4;
            if (t >= KwT[0])
                return KwTable[row, 0];
            for (int i = 1; i < KwT.Length; i++)
            {
                if (t >= KwT[i])
                {
                    double a = KwTable[row, i - 1], b = KwTable[row, i];
                    if (a >= 100)
                        return b;
                    return a + (b - a) * (t - KwT[i - 1]) / (KwT[i] - KwT[i - 1]);
                }
            }
            return KwTable[row, KwT.Length - 1];
        }

        /// <summary>
        /// Unfrozen water content at temperature t: all water at or above tbf; else kw·wp, and
        /// for saline soils (n &gt; 0) at least the pore solution share w·(tbf/t)^n; never more
        /// than wtot.
        /// </summary>
        public double fww(double wp, double dsal, double kw, double n, double wtot, double t, double tbf, double itot, double wm)
        {
            double total = Frac(wtot);
            if (t >= tbf)
                return total;
            double ww = kw * Frac(wp);
            if (n > 0 && dsal > 0 && t < 0)
            {
                double w = itot > 0 && wm > 0 ? Frac(wm) : total;
                ww = Math.Max(ww, w * Math.Pow(tbf / t, n));
            }
            return Math.Max(0, Math.Min(total, ww));
        }

        /// <summary>
        /// Share of the pore water kept liquid by the salts at temperature t (saline soils, sal
        /// 1): the freezing point of the solution over t, at most 1; 0 otherwise.
        /// </summary>
        public double fcw(double cps, double t, int sal)
        {
            if (sal != 1 || cps <= 0)
                return 0;
            if (t >= 0)
                return 1;
            double tsol = -SolutionFreezing(cps);
            if (t >= tsol)
                return 1;
            return Math.Max(0, Math.Min(1, tsol / t));
        }

        /// <summary>
        /// Volumetric heat capacity of the soil at temperature t, kJ/(m³·°C):
        /// ρd·(cd + ci·(wtot − wu) + cw·wu) with the unfrozen water wu the larger of ww and
        /// cw·wtot; thawed soil above 0 °C.
        /// </summary>
        public double fcf(string type, double p, double t, double ww, double wtot, double cw)
        {
            double total = Frac(wtot);
            double cd = DrySpecificHeat(Kind(type));
            if (t >= 0)
                return Rho(p) * (cd + Cwater * total);
            double wu = Math.Min(total, Math.Max(Frac(ww), cw * total));
            return Rho(p) * (cd + Cice * (total - wu) + Cwater * wu);
        }

        private static double SolutionFreezing(double cps)
        {
            cps = Math.Min(cps, 0.5);
            return 63.7 * cps / (1 - cps);
        }

        /// <summary>
        /// Specific heat of the dry soil skeleton, kJ/(kg·°C).
        /// </summary>
        private static double DrySpecificHeat(SoilKind s)
        {
            switch (s)
            {
                case SoilKind.Sand: return 0.75;
                case SoilKind.SandyLoam: return 0.80;
                case SoilKind.Loam: return 0.85;
                case SoilKind.Clay: return 0.90;
                default: return 1.90;
            }
        }

        /// <summary>
        /// Soil kind of a soil name ("Супесь" and "Песок" are told apart before the sands,
        /// "Суглинок" before the clays).
        /// </summary>
        private static SoilKind Kind(string type)
        {
            string s = (type ?? "").ToLowerInvariant();
            if (s.Contains("торф") || s.Contains("peat"))
                return SoilKind.Peat;
            if (s.Contains("супес") || s.Contains("sandy loam"))
                return SoilKind.SandyLoam;
            if (s.Contains("песо") || s.Contains("песч") || s.Contains("sand"))
                return SoilKind.Sand;
            if (s.Contains("суглин") || s.Contains("loam"))
                return SoilKind.Loam;
            if (s.Contains("глин") || s.Contains("clay"))
                return SoilKind.Clay;
            return SoilKind.Loam;
        }

        /// <summary>
        /// Dry density in kg/m³ from g/cm³ (values above 10 are taken as kg/m³ already).
        /// </summary>
        private static double Rho(double p)
        {
            return p > 10 ? p : p * 1000.0;
        }

        /// <summary>
        /// A moisture or index as a fraction; values above 1 are percent.
        /// </summary>
        private static double Frac(double v)
        {
            return v > 1 ? v / 100.0 : Math.Max(0, v);
        }

        private static double Cell(DataRow r, int i)
        {
            if (i >= r.Table.Columns.Count)
                return 0;
            return DBUtil.Helper.getDbl(r[i].ToString());
        }

        private static int Clamp(int v, int min, int max)
        {
            return v < min ? min : (v > max ? max : v);
        }
    }
}
