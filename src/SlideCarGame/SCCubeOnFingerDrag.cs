/*
 * Lets the player slide a movable cube along one row or column, then snaps it to a cell and
 * records the move. On begin drag, the cube's cell in the manager's grid becomes a Blank
 * placeholder. The first drag frame picks the axis from the larger offset component and fetches
 * the allowed index range, and later frames move the cube clamped to that range. End drag rounds
 * to a cell, tweens there, writes the model back to the grid, logs an undo step or advances the
 * tutorial, and checks for a win 0.2 s later. All five pointer handlers do nothing while
 * CanFingerDrag is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using SlideCarGame;

namespace SlideCarGame
{
    public class SCCubeOnFingerDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Last pointer position in canvas-local space. Vector2.zero means there is no earlier
        /// sample, so the next offset uses the event delta.
        /// </summary>
        private Vector2 startDragPosition = Vector2.zero;
        private Vector3 offset = Vector3.zero;
        private Vector2 mOrientation = Vector3.zero;
        private Vector3 beginDragPos;
        /// <summary>
        /// Allowed cell indices along the chosen axis, fetched from the manager on the first drag
        /// frame.
        /// </summary>
        private int minIndex, maxIndex;
        /// <summary>
        /// Grid origin cached in Start. layoutCubes stores that origin in the manager before it
        /// adds this component, so the value is ready by then.
        /// </summary>
        private float startX, startY;
        private Vector3 TargetDragPos;

        public SCCubeModel CubeModel;
        public Canvas canvas;
        private CubeMoveAxis mMoveAxis;

        void Start()
        {
            canvas = GetComponentInParent<Canvas>();

            startX = Singleton<SCGamingManager>.Instance.GameAreaOriginPos.x;
            startY = Singleton<SCGamingManager>.Instance.GameAreaOriginPos.y;
        }

        void Update()
        {

        }

        /// <summary>
        /// Returns how far the pointer moved in canvas-local units since the last sample, then
        /// stores the new sample. When the screen point cannot be mapped onto the canvas plane, it
        /// returns zero and keeps the old sample.
        /// </summary>
        Vector3 GetDragOffset(PointerEventData eventData)
        {
            Vector3 offsetTemp = Vector3.zero;

            Vector2 localPos;
            bool isRectTransformInside = RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, eventData.enterEventCamera, out localPos);
            if (isRectTransformInside)
            {
                if (startDragPosition != Vector2.zero)
                {
                    offsetTemp = localPos - startDragPosition;
                }
                else
                {
                    // This is the first sample after a reset and no earlier local position exists,
                    // so the event's own delta is used instead.
                    offsetTemp = new Vector3(eventData.delta.x, eventData.delta.y, 0);
                }

                startDragPosition = localPos;
            }

            return offsetTemp;
        }

        /// <summary>
        /// Hides the solution hint and tints the cube's cover image to 10% black while it is
        /// pressed.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!Singleton<SCGamingManager>.Instance.CanFingerDrag)
            {
                return;
            }

            var gameArea = GameObject.Find("GameArea");
            gameArea.GetComponent<SCGameAreaLayout>().ShowHint(false);

            this.transform.Find("CoverImage").GetComponent<Image>().DOColor(new Color(0, 0, 0, 0.1f), 0.01f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!Singleton<SCGamingManager>.Instance.CanFingerDrag)
            {
                return;
            }

            // Clearing the sample makes the next drag start from the event delta instead of an old
            // position.
            startDragPosition = Vector2.zero;

            this.transform.Find("CoverImage").GetComponent<Image>().DOColor(new Color(0, 0, 0, 0f), 0.01f);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!Singleton<SCGamingManager>.Instance.CanFingerDrag)
            {
                return;
            }

            if (Singleton<SCGamingManager>.Instance.IsDuringGuide())
            {
                var guidingViewGO = GameObject.Find("SlideCarGuidingView");
                guidingViewGO.GetComponent<SCGuidingView>().HideGuideAnimation();
            }

            offset = GetDragOffset(eventData);

            beginDragPos = this.transform.localPosition;

            // Marks the cell the cube leaves as Blank and not movable, so the grid no longer
            // counts the dragged cube there while OnDrag computes its range. OnEndDrag writes the
            // real model back.
            SCCubeModel tempModel = new SCCubeModel();
            tempModel.CubeType = SCCubeType.Blank;
            tempModel.Movable = false;
            Singleton<SCGamingManager>.Instance.SetCubeAtAxis(tempModel, CubeModel.xIndex, CubeModel.yIndex, transform);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!Singleton<SCGamingManager>.Instance.CanFingerDrag)
            {
                return;
            }

            offset = GetDragOffset(eventData);

            // The axis and range are chosen only while the cube sits exactly at its start
            // position, which is normally the first drag frame. An offset of (12, 5) picks X.
            if (this.transform.localPosition == beginDragPos)
            {
                if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y))
                {
                    mMoveAxis = CubeMoveAxis.X;
                }
                else
                {
                    mMoveAxis = CubeMoveAxis.Y;
                }

                minIndex = Singleton<SCGamingManager>.Instance.CalculateMinIndex(CubeModel, mMoveAxis);
                maxIndex = Singleton<SCGamingManager>.Instance.CalculateMaxIndex(CubeModel, mMoveAxis);
            }

            Vector3 dragPos = this.transform.localPosition;
            if (mMoveAxis == CubeMoveAxis.X)
            {
                // The borders are the centres of the end cells. With startX -300, width 100,
                // minIndex 0 and maxIndex 3, x may run from -250 to -50. Min and Max put the two
                // values in order before clamping.
                float leftBorder = startX + (minIndex + 0.5f) * Singleton<SCGamingManager>.Instance.CubeWidth;
                float rightBorder = startX + (maxIndex + 0.5f) * Singleton<SCGamingManager>.Instance.CubeWidth;
                float minBorder = Mathf.Min(leftBorder, rightBorder);
                float maxBorder = Mathf.Max(leftBorder, rightBorder);
                dragPos.x = Mathf.Clamp(dragPos.x + offset.x, minBorder, maxBorder);
            }
            else
            {
                // Rows go down as the index grows, so the maxIndex border is usually the lower y.
                // Min and Max reorder the two values before clamping.
                float lowBorder = startY - (minIndex + 0.5f) * Singleton<SCGamingManager>.Instance.CubeWidth;
                float highBorder = startY - (maxIndex + 0.5f) * Singleton<SCGamingManager>.Instance.CubeWidth;
                float minBorder = Mathf.Min(lowBorder, highBorder);
                float maxBorder = Mathf.Max(lowBorder, highBorder);
                dragPos.y = Mathf.Clamp(dragPos.y + offset.y, minBorder, maxBorder);
            }
            dragPos.z = 0f;
            this.transform.localPosition = dragPos;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!Singleton<SCGamingManager>.Instance.CanFingerDrag)
            {
                return;
            }

            startDragPosition = Vector2.zero;

            float cubeWidth = Singleton<SCGamingManager>.Instance.CubeWidth;
            int oldX = CubeModel.xIndex;
            int oldY = CubeModel.yIndex;
            int newX = oldX, newY = oldY;
            // If the cube moved less than one cube width, it snaps a single cell in the drag
            // direction; otherwise it rounds to the nearest cell.
            float distance = (this.transform.localPosition - beginDragPos).magnitude;

            if (mMoveAxis == CubeMoveAxis.X)
            {
                if (distance < cubeWidth)
                {
                    if (this.transform.localPosition.x - beginDragPos.x > 0)
                    {
                        // Clamped to maxIndex so a short nudge cannot pass the range found in
                        // OnDrag.
                        newX = Mathf.Min(oldX + 1, maxIndex);
                    }
                    else if (this.transform.localPosition.x - beginDragPos.x < 0)
                    {
                        newX = Mathf.Max(oldX - 1, minIndex);
                    }
                }
                else
                {
                    // Inverts x = startX + (index + 0.5) * width. With startX -300, width 100 and
                    // x -40, this gives 2.6 - 0.5 = 2.1, which rounds to column 2.
                    newX = Mathf.RoundToInt((this.transform.localPosition.x - startX) / cubeWidth - 0.5f);
                }
                float calcPosX = startX + (newX + 0.5f) * cubeWidth;

                this.transform.DOLocalMoveX(calcPosX, 0.15f);
            }
            else
            {
                if (distance < cubeWidth)
                {
                    // Dragging up raises local y, which means a smaller row index.
                    if (this.transform.localPosition.y - beginDragPos.y > 0)
                    {
                        newY = Mathf.Max(oldY - 1, minIndex);
                    }
                    else if (this.transform.localPosition.y - beginDragPos.y < 0)
                    {
                        newY = Mathf.Min(oldY + 1, maxIndex);
                    }
                }
                else
                {
                    // Same inversion for rows, which grow downward. With startY 300, width 100 and
                    // y 140, this gives 1.6 - 0.5 = 1.1, which is row 1.
                    newY = Mathf.RoundToInt((startY - this.transform.localPosition.y) / cubeWidth - 0.5f);
                }
                float calcPosY = startY - (newY + 0.5f) * cubeWidth;

                this.transform.DOLocalMoveY(calcPosY, 0.15f);
            }

            // The model and grid are updated at once, while the 0.15 s snap tween is still
            // running.
            CubeModel.xIndex = newX;
            CubeModel.yIndex = newY;
            Singleton<SCGamingManager>.Instance.SetCubeAtAxis(CubeModel, CubeModel.xIndex, CubeModel.yIndex, transform);

            // Undo history is kept only outside the tutorial. During the tutorial, a finished drag
            // advances the guide instead.
            if (!Singleton<SCGamingManager>.Instance.IsDuringGuide())
            {
                // A drag that ends on its own cell records nothing. Only one axis can change, so
                // the step stores X with the column delta or Y with the row delta; a move from
                // column 4 to 2 becomes (X, -2).
                if (newX != oldX || newY != oldY)
                {
                    CubeMoveAxis axis = CubeMoveAxis.X;
                    int moveVal = newX - oldX;
                    if (newX == oldX)
                    {
                        axis = CubeMoveAxis.Y;
                        moveVal = newY - oldY;
                    }

                    Singleton<SCGamingManager>.Instance.MoveHistory.AddUndoStep(CubeModel.CubeID, axis, moveVal);
                    // A new move makes any pending redo steps invalid.
                    Singleton<SCGamingManager>.Instance.MoveHistory.ClearRedoHistory();
                }
            }
            else
            {
                var guidingViewGO = GameObject.Find("SlideCarGuidingView");
                guidingViewGO.GetComponent<SCGuidingView>().CompleteGuideOneStep();
                guidingViewGO.GetComponent<SCGuidingView>().ShowGuideAnimationAgain();
            }

            // The 0.2 s delay lets the 0.15 s snap tween finish before the win check runs.
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
            {
                Singleton<SCGamingManager>.Instance.CheckGamePassAfterOneMove();

                if (Singleton<SCGamingManager>.Instance.DoesGamePassAfterOneMove())
                {
                    Singleton<SCGamingManager>.Instance.DoSuccessMove(0f, null);
                }
            }, 0.2f);
        }

        /// <summary>
        /// Applies a signed MoveValue along MoveAxis with no range check. It uses the same order as
        /// a drag: blank out the old cell, change the index, then write the model back. The tween
        /// moves CubeModel.cubeTransform.
        /// </summary>
        public void MoveAutomatically(SCMoveActionModel moveModel)
        {
            SCCubeModel tempModel = new SCCubeModel();
            tempModel.CubeType = SCCubeType.Blank;
            tempModel.Movable = false;
            Singleton<SCGamingManager>.Instance.SetCubeAtAxis(tempModel, CubeModel.xIndex, CubeModel.yIndex, transform);

            CubeMoveAxis moveAxis = moveModel.MoveAxis;
            if (moveAxis == CubeMoveAxis.X)
            {
                CubeModel.xIndex += moveModel.MoveValue;
                float calcPosX = Singleton<SCGamingManager>.Instance.GameAreaOriginPos.x + (CubeModel.xIndex + 0.5f) * Singleton<SCGamingManager>.Instance.CubeWidth;
                CubeModel.cubeTransform.DOLocalMoveX(calcPosX, 0.15f);
            }
            else
            {
                CubeModel.yIndex += moveModel.MoveValue;
                float calcPosY = Singleton<SCGamingManager>.Instance.GameAreaOriginPos.y - (CubeModel.yIndex + 0.5f) * Singleton<SCGamingManager>.Instance.CubeWidth;
                CubeModel.cubeTransform.DOLocalMoveY(calcPosY, 0.15f);
            }

            Singleton<SCGamingManager>.Instance.SetCubeAtAxis(CubeModel, CubeModel.xIndex, CubeModel.yIndex, transform);
        }
    }
}
