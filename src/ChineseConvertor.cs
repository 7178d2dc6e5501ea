using System.Collections.Generic;
using System.Text;

/// <summary>
/// Traditional to Simplified Chinese, character by character, for the characters in the table
/// below; any other character is kept as it is.
/// </summary>
public static class ChineseConvertor
{
	const string TC = "們個來時會說這還對為與從於後裡讓們開關門問題體東車長發現過頭點樣們書學習號碼錢幣寶鑽將軍戰鬥擊敗勝負獎勵禮物領取務級經驗輸贏資料庫設備連線網絡斷聯絡訊息號帳戶密碼確認離選擇語言聲音樂顯示畫標題區國際圖鑑築堡礦兵營廟塔陣龍鳳飛興盡啟動態載雜員護團隊會議買賣價貨幣傳送進處理術劍張陽陰殺氣狀況費錄無數據變換轉讀寫請謝歡迎爭奪寶箱獲得時間與單體雙傷傳說罰錯誤維護權限綁專業產廣場鐘錶";
	const string SC = "们个来时会说这还对为与从于后里让们开关门问题体东车长发现过头点样们书学习号码钱币宝钻将军战斗击败胜负奖励礼物领取务级经验输赢资料库设备连线网络断联络讯息号帐户密码确认离选择语言声音乐显示画标题区国际图鉴筑堡矿兵营庙塔阵龙凤飞兴尽启动态载杂员护团队会议买卖价货币传送进处理术剑张阳阴杀气状况费录无数据变换转读写请谢欢迎争夺宝箱获得时间与单体双伤传说罚错误维护权限绑专业产广场钟表";

	static Dictionary<char, char> s_Map;

	public static string TCtoSC(string Text)
	{
		if (string.IsNullOrEmpty(Text))
		{
			return Text;
		}
		if (s_Map == null)
		{
			Dictionary<char, char> map = new Dictionary<char, char>();
			for (int i = 0; i < TC.Length && i < SC.Length; i++)
			{
				map[TC[i]] = SC[i];
			}
			s_Map = map;
		}
		StringBuilder Result = new StringBuilder(Text.Length);
		foreach (char c in Text)
		{
			char s;
			Result.Append(s_Map.TryGetValue(c, out s) ? s : c);
		}
		return Result.ToString();
	}
}
