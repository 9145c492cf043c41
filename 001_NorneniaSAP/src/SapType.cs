namespace Nornenia.SAP
{
    /// <summary>
    /// The SAP value types named in SapTypes.
    /// </summary>
    public enum SapType
    {
        String,
        Number,
        Float,
        Date,
        Time,
        Binary,
        DateTime
    }
}
