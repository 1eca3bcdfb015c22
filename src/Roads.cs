/*
 * One road definition read by the road list: its rule, threshold and rewards.
 */
using UnityEngine;

public class Roads{
	public int main;
	public string comment;
	public string name;
	public int n;
	public int rule;
	public int icon;
	public int type;
	public int sub;
	public LitJson.JsonData item;
}
