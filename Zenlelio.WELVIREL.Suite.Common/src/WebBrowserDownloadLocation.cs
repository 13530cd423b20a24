namespace Zenlelio.WELVIREL.Suite.Common
{
    /// <summary>
    /// Enumeration of web browser file download locations
    /// </summary>
    public enum WebBrowserDownloadLocation 
    {
        /// <summary>
        /// Suite base folder/temp
        /// </summary>  
        SuiteTemp,
        /// <summary>
        /// Users download folder
        /// </summary>
        Download,
        /// <summary>
        /// Defines a custom location to download the file 
        /// </summary>
        Custom
    }
}
