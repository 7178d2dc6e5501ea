using System.Collections.Generic;

/// <summary>
/// Keeps the chat messages of the zone and guild channels as they arrive from the server, and
/// whether each channel holds a message the player has not read yet. The chat window builds its
/// lists from these same lists.
/// </summary>
public class ChannelSystem
{
    /// <summary>
    /// As many messages as the chat window keeps slots for; older ones are dropped first.
    /// </summary>
    public const int MAX_MESSAGE_COUNT = 100;

    public List<S_GuildMessageData> m_GuildMessageList = new List<S_GuildMessageData>();
    public List<S_ZoneMessageData> m_ZoneMessageList = new List<S_ZoneMessageData>();

    public bool m_GotNewGuildMessage { get; private set; }
    public bool m_GotNewZoneMessage { get; private set; }

    public void AddGuildMessage(S_GuildMessageData message)
    {
        if (message == null)
            return;
        m_GuildMessageList.Add(message);
        if (m_GuildMessageList.Count > MAX_MESSAGE_COUNT)
            m_GuildMessageList.RemoveAt(0);
    }

    public void AddZoneMessage(S_ZoneMessageData message)
    {
        if (message == null)
            return;
        m_ZoneMessageList.Add(message);
        if (m_ZoneMessageList.Count > MAX_MESSAGE_COUNT)
            m_ZoneMessageList.RemoveAt(0);
    }

    public void SetNewGuildMessage()
    {
        m_GotNewGuildMessage = true;
        RefreshNotify();
    }

    public void ReadNewGuildMessage()
    {
        m_GotNewGuildMessage = false;
        RefreshNotify();
    }

    public void SetNewZoneMessage()
    {
        m_GotNewZoneMessage = true;
        RefreshNotify();
    }

    public void ReadNewZoneMessage()
    {
        m_GotNewZoneMessage = false;
        RefreshNotify();
    }

    /// <summary>
    /// The HUD shows the unread marks of both channels; it is refreshed when it exists.
    /// </summary>
    void RefreshNotify()
    {
        if (GUIHUD.instance != null)
            GUIHUD.instance.UpdateChannelNotify();
    }
}
