// Stands in for Google Mobile Ads (Android.Gms.Ads): the banner view, the interstitial and the ad request.
// No ad ever loads.
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public const string DeviceIdEmulator = "B3EEABB8EE11C2BE770B684D95219ECB";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdView : View
    {
        public AdView(Context context) : base(context)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context)
        {
        }

        public bool IsLoaded
        {
            get { return false; }
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
        }
    }
}
