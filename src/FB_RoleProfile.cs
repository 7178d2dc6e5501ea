/*
 * Holds an id and name pair; Reset sets both to empty strings.
 */
using UnityEngine;

public class FB_RoleProfile
{
    public string id;
    public string name;
	
	public void Reset(){
		id = "";
		name = "";
	}
}
