using System.Reflection;

public static class FlagConvertor
{
	public static int BitToInt<T>(T sFlag)
	{
		int num = 1;
		int num2 = 0;
		FieldInfo[] fields = sFlag.GetType().GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
			if ((bool)fieldInfo.GetValue(sFlag))
			{
				num2 |= num;
			}
			num <<= 1;
		}
		return num2;
	}

	public static void IntToBit<T>(int iValue, ref T sFlag)
	{
		int num = 1;
		object obj = sFlag;
		FieldInfo[] fields = sFlag.GetType().GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
			if ((iValue & num) == 1)
			{
				fieldInfo.SetValue(obj, true);
			}
			else
			{
				fieldInfo.SetValue(obj, false);
			}
			iValue >>= 1;
		}
		sFlag = (T)obj;
	}
}
