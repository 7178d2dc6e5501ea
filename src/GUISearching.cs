/*
 * Shows an animated "Searching" label by cycling four strings with trailing dots every 0.25
 * seconds through InvokeRepeating, and makes the component available through a static instance set
 * in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUISearching : MonoBehaviour
{
	protected static GUISearching _instance;
	
    private List<string> searchingTexts = new List<string>();	
	public	TMPro.TextMeshPro		searchingText;
	private	int				searchingTextIndex = 0;

	public static GUISearching instance
	{
		get
		{
			return _instance;
		}
	}
	
	protected virtual void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		searchingTexts.Add("Searching");
		searchingTexts.Add("Searching .");
		searchingTexts.Add("Searching ..");
		searchingTexts.Add("Searching ...");
		InvokeRepeating("UpdateForSearchingText", 0.0001f, 0.25f);		

	}
	
	void Update()
	{
	}

	void UpdateForSearchingText()
	{
		searchingText.text = searchingTexts[searchingTextIndex];
		
		searchingTextIndex++;
		// Wraps back to the first string after the last one, so the dots repeat.
		if(searchingTextIndex >= searchingTexts.Count)
		{
			searchingTextIndex = 0;
		}
		
	}
}
