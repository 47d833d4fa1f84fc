// Stand-in for the ad service: it shows no ad and only says that one was asked for.
public static class AdsManager
{
    public static void ShowInterstitial()
    {
        System.Console.WriteLine("Ads: an interstitial was asked for (none is shown here)");
    }
}
