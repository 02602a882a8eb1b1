namespace rest
{
    /// <summary>
    /// The printer's port, as sent in the Connection field of /OpenDrawer.
    /// </summary>
    public class Connection
    {
        public int comNo;
        public int speed;
        public int timeout;
    }
}
