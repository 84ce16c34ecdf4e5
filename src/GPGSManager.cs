/*
 * Wraps Google Play Games services in a singleton that survives scene loads. Awake activates the
 * Play Games platform as the Social backend and Start signs the user in. BattleManager then calls
 * in through instance to unlock achievements and post the best score. Every report is
 * fire-and-forget; the callbacks ignore whether it succeeded.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;

/// <summary>
/// Achievement and leaderboard IDs, copied into GPGSManager's public fields where the Inspector can
/// override them.
/// </summary>
public static class GPGSIDs
{
    public const string achievement_i_like_waves = "ACHIEVEMENT_ID_PLACEHOLDER_3";
    public const string achievement_zombie_killer = "ACHIEVEMENT_ID_PLACEHOLDER_1";
    public const string achievement_zombie_hates_you = "ACHIEVEMENT_ID_PLACEHOLDER_4";
    public const string achievement_dont_kill_people = "ACHIEVEMENT_ID_PLACEHOLDER_2";
    public const string achievement_critical_damage = "ACHIEVEMENT_ID_PLACEHOLDER_5";
    public const string leaderboard_high_score = "LEADERBOARD_ID_PLACEHOLDER";
}

public class GPGSManager : MonoBehaviour {
    public string leaderboard = GPGSIDs.leaderboard_high_score;
    public string achievement1 = GPGSIDs.achievement_zombie_killer;
    public string achievement2 = GPGSIDs.achievement_dont_kill_people;
    public string achievement3 = GPGSIDs.achievement_i_like_waves;
    public string achievement4 = GPGSIDs.achievement_zombie_hates_you;
    public string achievement5 = GPGSIDs.achievement_critical_damage;
    // Singleton 클래스 변수
    public static GPGSManager instance = null;
    void Awake()
    {

        // 싱글톤 변수가 비었음, 그러니까 싱글톤 변수에 담긴 인스턴스가 없음
        if (instance == null) instance = this;
        else if (instance != this) Destroy(this.gameObject);

        // Keeps the manager alive across title and game scene loads, so BattleManager can always
        // reach it through instance.
        DontDestroyOnLoad(gameObject);

        // Activation comes before Auth in Start, since Social calls go to whichever platform is
        // active.
        PlatformActivate();
    }
    // Use this for initialization
    void Start () {
        Auth();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void PlatformActivate()
    {
        PlayGamesPlatform.Activate();
        Debug.Log("activate");
    }

    public void RevealAchieve1()
    {
        // Reporting 100 percent unlocks the achievement outright; BattleManager may call this
        // again and again once a threshold is passed.
        Social.ReportProgress(achievement1, 100.0f, (bool success) =>
        {
        });
    }

    public void RevealAchieve2()
    {
        Social.ReportProgress(achievement2, 100.0f, (bool success) =>
        {
        });
    }

    public void RevealAchieve3()
    {
        Social.ReportProgress(achievement3, 100.0f, (bool success) =>
        {
        });
    }

    public void RevealAchieve4()
    {
        Social.ReportProgress(achievement4, 100.0f, (bool success) =>
        {
        });
    }

    public void RevealAchieve5()
    {
        Social.ReportProgress(achievement5, 100.0f, (bool success) =>
        {
        });
    }

    public void PostingScore(int score)
    {
        Social.ReportScore(score, leaderboard, (bool success) =>
        {
        });
    }

    public void Auth()
    {
        // Sign-in is asynchronous and its result is only logged; later Social calls don't check
        // it.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("success");
            }
            else
                Debug.Log("fail");
        });
    }

    public void ShowLeader()
    {
        Social.ShowLeaderboardUI();
    }

    public void ShowAchieve()
    {
        Social.ShowAchievementsUI();
    }
}
