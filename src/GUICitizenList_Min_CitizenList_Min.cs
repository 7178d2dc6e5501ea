/*
 * Nested list controller for GUICitizenList_Min that maps pooled slot graphics onto the shared
 * m_DisplayData list. It tracks one "clicked" row by index and GUID, which is highlighted and used
 * by the info button. It also mirrors each slot's toggle into the host singleton's
 * m_SelectCitizenGUID. Clicks and toggles are resolved from the UI element back to a data index
 * through the cached content items and m_FirstCachedItem. Toggle changes then ask
 * GUICitizenIntensify to refresh its data.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public partial class GUICitizenList_Min
{
    [Serializable]
    public class CitizenListNewDynamicListController : DynamicListController
    {
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;

        /// <summary>
        /// Index into m_DisplayData of the highlighted row; it is reset to 0 whenever it reaches or
        /// passes the list length.
        /// </summary>
        public int m_NowClickID { get; private set; }

        /// <summary>
        /// GUID of the highlighted citizen; it stays -1 until a valid row is resolved.
        /// </summary>
        public int m_NowClickCitizenGUID { get; private set; }

        /// <summary>
        /// One wrapper per pooled content item; its order matches m_UnusedContentItems at creation
        /// and not the display order.
        /// </summary>
        public List<cUI_CitizenList_MinSlot> m_SlotList = new List<cUI_CitizenList_MinSlot>();

        public List<S_CitizenData> m_DisplayData = new List<S_CitizenData>();


        public CitizenListNewDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickCitizenGUID = -1;
        }

        /// <summary>
        /// Leaves the previous GUID untouched when the list is empty, so the info button may still
        /// refer to an earlier citizen.
        /// </summary>
        public void InitCitizenGUID()
        {
            if ((null == m_DisplayData) || (0 == m_DisplayData.Count))
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            S_CitizenData pActableCitizenData = m_DisplayData[m_NowClickID];
            if (null == pActableCitizenData)
            {
                return;
            }

            m_NowClickCitizenGUID = pActableCitizenData.guid;
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// Runs once at Awake. Each pooled item produced by the base class gets a slot wrapper, and
        /// the slot's click and toggle events are routed to this controller.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int nIndex = 0;

            foreach (Transform ContentItem in m_UnusedContentItems)
            {
                cUI_CitizenList_MinSlot pNewObject = new cUI_CitizenList_MinSlot();

                pNewObject.Init(ContentItem.gameObject);

                pNewObject.m_Base.OnClickUIItem += OnSlotButtonClick;
                pNewObject.m_ToggleControlSelect.OnToggle += OnSelectToggleButtonToggle;

                m_SlotList.Add(pNewObject);

                nIndex++;
            }
        }

        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            // The base class passes a transform, so the matching wrapper is found by comparing it
            // with each slot's m_Base transform.
            int nIndex = m_SlotList.FindIndex((cUI_CitizenList_MinSlot r) => { return contentRoot.Equals(r.m_Base.transform); });
            if (0 > nIndex)
            {
                return;
            }

            m_SlotList[nIndex].SetData(m_DisplayData[itemId]);
            m_SlotList[nIndex].m_NameText.color = WelriNia.ConvertRGBToColor(185, 207, 223);

            m_SlotList[nIndex].m_SelectContent.SetActive(false);
            // Highlights the row only when its data index is the clicked index; every other row is
            // reset to the normal name colour first.
            if ((-1 != m_NowClickID) && (itemId == m_NowClickID))
            {
                m_SlotList[nIndex].m_SelectContent.SetActive(true);
                m_SlotList[nIndex].m_NameText.color = WelriNia.ConvertRGBToColor(10, 32, 55);
            }

            // Restores the toggle from the host's selection, because pooled slots are reused for
            // different citizens while scrolling.
            if (-1 == Singleton<GUICitizenList_Min>.instance.m_SelectCitizenGUID.IndexOf(m_SlotList[nIndex].m_GUID))
            {
                m_SlotList[nIndex].m_ToggleControlSelect.IsOn = false;
            }
            else
            {
                m_SlotList[nIndex].m_ToggleControlSelect.IsOn = true;
            }
        }

        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();

            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);

            // Both arrows are hidden when all content fits. Otherwise the left arrow hides at the
            // start (Value of 0 or less) and the right arrow hides at the end (Value of 1 or
            // more).
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else if (0f >= m_ScrollableArea.Value)
            {
                m_Arrow_L.gameObject.SetActive(false);
            }
            else if (1f <= m_ScrollableArea.Value)
            {
                m_Arrow_R.gameObject.SetActive(false);
            }
        }

        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int nIndex = m_SlotList.FindIndex((cUI_CitizenList_MinSlot r) => { return contentRoot.Equals(r.m_Base.transform); });
            if (0 > nIndex)
            {
                return;
            }

            // Clears a slot the base class has released, so it shows no stale citizen.
            m_SlotList[nIndex].SetEmpty();
        }

        /// <summary>
        /// Moves the highlight to the slot currently holding the clicked citizen, found by GUID,
        /// and flips that slot's toggle, so a click on a slot also selects or deselects it.
        /// </summary>
        private void RefreshSelectContent()
        {
            if ((null == m_DisplayData) || (0 == m_DisplayData.Count))
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            S_CitizenData pActableCitizenData = m_DisplayData[m_NowClickID];
            if (null == pActableCitizenData)
            {
                return;
            }

            int nIndex = m_SlotList.FindIndex((cUI_CitizenList_MinSlot r) => { return r.m_GUID.Equals(pActableCitizenData.guid); });
            if (0 > nIndex)
            {
                return;
            }

            if (nIndex >= m_SlotList.Count)
            {
                return;
            }

            // Resets every slot first so that only one highlight remains after the click.
            foreach (cUI_CitizenList_MinSlot c in m_SlotList)
            {
                c.m_SelectContent.SetActive(false);
                c.m_NameText.color = WelriNia.ConvertRGBToColor(185, 207, 223);
            }

            m_SlotList[nIndex].m_SelectContent.SetActive(true);
            m_SlotList[nIndex].m_NameText.color = WelriNia.ConvertRGBToColor(10, 32, 55);

            if (m_SlotList[nIndex].m_ToggleControlSelect.IsOn)
            {
                m_SlotList[nIndex].m_ToggleControlSelect.IsOn = false;
            }
            else
            {
                m_SlotList[nIndex].m_ToggleControlSelect.IsOn = true;
            }
        }

        /// <summary>
        /// Asks the intensify screen to recompute, for example its oblation totals, after the
        /// selection changes; this does nothing while the list is empty.
        /// </summary>
        public void RefreshSelectToggle()
        {
            if ((null == m_DisplayData) || (0 == m_DisplayData.Count))
            {
                return;
            }

            Singleton<GUICitizenIntensify>.instance.RefreshCitizenData();
        }

        /// <summary>
        /// Sets every pooled slot, including any that hold no citizen at the moment.
        /// </summary>
        public void SetAllSlotToggle(bool toogleState)
        {
            foreach (cUI_CitizenList_MinSlot c in m_SlotList)
            {
                c.m_ToggleControlSelect.IsOn = toogleState;
            }
        }

        private void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int nIndex = 0;
            int nCachedItemIndex = -1;

            // Finds which cached content item owns the clicked element; its position, added to
            // m_FirstCachedItem, gives the data index.
            foreach (Transform ContentItem in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(ContentItem))
                {
                    nCachedItemIndex = nIndex;
                    break;
                }
                nIndex++;
            }

            // For example, a first cached item of 4 and a click in the third cached item (offset
            // 2) gives data index 6.
            m_NowClickID = m_FirstCachedItem + nCachedItemIndex;
            if ((0 > m_NowClickID) || (m_NowClickID >= m_DisplayData.Count))
            {
                return;
            }

            S_CitizenData pActableCitizenData = m_DisplayData[m_NowClickID];
            if (null == pActableCitizenData)
            {
                return;
            }

            m_NowClickCitizenGUID = pActableCitizenData.guid;

            RefreshSelectContent();

            // Plays the info-button pop tween to draw attention to the button that opens the
            // clicked citizen.
            Singleton<GUICitizenList_Min>.instance.ScaleButton();
        }

        private void OnSelectToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
        {
            int nIndex = 0;
            int nCachedItemIndex = -1;

            foreach (Transform ContentItem in m_CachedContentItems)
            {
                if (toggledUIToggleButton.transform.IsChildOf(ContentItem))
                {
                    nCachedItemIndex = nIndex;
                    break;
                }
                nIndex++;
            }

            if (-1 == nCachedItemIndex)
            {
                return;
            }

            // The data index is resolved the same way as for clicks, but this path does not change
            // the highlighted row.
            int nItemId = m_FirstCachedItem + nCachedItemIndex;
            if ((0 > nItemId) || (nItemId >= m_DisplayData.Count))
            {
                return;
            }

            S_CitizenData pActableCitizenData = m_DisplayData[nItemId];
            if (null == pActableCitizenData)
            {
                return;
            }

            // Mirrors the toggle state into the host's selection list, so the oblation totals
            // follow the checkbox.
            if (toggledUIToggleButton.IsOn)
            {
                Singleton<GUICitizenList_Min>.instance.AddSelectCitizenData(pActableCitizenData.guid);
            }
            else
            {
                Singleton<GUICitizenList_Min>.instance.DelSelectCitizenData(pActableCitizenData.guid);
            }

            RefreshSelectToggle();
        }
    }
}
