/*
 * Exposes the same four typed reads in two overload sets, one over a LitJson JsonData tree and one
 * over the flattened JsonData2 table; the compile-time type of the first argument picks the set.
 * The JsonData versions look only at direct keys of the given object and convert the value through
 * its text form. Both sets share the fallbacks of 0, 0.0f, false and "" for a missing key or
 * unparseable text, so callers get the same defaults from either source.
 */
using UnityEngine;

using LitJson;

//====================================================================================
/// <summary>
/// Json資料解析器
/// </summary>
//====================================================================================
public static class ParseTools
{
    /// <summary>
    /// 取得Json指定欄位的整數值
    /// </summary>
    public static int ParseInt(LitJson.JsonData values, string FieldName)
    {
        if (values.Keys.Contains(FieldName))
        {
            int iValue;
            // Parsing goes through ToString, so a stored 2.5 fails int parsing and yields 0.
            int.TryParse(values[FieldName].ToString(), out iValue);
            return iValue;
        }
        return 0;
    }
    /// <summary>
    /// 取得Json指定欄位的浮點數值
    /// </summary>
    public static float ParseFloat(LitJson.JsonData values, string FieldName)
    {
        if (values.Keys.Contains(FieldName))
        {
            float fValue;
            float.TryParse(values[FieldName].ToString(), out fValue);
            return fValue;
        }
        return 0.0f;
    }
    /// <summary>
    /// 取得Json指定欄位的布林值
    /// </summary>
    public static bool ParseBool(LitJson.JsonData values, string FieldName)
    {
        if (values.Keys.Contains(FieldName))
        {
            // A JSON boolean arrives as "True" or "False"; other numeric text counts as true
            // unless it is 0, so "1" gives true and "0" or "x" give false.
            string sValue = values[FieldName].ToString();
            bool bValue = false;
            //先嚐試用真偽值解析
            if (bool.TryParse(sValue, out bValue))
                return bValue;
            int iValue = 0;
            int.TryParse(sValue, out iValue);
            //解析失敗回傳false
            if (iValue == 0)
                return false;
            //解析成功回傳true
            return true;
        }
        return false;
    }
    /// <summary>
    /// 取得Json指定欄位的字串值
    /// </summary>
    public static string ParseString(LitJson.JsonData values, string FieldName)
    {
        if (values.Keys.Contains(FieldName))
        {
            return values[FieldName].ToString();
        }
        return "";
    }

    /// <summary>
    /// 取得Json指定欄位的整數值
    /// </summary>
    public static int ParseInt(JsonData2 values, string FieldName)
    {
        // Delegates to JsonData2.GetInt, whose table has already flattened nested keys into one
        // level.
        return values.GetInt(FieldName);
    }
    /// <summary>
    /// 取得Json指定欄位的浮點數值
    /// </summary>
    public static float ParseFloat(JsonData2 values, string FieldName)
    {
        return values.GetFloat(FieldName);
    }
    /// <summary>
    /// 取得Json指定欄位的布林值
    /// </summary>
    public static bool ParseBool(JsonData2 values, string FieldName)
    {
        return values.GetBool(FieldName);
    }
    /// <summary>
    /// 取得Json指定欄位的字串值
    /// </summary>
    public static string ParseString(JsonData2 values, string FieldName)
    {
        return values.GetString(FieldName);
    }

}
