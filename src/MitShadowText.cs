/// <summary>
/// The drop-shadow text component under the name the screens look it up by; the shadow copies
/// are those of DalvitixShadowText.
/// </summary>
public class MitShadowText : DalvitixShadowText
{
}
