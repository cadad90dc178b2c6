using System.Windows.Forms;

namespace WebDBUpdate2
{
    /// <summary>
    /// The names are used as they stand. The order fixes the underlying values.
    /// </summary>
    public enum DownloadSource
    {
        Mirror1,
        Mirror2,
        Mirror3,
        IniFile
    }

    public enum TordarixDBType
    {
        NONE,
        ORACLE,
        POSTGRESQL
    }    
}
