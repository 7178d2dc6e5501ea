// Stand-in for the AppsFlyer SDK behind the game's GameAppsFlyerManager: nothing is sent; the events
// it is given are recorded in Events as "Name arg1 arg2 ...".
using System.Collections.Generic;

public class GameAppsFlyerManager
{
	public static GameAppsFlyerManager Instance { get; } = new GameAppsFlyerManager();
	public readonly List<string> Events = new List<string>();

	public void Init() => Events.Add("Init");
	public void TrackCreateRole() => Events.Add("TrackCreateRole");
	public void TrackIapUseRichEvent(string iapId, double price) => Events.Add("TrackIapUseRichEvent " + iapId + " " + price);
}
