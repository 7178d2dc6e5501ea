/*
 * Keeps a list of GUI names and maps each name to a window held by a typed Singleton, so windows
 * can be opened, closed and offered the device back button by name. A name must first be added
 * with AddGUI; otherwise GetGUI, ShowGUI and HideGUI ignore it. Lookups go through GetUISingleton,
 * which compares the name against a fixed set of window type names. The bulk operations walk the
 * list in the order names were added and check whether each window's singleton is awake before
 * reading its instance. The manager itself is a single instance created lazily on first access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameFramework
{

    public class MitGUIManager
    {
        /// <summary>
        /// Filled in by the instance getter on first access; the getter does no locking.
        /// </summary>
        static MitGUIManager _instance = null;
        public static MitGUIManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MitGUIManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Registered names in insertion order. AddGUI keeps it free of duplicates and empty
        /// strings, and this order decides which window HideAllGUI and OnDeviceReturnBtnPress visit
        /// first.
        /// </summary>
        List<string> m_GuiList = new List<string>();
        /// <summary>
        /// Cleared together with the name list by Release.
        /// </summary>
        List<cSingleton> m_LockMoveGui = new List<cSingleton>();
        private MitGUIManager()
        {
        }

        /// <summary>
        /// Forgets every registered name, so GetGUI returns null for each of them until they are
        /// added again. It does not close any window.
        /// </summary>
        public void Release()
        {
            m_GuiList.Clear();
            m_LockMoveGui.Clear();
        }

        /// <summary>
        /// Null or empty names are ignored. A duplicate only logs a warning, so each name appears
        /// at most once in the list.
        /// </summary>
        public void AddGUI(string guiName)
        {
            if (guiName == null || guiName.Length == 0)
            {
                return;
            }
            if (m_GuiList.IndexOf(guiName) != -1)
            {
                Debug.LogWarning("Has The same Key GUI in GUIList:" + guiName);
                return;
            }

            m_GuiList.Add(guiName);
        }

        /// <summary>
        /// Returns null for a name that was never added, even if a window of that type exists. For
        /// example, GetGUI("GUIPVE") before AddGUI("GUIPVE") gives null. A registered name is
        /// resolved without the awake check.
        /// </summary>
        public cSingleton GetGUI(string guiName)
        {
            if (guiName == null || guiName.Length == 0)
            {
                return null;
            }
            if (m_GuiList.IndexOf(guiName) != -1)
            {
                return GetUISingleton(guiName);
            }
            return null;
        }

        /// <summary>
        /// Full lookup with bOnlyCheck false, so the singleton's instance is read even when it is
        /// not awake.
        /// </summary>
        cSingleton GetUISingleton(string guiName)
        {

            return GetUISingleton(guiName, false);
        }
        /// <summary>
        /// Matches the name against each window type's Name. That is the bare class name with no
        /// namespace, so "GUIPVE" matches typeof(GUIPVE).Name. With bOnlyCheck true, a window whose
        /// m_IsAwake is false gives null. With false, instance is returned directly. A name
        /// matching no type falls through every test and returns null.
        /// </summary>
        cSingleton GetUISingleton(string guiName, bool bOnlyCheck)
        {
            // Stays null unless a block below matches. The tests are separate ifs, so every
            // comparison runs on each call, but the type names are all different, so at most one
            // block assigns.
            cSingleton instance = null;
            // Every block repeats the same pattern for one window type. A new window type needs
            // its own block here. Without one, AddGUI still accepts its name, but every lookup for
            // it returns null.
            if (guiName == typeof(GUIBarrack).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIBarrack>.m_IsAwake ? Singleton<GUIBarrack>.instance : null;
                }

                else
                {
                    instance = Singleton<GUIBarrack>.instance;
                }
            }
            if (guiName == typeof(GUIBuilding).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIBuilding>.m_IsAwake ? Singleton<GUIBuilding>.instance : null;
                }

                else
                {
                    instance = Singleton<GUIBuilding>.instance;
                }
            }
            if (guiName == typeof(GUIBuildNew).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIBuildNew>.m_IsAwake ? Singleton<GUIBuildNew>.instance : null;
                }

                else
                {
                    instance = Singleton<GUIBuildNew>.instance;
                }
            }

            if (guiName == typeof(GUICitizenIntensify).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUICitizenIntensify>.m_IsAwake ? Singleton<GUICitizenIntensify>.instance : null;
                }
                else
                {
                    instance = Singleton<GUICitizenIntensify>.instance;
                }
            }
            if (guiName == typeof(GUICitizenList_Min).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUICitizenList_Min>.m_IsAwake ? Singleton<GUICitizenList_Min>.instance : null;
                }
                else
                {
                    instance = Singleton<GUICitizenList_Min>.instance;
                }
            }
            if (guiName == typeof(GUICitizenListNew_Full).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUICitizenListNew_Full>.m_IsAwake ? Singleton<GUICitizenListNew_Full>.instance : null;
                }
                else
                {
                    instance = Singleton<GUICitizenListNew_Full>.instance;
                }
            }
            if (guiName == typeof(GUICitizenListNew_Mini).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUICitizenListNew_Mini>.m_IsAwake ? Singleton<GUICitizenListNew_Mini>.instance : null;
                }
                else
                {
                    instance = Singleton<GUICitizenListNew_Mini>.instance;
                }
            }
            if (guiName == typeof(GUIInfoAndUpgrade).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIInfoAndUpgrade>.m_IsAwake ? Singleton<GUIInfoAndUpgrade>.instance : null;
                }

                else
                {
                    instance = Singleton<GUIInfoAndUpgrade>.instance;
                }
            }
            if (guiName == typeof(GUIInfoCitizen).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIInfoCitizen>.m_IsAwake ? Singleton<GUIInfoCitizen>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIInfoCitizen>.instance;
                }
            }
            if (guiName == typeof(GUIItemMall).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIItemMall>.m_IsAwake ? Singleton<GUIItemMall>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIItemMall>.instance;
                }
            }
            if (guiName == typeof(GUIItemMallConfirmBox).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIItemMallConfirmBox>.m_IsAwake ? Singleton<GUIItemMallConfirmBox>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIItemMallConfirmBox>.instance;
                }
            }
            if (guiName == typeof(GUIMessage).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIMessage>.m_IsAwake ? Singleton<GUIMessage>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIMessage>.instance;
                }
            }
            if (guiName == typeof(GUIMessageBox).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIMessageBox>.m_IsAwake ? Singleton<GUIMessageBox>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIMessageBox>.instance;
                }
            }
            if (guiName == typeof(GUIOKCancelBox).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIOKCancelBox>.m_IsAwake ? Singleton<GUIOKCancelBox>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIOKCancelBox>.instance;
                }
            }

            if (guiName == typeof(GUIOption).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIOption>.m_IsAwake ? Singleton<GUIOption>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIOption>.instance;
                }
            }
            if (guiName == typeof(GUIPVE).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIPVE>.m_IsAwake ? Singleton<GUIPVE>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIPVE>.instance;
                }
            }
            if (guiName == typeof(GUIPVP).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIPVP>.m_IsAwake ? Singleton<GUIPVP>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIPVP>.instance;
                }
            }
            if (guiName == typeof(GUISummon).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUISummon>.m_IsAwake ? Singleton<GUISummon>.instance : null;
                }
                else
                {
                    instance = Singleton<GUISummon>.instance;
                }
            }
            if (guiName == typeof(GUISummonAni).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUISummonAni>.m_IsAwake ? Singleton<GUISummonAni>.instance : null;
                }
                else
                {
                    instance = Singleton<GUISummonAni>.instance;
                }
            }

            if (guiName == typeof(GUISummonResult).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUISummonResult>.m_IsAwake ? Singleton<GUISummonResult>.instance : null;
                }
                else
                {
                    instance = Singleton<GUISummonResult>.instance;
                }
            }
            if (guiName == typeof(GUITemple).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUITemple>.m_IsAwake ? Singleton<GUITemple>.instance : null;
                }
                else
                {
                    instance = Singleton<GUITemple>.instance;
                }
            }


            // This type and the following ones have no GUI prefix, so the strings passed to AddGUI
            // must be exactly these class names.
            if (guiName == typeof(NameInput).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<NameInput>.m_IsAwake ? Singleton<NameInput>.instance : null;
                }
                else
                {
                    instance = Singleton<NameInput>.instance;
                }
            }


            if (guiName == typeof(GUILoading).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUILoading>.m_IsAwake ? Singleton<GUILoading>.instance : null;
                }
                else
                {
                    instance = Singleton<GUILoading>.instance;
                }
            }


            if (guiName == typeof(GUIGuildMenu).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIGuildMenu>.m_IsAwake ? Singleton<GUIGuildMenu>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIGuildMenu>.instance;
                }
            }
            if (guiName == typeof(GUIMissionListMenu).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIMissionListMenu>.m_IsAwake ? Singleton<GUIMissionListMenu>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIMissionListMenu>.instance;
                }
            }
            if (guiName == typeof(GUIRankMenu).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIRankMenu>.m_IsAwake ? Singleton<GUIRankMenu>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIRankMenu>.instance;
                }
            }

            if (guiName == typeof(GUIGuildChannel).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<GUIGuildChannel>.m_IsAwake ? Singleton<GUIGuildChannel>.instance : null;
                }
                else
                {
                    instance = Singleton<GUIGuildChannel>.instance;
                }
            }

            if (guiName == typeof(ChannelCombatRecordWindow).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<ChannelCombatRecordWindow>.m_IsAwake ? Singleton<ChannelCombatRecordWindow>.instance : null;
                }
                else
                {
                    instance = Singleton<ChannelCombatRecordWindow>.instance;
                }
            }
            if (guiName == typeof(ShortcutPanel).Name)
            {
                if (bOnlyCheck)
                {
                    instance = Singleton<ShortcutPanel>.m_IsAwake ? Singleton<ShortcutPanel>.instance : null;
                }
                else
                {
                    instance = Singleton<ShortcutPanel>.instance;
                }
            }
            // Null when nothing matched or, in check mode, when the matched window is not awake.
            return instance;


        }





        /// <summary>
        /// Returns true only after calling OpenEX on a registered, resolvable window. It returns
        /// false for null, empty or unregistered names. Unlike the bulk methods, it does no awake
        /// check first.
        /// </summary>
        public bool ShowGUI(string guiName)
        {
            if (guiName == null || guiName.Length == 0)
            {
                return false;
            }

            cSingleton uiGUI = GetGUI(guiName);
            if (uiGUI != null)
            {
                uiGUI.OpenEX();
                return true;
            }
            return false;

        }






        /// <summary>
        /// Closes every registered window whose singleton is awake, in registration order; windows
        /// that were never woken are skipped. If a Close call adds or clears names, the foreach
        /// enumerator throws, so m_GuiList must stay unchanged during the loop.
        /// </summary>
        public void HideAllGUI()
        {
            foreach (string guiname in m_GuiList)
            {
                // The check-only lookup comes first so that a window that is not awake is never
                // reached through its instance property.
                if (GetUISingleton(guiname, true) == null)
                {
                    continue;
                }
                // Repeats the lookup through GetGUI. The name came from m_GuiList, so the
                // registration test inside GetGUI passes.
                cSingleton uiGUI = GetGUI(guiname);
                if (uiGUI != null)
                {
                    uiGUI.Close();
                }
            }
        }
        /// <summary>
        /// Counterpart of ShowGUI that calls Close instead of OpenEX. It has the same false cases
        /// and also no awake check.
        /// </summary>
        public bool HideGUI(string guiName)
        {
            if (guiName == null || guiName.Length == 0)
            {
                return false;
            }

            cSingleton uiGUI = GetGUI(guiName);
            if (uiGUI != null)
            {
                uiGUI.Close();
                return true;
            }
            return false;

        }

        /// <summary>
        /// Offers the back-button press to each awake window that is active in the hierarchy, in
        /// registration order, and stops at the first one that returns true. For example, if GUIPVE
        /// and then GUIMessageBox were added and both are open, GUIPVE is asked first.
        /// GUIMessageBox is asked only if GUIPVE returns false.
        /// </summary>
        public void OnDeviceReturnBtnPress()
        {
            foreach(string guiname in m_GuiList)
	        {
                // Windows that are not awake are skipped without reading their instance, as in
                // HideAllGUI.
                if (GetUISingleton(guiname, true) == null)
                {
                    continue;
                }
                cSingleton uiGUI = GetGUI(guiname);
                if (uiGUI == null) continue;
                // Skips a window whose GameObject, or any parent of it, is inactive, so a hidden
                // window never consumes the press.
                if (!uiGUI.gameObject.activeInHierarchy) continue;
                // A true result means this window handled the press, so no later window is asked.
                if (uiGUI.OnDeviceReturnBtnPress())
                    return;
	        }
        }
    }
}
