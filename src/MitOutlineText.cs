/// <summary>
/// The outline text component under the name the screens look it up by; the outline copies are
/// those of DalvitixOutlineText.
/// </summary>
public class MitOutlineText : DalvitixOutlineText
{
}
