/*
 * Builds the puzzle's UI: one prefab per non-blank cell under the cube container, a car on the
 * start cell, and a separate container of hint pipes tracing the solution. InitWithLayoutData
 * stores the layout and runs first. ResetGameArea recreates the manager's cube models and every
 * cube object, which also sets the cube width and grid origin that the hint builder reads
 * afterwards. The hint layer starts hidden and, when shown, blinks through a coroutine.
 * MoveSpecificCube hands a recorded move to the matching cube's drag component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SlideCarGame;

namespace SlideCarGame
{
    public class SCGameAreaLayout : MonoBehaviour
    {
        /// <summary>
        /// Grid size in cells; the cell width comes from the container width and mWidthNum alone.
        /// </summary>
        private int mWidthNum;
        private int mHeightNum;
        private int mThemeSerial;
        private GameObject mGameArea;
        private List<int> mLayoutList = new List<int>();
        private List<int> mSuccPathList = new List<int>();

        [SerializeField]
        private GameObject mCubesContainer;
        [SerializeField]
        private GameObject mHintCubesContainer;
        private Coroutine mHintCoroutine;

        public void InitWithLayoutData(List<int> layoutList, int widthNum, int heightNum, List<int> succPathList)
        {
            mLayoutList = layoutList;
            mSuccPathList = succPathList;

            this.mGameArea = this.gameObject;
            mWidthNum = widthNum;
            mHeightNum = heightNum;

            // The theme number picks the background here and the tile sprites in layoutCubes.
            this.mThemeSerial = Singleton<SCGamingManager>.Instance.GenerateThemeSerial();
            string gameAreaBgImageName = "gaming_road_background_" + this.mThemeSerial;
            this.mGameArea.GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load(gameAreaBgImageName, "Gaming");

            // Order matters: resetHintSuccPath places hint pipes using the CubeWidth and
            // GameAreaOriginPos that layoutCubes stores during ResetGameArea.
            this.ResetGameArea();
            this.resetHintSuccPath();
            this.ShowHint(false);
        }

        public void ResetGameArea()
        {
            ShowHint(false);

            // A fresh history drops the undo and redo steps of the previous attempt.
            Singleton<SCGamingManager>.Instance.MoveHistory = new SCMoveHistory();
            Singleton<SCGamingManager>.Instance.CreateCubesByConfig(this.mLayoutList, mWidthNum, mHeightNum);
            if (mCubesContainer.transform.childCount > 0)
            {
                // This loop runs before layoutCubes adds new children, so only the old cube
                // objects are destroyed.
                foreach (Transform child in mCubesContainer.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            // layoutCubes creates a new car when it reaches the start cell.
            Destroy(Singleton<SCGamingManager>.Instance.TargetCar);
            this.layoutCubes();
        }

        private void layoutCubes()
        {
            float gameAreaWidth = this.mGameArea.GetComponent<RectTransform>().sizeDelta.x;
            float gameAreaHeight = this.mGameArea.GetComponent<RectTransform>().sizeDelta.x;
            float cubesContainerWidth = this.mCubesContainer.GetComponent<RectTransform>().sizeDelta.x;
            float cubesContainerHeight = this.mCubesContainer.GetComponent<RectTransform>().sizeDelta.y;
            // Cells are square and sized by width alone. A 600-unit container with 6 columns gives
            // 100-unit cells.
            float cubeWidth = cubesContainerWidth / mWidthNum;
            float rotation = 0f;
            string cubeImageName = string.Empty;
            string pipeImageName = string.Empty;
            string lightPipeImageName = string.Empty;
            Transform lastCubeTransform = null;


            for (int i = 0; i < Singleton<SCGamingManager>.Instance.GameModel.Cubes.Count; i++)
            {
                SCCubeModel cubeModel = Singleton<SCGamingManager>.Instance.GameModel.Cubes[i];
                // Blank cells get no UI object, but they still reach SetCubeAtAxis below.
                if (cubeModel.CubeType != SCCubeType.Blank)
                {


                    cubeImageName = cubeModel.GetCubeImageName(mThemeSerial);       // 障碍物
                    pipeImageName = cubeModel.GetPipeImageName();                   // 管道
                    lightPipeImageName = pipeImageName + "_linked";                 // 线亮管道
                    rotation = cubeModel.GetPipeImageRotation();                    // 旋转管道

                    string cubeBundle = "Prefabs/Cubes/SCCubePrefab";
                    GameObject cubePrefab = Resources.Load(cubeBundle) as GameObject;
                    GameObject newCube = Instantiate(cubePrefab, mCubesContainer.transform);
                    newCube.transform.Find("CubeImage").GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load(cubeImageName, "Gaming");
                    if (pipeImageName.Length > 0)
                    {
                        newCube.transform.Find("PipeImage").GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load(pipeImageName, "Gaming");
                        newCube.transform.Find("LightPipeImage").GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load(lightPipeImageName, "Gaming");
                    }
                    else
                    {
                        newCube.transform.Find("PipeImage").gameObject.SetActive(false);
                        newCube.transform.Find("LightPipeImage").gameObject.SetActive(false);
                    }
                    newCube.transform.Find("PipeImage").transform.localRotation = Quaternion.Euler(0, 0, rotation);
                    newCube.transform.Find("LightPipeImage").transform.localRotation = Quaternion.Euler(0, 0, rotation);
                    // The lit pipe becomes a filled image, and a zero-duration tween sets its fill
                    // to 0, so it starts invisible.
                    newCube.transform.Find("LightPipeImage").GetComponent<Image>().type = Image.Type.Filled;
                    newCube.transform.Find("LightPipeImage").GetComponent<Image>().DOFillAmount(0f, 0f);
                    newCube.name = cubeModel.CubeType.ToString();

                    newCube.GetComponent<RectTransform>().sizeDelta = new Vector2(cubeWidth, cubeWidth);
                    // The origin is half the width left and half the height up from the
                    // container's local origin. A 600 by 600 container gives (-300, 300), and cell
                    // (2, 1) lands at (-50, 150). It is written to the manager for every cell,
                    // with the same value each time.
                    Vector3 originPos = new Vector3(-0.5f * cubesContainerWidth, 0.5f * cubesContainerHeight, 0f);
                    Singleton<SCGamingManager>.Instance.GameAreaOriginPos = originPos;
                    Singleton<SCGamingManager>.Instance.CubeWidth = cubeWidth;
                    newCube.transform.localPosition = new Vector3(originPos.x + cubeWidth * (cubeModel.xIndex + 0.5f), originPos.y - cubeWidth * (cubeModel.yIndex + 0.5f), 0f);

                    // Only movable cells get the drag component, so only they respond to touch and
                    // to MoveSpecificCube.
                    if (cubeModel.Movable)
                    {
                        SCCubeOnFingerDrag fingerDrag = newCube.AddComponent<SCCubeOnFingerDrag>();
                        fingerDrag.CubeModel = cubeModel;
                    }


                    // The car is parented to the game area rather than the cube container and is
                    // turned 180 degrees from the end cap. StartPipeTop has rotation 90, so the
                    // car gets -90.
                    if (cubeModel.CubeType == SCCubeType.StartPipeTop || cubeModel.CubeType == SCCubeType.StartPipeRight || cubeModel.CubeType == SCCubeType.StartPipeBottom || cubeModel.CubeType == SCCubeType.StartPipeLeft)
                    {
                        string carBundle = "Prefabs/Cubes/TargetCar";
                        GameObject carPrefab = Resources.Load(carBundle) as GameObject;
                        Singleton<SCGamingManager>.Instance.TargetCar = Instantiate(carPrefab, mGameArea.transform);
                        Singleton<SCGamingManager>.Instance.TargetCar.GetComponent<RectTransform>().sizeDelta = new Vector2(cubeWidth, cubeWidth);
                        Singleton<SCGamingManager>.Instance.TargetCar.transform.localPosition = newCube.transform.localPosition;
                        Singleton<SCGamingManager>.Instance.TargetCar.transform.DOLocalRotate(new Vector3(0, 0, rotation - 180), 0f);
                        Singleton<SCGamingManager>.Instance.TargetCar.GetComponent<SCCarMovement>().SetIdleStatus(cubeModel);
                    }

                    lastCubeTransform = newCube.transform;
                }

                Singleton<SCGamingManager>.Instance.SetCubeAtAxis(cubeModel, cubeModel.xIndex, cubeModel.yIndex, lastCubeTransform);
            }

        }

        private void resetHintSuccPath()
        {
            // The manager first builds the per-cell values for the path. The loop then reads its
            // mSuccPathList and mSuccPathValueList by the same index.
            Singleton<SCGamingManager>.Instance.CalculateSuccPathValueList(mSuccPathList);

            if (mHintCubesContainer.transform.childCount > 0)
            {
                foreach (Transform child in mHintCubesContainer.transform)
                {
                    Destroy(child.gameObject);
                }
            }

            string pipeImageName = string.Empty;
            float rotation = 0f;
            for (int i = 0; i < Singleton<SCGamingManager>.Instance.mSuccPathList.Count; i++)
            {
                // Path entries are row-major cell numbers: with 6 columns, entry 14 gives column
                // 2, row 2.
                int xIndex = Singleton<SCGamingManager>.Instance.mSuccPathList[i] % Singleton<SCGamingManager>.Instance.mWidthNum;
                int yIndex = Singleton<SCGamingManager>.Instance.mSuccPathList[i] / Singleton<SCGamingManager>.Instance.mWidthNum;
                SCCubeModel cube = new SCCubeModel();
                cube.CubeValue = Singleton<SCGamingManager>.Instance.mSuccPathValueList[i];
                // ConvertValueToType sets CubeType and Movable itself; only the pipe name and
                // rotation are used here.
                cube.CubeType = cube.ConvertValueToType(cube.CubeValue);
                cube.xIndex = xIndex;
                cube.yIndex = yIndex;
                pipeImageName = cube.GetPipeImageName(true);
                rotation = cube.GetPipeImageRotation();

                string cubeBundle = "Prefabs/Cubes/SCCubePrefab";
                GameObject cubePrefab = Resources.Load(cubeBundle) as GameObject;
                GameObject newCube = Instantiate(cubePrefab, mHintCubesContainer.transform);
                // Hint cells show only the pipe; the tile and the lit pipe are hidden.
                newCube.transform.Find("CubeImage").gameObject.SetActive(false);
                if (pipeImageName.Length > 0)
                {
                    newCube.transform.Find("PipeImage").GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load(pipeImageName, "Gaming");
                }
                newCube.transform.Find("PipeImage").transform.localRotation = Quaternion.Euler(0, 0, rotation);
                newCube.transform.Find("LightPipeImage").gameObject.SetActive(false);

                float cubeWidth = Singleton<SCGamingManager>.Instance.CubeWidth;
                newCube.GetComponent<RectTransform>().sizeDelta = new Vector2(cubeWidth, cubeWidth);
                Vector3 originPos = Singleton<SCGamingManager>.Instance.GameAreaOriginPos;
                newCube.transform.localPosition = new Vector3(originPos.x + cubeWidth * (xIndex + 0.5f), originPos.y - cubeWidth * (yIndex + 0.5f), 0f);
            }
        }

        /// <summary>
        /// Any running blink is stopped before a new one starts, so at most one loop runs; hiding
        /// stops it too.
        /// </summary>
        public void ShowHint(bool show)
        {
            mHintCubesContainer.SetActive(show);

            if (mHintCoroutine != null)
            {
                StopCoroutine(mHintCoroutine);
            }

            if (show)
            {
                mHintCoroutine = StartCoroutine(beginHintAnimation());
            }
        }

        /// <summary>
        /// Sets full opacity, waits 0.8 s, then fades out over 0.8 s and back in over 0.8 s. Each
        /// wait matches the fade length, so each fade starts as the last one ends, giving a 1.6 s
        /// cycle until stopped.
        /// </summary>
        private IEnumerator beginHintAnimation()
        {
            mHintCubesContainer.GetComponent<CanvasGroup>().DOFade(1f, 0f);
            while (true)
            {
                yield return new WaitForSeconds(0.8f);
                mHintCubesContainer.GetComponent<CanvasGroup>().DOFade(0, 0.8f);
                yield return new WaitForSeconds(0.8f);
                mHintCubesContainer.GetComponent<CanvasGroup>().DOFade(1f, 0.8f);
            }
        }

        /// <summary>
        /// Replays the move on the first cube whose CubeID matches. Only movable cubes carry the
        /// drag component used here.
        /// </summary>
        public void MoveSpecificCube(SCMoveActionModel moveModel)
        {
            for (int i = 0; i < Singleton<SCGamingManager>.Instance.GameModel.Cubes.Count; i++)
            {
                SCCubeModel cubeModel = Singleton<SCGamingManager>.Instance.GameModel.Cubes[i];
                if (cubeModel.CubeID == moveModel.CubeID)
                {
                    cubeModel.cubeTransform.GetComponent<SCCubeOnFingerDrag>().MoveAutomatically(moveModel);
                    break;
                }
            }
        }

    }
}
