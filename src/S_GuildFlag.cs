/*
 * Guild option switches: two named flags among 33 bool fields, and an Init that clears them all.
 * Init reads the public fields by reflection and sets each to false, so it also covers any bool
 * field added later.
 */
using System.Reflection;

public class S_GuildFlag
{
    public bool JoinOpen;     //自由加入？  0-false, 1-true
    public bool option_2;
    public bool Permanent;     //福倉手續費? 0-10%, 1-50%	
    public bool option_3;
    public bool option_4;
    public bool option_5;
    public bool option_6;
    public bool option_7;
    public bool option_8;
    public bool option_9;
    public bool option_10;
    public bool option_11;
    public bool option_12;
    public bool option_13;
    public bool option_14;
    public bool option_15;
    public bool option_16;
    public bool option_17;
    public bool option_18;
    public bool option_19;
    public bool option_20;
    public bool option_21;
    public bool option_22;
    public bool option_23;
    public bool option_24;
    public bool option_25;
    public bool option_26;
    public bool option_27;
    public bool option_28;
    public bool option_29;
    public bool option_30;
    public bool option_31;
    public bool option_32;

    /// <summary>
    /// A public field of any type other than bool would make SetValue(this, false) throw an
    /// ArgumentException.
    /// </summary>
    public void Init()
    {
        FieldInfo[] fields = this.GetType().GetFields();
        foreach (var item in fields)
        {
            item.SetValue(this, false);
        }
    }
}
