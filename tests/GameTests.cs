using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the app afresh on the example's scenes and plays as a player would.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // Destroy takes the leftover manager out of the scene even if it was kept across loads;
        // the quit flag and sound list are statics, so they are reset here as well.
        if (GPGSManager.instance) Object.Destroy(GPGSManager.instance.gameObject);
        Engine.quit = false;
        Engine.played.Clear();
        Host.Register();
        SceneManager.LoadScene("title");
    }

    static BattleManager StartRound()
    {
        Host.Command("BattleScene");
        // Up to 200 one-frame waits, at most 4 s, for the aims to appear; the round's manager is
        // then read from its static.
        for (int i = 0; i < 200 && Aims().Length == 0; i++) Host.Wait(Host.Step);
        return BattleManager.instance;
    }

    static Transform[] Aims()
    {
        // Sorting by x makes indices 0, 1 and 2 the lanes at -1.8, 0 and 1.8, as the banner test
        // asserts.
        return Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == "aim").OrderBy(t => t.position.x).ToArray();
    }

    static float Bar()
    {
        // The HP bar's fill is its x scale, the same value Print shows.
        return BattleManager.instance.HPindicator.transform.localScale.x;
    }

    // Puts a zombie (kind 0) or a bystander (kind 1) gap above a lane's aim and shoots that lane.
    static void Hit(int lane, float gap = 0, int kind = 0)
    {
        Vector3 aim = Aims()[lane].position;
        // No frame runs between the spawn and the shot, so the walker is exactly gap above the aim
        // when the shot lands; the copy has had Awake but not yet Start.
        Object.Instantiate(BattleManager.instance.target[kind], new Vector2(aim.x, aim.y + gap), Quaternion.identity);
        Host.Command("Shot " + lane);
    }

    [Fact]
    public void LaunchSignsInAndKeepsOneManager()
    {
        PlayGamesPlatform.Instance.authenticated = false;
        Host.Wait(Host.Step);
        Host.Command("BattleScene");
        Host.Command("GoStartScene");
        Assert.Same(GPGSManager.instance, Object.FindObjectsOfType<GPGSManager>().Single());
        Assert.True(PlayGamesPlatform.Instance.authenticated);
    }

    [Fact]
    public void RoundShowsTheBannerThenAimsAndSpawnsWalkers()
    {
        Host.Command("BattleScene");
        Host.Wait(Host.Step);
        BattleManager bm = BattleManager.instance;
        Assert.Equal("WAVE 1", bm.WaveInfo.transform.Find("wavenum").GetComponent<Text>().text);
        // 75 frames; by then the banner is expected to be gone and the three aims placed.
        Host.Wait(1.5f);
        Assert.Equal(new[] { -1.8f, 0f, 1.8f }, Aims().Select(a => a.position.x));
        Assert.All(Aims(), a => Assert.InRange(a.position.y, -2f, 0f));
        Assert.False(bm.WaveInfo.activeSelf || bm.readyPanel.activeSelf);
        Assert.Contains("start", Engine.played);
        for (int i = 0; i < 200 && Object.FindObjectsOfType<Enemy>().Length == 0; i++) Host.Wait(Host.Step);
        Transform walker = Object.FindObjectsOfType<Enemy>()[0].transform;
        Assert.Contains(walker.position.x, new[] { -1.8f, 0f, 1.8f });
        Assert.True(walker.position.y >= 6);
        float y = walker.position.y;
        // 25 frames; the expected fall of 1.7 works out to 3.4 units per second.
        Host.Wait(0.5f);
        Assert.Equal(y - 1.7f, walker.position.y, 3);
    }

    [Fact]
    public void ShotsScoreByGapWithTheComboBonus()
    {
        BattleManager bm = StartRound();
        Hit(0);
        Assert.Equal("5", bm.scoreText.text);
        Assert.Equal(0.73f, Bar(), 3);
        Hit(1, 0.3f);
        Assert.Equal("9", bm.scoreText.text);
        Assert.Equal(0.74f, Bar(), 3);
        Hit(2, -0.7f);
        Assert.Equal("12", bm.scoreText.text);
        Assert.Equal(0.74f, Bar(), 3);
        Assert.Equal("3 COMBO", bm.combo.text);
        Assert.Contains("gun", Engine.played);
        Assert.Contains(Engine.played, s => s.StartsWith("monDie"));
    }

    [Fact]
    public void BystanderShotAndMissCostHpAndTheCombo()
    {
        BattleManager bm = StartRound();
        Hit(0);
        Hit(1, 0, 1);
        Assert.Equal(0.53f, Bar(), 3);
        Assert.False(bm.comboText.activeSelf);
        Host.Command("Shot 2");
        Assert.Equal(0.43f, Bar(), 3);
        Hit(0);
        Assert.Equal("10", bm.scoreText.text);
    }

    [Fact]
    public void BottomLineTakesHpForZombiesAndGivesHpForBystanders()
    {
        BattleManager bm = StartRound();
        Hit(0);
        // Spawned 1.5 above the bottom line's centre, beyond the 1.3 the box test needs, so it
        // must walk down during the 0.1 s wait before it triggers.
        Object.Instantiate(bm.target[0], new Vector2(0, -3.5f), Quaternion.identity);
        Host.Wait(0.1f);
        Assert.Equal(0.63f, Bar(), 2);
        Assert.False(bm.comboText.activeSelf);
        Object.Instantiate(bm.target[1], new Vector2(0, -3.5f), Quaternion.identity);
        Host.Wait(0.1f);
        Assert.Equal(0.65f, Bar(), 2);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
    }

    [Fact]
    public void HpDrainsOnePerSecondAtWaveOne()
    {
        StartRound();
        float bar = Bar();
        Host.Wait(1f);
        // 50 frames, expected to drain 0.01 from the bar.
        Assert.Equal(bar - 0.01f, Bar(), 3);
    }

    [Fact]
    public void TenthKillClearsTheWaveAndPlayResumesFaster()
    {
        BattleManager bm = StartRound();
        // i % 3 cycles through lanes 0, 1 and 2, each zombie placed with no gap.
        for (int i = 0; i < 10; i++) Hit(i % 3);
        Assert.Equal("WAVE 2", bm.WaveInfo.transform.Find("wavenum").GetComponent<Text>().text);
        Assert.True(bm.WaveInfo.activeSelf);
        Assert.Equal(3f, bm.mSpeed);
        Assert.Empty(Aims());
        // 150 frames for the next wave's aims to return.
        Host.Wait(3f);
        Assert.Equal(3, Aims().Length);
        Assert.False(bm.WaveInfo.activeSelf);
    }

    [Fact]
    public void HpNeverExceedsTheMaximum()
    {
        BattleManager bm = StartRound();
        for (int i = 0; i < 10; i++) Hit(0);
        Object.Instantiate(bm.target[1], new Vector2(0, -3.5f), Quaternion.identity);
        Host.Wait(0.1f);
        Assert.Equal(1f, Bar());
    }

    [Fact]
    public void HpOutOffersOneContinueThenEndsTheRound()
    {
        BattleManager bm = StartRound();
        for (int i = 0; i < 4; i++) Hit(i % 3, 0, 1);
        Assert.False(bm.contPanel.activeSelf);
        // The continue panel is expected only after one more frame, not on the fourth shot itself.
        Host.Wait(Host.Step);
        Assert.True(bm.contPanel.activeSelf);
        Assert.Empty(Aims());
        Host.Command("ShowAd");
        Host.Wait(Host.Step);
        Assert.True(bm.readyPanel.activeSelf);
        Assert.Equal(0.7f, Bar(), 3);
        Host.Command("AimSetting");
        // Shot 0 with nothing placed is a miss; seven of them are expected to empty the bar and
        // show the result.
        for (int i = 0; i < 7; i++) Host.Command("Shot 0");
        Assert.True(bm.Result.activeSelf);
        Assert.Equal("0", bm.currentScore.text);
        Assert.Equal(PlayerPrefs.GetInt("BestScore").ToString(), bm.BestScore.text);
    }

    [Fact]
    public void BestScoreOutlivesALowerRoundAndIsPosted()
    {
        BattleManager first = StartRound();
        Hit(0);
        // Eight misses in lane 1 are expected to bring up the continue panel.
        for (int i = 0; i < 8; i++) Host.Command("Shot 1");
        Assert.True(first.contPanel.activeSelf);
        Host.Command("GameOver");
        string best = first.BestScore.text;
        Assert.True(int.Parse(best) >= 5);
        Host.Command("GoStartScene");
        BattleManager second = StartRound();
        for (int i = 0; i < 7; i++) Host.Command("Shot 1");
        Host.Command("GameOver");
        Assert.Equal("0", second.currentScore.text);
        Assert.Equal(best, second.BestScore.text);
        Assert.Equal(int.Parse(best), PlayGamesPlatform.Instance.scores[GPGSIDs.leaderboard_high_score]);
    }

    [Fact]
    public void AchievementsUnlockAtTheirThresholds()
    {
        HashSet<string> unlocked = PlayGamesPlatform.Instance.achievements;
        // The set is static on the shared platform instance, so unlocks from earlier tests are
        // cleared first.
        unlocked.Clear();
        StartRound();
        for (int i = 0; i < 4; i++) Hit(0, 0, 1);
        Assert.DoesNotContain(GPGSIDs.achievement_dont_kill_people, unlocked);
        Hit(0, 0, 1);
        Assert.Contains(GPGSIDs.achievement_dont_kill_people, unlocked);
        for (int i = 0; i < 9; i++) Hit(1);
        Assert.DoesNotContain(GPGSIDs.achievement_zombie_killer, unlocked);
        Hit(1);
        Assert.Contains(GPGSIDs.achievement_zombie_killer, unlocked);
    }

    [Fact]
    public void EscapeOpensTheQuitPanelInBothScenes()
    {
        GameManager gm = Object.FindObjectsOfType<GameManager>().Single();
        // Holds Escape for a single frame.
        Host.Command("esc");
        Assert.True(gm.endPanel.activeSelf);
        Host.Command("EndAppOffPanel");
        Assert.False(gm.endPanel.activeSelf);
        BattleManager bm = StartRound();
        Host.Command("esc");
        Assert.True(bm.endPanel.activeSelf);
        Host.Command("EndAppOffPanel");
        Assert.False(bm.endPanel.activeSelf);
        Host.Command("AppOff");
        // Application.Quit only sets the flag; the test process keeps running.
        Assert.True(Engine.quit);
    }

    [Fact]
    public void HitEffectsVanishAfterOneSecond()
    {
        StartRound();
        Hit(0);
        // One zombie hit is expected to leave two effect copies carrying TimeDestroy.
        Assert.Equal(2, Object.FindObjectsOfType<TimeDestroy>().Length);
        // 55 frames.
        Host.Wait(1.1f);
        Assert.Empty(Object.FindObjectsOfType<TimeDestroy>());
    }
}
