namespace TalbeNia.Shared
{
    /// <summary>
    /// Where a trend recording goes and the model name its file is named after.
    /// </summary>
    public class BackupInfo
    {
        public string BackupDirectory;
        public string ModelName;
    }
}
