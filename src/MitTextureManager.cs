/// <summary>
/// The texture manager component that Project2App looks up on its own object. The loading,
/// caching and unloading by name or by type prefix are those of DalvitixTextureManager.
/// </summary>
public class MitTextureManager : DalvitixTextureManager
{
}
