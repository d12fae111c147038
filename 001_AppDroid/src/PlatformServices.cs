/*
 * Android implementations of four shared services, registered with the Forms DependencyService by
 * the assembly attributes below so shared code can fetch them by interface. The classes share no
 * state, and only ToastMessage keeps a field between calls.
 */
using System;
using System.Globalization;
using System.IO;

using Android.Widget;

using App.Code;
using App.Code.Localization;

[assembly: Xamarin.Forms.Dependency(typeof(App.Droid.Localize))]
[assembly: Xamarin.Forms.Dependency(typeof(App.Droid.ToastMessage))]
[assembly: Xamarin.Forms.Dependency(typeof(App.Droid.LogManager))]
[assembly: Xamarin.Forms.Dependency(typeof(App.Droid.HtmlWebViewSourceBaseUrl))]

namespace App.Droid
{
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var locale = Java.Util.Locale.Default;
            try
            {
                // Java writes "de_DE" where .NET wants "de-DE"; if .NET does not know that
                // culture, the bare language such as "de" is used.
                return new CultureInfo(locale.ToString().Replace("_", "-"));
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo(locale.Language);
            }
        }
    }

    public class ToastMessage : IToastMessage
    {
        /// <summary>
        /// Only the latest toast is kept, so Clear cancels that one.
        /// </summary>
        private Toast _toast;

        public void Show(string message, int duration, double density)
        {
            // Seconds above 2 give a long toast, so 3 (the success duration) is long and 2 is
            // short; density is ignored here.
            _toast = Toast.MakeText(Android.App.Application.Context, message, duration > 2 ? ToastLength.Long : ToastLength.Short);
            _toast.Show();
        }

        public void Clear()
        {
            _toast?.Cancel();
        }
    }

    public class LogManager : ILogManager
    {
        public ILogger GetLogger(string name)
        {
            // The file name without extension becomes the tag: "App" stays "App", and a caller
            // path ending in "Page.xaml.cs" gives "Page.xaml".
            return new Logger(Path.GetFileNameWithoutExtension(name));
        }

        private class Logger : ILogger
        {
            private readonly string _tag;

            public Logger(string tag)
            {
                _tag = tag;
            }

            public void Warn(string message)
            {
                Android.Util.Log.Warn(_tag, message);
            }

            public void Error(string message, Exception exception)
            {
                Android.Util.Log.Error(_tag, message + Environment.NewLine + exception);
            }
        }
    }

    public class HtmlWebViewSourceBaseUrl : IHtmlWebViewSourceBaseUrl
    {
        public string Get(string folder)
        {
            // Combining with an empty string leaves the folder as it is, and the Uri constructor
            // throws if that is not an absolute path.
            return new Uri(Path.Combine(folder, string.Empty)).AbsoluteUri;
        }
    }
}
