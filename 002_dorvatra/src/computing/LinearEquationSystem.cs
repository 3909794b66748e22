using System;
using System.Collections.Generic;

namespace dorvatra.computing
{
    /// <summary>
    /// Stores each accepted row at the index of its pivot variable, so a full set forms an
    /// upper-triangular matrix for back substitution.
    /// </summary>
    class LinearEquationSystem
    {
        public int VarsCount { get; private set; }
        public int EquationsCount { get; private set; }
        readonly List<double[]> augmentedMatrix;
        const double RelativeTolerance = 1e-10;

        public LinearEquationSystem(int varsCount)
        {
            VarsCount = varsCount;
            // Slot i stays null until a row with its pivot in column i is accepted.
            augmentedMatrix = new List<double[]>(VarsCount);
            for (int i = 0; i < VarsCount; i++)
            {
                augmentedMatrix.Add(null);
            }
        }

        /// <summary>
        /// Rows need VarsCount + 1 values, the last being the right-hand side. The array is
        /// modified in place and kept, so callers must not reuse it.
        /// </summary>
        public void AddRow(params double[] newRow)
        {
            // Использованные переменные
            bool[] isAssigned = new bool[VarsCount];

            for (int myRowIndex = 0; myRowIndex < VarsCount; myRowIndex++)
            {
                var row = augmentedMatrix[myRowIndex];
                if (row == null) continue;

                // азведем каждую строку до приведенного ступенчатого вида.
                // достаточно домножить на константу.
                // деление самой обычной строки на собственный коэффициент
                // превращает ее в приведенную
                // для столбца с таким индексом.
                var multiplier = newRow[myRowIndex] / row[myRowIndex];
                if (double.IsNaN(multiplier))
                {
                    multiplier = 1;
                }
                for (int i = myRowIndex; i <= VarsCount; i++)
                {
                    var before = newRow[i];
                    var subtrahend = row[i] * multiplier;
                    newRow[i] -= subtrahend;
                    // NaN from infinite or 0/0 arithmetic is reset to 0 so it does not spread into
                    // the stored row. Rounding residue that is negligible next to the operands is reset too.
                    if (double.IsNaN(newRow[i]) || (!double.IsInfinity(newRow[i]) &&
                        Math.Abs(newRow[i]) <= RelativeTolerance * Math.Max(Math.Abs(before), Math.Abs(subtrahend))))
                    {
                        newRow[i] = 0;
                    }
                }
                isAssigned[myRowIndex] = true;
            }

            // A row that reduces to all zeros, or whose nonzeros fall only in assigned columns, is
            // rejected and does not count as an equation.
            int foundVarIndex = VarsCount;
            for (int i = 0; i < VarsCount; i++)
            {
                if (newRow[i] != 0 && !isAssigned[i])
                {
                    foundVarIndex = i;

                    break;
                }
            }
            if (foundVarIndex < VarsCount)
            {
                augmentedMatrix[foundVarIndex] = newRow;
                EquationsCount += 1;
            }
        }

        public bool ReadyToBeSolved { get { return EquationsCount == VarsCount; } }

        public double[] Solve()
        {
            var results = new double[VarsCount];
            // An incomplete system returns all-NaN results instead of throwing.
            if (!ReadyToBeSolved)
            {
                for (int row = 0; row < VarsCount; row++)
                {
                    results[row] = double.NaN;
                }
                return results;
            }

            // Идем снизу вверх заполняя матрицу значениями. До базиса по пути.
            for (int row = VarsCount -1; row >= 0; row--)
            {
                var eq = augmentedMatrix[row];
                var sum = eq[VarsCount];

                for (var i = row + 1; i < VarsCount; i++)
                {
                    sum -= eq[i] * results[i];
                }
                // eq[row] is nonzero because a row is stored only at a column where its
                // coefficient is nonzero.
                results[row] = sum / eq[row];
            }

            return results;
        }
    }
}
