namespace DBUtil
{
    /// <summary>
    /// What ExecSQLP, ExecProcP and the blob helpers return.
    /// </summary>
    public class ResultQuery
    {
        public bool bError { get; set; }
        public string ErrorText { get; set; }
        public string ResultText { get; set; }
    }
}
