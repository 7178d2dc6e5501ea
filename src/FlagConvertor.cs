/*
 * Packs the public bool fields of a flag value into an int, one bit per field in GetFields order,
 * and unpacks them back; fields true, false, true give 5.
 */
using System.Reflection;

public static class FlagConvertor
{
	public static int BitToInt<T>(T sFlag)
	{
		int bit = 1;
		int result = 0;
		FieldInfo[] fields = sFlag.GetType().GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
			if ((bool)fieldInfo.GetValue(sFlag))
			{
				result |= bit;
			}
			bit <<= 1;
		}
		return result;
	}

	public static void IntToBit<T>(int iValue, ref T sFlag)
	{
		int bit = 1;
		// Boxing lets SetValue change a struct's fields; the box is then unboxed back into sFlag.
		object boxedFlag = sFlag;
		FieldInfo[] fields = sFlag.GetType().GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
			if ((iValue & bit) == 1)
			{
				fieldInfo.SetValue(boxedFlag, true);
			}
			else
			{
				fieldInfo.SetValue(boxedFlag, false);
			}
			iValue >>= 1;
		}
		sFlag = (T)boxedFlag;
	}
}
