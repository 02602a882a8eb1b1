namespace rest
{
    /// <summary>
    /// The drawer to open, as sent in the OpenDrawer field of /OpenDrawer.
    /// </summary>
    public class OpenDrawer
    {
        public int drawerNumber;
    }
}
