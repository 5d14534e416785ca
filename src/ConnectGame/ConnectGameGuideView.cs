/*
 * Runs the connect game's tutorial window. On start it fades out a cover image, loads a fixed
 * guide level through the data manager and builds the board, then loops a finger hint over the
 * level's solution paths. SetFingerPath turns each solution path's block positions into points in
 * the game area. FingerMove places the finger at the start of path GuideIndex, fakes a press
 * through the builder to draw that road, and tweens the finger along it. The builder, data model,
 * GuideIndex and FingerPathList are shared between these steps.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SysaVo;

namespace ConnectGame
{
    public class ConnectGameGuideView : WindowViewController
    {
        [SerializeField]
        private Image m_Cover;

        public Transform Gamearea;
        public Transform GuideFinger;

        private ConnectGameBuilder SceneBuilder;
        private ConnectGameDataModel DataModel;
        //引导步骤
        public int GuideIndex = 0;
        /// <summary>
        /// Holds one point array per solution path, in the same order as successPathList.
        /// FingerMove reads entry GuideIndex, so GuideIndex must stay below its count.
        /// </summary>
        private List<Vector3[]> FingerPathList = new List<Vector3[]>();
        public override void ViewWillClose()
        {
            Singleton<SysaVoSoundPlayer>.Instance.StopGameStart();
            Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();
        }

        public override void ViewDidDisappear(WindowViewInfo topView)
        {
            Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();
        }

        public override void ViewIsUncovered(WindowViewInfo closedView)
        {
            // Turns input back on for this window once the view covering it has closed.
            this.GetComponent<GraphicRaycaster>().enabled = true;
            Singleton<SysaVoSoundPlayer>.Instance.StopBGM(true);
        }

        private void Start()
        {
            GamingViewAppearAnimation();
           
            // The guide always loads this fixed level, whatever the saved progress is. It is
            // called before FingerMove starts, so the path coroutine is queued first.
            LoadGameView(new ConnectGameLevel(0, 0, 5000));
            StartCoroutine(FingerMove(true));
        }

        private void Update()
        {
        }

        public void LoadGameView(ConnectGameLevel curlevel)
        {
            Singleton<ConnectGameDataManager>.Instance.LoadGameData(curlevel);
            DataModel = Singleton<ConnectGameDataManager>.Instance.DataModel;
            SceneBuilder = new ConnectGameBuilder();
            SceneBuilder.GuideView = this;
            SceneBuilder.BuilderGame();
           
            StartCoroutine(SetFingerPath());
        }

        IEnumerator SetFingerPath()
        {
            // Waits one frame, so FingerMove, which waits two frames on its first run, finds
            // FingerPathList already filled.
            yield return null;
            SceneBuilder.SetBlockPos();
            List<List<int>> successList = DataModel.successPathList;
            for (int i = 0; i < successList.Count; i++)
            {
                List<Vector3> posList = new List<Vector3>();
                for (int j = 0; j < successList[i].Count; j++)
                {
                    Vector3 worldpos;
                    Vector3 targetpos = SceneBuilder.BlocksPosDic[successList[i][j]];
                    // Goes from world to screen through the main camera, then from screen to a
                    // point on the Gamearea rectangle's plane, so the UI finger lines up with each
                    // block.
                    Vector2 screenpos = RectTransformUtility.WorldToScreenPoint(GameObject.Find("Main Camera").GetComponent<Camera>(), targetpos);
                    RectTransformUtility.ScreenPointToWorldPointInRectangle(Gamearea.GetComponent<RectTransform>(), screenpos, GameObject.Find("Main Camera").GetComponent<Camera>(), out worldpos);
                    posList.Add(worldpos);
                }
                FingerPathList.Add(posList.ToArray());
            }
        }

        public IEnumerator FingerMove(bool isfirst = false)
        {
            if (isfirst)
            {
                yield return null;
                yield return null;
                GuideFinger.gameObject.SetActive(true);
            }
            Animator fingerAni = GuideFinger.GetChild(0).GetComponent<Animator>();
            // Stops any path tween still running on the finger from an earlier run before this
            // loop starts.
            GuideFinger.DOKill();
            SceneBuilder.SetBlocksRaycastInGuideView(GuideIndex);
            while (true)
            {
                // Every pass snaps the finger back to the first block of the current path,
                // replaying the hint endlessly.
                GuideFinger.position = FingerPathList[GuideIndex][0];
                fingerAni.enabled = true;
                fingerAni.Play("LetMeOutGuideFingerAnimation", 0, 0);
                yield return new WaitForSeconds(1);
                //在路径点进行一次点击
                PointerDownAction(GuideIndex);
                //开始播放下一段路径
                fingerAni.enabled = false;
                // Moves the finger through every point of the path linearly in 1.5 seconds. The
                // matching 1.5-second wait below lets each pass start just as the tween ends.
                GuideFinger.DOPath(FingerPathList[GuideIndex], 1.5f, PathType.Linear, PathMode.TopDown2D, 5, Color.red).SetEase(Ease.Linear);
                yield return new WaitForSeconds(1.5f);
            }
        }

        /// <summary>
        /// Fakes a press on the path's first block. It sets guide mode, the head and blockers, and
        /// the current draw index, then draws and creates that road.
        /// </summary>
        private void PointerDownAction(int index)
        {
            //拖动起始点方块的路径的总路径点列表，且BlocksDic[序号0]是第一个起始点
            ConnectGameBlock startBlock = SceneBuilder.BlocksDic[DataModel.successPathList[index][0]].GetComponent<ConnectGameBlock>();
            
            SceneBuilder.isGuide = true;
            //设置头及阻挡点
            SceneBuilder.SetHeadAndTail(startBlock);
            SceneBuilder.curDrawIndex = index;
            // Clears any road left from an earlier pass of the loop, so repeated hints do not pile
            // up blocks.
            SceneBuilder.ColorRoadsDic[index] = new List<ConnectGameBlock>();

            SceneBuilder.DrawRoad();

            SceneBuilder.CreateRoads(index);
            // Adds the start block only if CreateRoads did not already add it, so it is never
            // listed twice.
            if (!SceneBuilder.ColorRoadsDic[index].Contains(startBlock))
            {
                SceneBuilder.ColorRoadsDic[index].Add(startBlock);
            }
        }
        /// <summary>
        /// 播放界面的显隐动画
        /// </summary>
        public void GamingViewAppearAnimation()
        {
            StartCoroutine(ShowAppearAnimation());
        }

        /// <summary>
        /// 显示进入界面时的遮罩淡出动画
        /// </summary>
        IEnumerator ShowAppearAnimation()
        {
            // Forces the cover fully opaque, keeping its color, so the fade always starts from
            // alpha 1.
            m_Cover.color = new Color(m_Cover.color.r, m_Cover.color.g, m_Cover.color.b, 1);
            yield return null;
            // Moving it to the last sibling draws it above the rest of the window while it fades
            // out over 0.25 seconds.
            m_Cover.transform.SetAsLastSibling();
            m_Cover.DOFade(0, 0.25f);
        }

        #region UI事件
        public void CloseView()
        {
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        }
        #endregion
    }

}
