/*
 * Flattens a JSON text into one string-to-string table and reads typed values back from it. The
 * constructor walks the LitJson tokens and records each property whose next token carries a
 * non-null value, ignoring nesting, so a key inside a nested object is stored under its bare name
 * and a later property with the same name overwrites an earlier one. The getters then look up that
 * table and convert on demand, returning 0, 0.0f, false or "" when a key is absent or its text
 * does not parse.
 */
using System.Collections.Generic;

using UnityEngine;
using LitJson;

//====================================================================================
/// <summary>
/// KeyValue Json資料(不考慮階層關係)
/// </summary>
//====================================================================================
public class JsonData2
{
    //---Fields
    private Dictionary<string, string> m_JsonKeyValue = new Dictionary<string, string>();

    //---Methods
    public JsonData2(string JsonString)
    {
        JsonReader jReader = new JsonReader(JsonString);
        while (jReader.Read())
        {
            // The token is compared by its name as text; for a property the extra Read below steps
            // onto the value token, so {"A":5} gives key A and value "5".
            if (jReader.Token.ToString() == "PropertyName")
            {
                string key = jReader.Value.ToString();
                jReader.Read();
                // Objects, arrays and null carry no text value; nested properties are read on later tokens.
                if (jReader.Value == null)
                    continue;
                string value = jReader.Value.ToString();
                m_JsonKeyValue[key] = value;
            }
        }
    }

    /// <summary>
    /// 判定是否有指定的欄位
    /// </summary>
    public bool hasKey(string FieldName)
    {
        return m_JsonKeyValue.ContainsKey(FieldName);
    }

    /// <summary>
    /// 欄位數量
    /// </summary>
    public int Count
    {
        get
        {
            return m_JsonKeyValue.Count;
        }
    }

    /// <summary>
    /// 取得整數欄位資料
    /// </summary>
    public int GetInt(string FieldName)
    {
        if (!hasKey(FieldName))
            return 0;
        int iValue;
        // A failed parse leaves iValue at 0, so "3.5" or "abc" both return 0.
        int.TryParse(m_JsonKeyValue[FieldName], out iValue);
        return iValue;
    }

    /// <summary>
    /// 取得浮點數欄位資料
    /// </summary>
    public float GetFloat(string FieldName)
    {
        if (!hasKey(FieldName))
            return 0.0f;
        float fValue;
        float.TryParse(m_JsonKeyValue[FieldName], out fValue);
        return fValue;
    }

    /// <summary>
    /// 取得布林值欄位資料
    /// </summary>
    public bool GetBool(string FieldName)
    {
        if (!hasKey(FieldName))
            return false;
        bool bValue;
        string val = m_JsonKeyValue[FieldName];
        //先用布林值解析
        if (bool.TryParse(val, out bValue))
            return bValue;
        //有可能用數值表示布林
        int iValue = 0;
        int.TryParse(val, out iValue);
        // A JSON true arrives as "True" and parses directly; otherwise "2" or "-1" give true,
        // while "0" and unparseable text give false.
        if (iValue == 0)
            return false;
        return true;
    }

    /// <summary>
    /// 取得字串欄位資料
    /// </summary>
    public string GetString(string FieldName)
    {
        if (!hasKey(FieldName))
            return "";
        return m_JsonKeyValue[FieldName];
    }
}
