// The parts that the game's prefabs hold and that their blank placeholders lack (a part's name, the parts of a list):
// the engine stand-in fills a placeholder component's empty fields with blank objects, then hands the component here,
// before its Awake. Only what the windows' own code counts on is put in.
using UnityEngine;

public static class Prefabs
{
	public static void Fill(Component c)
	{
	}
}
