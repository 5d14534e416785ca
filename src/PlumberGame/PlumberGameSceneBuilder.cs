/*
 * Builds and runs one plumber puzzle board inside the main game view or, when GamingView is null,
 * the guide view. BuildScene lays out a widthNum × heightNum grid of cells from the current level
 * data and puts a road piece over each cell whose config has a non-zero RoadsId. It wires each
 * piece's CheckConnect and CheckWin events back here and hands the mixed cell/road list to a
 * PlumberPuzzleKiller, which recolours connected roads and decides the win. On a win, cars drive
 * the solved paths, then GamePassAction shows a clearance view whose callback tears the scene down
 * with DestroyScene and loads the next level, the next daily puzzle, or leaves the guide. GameHint
 * turns a few wrong pieces to their solved rotation.
 */
using DG.Tweening;
using GiftAdsShow;
using System;
using System.Collections.Generic;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace PlumberGame
{
    /// <summary>
    /// Holds one board's game objects between BuildScene and DestroyScene. Whether GamingView is
    /// null decides, throughout, which view is used and which win and next-level branch runs.
    /// </summary>
    public class PlumberGameSceneBuilder
    {
        //The width and height of the fixed game 
        private float GameAreaWidth;
        private float GameAreaHeight;
        /// <summary>
        /// When set, this view wins over GuideView in GetCurrentGameView, MoveCar and
        /// GamePassAction.
        /// </summary>
        public PlumberGameView GamingView;
        /// <summary>
        /// Read only in guide mode by PrepareNextLevel: if set, the gaming view opened after the
        /// guide is loaded with this level as a daily challenge.
        /// </summary>
        public PlumberGamelevel DailyPuzzleLevelData;
        public Action DailyPuzzlePassedAction;
        public PlumberGameGuideView GuideView;
        /// <summary>
        /// Set true when a hint starts and back to false as each hinted rotation finishes.
        /// </summary>
        public bool isplayHint ;
        /// <summary>
        /// One cell per board position, in the same order as the level's item configs, so Grids[i]
        /// is the cell under item i.
        /// </summary>
        public List<GameObject> Grids = new List<GameObject>();
        public List<GameObject> Roads = new List<GameObject>();
        /// <summary>
        /// Kept in the same order as Roads; GameHint walks these to find pieces whose rotation
        /// differs from the solution.
        /// </summary>
        public List<PlumberGameItem> RoadItems = new List<PlumberGameItem>();
        private PlumberPuzzleKiller puzzleKiller;
        /// <summary>
        /// One entry per item config: the road if that config has a road, otherwise the bare grid
        /// cell. This keeps indices aligned with the configs for PlumberPuzzleKiller.
        /// </summary>
        private List<GameObject> allitem = new List<GameObject>();
        private List<GameObject> blocks = new List<GameObject>();
        //car GameObject
        private List<GameObject> Cars = new List<GameObject>();
        private GameObject Car;
        private GameObject m_GridItem;
        private GameObject m_BlockItem;
        /// <summary>
        /// Coin balance when the builder was created; passed to the clearance views as StartCoin.
        /// </summary>
        private int StartCoin;
        /// <summary>
        /// Loads the car, grid and block prefabs once and snapshots the coin count. The board size
        /// in cells is not stored here but read live from the data manager.
        /// </summary>
        public PlumberGameSceneBuilder(float width, float height)
        {
            GameAreaHeight = height;
            GameAreaWidth = width;
            Car = Resources.Load<GameObject>("Gameitem/Car");
            m_GridItem = Resources.Load<GameObject>("Gameitem/grid");
            m_BlockItem = Resources.Load<GameObject>("Gameitem/block");
            StartCoin = InstanceHolder.CoinManager.Coins;
        }
        /// <summary>
        /// Read from the data manager on every access, so loading a new level's data changes this
        /// and the cell size at once.
        /// </summary>
        public int widthnum
        {
            get
            {
                
                return Singleton<PlumbergameDataManager>.Instance.PlumberCurrentleveldata.widthNum;
            }
        }
        public int heightNum
        {
            get
            {
              
                return Singleton<PlumbergameDataManager>.Instance.PlumberCurrentleveldata.heightNum;
            }
        }
        /// <summary>
        /// Cell size in UI units. For example, a 600-wide area with widthNum 6 gives 100 per cell.
        /// </summary>
        private float ItemWidth { get { return GameAreaWidth / widthnum; } }
        private float ItemHeight { get { return GameAreaHeight / heightNum; } }
        /// <summary>
        /// GamingView takes precedence, so guide mode is exactly the case where GamingView is null.
        /// </summary>
        private Transform GetCurrentGameView()
        {
            return GamingView == null ? GuideView.transform : GamingView.transform;

        }
        // Insert a block between the grid and the road to cover the road in order
        public void BuildBlcoks()
        {
            Transform view = GetCurrentGameView();
            Transform BlockView = view.Find("Blocks");
            // The Blocks container spans the whole area, and its GridLayoutGroup places each block
            // in a cell the size of one board cell. No positions are set by hand below.
            BlockView.GetComponent<RectTransform>().sizeDelta = new Vector2(GameAreaWidth, GameAreaHeight);
            BlockView.GetComponent<GridLayoutGroup>().cellSize = new Vector2(ItemWidth, ItemHeight);
            // One block per board cell. Each is tracked so DestroyScene can remove it.
            for (int i = 0; i < widthnum * heightNum; i++)
            {
                GameObject block = GameObject.Instantiate(m_BlockItem, BlockView);
                blocks.Add(block);
            }
        }
        //GenerateLevelMapScene
        public void BuildScene()
        {
            Transform view = GetCurrentGameView();
            // Set the parent object of the generated matrix
            Transform gameArea = view.Find("gameArea");
            // size of each cubeitem
            GameObject prefab = m_GridItem;
            // The cell size is written onto the shared prefab before cloning, so every
            // instantiated cell inherits it.
            prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemWidth, ItemHeight);
            // Generate all square grids
            for (int i = 0; i < widthnum * heightNum; i++)
            {
                GameObject cell = GameObject.Instantiate(prefab, gameArea);
                // Cells fill row by row from index 0. With widthNum 4 and 100×100 cells, i = 6
                // gives column 6 % 4 = 2 and row 6 / 4 = 1, which places it at (200, 100).
                cell.GetComponent<RectTransform>().anchoredPosition = new Vector3((i % widthnum) * ItemWidth, (i / widthnum) * ItemHeight, 0);

                // adjust the scale to 1
                cell.transform.localScale = Vector3.one;

                Grids.Add(cell);
            }

            // Get the current Roads layout information
            List<ItemCongfig> Roadsitems = Singleton<PlumbergameDataManager>.Instance.Itemdatas;
            for (int i = 0; i < Roadsitems.Count; i++)
            {
                // A RoadsId of 0 means the cell stays empty and the grid cell itself stands in
                // allitem.
                if (Roadsitems[i].RoadsId != 0)
                {

                    // The prefab is chosen by RoadsId, always the "_0" variant. Rotation is
                    // applied afterwards from the config rather than baked into the prefab.
                    prefab = Resources.Load<GameObject>("Gameitem/Road" + Roadsitems[i].RoadsId + "_" + 0);

                    RectTransform roadrect = prefab.GetComponent<RectTransform>();
                    // The size and centre pivot are set on the prefab so the spawned road matches
                    // one cell.
                    roadrect.sizeDelta = new Vector2(ItemWidth, ItemHeight);
                    roadrect.pivot = new Vector2(0.5f, 0.5f);
                    // The road spawns at the cell's world position. SetParent below keeps that
                    // world position, and the anchored offset then moves it by half a cell.
                    GameObject road = GameObject.Instantiate(prefab, Grids[i].transform.position, Quaternion.identity);
                    PlumberGameItem roaditem = road.GetComponent<PlumberGameItem>();
                    roaditem.Road = Roadsitems[i].clone();
                    road.transform.localRotation = Quaternion.Euler(Roadsitems[i].Rotation);
                    // Roads go under "Roads" by default. RoadsId 6 is reparented to "CrossRoads"
                    // and RoadsId 2 to "Exit", so these end up under different containers of the
                    // view.
                    road.transform.SetParent(view.Find("Roads"));
                    if (roaditem.Road.RoadsId == 6)
                    {
                        road.transform.SetParent(view.Find("CrossRoads"));
                    }
                    if (roaditem.Road.RoadsId == 2)
                    {
                        road.transform.SetParent(view.Find("Exit"));
                    }
                    // Shifts the centre-pivoted road by half a cell on each axis. With 100×100
                    // cells it moves +50, +50 from the cell's position.
                    road.GetComponent<RectTransform>().anchoredPosition = new Vector2(road.GetComponent<RectTransform>().anchoredPosition.x + ItemWidth / 2,
                    road.GetComponent<RectTransform>().anchoredPosition.y + ItemHeight / 2);
                    //// adjust the scale to 1
                    road.transform.localScale = Vector3.one;            
                    // Each piece reports back through these events. CheckWin lets the puzzle
                    // killer test the whole board, and CheckConnect recolours every road.
                    roaditem.CheckWin += CheckPlumberGameWin;
                    roaditem.CheckConnect += makeAllRoadChangeColor;
                    // index ties the piece to its config and grid cell. GameHint uses it to look
                    // up the solved config and highlight the cell.
                    roaditem.index = i;
                    // Outlet pairs must exist before ChangeColor, which reads OutLetPairs[0] and
                    // [1] for RoadsId 6 and 7.
                    roaditem.setOutletPairs();
                    ChangeColor(road, roaditem.Road.color);
                    RoadItems.Add(roaditem);
                    //set roads
                    Roads.Add(road);

                    allitem.Add(road);
                    //and set car in road
                    if(Roadsitems[i].RoadsId ==1)
                    {
                        // The car is created after ChangeColor, so CreateCar reads the road's
                        // current colour to pick the matching car sprite.
                        CreateCar(road.transform, view);
                    }
                }
                else
                {
                    allitem.Add(Grids[i]);
                }
            }

            //初始化谜题系统
            puzzleKiller = new PlumberPuzzleKiller(allitem);
            //让玩家知道路线通
            makeAllRoadChangeColor();
        }
        /// <summary>
        /// Spawns a car on a road with that road's position, rotation and cell size. The sprite is
        /// picked as "car_" plus the road's colour id. The car is recorded in Cars so DestroyScene
        /// removes it.
        /// </summary>
        private GameObject CreateCar(Transform CurPosition, Transform CurView)
        {
            GameObject car = GameObject.Instantiate(Car, CurPosition.position, CurPosition.rotation);
            car.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemWidth, ItemHeight);
            car.transform.SetParent(CurView.Find("Car"));
            car.GetComponent<RectTransform>().localScale = Vector3.one;
            car.GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("car_" + CurPosition.GetComponent<PlumberGameItem>().Road.color, "PlumberGame");
            Cars.Add(car);
            return car;
        }
        // clear the game scene
        public void DestroyScene()
        {
            for (int i = 0; i < Roads.Count; i++)
            {
                GameObject.DestroyImmediate(Roads[i]);
            }

            Roads = new List<GameObject>();
            RoadItems = new List<PlumberGameItem>();

            for (int i = 0; i < Grids.Count; i++)
            {
                GameObject.DestroyImmediate(Grids[i]);
            }

            Grids = new List<GameObject>();
            allitem = new List<GameObject>();
            for (int i = 0; i < Cars.Count; i++)
            {
                GameObject.DestroyImmediate(Cars[i]);
            }
            Cars = new List<GameObject>();
            for (int i = 0; i < blocks.Count; i++)
            {
                GameObject.DestroyImmediate(blocks[i]);
            }
            blocks = new List<GameObject>();
        }
        // next level
        public void reBuildScene(PlumberGamelevel curlevel)
        {
            DestroyScene();
            //load over map level
            GamingView.LoadGameView(curlevel);

        }
        /// <summary>
        /// Each request ensures that the currently connected pipe changes color in some way
        /// </summary>
        private void makeAllRoadChangeColor()
        {
            puzzleKiller.makeAllRoadChangeColor(ChangeColor);
        }

        /// <summary>
        /// Stores colorId on the road, then swaps in a material named "RoadColor" plus an id.
        /// RoadsId 6 and 7 have two images: the root uses the colour of the first outlet pair and
        /// the child "Image" uses the second, ignoring colorId. Every other road uses colorId
        /// directly. This method is also the callback the puzzle killer calls for each road it
        /// recolours.
        /// </summary>
        private void ChangeColor(GameObject road, int colorId)
        {
            var roaditem = road.GetComponent<PlumberGameItem>();
            roaditem.Road.color = colorId;

            if (roaditem.Road.RoadsId == 6 || roaditem.Road.RoadsId == 7)
            {
                road.GetComponent<Image>().material = Resources.Load<Material>("Materials/RoadColor" + roaditem.OutLetPairs[0].Color);
                road.transform.Find("Image").GetComponent<Image>().material = Resources.Load<Material>("Materials/RoadColor" + roaditem.OutLetPairs[1].Color);

            }
            else
            {
                road.GetComponent<Image>().material = Resources.Load<Material>("Materials/RoadColor" +colorId);
            }
        }
        // move cars along all paths from their start points to the end points
        private void MoveCar(List<GameObject> RoadsHead, List<PlumberGamePath> AllPathInGame)
        {
            // Input is blocked for the whole drive. In the gaming view, GameHadPass is also set.
            if(GamingView!=null)
            {
                GamingView.Notouch.SetActive(true);
                GamingView.GameHadPass = true;
            }
            else
            {
                GuideView.NoTouch.SetActive(true);
            }
            // Counts finished car moves across all paths. Only the move that brings the count to
            // AllPathInGame.Count triggers GamePassAction.
            int ComplateNum = 0;
            int RoadHeadindex = 0;
            int pathnum = 1;
            for (int i = 0; i < AllPathInGame.Count; i++)
            {
                // Consecutive paths with the same pathID form a group that shares one head. The
                // group's first path is driven by Cars[RoadHeadindex] with no delay.
                Cars[RoadHeadindex].GetComponent<PlumberGameCar>().DoMove(AllPathInGame[i].Outletpath.ToArray(), 0, () =>
                {
                    ComplateNum++;

                    if (ComplateNum == AllPathInGame.Count)
                    {
                        // With guide mode, or with the gaming view not skipping the car move, the
                        // win view is shown here. Otherwise this callback does nothing.
                        if ((GamingView != null && GamingView.hadSkipCarMove == false) || (GuideView != null))
                        {
                            GamePassAction(0);
                        }
                        
                    }
                });
                // Every further path in the same group gets a new car spawned at
                // RoadsHead[RoadHeadindex], delayed 0.5 s per extra car. With pathIDs A, A, A, B:
                // Cars[0] starts at once, two new cars start at 0.5 s and 1.0 s, then Cars[1]
                // drives B. The count then reaches 4.
                while (AllPathInGame.Count > i + 1 && AllPathInGame[i].pathID == AllPathInGame[i + 1].pathID)
                {
                    GameObject car = CreateCar(RoadsHead[RoadHeadindex].transform, GamingView != null ? GamingView.transform : GuideView.transform);
                    car.GetComponent<PlumberGameCar>().DoMove(AllPathInGame[i + 1].Outletpath.ToArray(), 0.5f * pathnum, () =>
                    {
                        ComplateNum++;
                        if (ComplateNum == AllPathInGame.Count)
                        {
                            //pass game'
                            if ((GamingView != null && GamingView.hadSkipCarMove == false) || (GuideView != null))
                            {
                                GamePassAction(0);
                            }
                        }
                    });
                    // go to the next path
                    i++;
                    // increase the wait time
                    pathnum++;
                }
                // The delay restarts for each group, and the next group uses the next car and the
                // next head.
                pathnum = 1;
                RoadHeadindex++;
            }
        }
        public void GameHint()
        {
            // Blocks input until the first hinted rotation finishes.
            isplayHint = true;
            GamingView.Notouch.SetActive(true);
            var hasCheck = false;
            List<ItemCongfig> configs = Singleton<PlumbergameDataManager>.Instance.successdatas;
            var incorrectItems  = new List<PlumberGameItem>();
            // Compares each road's rotation against the solved config at the same index. RoadsId 6
            // and 7 are also compared by exact Rotate value.
            foreach (var item in RoadItems)
            {
                if(!item.checkRightRotation(configs[item.index].Rotate))
                {
                    incorrectItems.Add(item);
                }
                if (item.Road.RoadsId == 6 && item.Road.Rotate != configs[item.index].Rotate)
                {
                    incorrectItems.Add(item);
                }
                if (item.Road.RoadsId == 7 && item.Road.Rotate != configs[item.index].Rotate)
                {
                    incorrectItems.Add(item);
                }
            }
            // Marks which incorrect items have been fixed: 0 means pending, 1 means already
            // picked.
            Dictionary<int, int> randomBook = new Dictionary<int, int>();
            for (int i = 0; i < incorrectItems.Count; i++)
            {
                randomBook.Add(i, 0);
            }
            //修理路的速度
            var rate = RoadItems.Count / 5f;
            for (int i = 0; i < rate; i++)
            {
                int index = UnityEngine.Random.Range(0, incorrectItems.Count);
                // When every entry is already marked, the hint stops early. With no incorrect
                // items the book is empty, so this returns on the first pass.
                var ifFixAll = true;
                foreach (var book in randomBook)
                {
                    if (book.Value == 0)
                    {
                        ifFixAll = false;
                    }

                }
                if (ifFixAll)
                {
                    return;
                }
                // Re-rolls until an unpicked item comes up; the check above ensures one still
                // exists.
                while (randomBook[index] == 1)
                {
                    index = UnityEngine.Random.Range(0, incorrectItems.Count);

                }
                randomBook[index] = 1;
                // Gets how many turns take the piece from its current Rotate to the solved one.
                // ItemRotated animates that many and then runs the callback.
                var rotatecount = incorrectItems[index].GetRotateNum(incorrectItems[index].Road.Rotate, configs[incorrectItems[index].index].Rotate);
                incorrectItems[index].ItemRotated(() =>
                {
                    // Only the first finished rotation restores input, recolours the board and
                    // checks for a win. hasCheck keeps the other callbacks from doing it again.
                    if(hasCheck == false)
                    {
                        GamingView.Notouch.SetActive(false);
                        makeAllRoadChangeColor();
                        CheckPlumberGameWin();
                        hasCheck = true;
                    }
                    // index is declared inside the loop body, so each callback highlights the cell
                    // of the item it rotated.
                    var highlight = Grids[incorrectItems[index].index].GetComponent<Image>();
                    highlight.sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("game_board_hint", "PlumberGame");
                    highlight.color = new Color(1f, 1f, 1f, 1f);
                    incorrectItems[index].isCurrent = true;
                    isplayHint = false;
                }, rotatecount);
                
            }
        }
        //检查是否通关
        private void CheckPlumberGameWin()
        {
            // Cars only drive once the puzzle killer reports the board solved. It supplies the
            // path heads and the ordered paths MoveCar pairs with cars.
            bool checkResult = puzzleKiller.CheckPlumberGameWin();
            if(checkResult)
            {
                MoveCar(puzzleKiller.RoadsHead, puzzleKiller.AllPathInGame);
            }
        }
        /// <summary>
        /// Display when the level is cleared 
        /// </summary>
        /// <param name="delaytime"></param>
        public void GamePassAction(float delaytime)
        {
            bool isguide = GamingView == null;
            if(isguide)
            {
                GuideView.NoTouch.SetActive(false);
                Singleton<PlumberGameManager>.Instance.CompletePlumberGuide();
                MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
                {
                    SlideCarGameClearance clearanceView = WindowManagerV2.ShowView("SlideCarGameClearanceView", (int)WindowLayerV2.Window, false, true, true).GetComponent<SlideCarGameClearance>();
                    clearanceView.from = "plumber";
                    clearanceView.gameObject.SetActive(true);
                    clearanceView.GameSelection = PlumberGameProgressManager.Instance;
                    clearanceView.GameGlobalIndex = -1;
                    clearanceView.IsFirstFinishThisGameLevel = true;
                    clearanceView.NextGameAction = PrepareNextLevel;
                }, delaytime);
            }
            else
            {
                //daily challenge 
                Singleton<HintDataManager>.Instance.GameDidPass(GamingView.GetHintUsageModel());
                GamingView.Notouch.SetActive(false);
                bool isDailyChallenge = GamingView.isDailyChallenge;
                // Daily passes show their clearance view at once, ignoring delaytime.
                if (isDailyChallenge)
                {
                    GamingView.DailyPuzzlePassed();
                    var clearanceView = WindowManagerV2.ShowView("SlideCarGameDailyPuzzleClearanceView", (int)WindowLayerV2.Window, false, true, true).GetComponent<DailyPuzzleClearanceView>();
                    clearanceView.gameObject.SetActive(true);
                    clearanceView.GameSelection = PlumberGameProgressManager.Instance;
                    clearanceView.from = "daily_plumber";
                    clearanceView.NextGameAction = PrepareNextDailyPuzzleLevel;
                    clearanceView.HintsUsed = PlumberGameView.HintsUsed;
                    clearanceView.StartCoin = StartCoin;
                    // The daily level's global index, plus one.
                    clearanceView.GameGlobalIndex = PlumberGameProgressManager.Instance.GameGlobalIndex(Singleton<DailyChallengesManager>.Instance.CurPlumber.chapter, Singleton<DailyChallengesManager>.Instance.CurPlumber.stage, Singleton<DailyChallengesManager>.Instance.CurPlumber.game) + 1;
                    // Progress is raised before it is read, so CurGameProgress and the logged
                    // value include this pass. For example, day index 0 and new progress 2 log
                    // "1_plumber_pipe_2".
                    Singleton<DailyChallengesManager>.Instance.addplumberProgress();
                    clearanceView.CurGameProgress = Singleton<DailyChallengesManager>.Instance.plumbergameProgress;//记录过关到第几关     
                    var day = Singleton<DailyChallengesManager>.Instance.curDailyChallengeIndex + 1; //记录每次天数
                    var curprogress = Singleton<DailyChallengesManager>.Instance.plumbergameProgress;
                    Singleton<EventLogger>.Instance.LogEvent("play_daily_puzzle", "game_info", day.ToString() + "_plumber_pipe_" + curprogress.ToString());
                }
                else
                {
                    var plumberlevel = Singleton<PlumberGameManager>.Instance.curlevel;
                    // Prior completion is read before DidPlay marks the level played. This way
                    // IsFirstFinishThisGameLevel reflects the state before this pass.
                    bool hasFinishedBefore = PlumberGameProgressManager.Instance.GameState(plumberlevel.chapter, plumberlevel.stage, plumberlevel.level) == GameCompleteState.played;
                    PlumberGameProgressManager.Instance.DidPlay(plumberlevel.chapter, plumberlevel.stage, plumberlevel.level);

                    Singleton<EventLogger>.Instance.LogPlayGame("plumber");

                    MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
                    {
                        SlideCarGameClearance clearanceView = WindowManagerV2.ShowView("SlideCarGameClearanceView", (int)WindowLayerV2.Window, false, true, true).GetComponent<SlideCarGameClearance>();
                        clearanceView.gameObject.SetActive(true);
                        clearanceView.from = "plumber";
                        clearanceView.GameSelection = PlumberGameProgressManager.Instance;
                        clearanceView.GameGlobalIndex = PlumberGameProgressManager.Instance.GameGlobalIndex(Singleton<PlumberGameManager>.Instance.curlevel.chapter, Singleton<PlumberGameManager>.Instance.curlevel.stage, Singleton<PlumberGameManager>.Instance.curlevel.level);
                        clearanceView.HintsUsed = PlumberGameView.HintsUsed;
                        clearanceView.StartCoin = StartCoin;
                        clearanceView.IsFirstFinishThisGameLevel = (hasFinishedBefore == false);
                        clearanceView.NextGameAction = PrepareNextLevel;
                    }, delaytime);          
                }
            }
        }
        /// <summary>
        /// Gaming mode works out the next level from the current one, may show an ad, and then
        /// enters that level in every ad outcome. Guide mode closes the guide and opens the gaming
        /// view. skipsAdsShow from the clearance view suppresses the ad.
        /// </summary>
        private void PrepareNextLevel(bool skipsAdsShow)
        {
            if (GamingView != null)
            {
                var oldLevel = Singleton<PlumberGameManager>.Instance.curlevel;
                PlumberGamelevel gameLevel = Singleton<PlumberGameManager>.Instance.GetNextLevel(oldLevel);
                GamingView.DisableReStartBtn();

                // An ad is shown only when the caller does not skip it, the player is not VIP, the
                // post-game ad control allows it and the interstitial privilege does not grant
                // ad-free play.
                bool shouldShowAd = !skipsAdsShow 
                                    && !MonoSingleton<PurchaseManager>.Instance.Is_Vip 
                                    && AfterFinishGameAdControl.CanShowAdAfterFinishGame()
                                    && !Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds();
                if (shouldShowAd)
                {
                    var levelIndex = PlumberGameProgressManager.Instance.GameGlobalIndex(oldLevel.chapter, oldLevel.stage, oldLevel.level);
                    // Real time is used so the interstitial duration logged below covers the time
                    // the ad was on screen.
                    var startTime = Time.realtimeSinceStartup;
                    Singleton<GiftAdsShow.GiftAdsShowManager>.Instance.ShowAdAfterFinishStage("plumber_finish_stage", levelIndex, 
                        completion =>
                        {
                            if (completion.showSuccess)
                            {
                                AfterFinishGameAdControl.DidShowAdAfterFinishGameSuccessfully();
                            }
                            if (completion.showSuccess && completion.adType == AdCompletionInfo.AdTypeInterstitial)
                            {
                                Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkImpressionOfInterstitials();
                                CarPuzzlesBehaviorEventsHelper.LogShowInterstitial("clear_level", completion.adPlatform, completion.placementId);
                                CarPuzzlesBehaviorEventsHelper.LogCompleteInterstitial(placementId: completion.placementId, platform: completion.adPlatform, duration: (int)(Time.realtimeSinceStartup - startTime));
                            }
                            else if (completion.showSuccess && completion.adType == AdCompletionInfo.AdTypeVideo)
                            {
                                CarPuzzlesBehaviorEventsHelper.LogShowVideo("clear_level", completion.adPlatform, completion.placementId, completion.showSuccess);
                                CarPuzzlesBehaviorEventsHelper.LogCompleteVideo(completion.placementId, completion.adPlatform, completion.hasReward);
                            }
                            // The next level loads inside the ad callback, whether or not the ad
                            // was shown, so play continues only after the ad finishes.
                            mEnterNextLevel(gameLevel);
                            CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(shouldShowAd, completion.adType, completion.showSuccess);
                        }
                    );
                }
                else
                {
                    mEnterNextLevel(gameLevel);
                    CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(shouldShowAd, "unknown", true);
                }
            }
            else
            {
                GuideView.CloseView();
                var dailyview = WindowManagerV2.ShowView("PlumberGamingView", (int)WindowLayerV2.Window, true, true, true).GetComponent<PlumberGameView>();
                // Without daily puzzle data, the gaming view opens but no level is loaded here.
                if (DailyPuzzleLevelData != null)
                {
                    dailyview.isDailyChallenge = true;
                    dailyview.LoadGameView(DailyPuzzleLevelData);
                    dailyview.DailyPuzzlePassed = DailyPuzzlePassedAction;
                }
            }
        }

        /// <summary>
        /// The order matters. The current level and its data are set first, so widthNum, heightNum
        /// and the item configs describe the new level. Then the old board is cleared, and only
        /// then does the view build the next one.
        /// </summary>
        private void mEnterNextLevel(PlumberGamelevel gameLevel)
        {
            Singleton<PlumberGameManager>.Instance.curlevel = gameLevel;
            Singleton<PlumbergameDataManager>.Instance.LoadPlumberGameData(gameLevel);
            DestroyScene();
            GamingView.EnterNextLevel(Singleton<PlumberGameManager>.Instance.curlevel);
        }
        private void PrepareNextDailyPuzzleLevel(bool skipads)
        {
            // Once daily progress reaches 3, the window closes and the daily challenge is marked
            // passed. Otherwise the next daily level is built from the challenge manager's current
            // entry.
            if (Singleton<DailyChallengesManager>.Instance.plumbergameProgress >= 3)
            {     
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                Singleton<DailyChallengesManager>.Instance.ChallengePassedAction(UserCoinManager.GameTypeForCoin.Plumber);
            }
            else
            {
                var dailyLevel = Singleton<DailyChallengesManager>.Instance.CurPlumber;
                PlumberGamelevel gameLevel = new PlumberGamelevel(dailyLevel.chapter,dailyLevel.stage,dailyLevel.game);
                DestroyScene();
                GamingView.EnterNextLevel(gameLevel);
                // The level-start event logs the daily level's global index plus one, together
                // with the current coin balance.
                var curGameIndex = PlumberGameProgressManager.Instance.GameGlobalIndex(dailyLevel.chapter, dailyLevel.stage, dailyLevel.game) + 1;
                CarPuzzlesBehaviorEventsHelper.LogStartLevelGame("plumber_pipe", "clear_page", curGameIndex, "daily_puzzle", InstanceHolder.CoinManager.Coins);
            }
        }
    }
}
