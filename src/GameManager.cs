/*
 * Runs the car game's flow. A menu loop spawns decorative cars once a second, and StartGame swaps
 * it for a spawner driven by chapter data. Update turns a press on a car into a ClickCar call, and
 * a drag of more than 40 pixels into a CarMove toward the release point. State gates input and
 * scoring, and Time.timeScale freezes play on pause and game over. A finished rewarded video from
 * either ad path calls GameLive to resume spawning after a game over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameDataEditor;
using UnityEngine.Advertisements;
using anysdk;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// 车辆开始的位置
    /// </summary>
    public Transform[] carStartPosArray;

    /// <summary>
    /// 菜单中随机创建的车辆
    /// </summary>
    public GameObject[] menuCarArray;

    /// <summary>
    /// Panels swapped by StartGame, GameOver and GameLive so that one of them is shown for each
    /// phase.
    /// </summary>
    public GameObject gameOverPanel;
    public GameObject menuPanel;
    public GameObject gamePanel;

    public Text scoreText;
    /// <summary>
    /// In this class only AddScore increments it, so the chapter threshold check compares a running
    /// total across chapters.
    /// </summary>
    private int score;

    /// <summary>
    /// The car pressed on mouse down and the screen position of that press; Update holds them until
    /// mouse up.
    /// </summary>
    private GameObject clickCar;
    private Vector3 clickPos = Vector3.zero;

    /// <summary>
    /// 不创建车辆的位置
    /// </summary>
    private List<Transform> notCreaterPosList = new List<Transform>();

    /// <summary>
    /// Level number turned into the string key for GDEChapterData, e.g. level 1 loads "1"; AddScore
    /// increments it.
    /// </summary>
    private int chapterLevel = 1;

    /// <summary>
    /// Current chapter, shared by CreateCar (cars and timers) and AddScore (score threshold); it
    /// stays null until CreateCar first runs.
    /// </summary>
    private GDEChapterData chapter;

    public enum GameState
    {
        MENU,
        PAUSE,
        GAMING,
        OVER
    }
    private GameState state;
    public GameState State
    {
        get { return state; }
        set { state = value; }
    }

    public int Score
    {
        get { return score; }
        set { score = value; }
    }


    /// <summary>
    /// Handle of whichever spawner coroutine is running, so that StartGame and GameOver can stop
    /// it.
    /// </summary>
    private Coroutine runCoroutine;

    private AdMobShow adShow;

    /// <summary>
    /// One-shot flag so Update asks for the banner only on its first frame.
    /// </summary>
    private bool isShowBanner;

    /// <summary>
    /// Set in Start; Update and the pause and game-flow methods call it, so they rely on Start
    /// having run.
    /// </summary>
    AnySDKAds anyads;

    private void Awake()
    {
        adShow = GetComponent<AdMobShow>();

    }

    // Use this for initialization
    void Start ()
    {

        // The menu spawner keeps running until StartGame stops it through this handle.
        runCoroutine = StartCoroutine(MenuCreateCar());

        anyads = AnySDKAds.getInstance();
        // Registers this component and a method name; ad results come back to AdsExternalCall by
        // that name.
        anyads.setListener(this, "AdsExternalCall");
    }
    /**
     *	AdsResult.onAdsResult().
     *	@param msg : Callback message from developer. Include code and msg. Province with JSon structure.
    {
        "code":1,
        "msg:":"ads is showing online."
    }
     */
    private void AdsExternalCall(String msg)
    {
        Debug.Log("AdsExternalCall(" + msg + ")");
        // The message is parsed into a string dictionary; a missing "code" or "msg" key makes the
        // indexers below throw.
        Dictionary<string, string> dict = AnySDKUtil.stringToDictionary(msg);
        int code = Convert.ToInt32(dict["code"]);
        string codeMsg = dict["msg"];

        // Only code 7, a finished reward video, acts; every other result is ignored.
        switch (code)
        {
            case 0://AdsResultCode.kAdsReceived
                break;
            case 1://AdsResultCode.kAdsShown  
                break;
            case 2://AdsResultCode.kAdsDismissed
                break;
            case 3://AdsResultCode.kAdsClicked
                break;
            case 4://AdsResultCode.kAdsFailedToReceive
                break;
            case 5://AdsResultCode.kAdsRewardRequest
                break;
            case 6://AdsResultCode.kAdsRewardCanceled
                break;
            case 7://AdsResultCode.kAdsRewardShowFinished
                GameLive();
                break;
            case 8://AdsResultCode.kAdsRewardFailedToShow
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// 菜单随机创建的车辆
    /// </summary>
    /// <returns></returns>
    IEnumerator MenuCreateCar()
    {
        // Removes any leftover cars so the menu starts empty.
        ClearAllCar();
        while (true)
        {          
            // Random.Range with ints excludes the upper bound, so both indices stay inside their
            // arrays.
            int randomCarIndex = UnityEngine.Random.Range(0, menuCarArray.Length);

            int randPos = UnityEngine.Random.Range(0, carStartPosArray.Length);
            Transform startPos = carStartPosArray[randPos];

            // The car is parented to the start point's parent and takes that parent's rotation.
            GameObject go = Instantiate(menuCarArray[randomCarIndex], startPos.position, startPos.parent.rotation, startPos.parent);
            // The collider is off, so menu cars can't be hit by the click raycast in Update;
            // ClearAllCar still finds them by tag.
            go.GetComponent<BoxCollider>().enabled = false;

            // WaitForSeconds uses scaled time, so this loop stalls while timeScale is 0.
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// 创建车辆
    /// </summary>
    /// <returns></returns>
    IEnumerator CreateCar()
    {
        // Removes the menu cars before chapter spawning begins.
        ClearAllCar();
        Dictionary<string, object> dic ;
        GameDataEditor.GDEDataManager.GetAllDataBySchema("Chapter",out dic);

        while (true)
        {
            // Reloaded on each pass, so a chapterLevel raised by AddScore takes effect from the
            // next round.
            chapter = new GDEChapterData(chapterLevel + string.Empty);
    
            // Reads the shared chapter field, which AddScore can replace in the middle of a round.
            for (int i = 0; i < chapter.cars.Count; i++)
            {
                GDECarDataData car = chapter.cars[i];

                // Prefab loaded from Resources by the car entry's name.
                GameObject carPrefab = (GameObject)Resources.Load(car.name, typeof(GameObject));
                Transform startPos = null;
               
                // Draws random start points until one is not in notCreaterPosList, yielding a
                // frame per try; if every point is blocked it waits until RemoveNotCreaterPos
                // frees one.
                while (startPos == null)
                {
                    int randPos = UnityEngine.Random.Range(0, carStartPosArray.Length);
                    startPos = carStartPosArray[randPos];
                    if (notCreaterPosList.Contains(startPos))
                    {
                        startPos = null;
               
                    }

                    yield return null;
                }

                GameObject go = Instantiate(carPrefab, startPos.position, startPos.parent.rotation, startPos.parent);
                // Only cars spawned here get AddScore set; menu cars never do.
                go.GetComponent<Car>().AddScore = true;

                // Float Random.Range includes both ends, e.g. min 1 and max 3 gives a delay of 1
                // to 3 seconds; it is scaled time, so spawning halts while paused.
                float randomTimer = UnityEngine.Random.Range(chapter.minTimer, chapter.maxTimer);
                yield return new WaitForSeconds(randomTimer);
            }
        }
    }
    /// <summary>随机获取一个位置</summary>
    /// <returns></returns>
    Transform GetStartPos()
    {
        int randPos = UnityEngine.Random.Range(0,carStartPosArray.Length);
        Transform startPos = carStartPosArray[randPos];
        if (notCreaterPosList.Contains(startPos))
        {

        }

        return startPos;
    }

    // Update is called once per frame
    void Update ()
    {
        if (!isShowBanner)
        {
            isShowBanner = true;
            if (anyads.isAdTypeSupported(AdsType.AD_TYPE_BANNER))
            {
                anyads.showAds(AdsType.AD_TYPE_BANNER, 1);
            }
        }
        // Clicks are ignored outside GAMING, so the menu, pause and game-over states never move
        // cars.
        if (State != GameState.GAMING)
        {
            return;
        }

        if(Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit RayHit;

            bool isHit = Physics.Raycast(ray, out RayHit);
            if (isHit)
            {
                // Only objects tagged Car are grabbed, and the collider's own object is kept, so
                // the Car component must sit on that object.
                if (RayHit.collider.tag == "Car")
                {
                    clickCar = RayHit.collider.gameObject;
 
                    clickPos = Input.mousePosition;
  
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {

            if (clickCar != null)
            {
                Car car = clickCar.GetComponent<Car>();
                // Screen-space drag from press to release.
                Vector3 distance = Input.mousePosition - clickPos;

                // ClickCar runs on every release of a grabbed car, whether or not it was dragged.
                car.ClickCar();
                print(distance);
                // Either axis beyond 40 pixels counts as a drag: (100,200) to (130,250) gives dy
                // 50 and moves the car, while (100,200) to (130,230) only clicks.
                if (Mathf.Abs(distance.x) > 40 || Mathf.Abs(distance.y) > 40)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit RayHit;

                    // A second raycast finds the world point under the release position as the
                    // move target; with no hit the car isn't moved.
                    bool isHit = Physics.Raycast(ray, out RayHit);

                    if (isHit)
                    {
                        car.CarMove(RayHit.point);
                    }

                }

              // Cleared so that a later release without a new press does nothing.
              clickCar = null;

            }
        }
	}
    /// <summary>清理所有的车</summary>
    private void ClearAllCar()
    {
        // Finds only active objects tagged Car.
        GameObject[] cars= GameObject.FindGameObjectsWithTag("Car");
        for (int i = 0; i < cars.Length; i++)
        {
            Destroy(cars[i].gameObject);
        }
    }

    /// <summary>添加出生时车辆的位置</summary>
    /// <param name="pos"></param>
    public void AddNotCreaterPos(Transform pos)
    {
        // Duplicates are skipped, so a position is listed at most once.
        if (!notCreaterPosList.Contains(pos))
        {
            notCreaterPosList.Add(pos);
        }
    }


    /// <summary>移除出生时车辆的位置</summary>
    /// <param name="pos"></param>
    public void RemoveNotCreaterPos(Transform pos)
    {
        if (notCreaterPosList.Contains(pos))
        {
            notCreaterPosList.Remove(pos);
        }
    }
    /// <summary>暂停</summary>
    public void PauseGame()
    {
        // Shows a fullscreen ad when supported, then freezes scaled time, which also stalls the
        // spawner's waits.
        if (anyads.isAdTypeSupported(AdsType.AD_TYPE_FULLSCREEN))
        {
            anyads.showAds(AdsType.AD_TYPE_FULLSCREEN, 1);
        }

        State = GameState.PAUSE;
        Time.timeScale = 0;
        
    }
    /// <summary>回复游戏</summary>
    public void ResumeGame()
    {
        if (anyads.isAdTypeSupported(AdsType.AD_TYPE_FULLSCREEN))
        {
            // Preloads a fullscreen ad for the next pause or game over.
            anyads.preloadAds(AdsType.AD_TYPE_FULLSCREEN, 1);
        }

        State = GameState.GAMING;
        Time.timeScale = 1;
    }

    /// <summary>添加分数</summary>
    public void AddScore()
    {
        if (State != GameState.GAMING)
            return;

        Score += 1;
        scoreText.text = Score + string.Empty;

        if(chapter!=null && Score>=chapter.score)
        {
            chapterLevel++;
            GDEChapterData newChapter = new GDEChapterData(chapterLevel + string.Empty);
            chapter = newChapter == null ? chapter : newChapter;
        }
    }

    /// <summary>点击开始游戏</summary>
    public void StartGame()
    {

        if (anyads.isAdTypeSupported(AdsType.AD_TYPE_FULLSCREEN))
        {
            anyads.preloadAds(AdsType.AD_TYPE_FULLSCREEN, 1);
        }

        if (anyads.isAdTypeSupported(AdsType.AD_TYPE_REWARD))
        {
            anyads.preloadAds(AdsType.AD_TYPE_REWARD, 1);
        }

        // Set before spawning starts so input and scoring work at once.
        State = GameState.GAMING;
          
        menuPanel.SetActive(false);
        gamePanel.SetActive(true);

        // Stops the menu spawner; CreateCar then clears the menu cars.
        StopCoroutine(runCoroutine);
        runCoroutine= StartCoroutine(CreateCar());

        if (anyads.isAdTypeSupported(AdsType.AD_TYPE_BANNER))
        {
            anyads.hideAds(AdsType.AD_TYPE_BANNER, 1);
        }

    }
    /// <summary>游戏结束</summary>
    public void GameOver()
    {    
        GetComponent<AudioSource>().Play();

        int random = UnityEngine.Random.Range(0, 4);
        if (random >= 1 && random < 2)
        {

        }

        if (anyads.isAdTypeSupported(AdsType.AD_TYPE_FULLSCREEN))
        {
            anyads.showAds(AdsType.AD_TYPE_FULLSCREEN, 1);
        }

        // OVER blocks input and scoring, timeScale 0 freezes scaled-time motion, and the spawner
        // is stopped outright.
        State = GameState.OVER;
        Time.timeScale = 0;
        StopCoroutine(runCoroutine);    
        gamePanel.SetActive(false);
        gameOverPanel.SetActive(true);
    }

    /// <summary>继续玩</summary>
    public void GameLive()
    {
        if (anyads.isAdTypeSupported(AdsType.AD_TYPE_FULLSCREEN))
        {
            anyads.preloadAds(AdsType.AD_TYPE_FULLSCREEN, 1);
        }

        // Resumes after a game over: unfreezes time, clears the cars left on the board and starts
        // a fresh CreateCar, keeping Score and chapterLevel.
        State = GameState.GAMING;
        Time.timeScale = 1;
        ClearAllCar();
        runCoroutine = StartCoroutine(CreateCar());

        gamePanel.SetActive(true);
        gameOverPanel.SetActive(false);


    }

    /// <summary>显示奖励视频</summary>
    public void ShowRewardVideo()
    {
        ShowRewardedAd();
    }

    public void ShowRewardedAd()
    {
        // If the rewardedVideo placement isn't ready, nothing is shown and no callback fires.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }

    }
    /// <summary>
    /// Only a finished video calls GameLive; skipped or failed results are just logged.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                print("the ad was successfully shown");
                GameLive();
                break;
            case ShowResult.Skipped:
                print("the ad was skipped before reaching the end");
                break;
            case ShowResult.Failed:
                print("the ad failed to be shown");
                break;
        }
    }
}
