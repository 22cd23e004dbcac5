namespace DALMEVIA.Common
{
    /// <summary>
    /// Shared constants of the models.
    /// </summary>
    public static class Global
    {
        public static class Constant
        {
            public const string Common_Empty = "";
        }
    }
}
