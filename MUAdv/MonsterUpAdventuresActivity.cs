using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Xamarin.Controls;

namespace MUAdv
{
    /// <summary>
    /// The main-launcher activity: sets up the banner alerts and the ad banner, then runs the game.
    /// </summary>
    [Activity(MainLauncher = true, Icon = "@drawable/icon", AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class MonsterUpAdventuresActivity : AndroidGameActivity
    {
        public static AdView adView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            AlertCenter.Default.Init(this);

            adView = new AdView(this);
            adView.LoadAd(GetAdRequest(false));

            MonsterUpAdventures game = new MonsterUpAdventures();
            game.Run();
        }

        public static void enableAds()
        {
            adView.Visibility = ViewStates.Visible;
        }

        public static void disableAds()
        {
            adView.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Test requests are marked as coming from a test device.
        /// </summary>
        public static AdRequest GetAdRequest(bool test)
        {
            AdRequest.Builder builder = new AdRequest.Builder();
            if (test)
                builder.AddTestDevice(AdRequest.DeviceIdEmulator);
            return builder.Build();
        }
    }
}
