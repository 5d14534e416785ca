/*
 * Plain data holder: an enable flag and a delay for the next action.
 */
using UnityEngine;
using GiftVideoAds;
using UnityEngine.UI;
using DG.Tweening;

namespace GiftClient
{
    public class VideoDoubleRewardConfig
    {
        public bool enable;
        public float next_action_delay_time;
    }
}
