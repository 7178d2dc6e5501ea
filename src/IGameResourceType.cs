/// <summary>
/// Marks the kind of resource (DBF, language, sound, ...) that a TDataAsset holds; each kind is a
/// subclass naming its ENUM_GameResourceType.
/// </summary>
public abstract class IGameResourceType
{
}
