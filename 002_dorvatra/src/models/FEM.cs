using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace dorvatra.models
{
    /// <summary>
    /// Plane-strain finite-element solvers on meshes of 8-node quadrilaterals (Smith &amp; Griffiths,
    /// "Programming the Finite Element Method", chapter 6 style). Coordinates are (x, z) with z
    /// upward; stresses are tension-positive and ordered [σx, σz, τxz, σy] (σy out of plane);
    /// units are m, kN and kPa. The local node order of an element is counterclockwise from the
    /// bottom-left corner: left side up, top, right side down, bottom middle.
    /// </summary>
    public static class FEM
    {
        /// <summary>
        /// Natural coordinates of the 8 element nodes in local order
        /// </summary>
        internal static readonly double[] NodeXi = { -1, -1, -1, 0, 1, 1, 1, 0 };
        internal static readonly double[] NodeEta = { -1, 0, 1, 1, 1, 0, -1, -1 };

        /// <summary>
        /// The 2×2 Gauss rule (weights 1)
        /// </summary>
        internal static readonly double[] GaussXi = { -1 / Math.Sqrt(3), 1 / Math.Sqrt(3), -1 / Math.Sqrt(3), 1 / Math.Sqrt(3) };
        internal static readonly double[] GaussEta = { -1 / Math.Sqrt(3), -1 / Math.Sqrt(3), 1 / Math.Sqrt(3), 1 / Math.Sqrt(3) };

        #region Program 6.3

        /// <summary>
        /// Smith–Griffiths program 6.3: bearing capacity of a smooth rigid strip footing on a
        /// non-homogeneous Mohr–Coulomb soil, viscoplastic strain method, displacement control.
        /// The mesh is a rectangular grid of nxe columns by nye rows of 8-node elements, numbered
        /// column by column from x_coords[0] and from the top row down. The footing covers the top
        /// of the first nef columns and is pushed down by presc in each of incs increments; its
        /// nodes stay free horizontally (smooth base). The left and right sides are fixed
        /// horizontally (the left one is the footing's axis of symmetry), the base in both
        /// directions. The soil starts from the geostatic state σz = −(q + γ·depth), σx = σy =
        /// (1 − sin φ)·σz, where q is the surcharge at the top.
        /// Input (numbers separated by blanks, either '.' or ',' as decimal mark, one group per
        /// line):
        ///   nxe nye nef np_types
        ///   phi c psi gamma e v          (np_types lines; degrees, kPa, degrees, kN/m³, kPa, -)
        ///   etype of each element        (in element order; may be left out when np_types = 1)
        ///   q                            (surcharge, kPa)
        ///   x_coords                     (nxe + 1 values, left to right)
        ///   y_coords                     (nye + 1 heights, top to bottom)
        ///   tol limit incs presc
        /// Output per increment: results gets step, footing settlement (m), footing force on the
        /// mesh (kN/m), average pressure under the footing (kPa) and iterations; pNodes gets the
        /// displaced x, z of the 8 nodes of every element in element order; pVectors gets for
        /// every displaced node its position and the position moved by its displacement, scaled so
        /// that the largest vector is half the smallest element size. Without increments a single
        /// undisplaced state is returned.
        /// </summary>
        public static void P63(string pInput, ref List<List<double>> pNodes, ref List<double> pResults, ref List<List<double>> pVectors)
        {
            pNodes = new List<List<double>>();
            pVectors = new List<List<double>>();
            if (pResults == null)
            {
                pResults = new List<double>();
            }
            pResults.Clear();

            P63Data data = P63Data.Parse(pInput);
            int nxe = data.Nxe, nye = data.Nye;
            int nels = nxe * nye;
            int linenodes = 3 * nye + 2;
            int nn = (nxe + 1) * (2 * nye + 1) + nxe * (nye + 1);

            // Node coordinates: a corner line (2*nye + 1 nodes, top down) at every x_coords value
            // and a middle line (nye + 1 nodes) between each pair.
            var gx = new double[nn];
            var gz = new double[nn];
            for (int ip = 0; ip <= nxe; ip++)
            {
                int cbase = ip * linenodes;
                for (int r = 0; r <= 2 * nye; r++)
                {
                    gx[cbase + r] = data.X[ip];
                    gz[cbase + r] = r % 2 == 0 ? data.Y[r / 2] : (data.Y[(r - 1) / 2] + data.Y[(r + 1) / 2]) / 2;
                }
                if (ip < nxe)
                {
                    int mbase = cbase + 2 * nye + 1;
                    for (int iq = 0; iq <= nye; iq++)
                    {
                        gx[mbase + iq] = (data.X[ip] + data.X[ip + 1]) / 2;
                        gz[mbase + iq] = data.Y[iq];
                    }
                }
            }

            var gnum = new int[nels][];
            for (int ip = 0; ip < nxe; ip++)
            {
                for (int iq = 0; iq < nye; iq++)
                {
                    int cl = ip * linenodes, cr = (ip + 1) * linenodes, m = cl + 2 * nye + 1;
                    gnum[ip * nye + iq] = new int[]
                    {
                        cl + 2 * iq + 2, cl + 2 * iq + 1, cl + 2 * iq, m + iq,
                        cr + 2 * iq, cr + 2 * iq + 1, cr + 2 * iq + 2, m + iq + 1
                    };
                }
            }

            // Freedoms: sides fixed in x, base fixed in x and z.
            var fixU = new bool[nn];
            var fixV = new bool[nn];
            for (int r = 0; r <= 2 * nye; r++)
            {
                fixU[r] = true;
                fixU[nxe * linenodes + r] = true;
            }
            for (int ip = 0; ip <= nxe; ip++)
            {
                int bottom = ip * linenodes + 2 * nye;
                fixU[bottom] = fixV[bottom] = true;
                if (ip < nxe)
                {
                    int mbottom = ip * linenodes + 2 * nye + 1 + nye;
                    fixU[mbottom] = fixV[mbottom] = true;
                }
            }
            var nf = new int[nn, 2];
            int neq = 0;
            for (int i = 0; i < nn; i++)
            {
                nf[i, 0] = fixU[i] ? -1 : neq++;
                nf[i, 1] = fixV[i] ? -1 : neq++;
            }
            var g = new int[nels][];
            for (int iel = 0; iel < nels; iel++)
            {
                g[iel] = new int[16];
                for (int k = 0; k < 8; k++)
                {
                    g[iel][2 * k] = nf[gnum[iel][k], 0];
                    g[iel][2 * k + 1] = nf[gnum[iel][k], 1];
                }
            }

            // Footing: top nodes of the first nef columns, pushed down in z.
            var footingEq = new List<int>();
            for (int ip = 0; ip <= data.Nef && data.Nef > 0; ip++)
            {
                int top = ip * linenodes;
                if (nf[top, 1] >= 0)
                {
                    footingEq.Add(nf[top, 1]);
                }
                if (ip < data.Nef)
                {
                    int mtop = ip * linenodes + 2 * nye + 1;
                    if (nf[mtop, 1] >= 0)
                    {
                        footingEq.Add(nf[mtop, 1]);
                    }
                }
            }
            double footingWidth = data.Nef > 0 ? Math.Abs(data.X[data.Nef] - data.X[0]) : 0;

            // Element matrices at the Gauss points, global stiffness, gravity loads and the
            // geostatic stresses.
            int nip = 4;
            var bees = new double[nels, nip][,];
            var dets = new double[nels, nip];
            var dees = new double[data.NpTypes][,];
            for (int t = 0; t < data.NpTypes; t++)
            {
                dees[t] = Dee(data.Props[t][4], data.Props[t][5]);
            }
            var tensor = new double[nels, nip][];
            var gravity = new double[neq];
            double ztop = data.Y.Max();
            var first = SkylineFirst(g, neq);
            var kv = SkylineAlloc(first);
            var fun = new double[8];
            for (int iel = 0; iel < nels; iel++)
            {
                double[] prop = data.Props[data.Etype[iel] - 1];
                double[,] dee = dees[data.Etype[iel] - 1];
                var ex = new double[8];
                var ez = new double[8];
                for (int k = 0; k < 8; k++)
                {
                    ex[k] = gx[gnum[iel][k]];
                    ez[k] = gz[gnum[iel][k]];
                }
                var km = new double[16, 16];
                double k0 = 1 - Math.Sin(prop[0] * Math.PI / 180);
                for (int i = 0; i < nip; i++)
                {
                    var bee = new double[4, 16];
                    double det = ShapeBee(ex, ez, GaussXi[i], GaussEta[i], bee, fun);
                    bees[iel, i] = bee;
                    dets[iel, i] = det;
                    AddBtDB(km, bee, dee, det);
                    double zp = 0;
                    for (int k = 0; k < 8; k++)
                    {
                        zp += fun[k] * ez[k];
                        int eqv = g[iel][2 * k + 1];
                        if (eqv >= 0)
                        {
                            gravity[eqv] -= fun[k] * prop[3] * det;
                        }
                    }
                    double sv = -(data.Q + prop[3] * (ztop - zp));
                    tensor[iel, i] = new double[] { k0 * sv, sv, 0, k0 * sv };
                }
                SkylineAssemble(kv, first, km, g[iel]);
            }

            // Penalty on the footing freedoms prescribes their displacement.
            double maxDiag = 0;
            for (int i = 0; i < neq; i++)
            {
                maxDiag = Math.Max(maxDiag, kv[i][i - first[i]]);
            }
            double penalty = (maxDiag > 0 ? maxDiag : 1) * 1e10;
            var storkv = new double[footingEq.Count];
            for (int i = 0; i < footingEq.Count; i++)
            {
                kv[footingEq[i]][footingEq[i] - first[footingEq[i]]] += penalty;
                storkv[i] = kv[footingEq[i]][footingEq[i] - first[footingEq[i]]];
            }
            SkylineFactor(kv, first);

            // Critical viscoplastic "time" step.
            double dt = 1e15;
            for (int t = 0; t < data.NpTypes; t++)
            {
                double snph = Math.Sin(data.Props[t][0] * Math.PI / 180);
                double e = data.Props[t][4], v = data.Props[t][5];
                double ddt = 4 * (1 + v) * (1 - 2 * v) / (e * (1 - 2 * v + snph * snph));
                if (ddt < dt)
                {
                    dt = ddt;
                }
            }

            double presc = -Math.Abs(data.Presc);
            var totd = new double[neq];
            var loads = new double[neq];
            var oldis = new double[neq];
            var bdylds = new double[neq];
            var evpt = new double[nels, nip][];
            var eld = new double[16];
            var eps = new double[4];
            var sigma = new double[4];
            var stress = new double[4];
            var devp = new double[4];
            var bload = new double[16];
            for (int iy = 1; iy <= data.Incs; iy++)
            {
                int iters = 0;
                Array.Clear(bdylds, 0, neq);
                Array.Clear(oldis, 0, neq);
                for (int iel = 0; iel < nels; iel++)
                {
                    for (int i = 0; i < nip; i++)
                    {
                        evpt[iel, i] = new double[4];
                    }
                }
                while (true)
                {
                    iters++;
                    Array.Copy(bdylds, loads, neq);
                    for (int i = 0; i < footingEq.Count; i++)
                    {
                        loads[footingEq[i]] = storkv[i] * presc;
                    }
                    SkylineSolve(kv, first, loads);
                    bool converged = CheckConvergence(loads, oldis, data.Tol);
                    if (iters == 1)
                    {
                        converged = false;
                    }
                    bool final = converged || iters >= data.Limit;
                    if (final)
                    {
                        Array.Clear(bdylds, 0, neq);
                    }
                    for (int iel = 0; iel < nels; iel++)
                    {
                        double[] prop = data.Props[data.Etype[iel] - 1];
                        double[,] dee = dees[data.Etype[iel] - 1];
                        Array.Clear(bload, 0, 16);
                        for (int k = 0; k < 16; k++)
                        {
                            eld[k] = g[iel][k] >= 0 ? loads[g[iel][k]] : 0;
                        }
                        for (int i = 0; i < nip; i++)
                        {
                            double[,] bee = bees[iel, i];
                            double[] ev = evpt[iel, i];
                            for (int r = 0; r < 4; r++)
                            {
                                double s = 0;
                                for (int k = 0; k < 16; k++)
                                {
                                    s += bee[r, k] * eld[k];
                                }
                                eps[r] = s - ev[r];
                            }
                            MatVec(dee, eps, sigma);
                            for (int r = 0; r < 4; r++)
                            {
                                stress[r] = sigma[r] + tensor[iel, i][r];
                            }
                            double sigm, dsbar, theta;
                            Invariants(stress, out sigm, out dsbar, out theta);
                            double f = MohrCoulombF(prop[0], prop[1], sigm, dsbar, theta);
                            bool addload = false;
                            if (final)
                            {
                                Array.Copy(stress, devp, 4);
                                addload = true;
                            }
                            else if (f >= 0)
                            {
                                var flow = MohrCoulombFlow(prop[2], stress, dsbar, theta);
                                var evp = new double[4];
                                for (int r = 0; r < 4; r++)
                                {
                                    evp[r] = f * flow[r] * dt;
                                    ev[r] += evp[r];
                                }
                                MatVec(dee, evp, devp);
                                addload = true;
                            }
                            if (addload)
                            {
                                double det = dets[iel, i];
                                for (int k = 0; k < 16; k++)
                                {
                                    double s = 0;
                                    for (int r = 0; r < 4; r++)
                                    {
                                        s += bee[r, k] * devp[r];
                                    }
                                    bload[k] += s * det;
                                }
                            }
                            if (final)
                            {
                                Array.Copy(stress, tensor[iel, i], 4);
                            }
                        }
                        for (int k = 0; k < 16; k++)
                        {
                            if (g[iel][k] >= 0)
                            {
                                bdylds[g[iel][k]] += bload[k];
                            }
                        }
                    }
                    if (final)
                    {
                        break;
                    }
                }
                for (int i = 0; i < neq; i++)
                {
                    totd[i] += loads[i];
                }
                // At convergence bdylds holds the internal forces; less the weight they carry,
                // what remains on the footing freedoms is the footing's reaction.
                double reaction = 0;
                foreach (int eq in footingEq)
                {
                    reaction += bdylds[eq] - gravity[eq];
                }
                double force = -reaction;
                pResults.Add(iy);
                pResults.Add(iy * Math.Abs(data.Presc));
                pResults.Add(force);
                pResults.Add(footingWidth > 0 ? force / footingWidth : 0);
                pResults.Add(iters);
                AddP63State(pNodes, pVectors, gx, gz, gnum, nf, totd);
            }
            if (data.Incs < 1)
            {
                AddP63State(pNodes, pVectors, gx, gz, gnum, nf, totd);
            }
        }

        /// <summary>
        /// Appends the displaced element nodes and the displacement vectors of one state.
        /// </summary>
        private static void AddP63State(List<List<double>> pNodes, List<List<double>> pVectors, double[] gx, double[] gz,
            int[][] gnum, int[,] nf, double[] totd)
        {
            int nn = gx.Length;
            var u = new double[nn];
            var v = new double[nn];
            double maxDisp = 0;
            for (int i = 0; i < nn; i++)
            {
                u[i] = nf[i, 0] >= 0 ? totd[nf[i, 0]] : 0;
                v[i] = nf[i, 1] >= 0 ? totd[nf[i, 1]] : 0;
                maxDisp = Math.Max(maxDisp, Math.Sqrt(u[i] * u[i] + v[i] * v[i]));
            }
            var nodes = new List<double>();
            double minSize = double.MaxValue;
            foreach (int[] num in gnum)
            {
                foreach (int k in num)
                {
                    nodes.Add(gx[k] + u[k]);
                    nodes.Add(gz[k] + v[k]);
                }
                minSize = Math.Min(minSize, Math.Min(Math.Abs(gx[num[4]] - gx[num[0]]), Math.Abs(gz[num[2]] - gz[num[0]])));
            }
            pNodes.Add(nodes);

            var vectors = new List<double>();
            if (maxDisp > 0)
            {
                double scale = 0.5 * minSize / maxDisp;
                for (int i = 0; i < nn; i++)
                {
                    if (u[i] != 0 || v[i] != 0)
                    {
                        vectors.Add(gx[i]);
                        vectors.Add(gz[i]);
                        vectors.Add(gx[i] + u[i] * scale);
                        vectors.Add(gz[i] + v[i] * scale);
                    }
                }
            }
            pVectors.Add(vectors);
        }

        /// <summary>
        /// Smith's checon: converged when no displacement changed by more than tol relative to the
        /// largest one. The new displacements become the old ones.
        /// </summary>
        private static bool CheckConvergence(double[] loads, double[] oldis, double tol)
        {
            double big = 0;
            for (int i = 0; i < loads.Length; i++)
            {
                big = Math.Max(big, Math.Abs(loads[i]));
            }
            bool converged = true;
            for (int i = 0; i < loads.Length; i++)
            {
                if (big > 0 && Math.Abs(loads[i] - oldis[i]) / big > tol)
                {
                    converged = false;
                }
                oldis[i] = loads[i];
            }
            return converged;
        }

        /// <summary>
        /// The parsed input of P63.
        /// </summary>
        private sealed class P63Data
        {
            public int Nxe, Nye, Nef, NpTypes;
            public double[][] Props;
            public int[] Etype;
            public double Q;
            public double[] X, Y;
            public double Tol;
            public int Limit, Incs;
            public double Presc;

            public static P63Data Parse(string pInput)
            {
                if (string.IsNullOrWhiteSpace(pInput))
                {
                    throw new ArgumentException("P63: empty input");
                }
                List<double[]> lines = pInput.Replace("\r", "").Split('\n')
                    .Select(l => l.Split(new[] { ' ', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(t => t.Length > 0)
                    .Select(t => t.Select(ParseNumber).ToArray())
                    .ToList();
                var d = new P63Data();
                if (lines[0].Length < 4)
                {
                    throw new FormatException("P63: the first line must hold nxe nye nef np_types");
                }
                d.Nxe = (int)lines[0][0];
                d.Nye = (int)lines[0][1];
                d.Nef = (int)lines[0][2];
                d.NpTypes = (int)lines[0][3];
                if (d.Nxe < 1 || d.Nye < 1 || d.NpTypes < 1)
                {
                    throw new FormatException("P63: the mesh needs at least one column, one row and one soil type");
                }
                d.Nef = Math.Max(0, Math.Min(d.Nef, d.Nxe));
                // Soil types, then (optional element types,) q, x, y and the control line.
                int rest = lines.Count - 1 - d.NpTypes;
                if (rest < 4)
                {
                    throw new FormatException("P63: incomplete input");
                }
                d.Props = new double[d.NpTypes][];
                for (int t = 0; t < d.NpTypes; t++)
                {
                    double[] p = lines[1 + t];
                    if (p.Length < 6)
                    {
                        throw new FormatException("P63: a soil type needs phi c psi gamma e v");
                    }
                    if (p[4] <= 0)
                    {
                        throw new FormatException("P63: the modulus must be positive");
                    }
                    d.Props[t] = p.Take(6).ToArray();
                    // Poisson's ratio is kept below 0.5 (an incompressible soil has no finite D).
                    d.Props[t][5] = Math.Max(0, Math.Min(0.49, d.Props[t][5]));
                }
                int li = 1 + d.NpTypes;
                int nels = d.Nxe * d.Nye;
                d.Etype = Enumerable.Repeat(1, nels).ToArray();
                if (rest >= 5)
                {
                    double[] et = lines[li++];
                    for (int i = 0; i < nels && i < et.Length; i++)
                    {
                        d.Etype[i] = Math.Max(1, Math.Min(d.NpTypes, (int)et[i]));
                    }
                }
                d.Q = lines[li++][0];
                d.X = lines[li++];
                d.Y = lines[li++];
                if (d.X.Length < d.Nxe + 1 || d.Y.Length < d.Nye + 1)
                {
                    throw new FormatException("P63: nxe + 1 x coordinates and nye + 1 y coordinates are needed");
                }
                double[] ctl = lines[li];
                if (ctl.Length < 4)
                {
                    throw new FormatException("P63: the last line must hold tol limit incs presc");
                }
                d.Tol = ctl[0] > 0 ? ctl[0] : 0.0001;
                d.Limit = Math.Max(1, (int)Math.Round(ctl[1]));
                d.Incs = Math.Max(0, (int)Math.Round(ctl[2]));
                d.Presc = ctl[3];
                return d;
            }

            private static double ParseNumber(string s)
            {
                return double.Parse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region Mohr–Coulomb

        /// <summary>
        /// Smith's invar: mean stress, deviatoric invariant σ̄ = √(3·J2) and Lode angle.
        /// </summary>
        internal static void Invariants(double[] s, out double sigm, out double dsbar, out double theta)
        {
            double sx = s[0], sy = s[1], txy = s[2], sz = s[3];
            sigm = (sx + sy + sz) / 3;
            dsbar = Math.Sqrt((sx - sy) * (sx - sy) + (sy - sz) * (sy - sz) + (sz - sx) * (sz - sx) + 6 * txy * txy) / Math.Sqrt(2);
            if (dsbar < 1e-10)
            {
                theta = 0;
                return;
            }
            double dx = (2 * sx - sy - sz) / 3, dy = (2 * sy - sz - sx) / 3, dz = (2 * sz - sx - sy) / 3;
            double xj3 = dx * dy * dz - dz * txy * txy;
            double sine = -13.5 * xj3 / (dsbar * dsbar * dsbar);
            sine = Math.Max(-1, Math.Min(1, sine));
            theta = Math.Asin(sine) / 3;
        }

        /// <summary>
        /// Smith's mocouf: the Mohr–Coulomb yield function (phi in degrees).
        /// </summary>
        internal static double MohrCoulombF(double phi, double c, double sigm, double dsbar, double theta)
        {
            double phir = phi * Math.PI / 180;
            double snph = Math.Sin(phir), csph = Math.Cos(phir);
            return snph * sigm + dsbar * (Math.Cos(theta) / Math.Sqrt(3) - Math.Sin(theta) * snph / 3) - c * csph;
        }

        /// <summary>
        /// Derivative of the Mohr–Coulomb plastic potential (dilation angle psi, degrees) with
        /// respect to the stresses: Smith's mocouq and formm written out as a vector.
        /// </summary>
        internal static double[] MohrCoulombFlow(double psi, double[] s, double dsbar, double theta)
        {
            double sq3 = Math.Sqrt(3);
            double snps = Math.Sin(psi * Math.PI / 180);
            double snth = Math.Sin(theta);
            double dq1 = snps, dq2 = 0, dq3 = 0;
            if (dsbar > 1e-10)
            {
                if (Math.Abs(snth) > 0.49)
                {
                    double c1 = snth >= 0 ? 1 : -1;
                    dq2 = (sq3 * 0.5 - c1 * snps * 0.5 / sq3) * sq3 * 0.5 / dsbar;
                }
                else
                {
                    double csth = Math.Cos(theta);
                    double cs3th = Math.Cos(3 * theta);
                    double tn3th = Math.Tan(3 * theta);
                    double tnth = snth / csth;
                    dq2 = sq3 * csth / dsbar * ((1 + tnth * tn3th) + snps * (tn3th - tnth) / sq3) * 0.5;
                    dq3 = 1.5 * (sq3 * snth + snps * csth) / (cs3th * dsbar * dsbar);
                }
            }
            double sx = s[0], sy = s[1], txy = s[2], sz = s[3];
            double dx = (2 * sx - sy - sz) / 3, dy = (2 * sy - sz - sx) / 3, dz = (2 * sz - sx - sy) / 3;
            double j2 = (dx * dx + dy * dy + dz * dz) / 2 + txy * txy;
            return new double[]
            {
                dq1 / 3 + dq2 * dx + dq3 * (dx * dx + txy * txy - 2 * j2 / 3),
                dq1 / 3 + dq2 * dy + dq3 * (dy * dy + txy * txy - 2 * j2 / 3),
                dq2 * 2 * txy + dq3 * 2 * txy * (dx + dy),
                dq1 / 3 + dq2 * dz + dq3 * (dz * dz - 2 * j2 / 3)
            };
        }

        #endregion

        #region Element routines

        /// <summary>
        /// Shape functions of the 8-node quadrilateral and their derivatives with respect to ξ and
        /// η (der[0, k], der[1, k]).
        /// </summary>
        internal static void ShapeFunctions(double xi, double eta, double[] fun, double[,] der)
        {
            for (int k = 0; k < 8; k++)
            {
                double xk = NodeXi[k], ek = NodeEta[k];
                if (xk != 0 && ek != 0)
                {
                    fun[k] = 0.25 * (1 + xi * xk) * (1 + eta * ek) * (xi * xk + eta * ek - 1);
                    der[0, k] = 0.25 * xk * (1 + eta * ek) * (2 * xi * xk + eta * ek);
                    der[1, k] = 0.25 * ek * (1 + xi * xk) * (xi * xk + 2 * eta * ek);
                }
                else if (xk == 0)
                {
                    fun[k] = 0.5 * (1 - xi * xi) * (1 + eta * ek);
                    der[0, k] = -xi * (1 + eta * ek);
                    der[1, k] = 0.5 * (1 - xi * xi) * ek;
                }
                else
                {
                    fun[k] = 0.5 * (1 + xi * xk) * (1 - eta * eta);
                    der[0, k] = 0.5 * xk * (1 - eta * eta);
                    der[1, k] = -eta * (1 + xi * xk);
                }
            }
        }

        /// <summary>
        /// Fills the strain–displacement matrix (rows εx, εz, γxz, εy; columns u, v of each node)
        /// and the shape functions at (ξ, η) of the element with node coordinates ex, ez; returns
        /// the Jacobian determinant.
        /// </summary>
        internal static double ShapeBee(double[] ex, double[] ez, double xi, double eta, double[,] bee, double[] fun)
        {
            var der = new double[2, 8];
            ShapeFunctions(xi, eta, fun, der);
            double j11 = 0, j12 = 0, j21 = 0, j22 = 0;
            for (int k = 0; k < 8; k++)
            {
                j11 += der[0, k] * ex[k];
                j12 += der[0, k] * ez[k];
                j21 += der[1, k] * ex[k];
                j22 += der[1, k] * ez[k];
            }
            double det = j11 * j22 - j12 * j21;
            if (det <= 0)
            {
                throw new InvalidOperationException("FEM: a distorted element (non-positive Jacobian)");
            }
            Array.Clear(bee, 0, bee.Length);
            for (int k = 0; k < 8; k++)
            {
                double dndx = (j22 * der[0, k] - j12 * der[1, k]) / det;
                double dndz = (-j21 * der[0, k] + j11 * der[1, k]) / det;
                bee[0, 2 * k] = dndx;
                bee[1, 2 * k + 1] = dndz;
                bee[2, 2 * k] = dndz;
                bee[2, 2 * k + 1] = dndx;
            }
            return det;
        }

        /// <summary>
        /// Plane-strain elastic stress–strain matrix.
        /// </summary>
        internal static double[,] Dee(double e, double v)
        {
            double v1 = e * (1 - v) / ((1 + v) * (1 - 2 * v));
            double v2 = e * v / ((1 + v) * (1 - 2 * v));
            return new double[,]
            {
                { v1, v2, 0, v2 },
                { v2, v1, 0, v2 },
                { 0, 0, e / (2 * (1 + v)), 0 },
                { v2, v2, 0, v1 }
            };
        }

        /// <summary>
        /// km += Bᵀ·D·B·w.
        /// </summary>
        internal static void AddBtDB(double[,] km, double[,] bee, double[,] dee, double w)
        {
            var db = new double[4, 16];
            for (int r = 0; r < 4; r++)
            {
                for (int k = 0; k < 16; k++)
                {
                    double s = 0;
                    for (int m = 0; m < 4; m++)
                    {
                        s += dee[r, m] * bee[m, k];
                    }
                    db[r, k] = s;
                }
            }
            for (int a = 0; a < 16; a++)
            {
                for (int b = 0; b < 16; b++)
                {
                    double s = 0;
                    for (int r = 0; r < 4; r++)
                    {
                        s += bee[r, a] * db[r, b];
                    }
                    km[a, b] += s * w;
                }
            }
        }

        internal static void MatVec(double[,] m, double[] x, double[] y)
        {
            for (int r = 0; r < y.Length; r++)
            {
                double s = 0;
                for (int k = 0; k < x.Length; k++)
                {
                    s += m[r, k] * x[k];
                }
                y[r] = s;
            }
        }

        #endregion

        #region Skyline solver

        /// <summary>
        /// First (lowest) column of each row of the profile of a symmetric matrix assembled from
        /// elements with the given equation numbers (-1 for a restrained freedom).
        /// </summary>
        internal static int[] SkylineFirst(IEnumerable<int[]> pSteering, int pNeq)
        {
            var first = new int[pNeq];
            for (int i = 0; i < pNeq; i++)
            {
                first[i] = i;
            }
            foreach (int[] g in pSteering)
            {
                int min = int.MaxValue;
                foreach (int eq in g)
                {
                    if (eq >= 0 && eq < min)
                    {
                        min = eq;
                    }
                }
                foreach (int eq in g)
                {
                    if (eq >= 0 && min < first[eq])
                    {
                        first[eq] = min;
                    }
                }
            }
            return first;
        }

        internal static double[][] SkylineAlloc(int[] first)
        {
            var rows = new double[first.Length][];
            for (int i = 0; i < first.Length; i++)
            {
                rows[i] = new double[i - first[i] + 1];
            }
            return rows;
        }

        /// <summary>
        /// Adds an element matrix to the lower profile.
        /// </summary>
        internal static void SkylineAssemble(double[][] rows, int[] first, double[,] km, int[] g)
        {
            for (int a = 0; a < g.Length; a++)
            {
                int i = g[a];
                if (i < 0)
                {
                    continue;
                }
                for (int b = 0; b < g.Length; b++)
                {
                    int j = g[b];
                    if (j < 0 || j > i)
                    {
                        continue;
                    }
                    rows[i][j - first[i]] += km[a, b];
                }
            }
        }

        /// <summary>
        /// In-place L·D·Lᵀ factorisation of the profile (L below the diagonal, D on it).
        /// </summary>
        internal static void SkylineFactor(double[][] rows, int[] first)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                double[] ri = rows[i];
                int fi = first[i];
                for (int j = fi; j < i; j++)
                {
                    double[] rj = rows[j];
                    int fj = first[j];
                    double sum = ri[j - fi];
                    for (int k = Math.Max(fi, fj); k < j; k++)
                    {
                        sum -= ri[k - fi] * rj[k - fj];
                    }
                    ri[j - fi] = sum;
                }
                double d = ri[i - fi];
                for (int j = fi; j < i; j++)
                {
                    double gij = ri[j - fi];
                    double lij = gij / rows[j][j - first[j]];
                    ri[j - fi] = lij;
                    d -= gij * lij;
                }
                if (!(d > 0))
                {
                    throw new InvalidOperationException("FEM: the stiffness matrix is singular (the model is not restrained)");
                }
                ri[i - fi] = d;
            }
        }

        /// <summary>
        /// Solves with a factorised profile; the right-hand side is replaced by the solution.
        /// </summary>
        internal static void SkylineSolve(double[][] rows, int[] first, double[] b)
        {
            int n = rows.Length;
            for (int i = 0; i < n; i++)
            {
                double[] ri = rows[i];
                int fi = first[i];
                double s = b[i];
                for (int k = fi; k < i; k++)
                {
                    s -= ri[k - fi] * b[k];
                }
                b[i] = s;
            }
            for (int i = 0; i < n; i++)
            {
                b[i] /= rows[i][i - first[i]];
            }
            for (int i = n - 1; i >= 0; i--)
            {
                double[] ri = rows[i];
                int fi = first[i];
                double xi = b[i];
                for (int k = fi; k < i; k++)
                {
                    b[k] -= ri[k - fi] * xi;
                }
            }
        }

        #endregion
    }
}
