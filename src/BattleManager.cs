/*
 * Runs one round of a three-lane shooting game. After a wave banner, AimSetting places three aim
 * markers and starts a repeating spawner that drops prefabs from target down random lanes. Shot
 * grades each hit by the vertical gap between aim and target and adjusts score, combo and HP,
 * while Update drains HP every frame. Enough kills trigger Break, which clears the field, speeds
 * up enemies and spawning, and restarts the cycle through AimSetting. The first time HP reaches
 * zero the player is offered one ad-backed continue; the next zero calls GameOver, which saves the
 * best score and posts it to the leaderboard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class BattleManager : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake; Enemy reads mSpeed through it.
    /// </summary>
    public static BattleManager instance;
    /// <summary>
    /// Each Enemy reads this when it starts and moves at mSpeed / 5 + 3, so 3.4 in the first wave
    /// and 3.6 after one break.
    /// </summary>
    public float mSpeed;
    /// <summary>
    /// Interval in seconds between spawns, passed to InvokeRepeating; Break lowers it by 0.1 down
    /// to a floor of 0.3.
    /// </summary>
    private float spawnSpeed;
    /// <summary>
    /// Kills in the current wave, compared with the wave quota in LevelChange and reset when a
    /// break starts.
    /// </summary>
    private int monDeathCount;

    public GameObject aimObj;
    public GameObject blowEff;
    public GameObject peopleDieEff;
    public GameObject[] target;
    /// <summary>
    /// Every spawned object still on the field, used by MonPos to stack spawns in a lane and by
    /// ClearScreen to wipe the field; entries leave when shot or when they reach this object's
    /// trigger.
    /// </summary>
    public List<GameObject> monsters;
    public GameObject HPindicator;
    public GameObject WaveInfo;
    /// <summary>
    /// HP runs from 0 to maxHP, and SetHP turns it into the indicator width.
    /// </summary>
    private float currentHP;
    private float maxHP;
    /// <summary>
    /// Gates both shooting and the HP drain; true only from AimSetting until a break, the continue
    /// prompt or game over.
    /// </summary>
    public bool isShotON;
    public Text scoreText;
    public Text combo;
    public GameObject comboText;
    public GameObject aPerfect;
    public GameObject aGreat;
    public GameObject aGood;
    public GameObject aBad;
    private int level;

    private int monCount;
    private int comboNum;
    private int score;
    private int bestScore;
    public GameObject ScorePanel;
    public GameObject ShotButton;
    public GameObject Result;
    public Text currentScore;
    public Text BestScore;
    SoundManager sm;
    public AudioClip[] monDieSounds;
    public AudioClip peopleDie;
    public AudioClip gunSound;
    public AudioClip startSound;
    public AudioSource efxSource;
    /// <summary>
    /// One aim marker per lane; the index passed to Shot picks the lane.
    /// </summary>
    private GameObject[] aim = new GameObject[3];

    /// <summary>
    /// These achievement counters reset in Start, so thresholds count within one session only.
    /// </summary>
    private int monAchieveCount;
    private int killPeopleAchiveCount;
    private int criticalAchieveCount;

    /// <summary>
    /// Becomes true once the continue has been used, so the next time HP reaches zero the game
    /// ends.
    /// </summary>
    private bool isCont;
    public GameObject contPanel, readyPanel;
    /// <summary>
    /// True while the quit panel is open, so holding Escape doesn't reopen it every frame.
    /// </summary>
    private bool isPop;
    public GameObject endPanel;
    // Awake
    private void Awake()
    {
        if (!instance) instance = this;
        // Needs a scene object named SoundManager; without it Find returns null and this line
        // throws.
        sm = GameObject.Find("SoundManager").GetComponent<SoundManager>();
    }
    // Use this for initialization
    void Start () {

        BestScoreSet();
        level = 0;
        score = 0;
        comboNum = 0;
        isShotON = false;
        maxHP = 100;
        currentHP = 70;
        monDeathCount = 0;
        mSpeed = 2;
        spawnSpeed = 1f;

        monAchieveCount = 0;
        killPeopleAchiveCount = 0;
        criticalAchieveCount = 0;

        isCont = false;
        isPop = false;

        scoreText.text = score.ToString();
        monsters = new List<GameObject>();
        WaveShow(level);
        // Leaves the wave banner on screen for 1.5 s before aims appear and spawning begins.
        Invoke("AimSetting", 1.5f);

    }
    // Update is called once per frame
    void Update () {
        BattleCount();
        if(Input.GetKey(KeyCode.Escape) && isPop == false)
        {
            OnEndPanel();
        }
    }
    void BestScoreSet()
    {
        // Seeds the key so GameOver's comparison starts from 0 on a first run.
        if (!PlayerPrefs.HasKey("BestScore"))
            PlayerPrefs.SetInt("BestScore", 0);

    }
    void WaveShow(int num)
    {
        // Wave Text
        Text text = WaveInfo.transform.Find("wavenum").GetComponent<Text>();
        // level is zero-based, so level 0 shows "WAVE 1".
        text.text = "WAVE " + (num + 1).ToString();
        WaveInfo.SetActive(true);
    }

    public void AimSetting()
    {
        readyPanel.SetActive(false);
        WaveInfo.SetActive(false);
        sm.PlaySingle(startSound);
        // Aim of Gun
        for (int i = 0; i < aim.Length; i++)
        {
            // Lanes sit at x = -1.8, 0 and 1.8, the same lanes MonPos spawns into.
            float x = -1.8f + i * 1.8f;
            float y = Random.Range(-2f, 0f);
            Vector2 AimPos = new Vector2(x, y);
            aim[i] = Instantiate(aimObj, AimPos, Quaternion.identity);
        }
        isShotON = true;
        // The interval is read here, so a spawnSpeed lowered in Break takes effect when the next
        // wave starts.
        InvokeRepeating("MonSpawn", 0.5f, spawnSpeed);
    }
    // Monster Spawn
    void MonSpawn()
    {
        MonLine(NumOfMon());
    }

    int NumOfMon()
    {
        // Gives 1 to 100. At level 0, 1–50 spawns two, 51–95 one and 96–100 none; from level 20
        // the cap of 70 makes it 70/25/5 percent.
        int rand = Random.Range(1, 101);
        int stopNum = 50 + level;
        if (stopNum >= 70)
        {
            stopNum = 70;
        }
        int num = 1;
        if (rand <= stopNum)
        {
            num = 2;
        }
        else if (95 < rand && rand <= 100)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        Debug.Log(num);

        return num;
    }

    void MonLine(int num)
    {
        List<int> tempInt = new List<int>();
        // Duplicate lane picks are skipped rather than retried, so a request for two can spawn
        // only one.
        for (int i = 0; i < num; i++)
        {
            int n = Random.Range(0, 3);
            if (!tempInt.Contains(n))
            {
                tempInt.Add(n);
                MonPos(n);
            }
        }
    }
    // Monster Spawn in random position
    void MonPos(int num)
    {
        float x = -1.8f + num * 1.8f;
        float y = 6f;

        int monType = Random.Range(0, target.Length);
        GameObject monObj = target[monType];
        
        for(int i = 0; i < monsters.Count; i++)
        {
            GameObject m = monsters[i];
            float tempX = m.transform.position.x;
            float tempY = m.transform.position.y;
            // Enemies only move along y, so x stays exactly on its lane value and this equality
            // holds.
            if(x == tempX)
            {
                // Each lane-mate at or above y - 0.5 pushes the spawn up 0.5: with objects at 6
                // and 6.3, y goes from 6 to 6.5 to 7.
                float tempGap = y - tempY;
                if(tempGap <= 0.5f)
                {
                    y += 0.5f;
                }
            }
        }
        Vector2 MonPos = new Vector2(x, y);
        GameObject mon = Instantiate(monObj, MonPos, Quaternion.identity);
        monsters.Add(mon);
    }
    public void Shot(int num)
    {
        if (isShotON)
        {
            // Plays on this object's own source, so the gun shot doesn't replace a clip playing on
            // the SoundManager source.
            PlaySingle(gunSound);
            // Aim
            Vector2 AimVec = aim[num].transform.position;
            // A ray with zero direction only tests the point under the aim, returning whatever
            // collider covers it.
            RaycastHit2D hit = Physics2D.Raycast(AimVec, Vector2.zero);
            if(hit.collider != null)
            {
                if(hit.collider.tag == "Monster")
                {
                    Vector2 MonsterVec = hit.transform.gameObject.transform.position;
                    // Grades the hit: for example, with comboNum 4 and a gap of 0.3 it counts as
                    // Great, giving +7 score and +1 HP.
                    float hitGap = Mathf.Abs(AimVec.y - MonsterVec.y);
                    if (hitGap <= 0.1f)
                    {
                        Debug.Log("Perfect");
                        Instantiate(aPerfect, AimVec, Quaternion.identity);
                        score += comboNum + 5;
                        currentHP += 3f;
                        if(currentHP >= maxHP)
                        {
                            currentHP = maxHP;
                        }
                        SetHP(currentHP);
                        
                        criticalAchieveCount++;
                        // Once past 200 in a session, every later Perfect reports the achievement
                        // again.
                        if(criticalAchieveCount >= 200)
                        {
                            GPGSManager.instance.RevealAchieve5();
                        }
                        Debug.Log(score);
                    }
                    // The three ranges don't overlap, so exactly one grade applies to each hit.
                    if(0.1f < hitGap && hitGap <= 0.5f)
                    {
                        Debug.Log("Great");
                        Instantiate(aGreat, AimVec, Quaternion.identity);
                        score += comboNum + 3;
                        currentHP += 1f;
                        if (currentHP >= maxHP)
                        {
                            currentHP = maxHP;
                        }
                        SetHP(currentHP);
                        Debug.Log(score);
                    }
                    if(0.5f < hitGap)
                    {
                        Debug.Log("Good");
                        Instantiate(aGood, AimVec, Quaternion.identity);
                        score += comboNum + 1;
                        Debug.Log(score);
                    }
                    // Die Sound
                    int n = Random.Range(0, monDieSounds.Length);
                    AudioClip monDie = monDieSounds[n];
                    sm.PlaySingle(monDie);
                    Instantiate(blowEff, MonsterVec, Quaternion.identity);

                    // Remove castMon
                    monsters.Remove(hit.transform.gameObject);
                    Destroy(hit.transform.gameObject);
                    monDeathCount++;
                    monAchieveCount++;
                    if (monAchieveCount >= 10)
                    {
                        GPGSManager.instance.RevealAchieve1();
                    }
                    if(monAchieveCount >= 1000)
                    {
                        GPGSManager.instance.RevealAchieve4();
                    }
                    // This may end the wave and start Break within this same call.
                    LevelChange();
                    Debug.Log("monCnt = " + monDeathCount);
                    // The combo increases only after scoring, so the first kill of a streak gets
                    // no combo bonus.
                    comboNum++;
                    combo.text = comboNum.ToString() + " COMBO";
                    comboText.SetActive(true);
                }
                // Destroy People
                if(hit.collider.tag == "People")
                {
                    Vector2 humanPos = hit.transform.gameObject.transform.position;
                    Instantiate(peopleDieEff, humanPos, Quaternion.identity);
                    sm.PlaySingle(peopleDie);
                    monsters.Remove(hit.transform.gameObject);
                    Destroy(hit.transform.gameObject);
                    // Shooting a person costs 20 HP; at zero, the next BattleCount calls
                    // OverOrCont.
                    currentHP -= 20f;
                    if (currentHP <= 0)
                    {
                        currentHP = 0;
                    }
                    SetHP(currentHP);
                    if (score <= 0)
                    {
                        score = 0;
                    }
                    killPeopleAchiveCount++;
                    if(killPeopleAchiveCount >= 5)
                    {
                        GPGSManager.instance.RevealAchieve2();
                    }
                    Debug.Log(score);
                    comboNum = 0;
                    comboText.SetActive(false);
                }
            }
            else
            {
                Debug.Log("Bad");
                // The Bad marker appears at this object's position, not at the aim.
                Instantiate(aBad, transform.position, Quaternion.identity);
                // A miss costs 10 HP and can bring up the continue prompt or end the game at once.
                currentHP -= 10;
                if (currentHP <= 0)
                {
                    currentHP = 0;
                    OverOrCont();
                }
                SetHP(currentHP);
                if (score <= 0)
                {
                    score = 0;
                }
                Debug.Log(score);
                comboNum = 0;
                combo.text = comboNum.ToString();
                comboText.SetActive(false);
            }
            scoreText.text = score.ToString();
        }
    }

    public void DestroyCheck(GameObject go)
    {
        monsters.Remove(go);
    }

    /// <summary>
    /// A Monster entering this trigger costs 10 HP and breaks the combo, and a person entering it
    /// restores 2 HP; if HP reaches zero, the next BattleCount reacts.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Monster")
        {
            DestroyCheck(other.gameObject);
            Destroy(other.gameObject);
            currentHP -= 10;
            if (currentHP <= 0)
            {
                currentHP = 0;
            }
            SetHP(currentHP);
            comboNum = 0;
            comboText.SetActive(false);
        }

        if(other.gameObject.tag == "People")
        {
            currentHP += 2;
            if(currentHP >= maxHP)
            {
                currentHP = maxHP;
            }
            SetHP(currentHP);
            DestroyCheck(other.gameObject);
            Destroy(other.gameObject);
        }

    }

    // MonDeath Count
    void LevelChange()
    {
        // The kill quota grows per wave: 10 at level 0, 15 at level 1, 20 at level 2.
        int changeNum = 10 + 5 * level;
        if (monDeathCount >= changeNum)
        {
            CancelInvoke("MonSpawn");
            monDeathCount = 0;
            // Break Time
            Break();
        }
        Debug.Log("speed = " + mSpeed);
    }

    // HP management
    void SetHP(float cur)
    {
        // For example, 70 / 100 scales the bar to 0.7 of its width.
        float curHP = cur / maxHP;
        HPindicator.transform.localScale = new Vector3(curHP, HPindicator.transform.localScale.y, HPindicator.transform.localScale.z);
    }

    void BattleCount()
    {
        if (isShotON)
        {
            // level / 10 is integer division, so the drain is 1 HP per second for levels 0–9 and 2
            // for levels 10–19.
            currentHP -= (Time.deltaTime * (1 + level/10));
            if(currentHP <= 0)
            {
                currentHP = 0;
                OverOrCont();
            }
        }
        // Runs even when shooting is off, so the bar shows changes such as the reset to 70 in
        // ShowAd.
        SetHP(currentHP);
    }

    public void GameOver()
    {
        isShotON = false;
        contPanel.SetActive(false);
        // remove All monster & false Shot
        CancelInvoke("MonSpawn");
        ClearScreen();
        ScorePanel.SetActive(false);
        ShotButton.SetActive(false);
        comboText.SetActive(false);

        // Result
        bestScore = PlayerPrefs.GetInt("BestScore");
        // Only a new record is written and posted to the leaderboard; otherwise the stored best is
        // shown.
        if(score > bestScore)
        {
            PlayerPrefs.SetInt("BestScore", score);
            bestScore = PlayerPrefs.GetInt("BestScore");
            GPGSManager.instance.PostingScore(bestScore);
            Debug.Log("BEST is " + bestScore);
        }
        Result.SetActive(true);
        currentScore.text = score.ToString();
        BestScore.text = bestScore.ToString();
    }

    // Wave level up and break
    void Break()
    {
        isShotON = false;
        mSpeed += 1;
        level++;
        if(level >= 8)
        {
            GPGSManager.instance.RevealAchieve3();
        }
        // Starting from 1, spawnSpeed reaches the 0.3 floor after about seven breaks.
        spawnSpeed -= 0.1f;
        if(spawnSpeed <= 0.3f)
        {
            spawnSpeed = 0.3f;
        }
        ClearScreen();
        WaveShow(level);
        // Shows the next wave's banner for 3 s, then AimSetting rebuilds the aims and restarts
        // spawning.
        Invoke("AimSetting", 3f);
    }
    // wave clear of all monsters
    void ClearScreen()
    {
        for (int i =0; i < aim.Length; i++)
        {
            Destroy(aim[i].gameObject);
        }
        for (int i = 0; i < monsters.Count; i++)
        {
            // Destroyed Unity objects compare equal to null, so entries that are already gone are
            // skipped.
            if (monsters[i] != null)
            {
                Destroy(monsters[i]);
            }
        }
        monsters.Clear();
    }

    public void GoStartScene()
    {
        SceneManager.LoadScene("title");
    }

    void PlaySingle(AudioClip clip)
    {
        efxSource.clip = clip;
        efxSource.Play();
    }
    void OverOrCont()
    {
        // The first time HP reaches zero, the player gets the continue prompt; once isCont is set,
        // it ends the game.
        if(isCont == true)
        {
            GameOver();
        }
        else
        {
            AskContinue();
        }
    }

    void AskContinue()
    {
        // Freezes play and clears the field while contPanel waits for an answer.
        isShotON = false;
        CancelInvoke("MonSpawn");
        ClearScreen();
        contPanel.SetActive(true);
    }
    public void ShowAd()
    {
        // The continue is granted whether or not an ad was ready to show.
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
        contPanel.SetActive(false);
        readyPanel.SetActive(true);
        isCont = true;
        // Restores the starting 70 HP; readyPanel stays up until AimSetting hides it and resumes
        // play.
        currentHP = 70;

    }

    public void AppOff()
    {
        Application.Quit();
    }

    public void EndAppOffPanel()
    {
        isPop = false;
        endPanel.SetActive(false);
    }

    void OnEndPanel()
    {
        isPop = true;
        endPanel.SetActive(true);
    }
}
