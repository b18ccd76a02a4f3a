/*
 * Moves a highlight through sixty level rows using the keyboard arrows, an analog stick or a
 * d-pad, and passes a confirm or back press to the loader found by tag. SetupLevels gathers the
 * sixty inspector sprites into an array indexed by currentBar. Each move recolours the old and new
 * sprite and shifts the rows container by one row. Confirming starts the Selected coroutine of the
 * row's LevelScore; after confirm or back, selected freezes all input.
 */
using UnityEngine;
using System.Collections;

public class LevelSelector : MonoBehaviour {

	public Transform rows;
	public GameObject _select;
	public GameObject level;
	public GameObject barOn;
	public AudioClip selectSound;
	public AudioClip selectSound2;
	public Transform lBorder;
	public Transform rBorder;
	
	public tk2dSprite level1;
	public tk2dSprite level2;
	public tk2dSprite level3;
	public tk2dSprite level4;
	public tk2dSprite level5;
	public tk2dSprite level6;
	public tk2dSprite level7;
	public tk2dSprite level8;
	public tk2dSprite level9;
	public tk2dSprite level10;
	public tk2dSprite level11;
	public tk2dSprite level12;
	public tk2dSprite level13;
	public tk2dSprite level14;
	public tk2dSprite level15;
	public tk2dSprite level16;
	public tk2dSprite level17;
	public tk2dSprite level18;
	public tk2dSprite level19;
	public tk2dSprite level20;
	public tk2dSprite level21;
	public tk2dSprite level22;
	public tk2dSprite level23;
	public tk2dSprite level24;
	public tk2dSprite level25;
	public tk2dSprite level26;
	public tk2dSprite level27;
	public tk2dSprite level28;
	public tk2dSprite level29;
	public tk2dSprite level30;
	public tk2dSprite level31;
	public tk2dSprite level32;
	public tk2dSprite level33;
	public tk2dSprite level34;
	public tk2dSprite level35;
	public tk2dSprite level36;
	public tk2dSprite level37;
	public tk2dSprite level38;
	public tk2dSprite level39;
	public tk2dSprite level40;
	public tk2dSprite level41;
	public tk2dSprite level42;
	public tk2dSprite level43;
	public tk2dSprite level44;
	public tk2dSprite level45;
	public tk2dSprite level46;
	public tk2dSprite level47;
	public tk2dSprite level48;
	public tk2dSprite level49;
	public tk2dSprite level50;
	public tk2dSprite level51;
	public tk2dSprite level52;
	public tk2dSprite level53;
	public tk2dSprite level54;
	public tk2dSprite level55;
	public tk2dSprite level56;
	public tk2dSprite level57;
	public tk2dSprite level58;
	public tk2dSprite level59;
	public tk2dSprite level60;
	
	/// <summary>
	/// Index 0 to 59 matches level1 to level60 and is the value range of currentBar.
	/// </summary>
	private tk2dSprite[] levels;

	private AudioClip[] rSound;
	private Vector3 startPo;
	private bool analogDown;
	private bool dPadDown;
	private bool selected;
	private int currentBar;
	private float yieldTime = 0.1f;
	private Loader loadScript;
	

	void Start () {

		loadScript = GameObject.FindGameObjectWithTag("13a").GetComponent<Loader>();
	
		rSound = new AudioClip[2];
		rSound[0] = selectSound;
		rSound[1] = selectSound2;
		
		SetupLevels();
		// Row 0 starts highlighted; the warm tint marks the current row and white marks the
		// others.
		levels[currentBar].color = new Color32(255, 185, 0, 255);
		
	}
	
	void SetupLevels () {
	
		levels = new tk2dSprite[60];
		
		levels[0] = level1;
		levels[1] = level2;
		levels[2] = level3;
		levels[3] = level4;
		levels[4] = level5;
		levels[5] = level6;
		levels[6] = level7;
		levels[7] = level8;
		levels[8] = level9;
		levels[9] = level10;
		levels[10] = level11;
		levels[11] = level12;
		levels[12] = level13;
		levels[13] = level14;
		levels[14] = level15;
		levels[15] = level16;
		levels[16] = level17;
		levels[17] = level18;
		levels[18] = level19;
		levels[19] = level20;
		levels[20] = level21;
		levels[21] = level22;
		levels[22] = level23;
		levels[23] = level24;
		levels[24] = level25;
		levels[25] = level26;
		levels[26] = level27;
		levels[27] = level28;
		levels[28] = level29;
		levels[29] = level30;
		levels[30] = level31;
		levels[31] = level32;
		levels[32] = level33;
		levels[33] = level34;
		levels[34] = level35;
		levels[35] = level36;
		levels[36] = level37;
		levels[37] = level38;
		levels[38] = level39;
		levels[39] = level40;
		levels[40] = level41;
		levels[41] = level42;
		levels[42] = level43;
		levels[43] = level44;
		levels[44] = level45;
		levels[45] = level46;
		levels[46] = level47;
		levels[47] = level48;
		levels[48] = level49;
		levels[49] = level50;
		levels[50] = level51;
		levels[51] = level52;
		levels[52] = level53;
		levels[53] = level54;
		levels[54] = level55;
		levels[55] = level56;
		levels[56] = level57;
		levels[57] = level58;
		levels[58] = level59;
		levels[59] = level60;
		
	
	}
	
	void Update () {
	
		if (selected) {
			return;
		}
	
		float analogV = Input.GetAxisRaw("LAnalogY");
		float dPadV = Input.GetAxisRaw("DPadV");
		float offSetY = 0f;
		
		// Arrow keys override the stick: Down counts as +1 (the next row down) and Up as -1.
		if (Input.GetKey(KeyCode.DownArrow)) {
			analogV = 1f;
		}
		else if (Input.GetKey(KeyCode.UpArrow)) {
			analogV = -1f;
		}
		
		// The latch makes a held direction move only once until UpdateYield clears it 0.1 s later.
		// Holding therefore repeats a step about every 0.1 s, and releasing clears the latch at
		// once.
		if (!analogDown) {
			if (analogV != 0f) {
				analogDown = true;
				offSetY = analogV;			
				StartCoroutine(UpdateYield());
			}
		} else {
			if (analogV == 0f) {
				analogDown = false;
			}
		}
		
		// If the stick and the d-pad both fire in the same frame, the d-pad value replaces the
		// stick value, so only one step is taken.
		if (!dPadDown) {
			if (dPadV != 0f) {
				dPadDown = true;
				offSetY = dPadV;
				StartCoroutine(UpdateYield());
			}
		} else {
			if (dPadV == 0f) {
				dPadDown = false;
			}
		}

		if (offSetY != 0f) {	
			// A stick value between -1 and 1 counts as the whole step it rounds to. Stops at the
			// first and last of the sixty rows.
			offSetY = Mathf.RoundToInt(offSetY);
			// && binds tighter than ||, so this is (first row and up) or (last row and down). The
			// return also skips the button checks for that frame.
			if (currentBar == 0 && offSetY == -1f || currentBar == 59 && offSetY == 1f) {
				return;
			}
			
			levels[currentBar].color = new Color32(255, 255, 255, 255);	
			currentBar += Mathf.RoundToInt(offSetY);						
			levels[currentBar].color = new Color32(255, 185, 0, 255);	
			// The 0.45 shift equals the row spacing set by LevelScore.PlaceBar. The container
			// moves up as the highlight moves down, keeping the current row at the same screen
			// height.
			rows.position = new Vector3(rows.position.x, rows.position.y + offSetY * 0.45f, rows.position.z);
		}
		
		if (Input.GetButtonDown("A") || Input.GetKeyDown(KeyCode.Space)) {
			if (!loadScript.loading) {
				// The LevelScore sits on the sprite's parent. Locked rows ignore confirm, and
				// nothing is accepted while the loader reports loading.
				LevelScore sScript = levels[currentBar].transform.parent.GetComponent<LevelScore>();
				if (sScript.isUnlocked()) {
					StartCoroutine(sScript.Selected());
					selected = true;
				}
			}
		}
		else if (Input.GetButtonDown("B") || Input.GetKeyDown(KeyCode.Escape)) {
			if (!loadScript.loading) {
				selected = true;
				loadScript.loadTarget = 1;
				loadScript.closing = true;
				StartCoroutine(loadScript.Order());
			}
		}
	}
	
	/// <summary>
	/// Clears both latches whichever input started it, so a move on one input also re-arms the
	/// other after 0.1 s.
	/// </summary>
	IEnumerator UpdateYield () {
		yield return new WaitForSeconds(yieldTime);
		if (dPadDown) {
			dPadDown = false;
		}
		if (analogDown) {
			analogDown = false;
		}
	}
	
	public void Audio () {
		// Random.Range with ints excludes the upper bound, so the index is 0 or 1, choosing
		// between the two select clips.
		audio.clip = rSound[Random.Range(0, rSound.Length)];
		audio.Play();
	}
}
