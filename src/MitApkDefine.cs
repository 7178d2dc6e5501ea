/// <summary>
/// Resource path names and Google Play public key constants; the one property joins two of the path
/// constants.
/// </summary>
public class MitApkDefine
{
    public const string MIT_RESOURCES_PATH = "Assets/Mit Assets/Resources/";
    public const string DATA_HOLDER_NAME = "DataHolder/";
    public const string BUILD_APK_HOLDER_NAME = "MitBuildApkHolder";

    public const string GOOGLEPLAY_PUBLIC_KEY_WORLD = "YOUR_GOOGLEPLAY_PUBLIC_KEY";
    public const string GOOGLEPLAY_PUBLIC_KEY_A1 = "YOUR_GOOGLEPLAY_PUBLIC_KEY";

    public const string GOOGLEPLAY_PUBLIC_KEY_B1 = "YOUR_GOOGLEPLAY_PUBLIC_KEY";

    public const string GOOGLEPLAY_PUBLIC_KEY_C1 = "YOUR_GOOGLEPLAY_PUBLIC_KEY";

    /// <summary>
    /// Joins the two constants with no separator added, giving "Assets/Mit
    /// Assets/Resources/DataHolder/"; both parts end in a slash, so the result is a folder path
    /// ready to take a file name.
    /// </summary>
    public static string MIT_DATA_HOLDER_PATH
    {
        get { return MIT_RESOURCES_PATH + DATA_HOLDER_NAME; }
    }
}
