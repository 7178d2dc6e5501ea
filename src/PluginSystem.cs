/*
 * Forwards requests to open a web page or a store listing to a static Java method on the Android
 * side. It passes Unity's current activity along with the caller's string argument.
 */
using UnityEngine;

public static class PluginSystem
{
    public static void OpenWebBrowser(string WebPath)
    {
        DoAndroidOpenWebBrowser(WebPath);
    }

    static void DoAndroidOpenWebBrowser(string WebPath)
    {
        AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The activity is looked up again on every call and passed as the Java method's first
        // argument, so the Java side always receives the activity that is current at that moment.
        AndroidJavaObject activity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass pluginClass = new AndroidJavaClass("tw.com.nortano.p1paymentsdk.MainActivity");

        pluginClass.CallStatic("OpenWebBrowser", activity, WebPath);
    }

    static void DoiOSOpenWebBrowser(string WebPath)
    {
    }

    public static void OpenGooglePlay(string BundleID)
    {
        AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass pluginClass = new AndroidJavaClass("tw.com.nortano.p1paymentsdk.MainActivity");

        pluginClass.CallStatic("OpenGooglePlay", activity, BundleID);
    }

    public static void OpeniTunes(string AppID)
    {
    }
}
