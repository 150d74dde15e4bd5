namespace Solnozo.ReceiveData
{
    /// <summary>
    /// The part of a received envelope that a file holds.
    /// </summary>
    public enum FileType
    {
        Xml,
        Pdf,
        Html,
        AgressoRecord,
        Attachment
    }
}
