namespace WebDBUpdate2
{
    /// <summary>
    /// Settings of the web database, read from VeldeBex.Config.
    /// </summary>
    public static class WebConfiguration
    {
        public static string GetWebConnectionString()
        {
            return AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["WebDB"].ConnectionString;
        }
    }
}
