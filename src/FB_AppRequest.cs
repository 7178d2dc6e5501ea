/*
 * Plain data holder pairing a request string with an array of strings in the field to.
 */
using UnityEngine;

public class FB_AppRequest
{
	public string request;
	public string[] to;
}
