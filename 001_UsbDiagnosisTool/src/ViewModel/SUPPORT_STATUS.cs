namespace ViewModel
{
    /// <summary>
    /// Status of one row of the resolution list.
    /// </summary>
    public enum SUPPORT_STATUS
    {
        SUPPORT = 0,
        PART_SUPPORT,
        NOT_SUPPORT,
    }
}
