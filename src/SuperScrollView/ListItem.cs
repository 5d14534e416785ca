/*
 * Shows one coin reward in the scrolling lucky-draw strip. Init and SetItemData store a reward
 * model and redraw the icon sprite and the "+amount" label. A trigger contact with an object
 * tagged ChoiceImage plays the scroll sound.
 */
using DG.Tweening;
using SysaVo;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView
{
    public class ListItem : MonoBehaviour
    {
        public Image mIcon;
        public Text mRewardText;

        /// <summary>
        /// Taken in Start from the RectTransform, so it holds the anchored position at the first
        /// frame and not later moves.
        /// </summary>
        public Vector2 mLocalPosition;
        public LuckDrawRewardCoinsModel mRewardModel;

        /// <summary>
        /// Stays -1 until SetItemData assigns a list index; Init leaves it unchanged.
        /// </summary>
        int mItemDataIndex = -1;

        private void Start()
        {
            mLocalPosition = transform.GetComponent<RectTransform>().anchoredPosition;
        }

        public void Init(LuckDrawRewardCoinsModel data)
        {
            this.mRewardModel = data;
            RefreshUI();
        }

        public void SetItemData(LuckDrawRewardCoinsModel itemData, int itemIndex)
        {
            mRewardModel = itemData;
            mItemDataIndex = itemIndex;
            RefreshUI();
        }

        void RefreshUI()
        {
            mIcon.sprite = ResManager.Get.GetSpriteByName(mRewardModel.CoinsIcon);
            mRewardText.text = "+" + mRewardModel.RewardCoins.ToString();
        }

        private void OnTriggerEnter(Collider other) {
            if (other.tag == "ChoiceImage") {
                Singleton<SysaVoSoundPlayer>.Instance.PlayLuckDrawScrollSound();
            }
        }
    }
}
