namespace printReceipt
{
    /// <summary>
    /// The answer to every request: err 0 when done, and the counters that were read.
    /// </summary>
    public class PrintResult
    {
        public int err;
        public int lastNoReceipt;
        public int lastNoDay;
    }
}
