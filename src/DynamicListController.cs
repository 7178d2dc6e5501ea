/*
 * Keeps a fixed pool of slot objects, cloned from a reference slot, so a tk2d scrollable area can
 * show a long list while only the rows in view are active. CreateListGraphics must run first. It
 * measures the stride from the reference slot's BoxCollider, sizes the pool and puts every clone
 * in the unused list. UpdateListGraphics, also reached through OnScroll, then sets the content
 * length from GetDisplayDataCount and works out the first visible data index from the scroll
 * value. It moves slots between the cached list, kept in data order from m_FirstCachedItem, and
 * the unused list. Subclasses supply the row count and per-row filling through the virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class DynamicListController {
    /// <summary>
    /// Gap added to the slot's width (X-axis scrolling) or height (otherwise) to make the stride;
    /// only the field for the active axis is read.
    /// </summary>
    public float m_SpacingX = 14;
    public float m_SpacingY = 14;
    /// <summary>
    /// Extra length added after the last row when UpdateListGraphics computes the content length.
    /// </summary>
    public float m_SpacingBuffer = 14;
    /// <summary>
    /// Distance between the origins of neighbouring slots along the scroll axis; it stays 0 until
    /// CreateListGraphics sets it, and UpdateListGraphics divides by it.
    /// </summary>
    protected float m_ItemStride = 0;

    /// <summary>
    /// Number of data rows to lay out; the base returns 0, which makes the content length equal to
    /// m_SpacingBuffer alone.
    /// </summary>
    public virtual int GetDisplayDataCount() {
        return 0;
    }

    public float GetItemStride() {
        return m_ItemStride;
    }

    //Contant item order be same as the data order.
    protected List<Transform> m_CachedContentItems = new List<Transform>();
    /// <summary>
    /// Idle slots; rows take slots from index 0, and released slots are appended at the end.
    /// </summary>
    protected List<Transform> m_UnusedContentItems = new List<Transform>();
    /// <summary>
    /// Data index shown by m_CachedContentItems[0], or -1 when nothing is cached; cached slot k
    /// shows data index m_FirstCachedItem + k.
    /// </summary>
    protected int m_FirstCachedItem = -1;
    public bool m_Created = false;

    public tk2dUIScrollableArea m_ScrollableArea;
    public GameObject m_SlotRefObj;
    /// <summary>
    /// Pool size: enough slots to cover the visible length, plus one for a row that is partly off
    /// screen.
    /// </summary>
    protected int m_MaxVisibleItems = 0;

    /// <summary>
    /// Moves every cached slot into the unused pool, hides all of them and sorts the pool by object
    /// name, so the next update rebuilds rows starting from the pool's front. The sort uses string
    /// comparison, so with ten or more clones a name ending in 10 comes before one ending in 2.
    /// </summary>
    public void ResetSlotByNameOrder() {
        for( int i = 0 ; i < m_CachedContentItems.Count ; i++ ) {
            m_UnusedContentItems.Add( m_CachedContentItems[i] );
        }
        m_CachedContentItems.Clear();

        for( int i = 0 ; i < m_UnusedContentItems.Count ; i++ ) {
            m_UnusedContentItems[i].gameObject.SetActive( false );
        }
        //sort by transform name
        m_UnusedContentItems.Sort(
            delegate( Transform x , Transform y ) {
                return x.name.CompareTo( y.name );
            }
        );

        // An empty cache sends UpdateListGraphics into its rebuild branch.
        m_FirstCachedItem = -1;
    }

    /// <summary>
    /// Every show or hide of a slot goes through here, so subclasses can react to visibility
    /// changes.
    /// </summary>
    protected virtual void DoSetActive( Transform t , bool state ) {
        t.gameObject.SetActive( state );
    }

    /// <summary>
    /// Hides the reference slot and takes the stride from its collider size plus spacing along the
    /// scroll axis. It then clones the pool under the content container, stepping right from the
    /// reference position for X scrolling and down otherwise.
    /// </summary>
    public virtual void CreateListGraphics() {
        DoSetActive( m_SlotRefObj.transform , false );
        Vector3 objSize = m_SlotRefObj.GetComponent<BoxCollider>().size;
        Vector3 initAnchor = m_SlotRefObj.transform.localPosition;
        Vector3 initPos = new Vector3();
        if( m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ) {
            m_ItemStride = objSize.x + m_SpacingX;
            initPos.x = initAnchor.x;
        }else { 
            m_ItemStride = objSize.y + m_SpacingY;
            initPos.y = initAnchor.y;
        }
        initPos.z = initAnchor.z;

        // Example: a visible length of 300 and a stride of 64 give ceil(4.69) + 1 = 6 slots.
        m_MaxVisibleItems = Mathf.CeilToInt( m_ScrollableArea.VisibleAreaLength / m_ItemStride ) + 1;

        for( int i = 0 ; i < m_MaxVisibleItems ; i++ ) {
            GameObject contentObj = GameObject.Instantiate( m_SlotRefObj );
            // Clones are named as the reference name plus the loop index; ResetSlotByNameOrder
            // sorts on these names.
            contentObj.transform.name = m_SlotRefObj.name + i;
            //parent need set before localScale
            contentObj.transform.parent = m_ScrollableArea.contentContainer.transform;
            contentObj.transform.localPosition = initPos;
            contentObj.transform.localScale = new Vector3( 1 , 1 , 1 );
            DoSetActive( contentObj.transform , false );

            m_UnusedContentItems.Add( contentObj.transform );

            if ( m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ) initPos.x += m_ItemStride;
            else initPos.y -= m_ItemStride;
        }

        m_Created = true;
    }

    /// <summary>
    /// First resizes the content to the data count. It then drops rows scrolled off the front, then
    /// rows past the visible end. Last, it either rebuilds from the first visible index or fills
    /// gaps at both ends. Doing the phases in this order keeps the cached rows contiguous and in
    /// data order.
    /// </summary>
    public virtual void UpdateListGraphics() {
        // Scroll offset in content units. Example: Value 0.5, content 1000 and visible 300 give
        // 350; with a stride of 70, row 5 is the first visible.
        float endOffset = m_ScrollableArea.Value * ( m_ScrollableArea.ContentLength - m_ScrollableArea.VisibleAreaLength );
        int firstVisibleItem = Mathf.FloorToInt( endOffset / m_ItemStride );
        if( firstVisibleItem < 0 )
            firstVisibleItem = 0;

        // Example: 20 rows, stride 70 and buffer 14 give 1414.
        float newContentLength = GetDisplayDataCount() * m_ItemStride + m_SpacingBuffer;
        //Check if table's item count changed
        if( !Mathf.Approximately( newContentLength , m_ScrollableArea.ContentLength ) ) {
            // When all rows fit, the scroll resets and every row is released, so the code below
            // rebuilds from index 0.
            if( newContentLength < m_ScrollableArea.VisibleAreaLength ) {
                m_ScrollableArea.Value = 0;
                //reset all visible items

                for( int i = 0 ; i < m_CachedContentItems.Count ; i++ ) {
                    DoSetActive( m_CachedContentItems[i] , false );
                    ClearListObject( m_CachedContentItems[i] );
                    m_UnusedContentItems.Add( m_CachedContentItems[i] );
                }
                m_CachedContentItems.Clear();
                m_FirstCachedItem = -1;

                firstVisibleItem = 0;
            }
            //設定Slider長度
            m_ScrollableArea.ContentLength = newContentLength;
            
            if( m_ScrollableArea.ContentLength > 0 ) {
                // Recomputes Value against the new scrollable range so the same offset stays in
                // view; equal lengths would make that range zero, so Value becomes 0 instead.
                if( Mathf.Approximately( m_ScrollableArea.ContentLength , m_ScrollableArea.VisibleAreaLength ) ) {
                    m_ScrollableArea.Value = 0;
                } else {
                    //依條目長度總和，及結束位置(數值)，計算所在Slider比例
                    m_ScrollableArea.Value = endOffset / (m_ScrollableArea.ContentLength - m_ScrollableArea.VisibleAreaLength);
                }
            }
        }

        // Exclusive end of the visible data range, capped at the data count.
        int lastVisibleItem = Mathf.Min( firstVisibleItem + m_MaxVisibleItems , GetDisplayDataCount() );

        //Recycle leading items
        while( m_FirstCachedItem >= 0 && m_FirstCachedItem < firstVisibleItem ) {
            m_FirstCachedItem++;

            DoSetActive( m_CachedContentItems[0] , false );
            ClearListObject( m_CachedContentItems[0] );
            m_UnusedContentItems.Add( m_CachedContentItems[0] );
            m_CachedContentItems.RemoveAt( 0 );

            if( m_CachedContentItems.Count == 0 ) {
                m_FirstCachedItem = -1;
            }
        }

        //    Remove trailing visible items, so that the order can be maintained smoothly
        while( m_FirstCachedItem >= 0 && m_FirstCachedItem + m_CachedContentItems.Count > lastVisibleItem ) {
            try {
                DoSetActive( m_CachedContentItems[m_CachedContentItems.Count - 1] , false );
            } catch( ArgumentOutOfRangeException e ) {
                Debug.LogError( string.Format( "m_FirstCachedItem:{0}" , m_FirstCachedItem ) );
                Debug.LogError( string.Format( "m_CachedContentItems.Count:{0}" , m_CachedContentItems.Count ) );
                Debug.LogError( string.Format( "m_CachedContentItems.Capacity:{0}" , m_CachedContentItems.Capacity ) );
                Debug.LogError( string.Format( "lastVisibleItem:{0}" , lastVisibleItem ) );
                Debug.LogError( m_CachedContentItems );
                throw e;
            }
            
            ClearListObject( m_CachedContentItems[m_CachedContentItems.Count - 1] );
            m_UnusedContentItems.Add( m_CachedContentItems[m_CachedContentItems.Count - 1] );
            m_CachedContentItems.RemoveAt( m_CachedContentItems.Count - 1 );

            if( m_CachedContentItems.Count == 0 ) {
                m_FirstCachedItem = -1;
            }
        }

        //    Create items if necessary, this may happen when items are inserted
        if( m_FirstCachedItem < 0 ) {
            m_FirstCachedItem = firstVisibleItem;
            for( int i = m_FirstCachedItem ,
                    j = Mathf.Min( m_FirstCachedItem + m_MaxVisibleItems , GetDisplayDataCount() ) ; i < j ; i++ ) {
                Transform t = m_UnusedContentItems[0];
                m_CachedContentItems.Add( t );
                m_UnusedContentItems.RemoveAt( 0 );

                CustomizeListObject( t , i );
                DoSetActive( t , true );
            }
            if( m_CachedContentItems.Count == 0 ) {
                m_FirstCachedItem = -1;
            }
            return;
        }
        //Populate leading missing items
        for( int i = m_FirstCachedItem ; i > firstVisibleItem ; i-- ) {
            m_FirstCachedItem--;

            //this is pretty slow, but we need to maintain the order as user moves back and forth
            Transform t = m_UnusedContentItems[0];
            m_UnusedContentItems.RemoveAt( 0 );
            m_CachedContentItems.Insert( 0 , t );
            CustomizeListObject( t , m_FirstCachedItem );
            DoSetActive( t , true );
        }

        //    Populate trailing missing items
        while( m_FirstCachedItem + m_CachedContentItems.Count < lastVisibleItem ) {
            Transform t = m_UnusedContentItems[0];
            m_UnusedContentItems.RemoveAt( 0 );
            CustomizeListObject( t , m_FirstCachedItem + m_CachedContentItems.Count );
            m_CachedContentItems.Add( t );
            DoSetActive( t , true );
        }
    }

    /// <summary>
    /// Reapplies CustomizeListObject to every cached row with its data index, without changing
    /// which rows are cached.
    /// </summary>
    public virtual void RefreshAllListObject() {
        int i = 0;
        foreach( Transform t in m_CachedContentItems ) {
            int itemId = m_FirstCachedItem + i;
            CustomizeListObject( t , itemId );
            i++;
        }
    }
    
    /// <summary>
    /// Base placement: the reference position plus itemId strides, to the right for X scrolling and
    /// downward otherwise, keeping the slot's own z. Example: anchor y 0, stride 70 and item 3 give
    /// y = -210.
    /// </summary>
    protected virtual void CustomizeListObject( Transform contentRoot , int itemId ) {
        Vector3 posOffset = new Vector3();
        posOffset = m_SlotRefObj.transform.localPosition;//init anchor
        if( m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ) {
            posOffset.x += itemId * m_ItemStride;
        } else {
            posOffset.y -= itemId * m_ItemStride;
        }

        posOffset.z = contentRoot.localPosition.z;

        contentRoot.localPosition = posOffset;
    }

    /// <summary>
    /// Runs before a slot goes back to the unused pool; the base does nothing.
    /// </summary>
    protected virtual void ClearListObject( Transform contentRoot ) {

    }

    public virtual void OnScroll( tk2dUIScrollableArea scrollableArea ) {
        UpdateListGraphics();
    }

    /// <summary>
    /// Sets the scroll value to centre item `index` in the view. Example: index 10, stride 70,
    /// visible 300 and content 1414 give (700 - 150) / 1114 ≈ 0.49. When the content is no longer
    /// than the view, Value is 0.
    /// </summary>
    public void ScrollToIndex( int index ) {
        float endOffset = index * m_ItemStride;
        //因內容長度小於畫面所能呈現之長度，所以需把Slider歸零
        if( Mathf.Approximately( m_ScrollableArea.ContentLength , m_ScrollableArea.VisibleAreaLength ) ||
            (int)m_ScrollableArea.ContentLength < (int)m_ScrollableArea.VisibleAreaLength ) {
            m_ScrollableArea.Value = 0;
        } else {
            // (visible / stride / 2) * stride works out to visible / 2, so this subtracts half the
            // view length.
            endOffset -= ( m_ScrollableArea.VisibleAreaLength / m_ItemStride / 2f ) * m_ItemStride;
            //slider比例公式:資料所在位置(數值)/(內容總長度-顯示區長度)
            m_ScrollableArea.Value = endOffset / ( m_ScrollableArea.ContentLength - m_ScrollableArea.VisibleAreaLength );
        }
    }
}
