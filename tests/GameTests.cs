/*
 * Drives the game through Example's command handling with seed 1, then checks GameManager state,
 * score texts, panel flags, car positions and PlayerPrefs. Each test rebuilds scene 0 through
 * Example.Load. Statics such as Time, PlayerPrefs and the AnySDK instance outlive a test, so the
 * assembly runs tests one at a time. Screen points are worked out with the same 400 + 40 ×
 * position mapping that Example prints, so taps land on a car's centre.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameDataEditor;
using UnityEngine;
using Xunit;
using State = GameManager.GameState;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static GameManager gm => Example.gm;
    static GameObject[] Cars => GameObject.FindGameObjectsWithTag("Car");
    /// <summary>
    /// Reads a private GameManager field by reflection; a wrong name makes GetField return null,
    /// and GetValue then throws NullReferenceException.
    /// </summary>
    static T Field<T>(string name) => (T)typeof(GameManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gm);
    static string Pixel(GameObject car, float dx = 0, float dy = 0) => $"{400 + car.transform.position.x * 40 + dx} {400 + car.transform.position.z * 40 + dy}";

    static GameObject Play()
    {
        Example.Load(1);
        Example.Run("wait 2");
        Example.Run("start");
        // Single throws unless exactly one car is active right after start.
        return Cars.Single();
    }

    [Fact]
    public void MenuSpawnsACarASecondAtAStartPositionWithItsColliderOff()
    {
        Example.Load(1);
        Assert.Contains(gm.carStartPosArray, p => p.position.Equals(Cars.Single().transform.position));
        Example.Run("wait 1.5");
        Assert.Equal(2, Cars.Count(c => !c.GetComponent<BoxCollider>().enabled));
    }

    [Fact]
    public void StartSwapsPanelsAndSpawnsLevelCarsThatScoreWhenTheyDriveOff()
    {
        GameObject car = Play();
        Assert.True(car.GetComponent<Car>().AddScore && gm.gamePanel.activeSelf && !gm.menuPanel.activeSelf);
        // At Car's default speed of 4, a car starting 9 units behind the centre travels 19.5
        // units, about 4.9 s, before its box clears the ground's edge at 10.
        Example.Run("wait 6");
        Assert.Equal((State.GAMING, "1", false), (gm.State, gm.scoreText.text, Cars.Contains(car)));
    }

    [Fact]
    public void TapsStopAndStartACarAndOnlyALongSwipeTurnsIt()
    {
        GameObject car = Play();
        Vector3 forward = car.transform.forward;
        Example.Run($"tap {Pixel(car)}");
        Vector3 at = car.transform.position;
        Example.Run("wait 1");
        Assert.Equal(at, car.transform.position);
        // A 30-pixel drag, under one unit each way, keeps the heading yet sets the stopped car
        // moving again.
        Example.Run($"swipe {Pixel(car)} {Pixel(car, 30, 30)}");
        Assert.Equal(forward, car.transform.forward);
        Assert.NotEqual(at, car.transform.position);
        // (forward.z, −forward.x) is at a right angle to the heading, and 200 pixels is 5 units;
        // in one second at speed 4 the car must go over 3 units that way and almost none along its
        // old heading.
        Example.Run($"swipe {Pixel(car)} {Pixel(car, forward.z * 200, -forward.x * 200)}");
        at = car.transform.position;
        Example.Run("wait 1");
        Vector3 d = car.transform.position - at;
        Assert.True(d.x * forward.z - d.z * forward.x > 3 && Math.Abs(d.x * forward.x + d.z * forward.z) < 0.3);
    }

    [Fact]
    public void PauseAndResumeAlternateTheButtonsAndStopAndRestartTime()
    {
        GameObject car = Play();
        GamePanel panel = gm.gamePanel.GetComponent<GamePanel>();
        Example.Run("pause");
        Vector3 at = car.transform.position;
        Example.Run("wait 3");
        // With timeScale 0 each frame's deltaTime is 0, so the car stays put.
        Assert.Equal((State.PAUSE, 0f, false, at), (gm.State, Time.timeScale, panel.pauseButton.gameObject.activeSelf, car.transform.position));
        Example.Run("resume");
        Assert.Equal((State.GAMING, 1f, false), (gm.State, Time.timeScale, panel.resumeButton.gameObject.activeSelf));
        Assert.NotEqual(at, car.transform.position);
    }

    [Fact]
    public void TouchingCarsEndTheGameOnceAndTheBestIsShownAndKept()
    {
        PlayerPrefs.SetInt("hisScore", 8);
        Play();
        // Twelve points lift the score above the stored best of 8.
        Enumerable.Range(0, 12).ToList().ForEach(i => gm.AddScore());
        TextWriter stdout = Console.Out, log = new StringWriter();
        Console.SetOut(log);
        Example.Run("wait 60");
        Console.SetOut(stdout);
        // Splitting the captured log on the AnySDK show line and skipping the first piece counts
        // the fullscreen ads shown during the minute; exactly one is expected.
        Assert.Single(log.ToString().Split("show AD_TYPE_FULLSCREEN").Skip(1));
        GameOverPanel panel = gm.gameOverPanel.GetComponent<GameOverPanel>();
        int score = gm.Score;
        Assert.Equal((true, score + "", score + ""), (gm.gameOverPanel.activeSelf, panel.scoreText.text, panel.hisScoreText.text));
        Example.Run("restart");
        Assert.Equal((0, true, score), (gm.Score, gm.menuPanel.activeSelf, PlayerPrefs.GetInt("hisScore")));
    }

    [Fact]
    public void RewardFromEitherAdRevivesWithTheScoreKeptButAFailedOneDoesNot()
    {
        Play();
        Example.Run("wait 60");
        int score = gm.Score;
        // A message with code 8 leaves the game over, while code 7 revives it with the score kept.
        Example.Run("sdk {\"code\":8,\"msg\":\"failed\"}");
        Assert.Equal(State.OVER, gm.State);
        Example.Run("sdk {\"code\":7,\"msg\":\"finished\"}");
        Assert.Equal((State.GAMING, score, true), (gm.State, gm.Score, gm.gamePanel.activeSelf));
        // The missing code throws out of Run, since only Main catches.
        Assert.Throws<KeyNotFoundException>(() => Example.Run("sdk {\"msg\":\"no code\"}"));
        Example.Run("wait 60");
        score = gm.Score;
        GameOverPanel panel = gm.gameOverPanel.GetComponent<GameOverPanel>();
        Assert.Equal((score + "", true), (panel.scoreText.text, PlayerPrefs.GetInt("hisScore") >= score));
        Example.Run("reward");
        Assert.Equal((State.GAMING, score, 1f), (gm.State, gm.Score, Time.timeScale));
    }

    [Fact]
    public void ACarOnAStartPositionBlocksItUntilItLeavesOrIsCleared()
    {
        GameObject car = Play();
        Transform road = car.transform.parent;
        // Marks the other three start positions as taken; with the tapped car stopped on the
        // fourth, no new car can appear.
        gm.carStartPosArray.Where(p => p.parent != road).ToList().ForEach(gm.AddNotCreaterPos);
        Example.Run($"tap {Pixel(car)}");
        Example.Run("wait 5");
        Assert.Single(Cars);
        gm.GameOver();
        Example.Run("reward");
        // After the revive, no position on this car's road is still marked taken.
        Assert.DoesNotContain(road, Field<List<Transform>>("notCreaterPosList").Select(p => p.parent));
        Example.Run("wait 4");
        Assert.Equal(2, Cars.Count(c => c.transform.parent == road));
    }

    [Fact]
    public void GameDataServesChaptersBySchemaAndScoringMovesPlayToTheNextChapter()
    {
        Assert.True(GDEDataManager.GetAllDataBySchema("Chapter", out Dictionary<string, object> chapters));
        Assert.Equal(new[] { "1", "2", "3" }, chapters.Keys);
        Assert.False(GDEDataManager.GetAllDataBySchema("Level", out chapters));
        GDEChapterData chapter = new GDEChapterData("1");
        Assert.Equal((2f, 3f, 10, "Car1 Car2"), (chapter.minTimer, chapter.maxTimer, chapter.score, string.Join(" ", chapter.cars.Select(c => c.name))));
        Play();
        // Nine points stay in chapter 1, whose score is 10; the tenth moves play to chapter 2.
        Enumerable.Range(1, 9).ToList().ForEach(i => gm.AddScore());
        Assert.Equal(1, Field<int>("chapterLevel"));
        gm.AddScore();
        Assert.Equal(2, Field<int>("chapterLevel"));
    }
}
