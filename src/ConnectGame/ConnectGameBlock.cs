/*
 * A single cell of a grid puzzle in which colored roads are drawn between head and tail cells by
 * dragging. Each cell turns Unity UI pointer and drag events into calls on its shared
 * ConnectGameBuilder, which holds the per-color road lists in ColorRoadsDic, the color being drawn
 * in curDrawIndex and the isDrawing flag. Pointer-down selects or trims a road, begin-drag makes
 * sure the road list holds the starting cell, pointer-enter on a neighbouring cell extends, trims
 * or cuts roads, and end-drag clears isDrawing and runs the win check. The cell also orients its
 * road sprite, flashes as a hint and steps an optional tutorial view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ConnectGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace ConnectGame
{
    public class ConnectGameBlock : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler
    {
        /// <summary>
        /// Color of the road this cell belongs to; it is the key looked up in Builder.ColorRoadsDic
        /// and compared with Builder.curDrawIndex.
        /// </summary>
        [HideInInspector]
        public int ColorIndex;
        /// <summary>
        /// Passed to Builder.IsNearBlock, so pointer-enter only acts on cells the builder accepts
        /// as neighbours of the drawing.
        /// </summary>
        [HideInInspector]
        public int NumIndex;
        /// <summary>
        /// Role of the cell: none ignores pointer-down, head and tail are road endpoints, and road
        /// is a drawable cell; most handlers branch on it.
        /// </summary>
        [HideInInspector]
        public BlockType type;

        [HideInInspector]
        public ConnectGameBuilder Builder;

        [HideInInspector]
        public BlockCoordinate Coordinate;

        /// <summary>
        /// When set, pointer-down hides the tutorial finger and turns off Builder.isGuide, and
        /// pointer-up advances the guide.
        /// </summary>
        [HideInInspector]
        public ConnectGameGuideView GuideView;

        /// <summary>
        /// Background image that BlockFlash shows and hides; it is left hidden when the flash ends.
        /// </summary>
        public Image bottomImg;
        public Image roadImg;
        public Image roadEnd;
        public Image roadLineImg;

        void Start()
        {

        }

        public void DoFlash()
        {
            StartCoroutine(BlockFlash());
        }

        /// <summary>
        /// Blinks the background twice, 0.3 s on in translucent yellow and 0.3 s off, for 1.2 s in
        /// total, then hides the builder's tip text.
        /// </summary>
        IEnumerator BlockFlash()
        {
            for (int i = 0; i < 2; i++)
            {
                bottomImg.enabled = true;
                bottomImg.color = new Color(248f / 255, 231f / 255, 28f / 255, 0.7f);
                yield return new WaitForSeconds(0.3f);
                bottomImg.enabled = false;
                yield return new WaitForSeconds(0.3f);
            }

            Builder.gamingView.tipstext.enabled = false;
        }

        /// <summary>
        /// Toggles whether UI raycasts hit the three road images and the cell's own Image, which
        /// decides whether these graphics can receive pointer events.
        /// </summary>
        public void SetRaycastTarget(bool flag)
        {
            roadImg.raycastTarget = flag;
            roadEnd.raycastTarget = flag;
            roadLineImg.raycastTarget = flag;
            transform.GetComponent<Image>().raycastTarget = flag;
        }

        /// <summary>
        /// Orients the road sprite from a single step direction: up 0°, down 180°, left 270°, right
        /// 90°. Any other vector leaves the rotation unchanged, unless it is (0, ±3), which also
        /// gives 180°, or (±3, 0), which gives 90°.
        /// </summary>
        public void RotationRoad(Vector2 dir)
        {
            if (dir == Vector2.up)
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
            else if (dir == Vector2.down)
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            }
            else if (dir == Vector2.left)
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
            }
            else if (dir == Vector2.right)
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            }
            else
            {
                if (dir.x == 0)
                {
                    if (dir.y == 3 || dir.y == -3)
                    {
                        roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
                        return;
                    }
                }
                if (dir.y == 0)
                {
                    if (dir.x == 3 || dir.x == -3)
                    {
                        roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                    }
                }
            }
        }

        /// <summary>
        /// Orients the road sprite for a cell between lastPos and nextPos. A straight vertical run
        /// gives 180° and a horizontal run 90°. A turn is matched by the diagonal nextPos − lastPos
        /// together with the axis the first step moved along. For example, last (0,0), current
        /// (1,0) and next (1,1) give diagonal (1,1) with first step (1,0), so 270°. A 360° rotation
        /// equals 0°, and positions matching no case keep the previous rotation.
        /// </summary>
        public void RotationRoad(Vector2 lastPos, Vector2 currPos, Vector2 nextPos)
        {
            if (lastPos.x == currPos.x && currPos.x == nextPos.x)
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            }
            else if (lastPos.y == currPos.y && currPos.y == nextPos.y)
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            }
            else if (nextPos - lastPos == new Vector2(1, 1) && currPos - lastPos == new Vector2(1, 0))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
            }
            else if (nextPos - lastPos == new Vector2(1, 1) && currPos - lastPos == new Vector2(0, 1))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            }
            else if (nextPos - lastPos == new Vector2(-1, 1) && currPos - lastPos == new Vector2(-1, 0))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 360));
            }
            else if (nextPos - lastPos == new Vector2(-1, 1) && currPos - lastPos == new Vector2(0, 1))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            }
            else if (nextPos - lastPos == new Vector2(-1, -1) && currPos - lastPos == new Vector2(0, -1))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
            }
            else if (nextPos - lastPos == new Vector2(-1, -1) && currPos - lastPos == new Vector2(-1, 0))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            }
            else if (nextPos - lastPos == new Vector2(1, -1) && currPos - lastPos == new Vector2(0, -1))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 360));
            }
            else if (nextPos - lastPos == new Vector2(1, -1) && currPos - lastPos == new Vector2(1, 0))
            {
                roadImg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            }
        }

        /// <summary>
        /// True only when the builder has a road list for this cell's color and that list already
        /// holds this cell.
        /// </summary>
        bool BlockHasFill()
        {
            return Builder.ColorRoadsDic.ContainsKey(ColorIndex) && Builder.ColorRoadsDic[ColorIndex].Contains(this);
        }
        /// <summary>
        /// Head and tail cells go to SetHeadAndTail. A road cell makes its color current and trims
        /// its road at this cell before redrawing. A head whose color already has a list also gets
        /// that list replaced by an empty one after SetHeadAndTail, so pressing a head clears its
        /// road.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            Builder.StopBlockFlash();

            if (GuideView != null)
            {
                GuideView.GuideFinger.gameObject.SetActive(false);
                GuideView.StopAllCoroutines();
                Builder.isGuide = false;
            }

            // None cells stop here, after the flash and the guide have already been stopped.
            if (type == BlockType.none)
            {
                return;
            }

            if (type == BlockType.head || type == BlockType.tail)
            {
                Builder.SetHeadAndTail(this);
            }
            if (type == BlockType.road)
            {
                Builder.curDrawIndex = ColorIndex;
                Builder.RemoveExtraRoads(ColorIndex, this);
                Builder.DrawRoad();
            }

            if (type == BlockType.head && Builder.ColorRoadsDic.ContainsKey(ColorIndex))
            {
                Builder.curDrawIndex = ColorIndex;
                Builder.ColorRoadsDic[ColorIndex] = new List<ConnectGameBlock>();
                Builder.DrawRoad();
            }
        }

        /// <summary>
        /// In tutorial mode, a release counts as a finished step only when
        /// CheckCurColorRoadsSuccess is true. The finger animation restarts while fewer than three
        /// steps are done.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (GuideView != null)
            {
                if (Builder.CheckCurColorRoadsSuccess())
                {
                    GuideView.GuideIndex++;
                }
                if (GuideView.GuideIndex < 3)
                {
                    GuideView.GuideFinger.gameObject.SetActive(true);

                    GuideView.StartCoroutine(GuideView.FingerMove(false));
                }
            }
        }

        /// <summary>
        /// Only heads and road cells start a drag, so dragging from a tail adds nothing. After
        /// CreateRoads the color's list is read by index, which throws KeyNotFoundException if no
        /// entry exists. The Contains check keeps the starting cell from being added twice.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (type == BlockType.head || type == BlockType.road)
            {
                Builder.CreateRoads(ColorIndex);
                if (!Builder.ColorRoadsDic[ColorIndex].Contains(this))
                {
                    Builder.ColorRoadsDic[ColorIndex].Add(this);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

            // Acts only while a drag is under way, the builder is drawing, and IsNearBlock accepts
            // this cell's NumIndex.
            if (eventData.dragging && Builder.isDrawing && Builder.IsNearBlock(NumIndex))
            {
                // Re-entering the head of the color being drawn trims that road back to the head.
                if (type == BlockType.head && ColorIndex == Builder.curDrawIndex)
                {
                    Builder.RemoveExtraRoads(ColorIndex, this);
                    Builder.DrawRoad();
                }
                else if (type == BlockType.head || (type == BlockType.tail && ColorIndex != Builder.curDrawIndex))
                {
                    return;
                }
                else if (BlockHasFill())
                {
                    if (ColorIndex != Builder.curDrawIndex)
                    {
                        if (Builder.AddBlockToRoads(this))
                        {
                            Builder.RemoveExtraRoads(ColorIndex, this, true);
                            Builder.DrawRoad();
                        }
                    }
                    else
                    {
                        Builder.RemoveExtraRoads(ColorIndex, this);
                        Builder.DrawRoad();
                    }
                }
                else
                {
                    // A cell not yet on its color's road, including the current color's own tail,
                    // is appended to the current road.
                    Builder.AddBlockToRoads(this);
                    Builder.DrawRoad();
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Unity sends end-drag to the object the drag began on, so this runs once per drag
        /// whichever cell the pointer is over.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            Builder.isDrawing = false;
            Builder.CheckedWin();
        }

        /// <summary>
        /// Runs the same road logic as OnPointerEnter, but it is triggered by a 2D collider tagged
        /// "Player" instead of a pointer, with no dragging, isDrawing or IsNearBlock check. Heads
        /// of any color are ignored at once.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag == "Player")
            {
                if (type == BlockType.head)
                {
                    return;
                }

                if (type == BlockType.head && ColorIndex == Builder.curDrawIndex)
                {
                    Builder.RemoveExtraRoads(ColorIndex, this);
                    Builder.DrawRoad();
                }
                else if (type == BlockType.head || (type == BlockType.tail && ColorIndex != Builder.curDrawIndex))
                {
                    return;
                }
                else if (BlockHasFill())
                {
                    if (ColorIndex != Builder.curDrawIndex)
                    {
                        if (Builder.AddBlockToRoads(this))
                        {
                            Builder.RemoveExtraRoads(ColorIndex, this, true);
                            Builder.DrawRoad();
                        }
                    }
                    else
                    {
                        Builder.RemoveExtraRoads(ColorIndex, this);
                        Builder.DrawRoad();
                    }
                }
                else
                {
                    Builder.AddBlockToRoads(this);
                    Builder.DrawRoad();
                }
            }
        }
    }

    /// <summary>
    /// Three grid positions of a road cell: the previous, this and the next one, in the same order
    /// RotationRoad(lastPos, currPos, nextPos) takes them.
    /// </summary>
    public class BlockCoordinate
    {
        public Vector2 lastPos;
        public Vector2 curPos;
        public Vector2 nextPos;

        public BlockCoordinate(Vector2 lastPos, Vector2 curPos, Vector2 nextPos)
        {
            this.lastPos = lastPos;
            this.nextPos = nextPos;
            this.curPos = curPos;
        }
    }
}
