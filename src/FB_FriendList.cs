/*
 * Serializable shapes for paged query results: friend entries carrying name and id, and
 * installed-app entries; each wrapper holds a data array plus a paging object whose only field is
 * a next string.
 */
using UnityEngine;

[System.Serializable]
public class FB_friends_paging
{
    public string next;
}

[System.Serializable]
public class FB_friends_data
{
    public string name;
    public string id;
}

[System.Serializable]
public class FB_FriendList
{
    public FB_friends_data[] data;
    public FB_friends_paging paging;
}

//*** 查詢這些Friend哪些有安裝App
[System.Serializable]
public class FB_app_installed_paging
{
    public string next;
}

[System.Serializable]
public class FB_AppInstalled
{
    public FB_app_installed_data[] data;
    public FB_app_installed_paging paging;
}
