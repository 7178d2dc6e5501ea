/// <summary>
/// The DataSetting element of the connect settings: where the game tables (DBF), the language
/// table and the asset bundles are loaded from.
/// </summary>
public struct DataSetting
{
    public string DBF_URL;
    public string Language_URL;
    public string Assertbundles_URL;
};
