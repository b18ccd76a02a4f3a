/*
 * Shows one end-screen rank badge. Start hides the badge by zeroing its scale and makes the text
 * and rank number transparent. Do(tier) first picks a class, 1 to 3, from totStars within that
 * tier's star band, and writes "tier/5" as the rank label. It then reveals the parts in a fixed
 * order, with short waits between them: "you have", the burst plus the growing badge, the chosen
 * class sprite, the text, the rank number together with rank, and finally wingStatus. Each fade
 * adds 0.02 alpha per frame, about 50 frames from zero.
 */
using UnityEngine;
using System.Collections;

public class EndScreenBadge : MonoBehaviour 
{
	public tk2dSprite text;
	public tk2dSprite badge;
	public tk2dSprite youHave;
	public tk2dSprite wingStatus;
	public tk2dSprite rank;
	public tk2dSprite first;
	public tk2dSprite second;
	public tk2dSprite third;
	public ParticleSystem burst;
	public ParticleSystem loopPart;
	public GameObject rankNumber;
	/// <summary>
	/// Set by the caller before Do runs.
	/// </summary>
	public int totStars;
	
	void Start () 
	{
		badge.transform.localScale = new Vector3(0, 0, 1);
		text.color = new Color(1, 1, 1, 0);
		rankNumber.renderer.material.color = new Color(1, 1, 1, 0);
	}
	
	public IEnumerator Do(int tier) 
	{
		// Defaults to 3; each class range starts where the one below it ends.
		int classR = 3;
		// Worked case: tier 2 with totStars = 70 falls in 65 to 79, giving class 2. A star count
		// outside the tier's bands, or a tier outside 1 to 5, leaves class 3.
		switch(tier) {
			case 1:
				if (totStars >= 0 && totStars < 30) {
					classR = 3;
				}
				else if (totStars >= 30 && totStars < 40) {
					classR = 2;
				}
				else if (totStars >= 40 && totStars < 50) {
					classR = 1;
				}
			break;
			case 2:
				if (totStars >= 50 && totStars < 65) {
					classR = 3;
				}
				else if (totStars >= 65 && totStars < 80) {
					classR = 2;
				}
				else if (totStars >= 80 && totStars < 90) {
					classR = 1;
				}
			break;
			case 3:
				if (totStars >= 90 && totStars < 95) {
					classR = 3;
				}
				else if (totStars >= 95 && totStars < 105) {
					classR = 2;
				}
				else if (totStars >= 105 && totStars < 120) {
					classR = 1;
				}
			break;
			case 4:
				if (totStars >= 120 && totStars < 130) {
					classR = 3;
				}
				else if (totStars >= 130 && totStars < 140) {
					classR = 2;
				}
				else if (totStars >= 140 && totStars < 150) {
					classR = 1;
				}
			break;
			case 5:
				if (totStars >= 150 && totStars < 165) {
					classR = 3;
				}
				else if (totStars >= 165 && totStars <= 179) {
					classR = 2;
				}
				else if (totStars >= 180) {
					classR = 1;
				}
			break;
		}
		
		// For tier 3 this reads "3/5".
		rankNumber.GetComponent<TextMesh>().text = tier + "/5";
		
		yield return new WaitForSeconds(1);
		while (youHave.color.a < 1) {
			youHave.color = new Color(1, 1, 1, youHave.color.a + 0.02f);
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
		burst.enableEmission = true;
		burst.Play();
		
		Transform bT = badge.transform;
		// The badge starts at scale 0 from Start and grows 0.05 per frame, so it reaches 1 after
		// about 20 frames. Only x and y grow.
		while (bT.localScale.x < 1f) {
			bT.localScale = new Vector3(bT.localScale.x + 0.05f, bT.localScale.y + 0.05f, bT.localScale.z);
			yield return null;
		}
		loopPart.enableEmission = true;
		
		yield return new WaitForSeconds(0.5f);
		// Only the sprite for the chosen class fades in; the other two keep their current alpha.
		switch(classR) {
			case 1:
				while (first.color.a < 1) {
					first.color = new Color(1, 1, 1, first.color.a + 0.02f);
					yield return null;
				}
			break;
			case 2:
				while (second.color.a < 1) {
					second.color = new Color(1, 1, 1, second.color.a + 0.02f);
					yield return null;
				}
			break;
			case 3:
				while (third.color.a < 1) {
					third.color = new Color(1, 1, 1, third.color.a + 0.02f);
					yield return null;
				}
			break;
		}
		
		yield return new WaitForSeconds(0.25f);
		while (text.color.a < 1) {
			text.color = new Color(1, 1, 1, text.color.a + 0.02f);
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		Material rNM = rankNumber.renderer.material;
		// The rank number and rank sprite fade together, but the loop stops on the rank number's
		// alpha alone.
		while (rNM.color.a < 1f) {
			rNM.color = new Color(1, 1, 1, rNM.color.a + 0.02f);
			rank.color = new Color(1, 1, 1, rank.color.a + 0.02f);
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
		while (wingStatus.color.a < 1) {
			wingStatus.color = new Color(1, 1, 1, wingStatus.color.a + 0.02f);
			yield return null;
		}
	}
}
