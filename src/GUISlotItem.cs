/*
 * Displays one reward slot of a slot-bonus board. init reads the slot's box template, its gift box
 * and the first gift, then sets the icon, star, fragment mark, count text, frame sprite and icon
 * scale. setState dims a slot whose state is above zero and marks it checked. Every item shares
 * the static shineIndex, and each item's Update turns its shine on only while that index equals
 * its own.
 */
using UnityEngine;
using TMPro;

public class GUISlotItem : MonoBehaviour {

    public GameObject   shine;
    public tk2dSprite   icon;
    public tk2dSprite   star;
    public tk2dSprite   fragment;
    public GameObject   check;
    public TextMeshPro  nums;

    private tk2dSlicedSprite backGround;

    private bool inited = false;

    private S_SlotBonusBox_Tmp slotBonusTmp;

    private int state;
    /// <summary>
    /// Parsed from the GameObject's name, so slots must be named by their position. It selects the
    /// entry in the data's slotBoxTmpID and state arrays.
    /// </summary>
    private int index;
    private string itemName;
    private int previousShine = 0;
    /// <summary>
    /// Shared by every item; setting it moves the highlight to the slot with that index.
    /// </summary>
    public static int shineIndex = 0;
    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        if(inited)
        {
           // Reacts only to changes. Because previousShine starts at 0, a shineIndex that stays 0
           // never sets any shine.
           if(previousShine != shineIndex)
            {
                previousShine = shineIndex;
                shine.SetActive(index == shineIndex);
            }
        }
    }

    // init GUISlotItem with S_SlotBonusData
    public GUISlotItem init(S_SlotBonusData data)
    {
        if(data == null)
        {
            Debug.LogError("slot bonus data is null");
            return null;
        }

        // int.Parse throws if the name is not a number.
        index = int.Parse(this.gameObject.name);

        if (backGround == null)
        {
            backGround = this.gameObject.GetComponent<tk2dSlicedSprite>();
        }

        slotBonusTmp = GameDataDB.SlotBonusBoxDB.GetData(data.slotBoxTmpID[index]);
        if(slotBonusTmp == null)
        {
            Debug.LogError("slot bonus tmp is null at " + index);
            return null;
        }

        S_GiftBox_Tmp gift = GameDataDB.GiftBoxDB.GetData(slotBonusTmp.GiftBoxID);

        if(gift == null)
        {
            Debug.LogError("gift tmp is null at " + slotBonusTmp.GiftBoxID);
            return null;
        }

        state = data.state[index];
        // Only the first gift in the box drives the display.
        S_GiftData theGiftItem = gift.Gifts[0];
        itemName = WelriNia.GetRewardName(theGiftItem.Type, theGiftItem.ID);

        int starNums = SpriteHelper.SetGiftIconSprite(icon, star, theGiftItem.Type, theGiftItem.ID, gift.CitizenGUID);
        // IDs from 14000 up to 14999 count as fragments; they get the plain new frame and no star.
        bool isFragment = theGiftItem.ID >= 14000 && theGiftItem.ID < 15000;
        fragment.gameObject.SetActive(isFragment);

        string backGroundString = "Frame1_";
        // Example: 3 stars and not a fragment gives Frame1_Star3, while 0 stars gives Frame1_new.
        if(starNums > 0 && !isFragment)
        {
            backGroundString += "Star" + starNums;
        }
        else
        {
            backGroundString += "new";
        }

        setState(state, backGroundString);
        nums.text = string.Format("x{0}", theGiftItem.Count);
        nums.gameObject.SetActive(theGiftItem.Count > 1);


        //Scale
        Vector3 newScale = icon.transform.localScale;
        // GachaTicket uses 1.2, Item and unlisted types use 1.1, and Citizen keeps its scale.
        // GachaTicket, Item and Citizen drop to 0.95 when the gift names a citizen GUID.
        switch (theGiftItem.Type)
        {
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                newScale.x = 1.2f;
                newScale.y = 1.2f;
                if(gift.CitizenGUID > 0)
                {
                    newScale.x = 0.95f;
                    newScale.y = 0.95f;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:
                newScale.x = 1.1f;
                newScale.y = 1.1f;
                if(gift.CitizenGUID > 0)
                {
                    newScale.x = 0.95f;
                    newScale.y = 0.95f;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                if(gift.CitizenGUID > 0)
                {
                    newScale.x = 0.95f;
                    newScale.y = 0.95f;
                }
                break;
            default:
                newScale.x = 1.1f;
                newScale.y = 1.1f;
                break;
        }
        icon.transform.localScale = newScale;

        inited = true;

        if(fragment.gameObject.activeSelf)
            star.gameObject.SetActive(false);



        return this;
    }

    /// <summary>
    /// Relies on init having cached backGround. A positive value dims icon, star and fragment to
    /// alpha 0.117 and swaps the frame to AttributeBG; otherwise they are opaque, and the frame
    /// changes only when a name is given.
    /// </summary>
    public void setState(int setVal, string starString = "")
    {
        Color state;
        if (setVal > 0)
        {
            state = new Color(1,1,1, 0.117f);

            check.SetActive(true);

            //new bg
            backGround.SetSprite(backGround.Collection, "AttributeBG");
        }
        else
        {
            state = new Color(1,1,1,1);
            
            //hide Check
            check.SetActive(false);

            //show star
            if (starString.Length > 0)
            {
                backGround.SetSprite(backGround.Collection, starString);
            }
        }

        icon.color = state;
        star.color = state;
        fragment.color = state;
    }

    /// <summary>
    /// Groups 3 and below count as big prizes. Before a successful init, it logs and returns false.
    /// </summary>
    public bool isBigPrize()
    {
        if (slotBonusTmp == null)
        {
            Debug.LogError("slot gift tmp is null at " + index);
            return false;
        }
        
        if(slotBonusTmp.Group <= 3)
        {
            return true;
        }
        return false;
    }

    public string getItemName()
    {
        return itemName;
    }
}
