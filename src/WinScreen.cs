/*
 * Runs the end-of-level results panel. On spawn it shows the rank from the star total saved before
 * this level. It then builds the scores and star count from the Control component and from tagged
 * scene objects, saves the best stars and total to PlayerPrefs, and fades the panel in. Fade works
 * as a timed sequencer: it sets flags such as fadePidgeon, doTotal and moveHighScore, and DoUpdate
 * polls them each frame to fade icons in and roll counters toward their targets. SnapFinish jumps
 * straight to the final state. OnDespawned resets every display value, and on its first run it
 * caches the materials and clip arrays that later calls rely on.
 */
using UnityEngine;
using System.Collections;

public class WinScreen : MonoBehaviour {
    /// <summary>
    /// Factor for the per-frame alpha Lerp toward opaque. At 60 fps each frame closes about 5/60,
    /// roughly 8%, of the remaining gap.
    /// </summary>
    private float duration = 5f;
    /// <summary>
    /// Most units a counter moves per second. At 60 fps that is about 133 per frame, so a total of
    /// 4000 rolls up in about 30 frames.
    /// </summary>
    private int scrollSpeed = 8000;
    public float kinTime;
    public tk2dSprite pidgeon;
    public tk2dSprite bomb;
    public tk2dSprite airtime;
    public int airtimeScore;
    public int planeAirtimeScore;
    public int bombsLeftScore;
    public int totalScore;
    public int bombScore;
    public int enemiesScore;
    public int starScoreB;
    public tk2dSprite star1;
    public tk2dSprite star2;
    public tk2dSprite star3;
    public tk2dSprite highScoreSprite;
    public tk2dSprite next;
    public tk2dSprite quit;
    public tk2dSprite retry;
    public tk2dSprite rankName;
    public tk2dSprite rankClass;
    public tk2dSprite rankBadge;

    public GameObject starsPS;
    public GameObject control;
    public GameObject scorePlus;
    public TextMesh airtimeT;
    public TextMesh bombsLeftT;
    public TextMesh totalT;
    public TextMesh pidgeonsKilled;
    private Airplane planeScript;
    private int towerScore;
    private int printedAirtime;
    private int printedBombsLeft;
    private int printedTotal;
    private int printedEnemies;
    public AudioClip score1,score2,score3,score4,button1,button2,scoreTick;
    public bool setRate;
    /// <summary>
    /// Opaque white target for the fades. Only its alpha is used, because every fade rebuilds the
    /// colour as white with that alpha.
    /// </summary>
    private Color colorEnd = new Color(1,1,1,1);
    private bool fadeAirtime;
    private bool fadeBomb;
    private bool fadeStar1;
    private bool fadeStar2;
    private bool fadeStar3;
    private bool fadePidgeon;
    private Control c;
    private int starNum;
    /// <summary>
    /// Becomes true once the rolled total reaches totalScore. It gates the star and high-score
    /// animations in DoUpdate and lets Fade move on to the stars.
    /// </summary>
    private bool hasStopped;
    public AudioSource aud1,aud2,aud3,aud4,clickAud;
    private AudioClip[] scores,button;
    private tk2dSprite panel;
    private Material totalR,airtimeR,bombsLR,pidKR;
    private int totPid;
    /// <summary>
    /// Star total read before Save adds this run's stars, so SetRank shows the rank held before the
    /// level.
    /// </summary>
    private int lastTotalStars;
    public ParticleSystem highScorePart;
    public ParticleSystem rankBadgePart;
    private bool newHighScore;
    /// <summary>
    /// Starts as the Control collateral value. Bridge, remaining-object and tower penalties are
    /// subtracted from it, and it must end at exactly 0 for a third star.
    /// </summary>
    private int collatoral;
    private bool doTotal;
    private bool moveHighScore;
    private bool startUpdate;
    private bool spawnedHighStars;
    private bool doUpdateRank;
    private bool snapUpdateRank;
    private bool startDone;
    /// <summary>
    /// Rank (1–5) and class (3 = third, 1 = first) from the pre-level star total, set by SetRank.
    /// Compared against theNewRank and theNewClass to decide whether the badge animates.
    /// </summary>
    private int oldClass=1;
    private int oldRank=1;
    /// <summary>
    /// Rank and class for the star total after Save, filled by CheckIfUpdateRank. They stay at
    /// their previous values when no stars were gained.
    /// </summary>
    private int theNewClass;
    private int theNewRank;
    private GameObject[] craters;
    private AudioClip rS,rButton;
    private AudioSource aud;

    /// <summary>
    /// Clears both particle systems so nothing from the previous showing lingers. Each yield puts
    /// the next step on a later frame, and Setup starts on the third frame.
    /// </summary>
    IEnumerator OnSpawned(){
        rankBadgePart.Stop();
        rankBadgePart.Clear();
        highScorePart.Stop();
        highScorePart.Clear();
        highScorePart.enableEmission=false;
        // This must be read before Setup calls Save, because Save adds this run's stars to the
        // same key.
        lastTotalStars = PlayerPrefs.GetInt("TotalStars");
        
        yield return null;
        // button is only filled in OnDespawned's first run, so OnDespawned must have run once
        // before this line. The click clip is fixed for this whole showing.
        rButton = button[Random.Range(0,button.Length)];
        SetRank();
        yield return null;
        StartCoroutine(Setup());
    }
    void OnDespawned(){
        // One-time caching of the panel sprite, the four text materials and the clip arrays,
        // guarded by startDone.
        if(!startDone){
            panel = GetComponent<tk2dSprite>();
            totalR = totalT.renderer.material;
            airtimeR = airtimeT.renderer.material;
            bombsLR = bombsLeftT.renderer.material;
            pidKR = pidgeonsKilled.renderer.material;
            scores = new AudioClip[4];
            scores[0] = score1;
            scores[1] = score2;
            scores[2] = score3;
            scores[3] = score4;
            button = new AudioClip[2];
            button[0]=button1;
            button[1]=button2;
            aud = audio;
            startDone = true;
        }
        // Every flag that Fade and DoUpdate react to is cleared, so a reused instance starts its
        // sequence from nothing.
        fadeAirtime = false;
        fadeBomb =false;
        fadeStar1 =false;
        fadeStar2 = false;
        fadeStar3 =false;
        fadePidgeon = false;
        hasStopped =false;
        newHighScore = false;
        doTotal = false;
        moveHighScore = false;
        snapUpdateRank = false;
        doUpdateRank = false;
        startUpdate = false;
        spawnedHighStars = false;
        // Texts stay blank until the counters first write them in DoUpdate.
        totalT.text=null;
        airtimeT.text=null;
        pidgeonsKilled.text=null;
        bombsLeftT.text=null;
        printedAirtime = 0;
        printedBombsLeft = 0;
        printedTotal = 0;
        printedEnemies = 0;
        totalScore = 0;
        quit.color = new Color(1,1,1,0);
        next.color = new Color(1,1,1,0);
        retry.color = new Color(1,1,1,0);        
        // Fade loops until the panel alpha reaches 1, so the panel must start here at 0 for the
        // whole fade-in to run.
        panel.color = new Color(1,1,1,0);
        airtime.color = new Color(1,1,1,0);
        bomb.color = new Color(1,1,1,0);
        pidgeon.color = new Color(1,1,1,0);
        star1.color= new Color(1,1,1,0);
        star2.color = new Color(1,1,1,0);
        star3.color = new Color(1,1,1,0);
        totalR.color = new Color(1,1,1,0);
        airtimeR.color = new Color(1,1,1,0);
        bombsLR.color =new Color(1,1,1,0);
        pidKR.color = new Color(1,1,1,0);
        rankName.color = new Color(1,1,1,0);
        rankBadge.color = new Color(1,1,1,0);
        rankClass.color = new Color(1,1,1,0);
        highScoreSprite.color = new Color(1,1,1,0);
    }
	/// <summary>
	/// Reads the level results from the Control object found by tag, works out scores and stars,
	/// then starts the save and the animations after a one-second pause.
	/// </summary>
	IEnumerator Setup () {
        control =GameObject.FindGameObjectWithTag("10a");
        c = control.GetComponent<Control>();
        planeScript = c.pScript;
        planeAirtimeScore = planeScript.airtime;
        starScoreB = c.winStarBound;
        totPid = c.totalPidgeons;
    
        // Objects with this tag that are still in the scene are subtracted from totalPidgeons. For
        // example, 10 total with 3 left gives 7.
        GameObject[] p = GameObject.FindGameObjectsWithTag("18a");
        enemiesScore = totPid - p.Length;
        
        collatoral = c.collateral;
        towerScore = c.enemiesScore;
        airtimeScore = c.airtime;
        // Captured before any deductions, so the displayed figure leaves out the bridge,
        // remaining-object and tower penalties.
        bombsLeftScore = collatoral;
        // Stars start at 1, or at 2 when no objects with tag 18a remain. Penalties below can only
        // lower this; a third star is possible only when exactly 2 remain.
        starNum = 1;
        
        if(enemiesScore == totPid){
            starNum = 2;
        }
        
        // A negative airtime is shown and counted as 0.
        if(airtimeScore < 0){
            airtimeScore = 0;
        }
      
      
        // The penalty branch runs only when the heavy weapon was not used. Otherwise the else
        // branch gives a flat 2000 and one star.
        if(!c.hasUsedHeavy){
            craters = GameObject.FindGameObjectsWithTag("3a");
            foreach(GameObject cr in craters){
                Crater crScript = cr.GetComponent<Crater>();
                // Each crater whose Crater script reports blown costs one star. Craters without
                // that script are skipped.
                if((crScript != null) && crScript.blown){
                    starNum--;
                }
            }

            // Each destroyed bridge costs 1000 collateral and one star, with the star loop taking
            // one frame per bridge.
            int bDestroyed = c.bridgesDestroyed;
            collatoral -= bDestroyed*1000;
            while(bDestroyed > 0){
                starNum--;
                bDestroyed--;
                yield return null;
            }
      	
            // enemiesScore still equals totPid - p.Length here, so this brings it back to 0. After
            // the next lines it equals towerScore alone.
            enemiesScore -= (totPid - p.Length);
            // totalScore = airtime + towerScore + collateral after the bridge and remaining-object
            // cuts. For example, 1200 + 800 + (3000 - 1000 - 2*500) = 3000.
            totalScore += airtimeScore;
            enemiesScore += towerScore;
            totalScore += towerScore;
            collatoral -= p.Length*500;
            totalScore += collatoral;
            // Each remaining object with this tag costs a star and 750 collateral and spawns a
            // "-750" popup just above it. These cuts come after totalScore was summed, so they
            // affect only the third-star check.
            GameObject[] towersLeft = GameObject.FindGameObjectsWithTag("17a");
            foreach(GameObject tow in towersLeft){
                starNum--;
                collatoral -= 750;

                Transform s = PoolManager.Pools["GameStuff"].Spawn(scorePlus.transform,tow.transform.position+new Vector3(0.05f,0.1f,-8),Quaternion.identity);
                s.GetComponent<TextMesh>().text = "-750";
            }
            // A third star needs all three: starNum still 2, the total at or above the level's
            // bound, and collateral exactly 0. Heavy penalties can drive starNum below zero, which
            // is floored at 0.
            if(starNum == 2 && totalScore >= starScoreB && collatoral == 0){
                
                starNum = 3;
            }else if(starNum < 0){
                starNum = 0;
            }
        }else{
            enemiesScore = 2000;
            totalScore = enemiesScore;
            starNum = 1;
            
        }
        
        // Save runs before Fade so that newHighScore and doUpdateRank are set when Fade reaches
        // them. Fade is started by name so SnapFinish can stop it with StopCoroutine("Fade").
        yield return new WaitForSeconds(1);
        Save();
        StartCoroutine("Fade");
        yield return new WaitForSeconds(0.1f);
        // Fade's first wait is 0.2 s, so startUpdate is already true when Fade first checks it.
        startUpdate = true;
        StartCoroutine(DoUpdate());
        
    }
    /// <summary>
    /// Maps the star total from before this level to a rank (1 to 5, breaking at 50/90/120/150
    /// stars) and a class within it (3 = third, 1 = first). Example: 100 stars is rank 3,
    /// BomberHawk, class 2. Each class range starts where the one below it ends.
    /// </summary>
    void SetRank(){
        int totStars = lastTotalStars;

      
        // A negative total matches no branch, leaving the sprites and oldRank/oldClass as they
        // were.
        if(totStars >= 0&&totStars < 50){
            oldRank= 1;
            rankName.SetSprite("EndScreenTXT_babyBomber");
            rankBadge.SetSprite("WINGS_BabyBomber");
            if(totStars >= 0 && totStars < 30){
                rankClass.SetSprite("Stripes_ThirdClass");
                oldClass =3;
            }else if(totStars >= 30 && totStars < 40){
                rankClass.SetSprite("Stripes_SecondClass");
                oldClass =2;
            }else if(totStars >= 40 && totStars <50){
                rankClass.SetSprite("Stripes_FirstClass");
                oldClass =1;
            }
        }else if(totStars >= 50 && totStars < 90){
            oldRank= 2;
            rankName.SetSprite("EndScreenTXT_AirMarshall");
            rankBadge.SetSprite("WINGS_AirMarshall");
            if(totStars >= 50 && totStars < 65){
                rankClass.SetSprite("Stripes_ThirdClass");
                oldClass =3;
            }else if(totStars >= 65 && totStars < 80){
                rankClass.SetSprite("Stripes_SecondClass");
                oldClass =2;
            }else if(totStars >= 80 && totStars <90){
                rankClass.SetSprite("Stripes_FirstClass");
                oldClass =1;
            }
        }else if(totStars >= 90 && totStars < 120){
            oldRank= 3;
            rankName.SetSprite("EndScreenTXT_BomberHawk");
            rankBadge.SetSprite("WINGS_BomberHawk");
            if(totStars >= 90 && totStars < 95){
                rankClass.SetSprite("Stripes_ThirdClass");
                oldClass =3;
            }else if(totStars >= 95 && totStars < 105){
                rankClass.SetSprite("Stripes_SecondClass");
                oldClass =2;
            }else if(totStars >= 105 && totStars <120){
                rankClass.SetSprite("Stripes_FirstClass");
                oldClass =1;
            }
            
        }else if(totStars >= 120 && totStars < 150){
            oldRank= 4;
            rankName.SetSprite("EndScreenTXT_BomberAce");
            rankBadge.SetSprite("WINGS_BomberAce");
            if(totStars >= 120 && totStars < 130){
                rankClass.SetSprite("Stripes_ThirdClass");
                oldClass =3;
            }else if(totStars >= 130 && totStars < 140){
                rankClass.SetSprite("Stripes_SecondClass");
                oldClass =2;
            }else if(totStars >= 140 && totStars <150){
                rankClass.SetSprite("Stripes_FirstClass");
                oldClass =1;
            }
        }else if(totStars >= 150){
            oldRank= 5;
            rankName.SetSprite("EndScreenTXT_SupremeCommander");
            rankBadge.SetSprite("WINGS_SupremeCommander");
            if(totStars >= 150 && totStars < 165){
                rankClass.SetSprite("Stripes_ThirdClass");
                oldClass =3;
            }else if(totStars >= 165 && totStars <=179){
                rankClass.SetSprite("Stripes_SecondClass");
                oldClass =2;
            }else if(totStars >= 180){
                rankClass.SetSprite("Stripes_FirstClass");
                oldClass =1;
            }
        }
    }
    /// <summary>
    /// Uses the freshly saved TotalStars. Outside snap mode it fades name and badge out (only if
    /// the rank changed), swaps the sprites, fades them back in, then swaps the class stripe with
    /// its own fade if the class changed. In snap mode the sprites change instantly.
    /// </summary>
    IEnumerator UpdateRank(){
        int totStars = PlayerPrefs.GetInt("TotalStars",0);
        int newClass = oldClass;
        if(!snapUpdateRank && theNewRank != oldRank){
            // Alpha drops 0.1 per frame, so about 10 frames, and the loop stops once alpha is at
            // or below 0.
            while(rankName.color.a > 0){
                rankName.color = new Color(1,1,1,rankName.color.a-0.1f);
                rankBadge.color = new Color(1,1,1,rankBadge.color.a-0.1f);
                yield return null;
            }
        }
        if(totStars >= 0&&totStars < 50){
            rankName.SetSprite("EndScreenTXT_babyBomber");
            rankBadge.SetSprite("WINGS_BabyBomber");
            if(totStars >= 0 && totStars < 30){
                newClass =3;
            }else if(totStars >= 30 && totStars < 40){
                newClass =2;
            }else if(totStars >= 40 && totStars <50){
                newClass =1;
            }
        }else if(totStars >= 50 && totStars < 90){
            rankName.SetSprite("EndScreenTXT_AirMarshall");
            rankBadge.SetSprite("WINGS_AirMarshall");
            if(totStars >= 50 && totStars < 65){
               newClass =3;
            }else if(totStars >= 65 && totStars < 80){
                newClass =2;
            }else if(totStars >= 80 && totStars <90){
                newClass =1;
            }
        }else if(totStars >= 90 && totStars < 120){
            rankName.SetSprite("EndScreenTXT_BomberHawk");
            rankBadge.SetSprite("WINGS_BomberHawk");
            if(totStars >= 90 && totStars < 95){
                newClass =3;
            }else if(totStars >= 95 && totStars < 105){
                newClass =2;
            }else if(totStars >= 105 && totStars <120){
                newClass =1;
            }
        }else if(totStars >= 120 && totStars < 150){
            rankName.SetSprite("EndScreenTXT_BomberAce");
            rankBadge.SetSprite("WINGS_BomberAce");
            if(totStars >= 120 && totStars < 130){
                newClass =3;
            }else if(totStars >= 130 && totStars < 140){
                newClass =2;
            }else if(totStars >= 140 && totStars <150){
                newClass =1;
            }
        }else if(totStars >= 150){
            rankName.SetSprite("EndScreenTXT_SupremeCommander");
            rankBadge.SetSprite("WINGS_SupremeCommander");
            if(totStars >= 150 && totStars < 165){
                newClass =3;
            }else if(totStars >= 165 && totStars <=179){
                newClass =2;
            }else if(totStars >= 180){
               newClass =1;
            }
        }
      
       // The badge particles play whenever this coroutine runs, even when only the class changed.
       rankBadgePart.Play();
        if(!snapUpdateRank){
            while(rankName.color.a < 1){
                rankName.color = new Color(1,1,1,rankName.color.a+0.1f);
                rankBadge.color = new Color(1,1,1,rankBadge.color.a+0.1f);
                yield return null;
            }
            if(newClass != oldClass){
                yield return new WaitForSeconds(0.2f);
                while(rankClass.color.a > 0){
                    rankClass.color = new Color(1,1,1,rankClass.color.a-0.1f);
                    yield return null;
                }
            }
        }
        
        // If newClass matches none of the tiers, because of a negative total, no sprite is set.
        if(newClass != oldClass){
            if(newClass == 3){
                rankClass.SetSprite("Stripes_ThirdClass");
            }else if(newClass == 2){
                rankClass.SetSprite("Stripes_SecondClass");
            }else if(newClass == 1){
                rankClass.SetSprite("Stripes_FirstClass");
            }
            if(!snapUpdateRank){
                while(rankClass.color.a < 1){
                    rankClass.color = new Color(1,1,1,rankClass.color.a+0.1f);
                    yield return null;
                }
            }
        }
    }
    /// <summary>
    /// Uses the same thresholds as SetRank and flags doUpdateRank when either rank or class
    /// differs. For example, an old total of 38 (rank 1, class 2) plus 2 stars gives 40, which is
    /// class 1, so the flag is set.
    /// </summary>
    void CheckIfUpdateRank(int totStars){
      
        if(totStars >= 0&&totStars < 50){
            theNewRank= 1;
            if(totStars >= 0 && totStars < 30){
                theNewClass =3;
            }else if(totStars >= 30 && totStars < 40){
                theNewClass =2;
            }else if(totStars >= 40 && totStars <50){
                theNewClass =1;
            }
        }else if(totStars >= 50 && totStars < 90){
            theNewRank= 2;
            if(totStars >= 50 && totStars < 65){
                theNewClass =3;
            }else if(totStars >= 65 && totStars < 80){
                theNewClass =2;
            }else if(totStars >= 80 && totStars <90){
                theNewClass =1;
            }
        }else if(totStars >= 90 && totStars < 120){
            theNewRank= 3;
            if(totStars >= 90 && totStars < 95){
                theNewClass =3;
            }else if(totStars >= 95 && totStars < 105){
                theNewClass =2;
            }else if(totStars >= 105 && totStars <120){
                theNewClass =1;
            }
        }else if(totStars >= 120 && totStars < 150){
            theNewRank= 4;
            if(totStars >= 120 && totStars < 130){
                theNewClass =3;
            }else if(totStars >= 130 && totStars < 140){
                theNewClass =2;
            }else if(totStars >= 140 && totStars <150){
                theNewClass =1;
            }
        }else if(totStars >= 150){
            theNewRank= 5;
            if(totStars >= 150 && totStars < 165){
                theNewClass =3;
            }else if(totStars >= 165 && totStars <=179){
                theNewClass =2;
            }else if(totStars >= 180){
                theNewClass =1;
            }
        }
        if(theNewClass != oldClass || theNewRank != oldRank){
            doUpdateRank = true;
        }
        
    }
    /// <summary>
    /// Returns the three buttons in the order quit, retry, next.
    /// </summary>
    public tk2dSprite[] btnArray(){
        return new tk2dSprite[]{quit,retry,next};
    }
    /// <summary>
    /// Runs once per frame while startUpdate is true. For each row enabled by Fade, it lerps the
    /// icon alpha toward 1 and moves the shown number toward its target by at most
    /// scrollSpeed*deltaTime, rounded to an int.
    /// </summary>
    IEnumerator DoUpdate(){
        while(startUpdate){
            if(fadePidgeon){
                pidgeon.color = new Color(1,1,1,Color.Lerp(pidgeon.color,colorEnd,duration*Time.deltaTime).a);
                
                printedEnemies = Mathf.RoundToInt(Mathf.MoveTowards(printedEnemies,enemiesScore,scrollSpeed*Time.deltaTime));
                pidgeonsKilled.text = printedEnemies.ToString();
                
            }
            if(fadeAirtime){
                airtime.color = new Color(1,1,1,Color.Lerp(airtime.color,colorEnd,duration*Time.deltaTime).a);
                printedAirtime = Mathf.RoundToInt(Mathf.MoveTowards(printedAirtime,airtimeScore,scrollSpeed*Time.deltaTime));
                airtimeT.text = printedAirtime.ToString();

            }
            if(fadeBomb){
                bomb.color = new Color(1,1,1,Color.Lerp(bomb.color,colorEnd,duration*Time.deltaTime).a);
                
                printedBombsLeft = Mathf.RoundToInt(Mathf.MoveTowards(printedBombsLeft,bombsLeftScore,scrollSpeed*Time.deltaTime));
                bombsLeftT.text = printedBombsLeft.ToString();

            }
            if(doTotal){
                // MoveTowards counts in either direction, so a negative total rolls down from 0.
                printedTotal = Mathf.RoundToInt(Mathf.MoveTowards(printedTotal,totalScore,scrollSpeed*Time.deltaTime));
                totalT.text = printedTotal.ToString();
                // Reaching the exact total stops the looping tick sound once. Setting hasStopped
                // releases Fade's wait and enables the star fades below.
                if(!hasStopped && printedTotal == totalScore){
                    hasStopped = true;
                    aud.Stop();
                }
            
            }
            if(hasStopped){
            	
                if(fadeStar1){
                    star1.color = new Color(1,1,1,Color.Lerp(star1.color,colorEnd,duration*Time.deltaTime).a);
                }
                if(fadeStar2){
                    star2.color = new Color(1,1,1,Color.Lerp(star2.color,colorEnd,duration*Time.deltaTime).a);
                }
                if(fadeStar3){
                star3.color = new Color(1,1,1,Color.Lerp(star3.color,colorEnd,duration*Time.deltaTime).a);
                }
                // The sprite's scale moves toward 1 at 5 units per second. The particle burst,
                // sound and HighScoreStars start only on the first frame, guarded by
                // spawnedHighStars.
                if(moveHighScore && highScoreSprite != null){
                    highScoreSprite.color = new Color(1,1,1,Color.Lerp(highScoreSprite.color,colorEnd,duration*Time.deltaTime).a);
                    highScoreSprite.transform.localScale = Vector3.MoveTowards(highScoreSprite.transform.localScale,new Vector3(1,1,1),5*Time.deltaTime);
                    if(!spawnedHighStars){
                        spawnedHighStars = true;
                        PoolManager.Pools["GameStuff"].Spawn(starsPS.transform,highScoreSprite.transform.position+new Vector3(0,0,-0.72f),Quaternion.identity);
                        rS = scores[Random.Range(0,scores.Length)];
                        aud4.clip = rS;
                        aud4.Play();
                        StartCoroutine(HighScoreStars());
                    }
                }
               
            }
            yield return null;
        }
    }
    /// <summary>
    /// Puts every counter, text and alpha at its final value at once. It shows stars 1, 2 and 3 for
    /// starNum &gt; 0, &gt; 1 and == 3.
    /// </summary>
    public void SnapFinish(){
        
        // Set first so that any UpdateRank started from here skips all of its fades.
        snapUpdateRank = true;
        StopCoroutine("Fade");
        // Clearing startUpdate ends the DoUpdate loop.
        startUpdate = false;
        aud.Stop();
       
        printedEnemies = enemiesScore;
        printedAirtime = airtimeScore;
        printedBombsLeft = bombsLeftScore;
        printedTotal = totalScore;
        pidgeonsKilled.text = printedEnemies.ToString();
        airtimeT.text = printedAirtime.ToString();
        bombsLeftT.text = printedBombsLeft.ToString();
        totalT.text = printedTotal.ToString();
        pidgeon.color = new Color(1,1,1,1);
        bomb.color = new Color(1,1,1,1);
        totalR.color = new Color(1,1,1,1);
        airtimeR.color =new Color(1,1,1,1);
        bombsLR.color =new Color(1,1,1,1);
        pidKR.color = new Color(1,1,1,1);
        panel.color = new Color(1,1,1,1);
        airtime.color =new Color(1,1,1,1);
        rankClass.color =new Color(1,1,1,1);
        rankName.color =new Color(1,1,1,1);
        rankBadge.color =new Color(1,1,1,1);
        retry.color =new Color(1,1,1,1);
        quit.color =new Color(1,1,1,1);
        next.color =new Color(1,1,1,1);
        if(starNum > 0){
            star1.color= new Color(1,1,1,1);
        }
        if(starNum>1){
            star2.color = new Color(1,1,1,1);
        }
        if(starNum == 3){
            star3.color = new Color(1,1,1,1);
        }
        if(newHighScore){
            moveHighScore = true;
            highScoreSprite.color = new Color(1,1,1,1);
        }
        // Fade clears doUpdateRank when it starts UpdateRank itself, so snapping after that point
        // does not start a second one.
        if(doUpdateRank){
            StartCoroutine(UpdateRank());
        }
       
    }
    /// <summary>
    /// After 0.4 s it ramps emission from 0 up to the configured rate in steps of 5 per frame. For
    /// example, a rate of 50 is reached in 10 frames, and a rate of 0 or less skips the ramp.
    /// </summary>
    IEnumerator HighScoreStars(){
        yield return new WaitForSeconds(0.4f);
        float rate = highScorePart.emissionRate;
        highScorePart.emissionRate=0;
        highScorePart.enableEmission = true;
        highScorePart.Play();
        while(highScorePart.emissionRate < rate){
            highScorePart.emissionRate += 5;
            yield return null;
        }
    }
    /// <summary>
    /// Fades the panel, the text materials, the rank sprites and the buttons in steps of 0.1 per
    /// frame. It then reveals the rows 0.2 s apart, waits for the total to finish, then reveals the
    /// stars, the high-score sprite and the rank update.
    /// </summary>
    IEnumerator Fade(){
        yield return new WaitForSeconds(0.2f);
        float newCol = 0;
        while(panel.color.a<1){
            newCol +=0.1f;
            totalR.color =new Color(1,1,1,newCol);
            airtimeR.color =new Color(1,1,1,newCol);
            bombsLR.color =new Color(1,1,1,newCol);
            pidKR.color = new Color(1,1,1,newCol);
            panel.color = new Color(1,1,1,newCol);
            rankBadge.color = new Color(1,1,1,newCol);
            rankClass.color =new Color(1,1,1,newCol);
            rankName.color =new Color(1,1,1,newCol);
            retry.color =new Color(1,1,1,newCol);
            quit.color =new Color(1,1,1,newCol);
            next.color =new Color(1,1,1,newCol);
            yield return null;
        }
        
        yield return new WaitForSeconds(0.4f);
        // Each startUpdate check ends the sequence once SnapFinish has cleared the flag during a
        // wait.
        if(!startUpdate){
            yield break;
        }
        fadePidgeon = true;
        // Starts the looping tick sound on aud, which DoUpdate stops when the total finishes. Each
        // row uses its own AudioSource, so the score clips can overlap.
        aud.Play();
        rS = scores[Random.Range(0,scores.Length)];
        aud1.clip = rS;
        aud1.Play();
        PoolManager.Pools["GameStuff"].Spawn(starsPS.transform,pidgeon.transform.position+new Vector3(0,0,-0.72f),Quaternion.identity);
        yield return new WaitForSeconds(0.2f);
        if(!startUpdate){
            yield break;
        }
        fadeAirtime = true;
        rS = scores[Random.Range(0,scores.Length)];
        aud2.clip = rS;
        aud2.Play();
        PoolManager.Pools["GameStuff"].Spawn(starsPS.transform,airtime.transform.position+new Vector3(0,0,-0.72f),Quaternion.identity);
        yield return new WaitForSeconds(0.2f);
        if(!startUpdate){
            yield break;
        }
        fadeBomb =true;
        rS = scores[Random.Range(0,scores.Length)];
        aud3.clip = rS;
        aud3.Play();
        
        PoolManager.Pools["GameStuff"].Spawn(starsPS.transform,bomb.transform.position+new Vector3(0,0,-0.72f),Quaternion.identity);
        yield return new WaitForSeconds(0.2f);
        if(!startUpdate){
            yield break;
        }
        doTotal = true;
        // Waits for DoUpdate to report that the rolled total has reached totalScore.
        while(!hasStopped){
            yield return null;
        }
        if(!startUpdate){
            yield break;
        }
        if(starNum > 0){
            fadeStar1 =true;
            rS = scores[Random.Range(0,scores.Length)];
            aud1.clip = rS;
            aud1.Play();
            PoolManager.Pools["GameStuff"].Spawn(starsPS.transform,star1.transform.position+new Vector3(0,0,-0.72f),Quaternion.identity);
            // The 0.2 s gap applies only when this star is shown.
            yield return new WaitForSeconds(0.2f);
        }
        if(!startUpdate){
            yield break;
        }

        if(starNum > 1){
            fadeStar2 = true;
            rS = scores[Random.Range(0,scores.Length)];
            aud2.clip = rS;
            aud2.Play();
            PoolManager.Pools["GameStuff"].Spawn(starsPS.transform,star2.transform.position+new Vector3(0,0,-0.72f),Quaternion.identity);
            yield return new WaitForSeconds(0.2f);
        }
        if(!startUpdate){
            yield break;
        }
        if(starNum == 3){
            fadeStar3 = true;
            rS = scores[Random.Range(0,scores.Length)];
            aud3.clip = rS;
            aud3.Play();
           PoolManager.Pools["GameStuff"].Spawn(starsPS.transform,star3.transform.position+new Vector3(0,0,-0.72f),Quaternion.identity);
        }
        if(!startUpdate){
            yield break;
        }
        if(newHighScore){
            moveHighScore = true;
        }
        if(!startUpdate){
            yield break;
        }
        if(doUpdateRank){
            doUpdateRank = false;
            StartCoroutine(UpdateRank());
        }
    }
    void Save(){
       
        // Keys are built from the loaded level name plus a suffix. For example, level L1 reads
        // L1HighScore and L1stars.
        string s = Application.loadedLevelName;
        int score = PlayerPrefs.GetInt(s+"HighScore",0);
        // This compares against the HighScore key but writes the run's total under the newScore
        // key.
        if(totalScore > score){
            newHighScore = true;
            PlayerPrefs.SetInt(s+"newScore",totalScore);
        }
        int totStars = 0;
        int oStars = PlayerPrefs.GetInt(s+"stars",0);
        // Stars are stored only when this run beats the level's best. The stars gained over that
        // best are then added to TotalStars, and the rank is checked against that new total.
        if(starNum > oStars){
            // For example, an old best of 1 star, 3 stars now and a TotalStars of 38 store 3 and
            // raise TotalStars to 40.
            PlayerPrefs.SetInt(s+"stars",starNum);
            totStars = PlayerPrefs.GetInt("TotalStars",0);
            PlayerPrefs.SetInt("TotalStars",totStars+ starNum - oStars);
            CheckIfUpdateRank(totStars + starNum - oStars);
        }
    }
    /// <summary>
    /// Stops the tick sound and plays the click clip picked in OnSpawned.
    /// </summary>
    public void On(){
        aud.Stop();
        clickAud.clip = rButton;
        clickAud.Play();
    }
}
