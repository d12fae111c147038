/*
 * Android entry point: the main launcher activity readies Essentials, the popup plugin and Forms,
 * then hands control to the shared App.
 */
using Android.App;
using Android.OS;

using Xamarin.Forms.Platform.Android;

namespace App.Droid
{
    [Activity(Label = "Raumakustik", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // This comes after the init calls, since App's constructor already uses Forms and
            // PopupNavigation.
            LoadApplication(new App());
        }
    }
}
