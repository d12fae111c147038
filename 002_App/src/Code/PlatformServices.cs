namespace App.Code
{
    /// <summary>
    /// Shows a toast for the given seconds, scaled by the screen density.
    /// </summary>
    public interface IToastMessage
    {
        void Show(string message, int duration, double density);

        void Clear();
    }

    /// <summary>
    /// Base URL under which a web view finds the files of a local folder.
    /// </summary>
    public interface IHtmlWebViewSourceBaseUrl
    {
        string Get(string folder);
    }

    public enum SendCrashReportEnum
    {
        Unknown
    }

    public static class AppConstants
    {
        public static class Toast
        {
            /// <summary>
            /// Seconds a success toast is shown.
            /// </summary>
            public const int Success = 3;
        }
    }
}
