/*
 * Holds one broadcast message's fields as plain public data, with no behaviour of its own.
 */
using UnityEngine;


public class BroadcastMsg
{
	public string nick;
	
	public int type;
	
	public string value1;
	
	public int value2;
	
	public float delay;
}
