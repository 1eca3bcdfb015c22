/// <summary>
/// A meridian row (Meridian table, RC4 JSON): row id*100+lv is acupoint id at level lv, row 1000*n
/// is the n-th circulation. The stats are the bonus that level gives; demandid names the acupoint
/// that must reach lv first.
/// </summary>
public class Meridians
{
	public int id;
	public string name;
	public string comment;
	public int lv;
	public int demandid;
	public int hp;
	public int atk;
	public int maxatk;
	public int def;
	public int skill;
	public int speed;
	public int stamina;
	public int strength;
}
