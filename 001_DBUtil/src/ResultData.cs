using System.Data;

namespace DBUtil
{
    /// <summary>
    /// What OpenSQLP and the loaders return: the first result table and its DataSet.
    /// </summary>
    public class ResultData
    {
        public DataTable Data { get; set; }
        public DataSet DS { get; set; }
        public bool HasError { get; set; }
        public string ErrorText { get; set; }

        /// <summary>
        /// The value at row, column, or null when the table or the cell is not there.
        /// </summary>
        public object getObject(int row, int col)
        {
            if (Data == null || row >= Data.Rows.Count || col >= Data.Columns.Count)
            {
                return null;
            }
            return Data.Rows[row][col];
        }
    }
}
