/*
 * Floating text comparing two gear items. CallGearDiff loads the prefab under the UI root, and
 * ShowDiff writes each stat of newGear minus oldGear as NGUI colour-coded text. The label then
 * rises, fades and destroys itself. Finish callbacks chain the steps: the position tween calls
 * FadeOut, whose alpha tween calls Close.
 */
using UnityEngine;

public class GearDiff : MonoBehaviour {
	
	public GearDiff()
	{
		
	}

	public static GearDiff CallGearDiff(GameObject parent,Gear oldGear,Gear newGear)
	{

		GameObject obj = UILoader.load ("Prefab/GearDiff",NGUITools.GetRoot(parent));
		GearDiff goi = obj.GetComponent<GearDiff> ();
		goi.ShowDiff (oldGear, newGear);
		return goi;
	}

	public void ShowDiff(Gear oldGear, Gear newGear)
	{
		string diffText = string.Empty;

		//比较hp
		int diffHP = newGear.Hp - oldGear.Hp;
		int diffDef = newGear.Def - oldGear.Def;
		int diffAtk = newGear.Atk - oldGear.Atk;
		int diffSpeed = newGear.Speed - oldGear.Speed;
		int diffSta = newGear.Stamina - oldGear.Stamina;
		int diffSkill = newGear.Skill - oldGear.Skill;
		int diffMinDex = newGear.MinDex - oldGear.MinDex;
		int diffMaxDex = newGear.MaxDex - oldGear.MaxDex;

		// Each stat adds a line only when it changed. A gain is green with an explicit "+", a loss
		// is red with its own minus sign, and zero is skipped. So old Hp 100 and new 130 gives a
		// green "+30", and identical gear gives empty text.
		if (diffHP > 0) {
			// Bracketed hex sets an NGUI inline colour and "[-]" returns to the previous one.
			diffText += "[993333]气血 : [-] " + "[00FF00] +"+diffHP+"[-]\n";
		} else if (diffHP < 0){
			diffText += "[993333]气血 : [-] "+ "[FF0000] "+diffHP+"[-]\n";
		}
		
		if (diffDef > 0) {
			diffText += "[993333]防御 : [-] " + "[00FF00] +"+diffDef+"[-]\n";
		} else if (diffDef < 0){
			diffText += "[993333]防御 : [-] "+ "[FF0000] "+diffDef+"[-]\n";
		}
		
		if (diffAtk > 0) {
			diffText += "[993333]力道 : [-] " + "[00FF00] +"+diffAtk+"[-]\n";
		} else if (diffAtk < 0){
			diffText += "[993333]力道 : [-] "+ "[FF0000] "+diffAtk+"[-]\n";
		}
		
		if (diffSpeed > 0) {
			diffText += "[993333]身法 : [-] " + "[00FF00] +"+diffSpeed+"[-]\n";
		} else if (diffSpeed < 0){
			diffText += "[993333]身法 : [-] "+ "[FF0000] "+diffSpeed+"[-]\n";
		}
		
		if (diffSta > 0) {
			diffText += "[993333]筋骨 : [-] " + "[00FF00] +"+diffSta+"[-]\n";
		} else if (diffSta < 0){
			diffText += "[993333]筋骨 : [-] "+ "[FF0000] "+diffSta+"[-]\n";
		}
		
		if (diffSkill > 0) {
			diffText += "[993333]武学 : [-] " + "[00FF00] +"+diffSkill+"[-]\n";
		} else if (diffSkill < 0){
			diffText += "[993333]武学 : [-] "+ "[FF0000] "+diffSkill+"[-]\n";
		}
		
		if (diffMinDex > 0) {
			diffText += "[993333]最小伤害 : [-] " + "[00FF00] +"+diffMinDex+"[-]\n";
		} else if (diffMinDex < 0){
			diffText += "[993333]最小伤害 : [-] "+ "[FF0000] "+diffMinDex+"[-]\n";
		}
		
		if (diffMaxDex > 0) {
			diffText += "[993333]最大伤害 : [-] " + "[00FF00] +"+diffMaxDex+"[-]\n";
		} else if (diffMaxDex < 0){
			diffText += "[993333]最大伤害 : [-] "+ "[FF0000] "+diffMaxDex+"[-]\n";
		}
		// Empty text is still animated and destroyed the same way.
		transform.Find ("Label").GetComponent<UILabel> ().text = diffText;

		TweenPosition tweenPosition = transform.Find ("Label").GetComponent<TweenPosition> ();
		Vector3 p = tweenPosition.from;
		// The target is taken from the tween's own start, so the label always rises exactly 60
		// units whatever "to" the prefab holds.
		tweenPosition.to = new Vector3 (p.x, p.y + 60, p.z);
		tweenPosition.SetOnFinished (FadeOut);
		tweenPosition.PlayForward ();
	}

	void FadeOut()
	{
		TweenAlpha tweenAlpha = transform.Find ("Label").GetComponent<TweenAlpha> ();
		tweenAlpha.SetOnFinished (Close);
		tweenAlpha.PlayForward ();
	}

	public void Close()
	{
		Destroy (gameObject);
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
