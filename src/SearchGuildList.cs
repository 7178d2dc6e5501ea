/*
 * Runs the guild search panel. Awake fills the guild list with the default guilds. The search
 * button takes an 8-digit hex guild ID and looks it up in the guild system first. Only if the
 * guild is not known locally does it send a server request, guarded by a 10-second cooldown. Local
 * hits and server replies both end in SearchGuildListSuccess, which switches the list to the
 * search results. The clear button switches it back to the default list.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class SearchGuildList : MonoBehaviour
{
    public TextMesh m_SearchBarTitle;
    public tk2dUIItem m_SearchButton;
    public GUITextInput m_TextInput;
    public tk2dUIItem m_TextInputClearButton;
    private System.DateTime m_CDTime;
    public GuildDynamicListController m_GuildListController;
    virtual protected void Awake()
    {
        m_SearchBarTitle.text = GameDataDB.StrID(3501);
        m_TextInput.emptyDisplayText = GameDataDB.StrID(8003);
        // The order matters: InitGuildList must pick a list before creating the graphics, and the
        // counts and slot data that UpdateListGraphics and RefreshAllListObject read come from
        // that list.
        m_GuildListController.InitGuildList();
        m_GuildListController.CreateListGraphics();
        m_GuildListController.UpdateListGraphics();
        m_GuildListController.RefreshAllListObject();
    }
	void Start () 
	{
        m_SearchButton.OnClickUIItem += this.OnSearchButtonClick;
        m_TextInputClearButton.OnClickUIItem += this.OnTextInputClearButtonClick;
    }

    void OnEnable()
    {
        m_GuildListController.m_ScrollableArea.OnScroll += m_GuildListController.OnScroll;
    }

    void OnDisable()
    {
        m_GuildListController.m_ScrollableArea.OnScroll -= m_GuildListController.OnScroll;
    }

    public void ClearList()
    {
        // This only recalculates the scroll layout and arrows; unlike the other handlers, it does
        // not refresh slot contents.
        m_GuildListController.UpdateListGraphics();
    }
    void OnSearchButtonClick(tk2dUIItem uiItem)
    {
        // Spaces are removed first, so "00A1 B2C3" becomes "00A1B2C3"; input made only of spaces
        // is ignored with no message.
        string input = m_TextInput.Text.Replace(" ", string.Empty);
        if(!string.IsNullOrEmpty(input))
        {
            if (m_CDTime > System.DateTime.UtcNow)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
            }
            else
            {
                // Exactly 8 hex digits always fits a uint, since the largest, FFFFFFFF, is
                // uint.MaxValue. For example, "00A1B2C3" parses to 10597059.
                if (Regex.IsMatch(input, @"^[a-fA-F0-9]*$") && (input.Length == 8))
                {
                    uint guildID = uint.Parse(input, System.Globalization.NumberStyles.HexNumber);

                    S_GuildBaseData settingGuild = Project2App.instance.m_GuildSystem.SearchGuildData(guildID);
                    if (settingGuild == null)
                    {
                        // The search type is marked as SEARCH and the cooldown starts only when
                        // the request call returns true.
                        if (JsonSlot_Guild.FindGuild(guildID))
                        {
                            Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.SEARCH;
                            Singleton<GUIWaitServerResponse>.instance.Show();
                            m_CDTime = System.DateTime.UtcNow;
                            m_CDTime = m_CDTime.AddMilliseconds(10000);
                        }

                    }
                    else
                    {
                        // A local hit rebuilds the search results with just this guild and shows
                        // them at once, with no server request and no cooldown.
                        Project2App.instance.m_GuildSystem.ClearSearchGuildList();
                        Project2App.instance.m_GuildSystem.SetSearchGuildResult(settingGuild);
                        SearchGuildListSuccess();
                    }
                }
                else
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3557), GameDataDB.StrID(3556), ENUM_MessageBoxType.OK);
                }
            }
        }
    }

    void OnTextInputClearButtonClick(tk2dUIItem uiItem)
    {
        m_TextInput.Text = "";
        m_GuildListController.SwitchToDefaultGuildList();
        m_GuildListController.UpdateListGraphics();
        m_GuildListController.RefreshAllListObject();
    }
    public void GetDefaultGuildListSuccess()
    {
        m_GuildListController.UpdateListGraphics();
        m_GuildListController.RefreshAllListObject();
    }

    public void JoinGuildListSuccess()
    {
        // Fills the format string with the guild name the guild system stored for the join.
        // Confirming the box logs the player out.
        string msg = string.Format(GameDataDB.StrID(3533), Project2App.instance.m_GuildSystem.m_JoinGuildName);
        Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(3532), ENUM_MessageBoxType.OK, JoinGuildMessageOK);
    }

    public void JoinGuildMessageOK(tk2dUIItem uiItem) 
    {
        Project2App.instance.GameLogOut(true);
    }
    public void SearchGuildListSuccess()
    {
        m_GuildListController.SwitchToSearchGuildList();
        m_GuildListController.UpdateListGraphics();
        m_GuildListController.RefreshAllListObject();
        // Resets the fetch type, so later guild replies are treated as default-list fetches until
        // the next server search.
        Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.DEFAULT;
    }
}
