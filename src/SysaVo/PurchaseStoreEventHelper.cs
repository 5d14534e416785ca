/*
 * Holds page-source tags for the coin store and decides from a tag whether the video coin view
 * must be forced. Tags that contain <game> are templates. PageFromStringMatch fills that
 * placeholder with the name of each GameTypeForCoin value and compares the result, so one template
 * covers every game.
 */
using System;

namespace SysaVo
{
    /// <summary>
    /// 在线购买事件统计
    /// </summary>
    public class PurchaseStoreEventHelper
    {
        /// <summary>
        /// 首页添加金币
        /// </summary>
        public const string s_PageFrom_HomeCoin = "click_home_page_add_coins";

        /// <summary>
        /// 解锁关卡添加金币
        /// </summary>
        public const string s_PageFrom_UnlockStageCoin = "click_unlock_<game>_stage_by_coins";

        /// <summary>
        /// 解锁章节添加金币
        /// </summary>
        public const string s_PageFrom_UnlockChapterCoin = "click_unlcok_<game>_chapter_by_coins";

        /// <summary>
        /// 解锁游戏添加金币
        /// </summary>
        public const string s_PageFrom_UnlockGameCoin = "click_unlock_<game>_by_coins";

        /// <summary>
        /// 游戏关卡内添加金币
        /// </summary>
        public const string s_PageFrom_StageCoin = "click_<game>_stage_add_coins";

        /// <summary>
        /// 游戏章节内添加金币
        /// </summary>
        public const string s_PageFrom_ChapterCoin = "click_<game>_chapter_add_coins";

        /// <summary>
        /// LMO 游戏内添加金币
        /// </summary>
        public const string s_PageFrom_LMOCoin = "click_lmo_add_coins";

        public const string s_PageFrom_FillCoin = "click_fill_add_coins";

        public const string s_PageFrom_PlumberCoin = "click_plumber_add_coins";

        public const string s_PageFrom_NumcargoCoin = "click_numcargo_add_coins";

        /// <summary>
        /// True only for sources that come from unlocking a game or a stage with coins; a null or
        /// empty source gives false, and chapter unlocks do not count.
        /// </summary>
        public static bool ForceShowVideoCoinView(string pageFrom)
        {
            return !string.IsNullOrEmpty(pageFrom) && 
                (PageFromStringMatch(PurchaseStoreEventHelper.s_PageFrom_UnlockGameCoin, pageFrom) ||
                PageFromStringMatch(PurchaseStoreEventHelper.s_PageFrom_UnlockStageCoin, pageFrom));
        }

        private static bool PageFromStringMatch(string matchString , string pageFromString)
        {
            if (string.IsNullOrEmpty(matchString) || string.IsNullOrEmpty(pageFromString))
            {
                return false;
            }

            // If a game's name is g, the unlock-stage template matches
            // "click_unlock_g_stage_by_coins"; the first game whose filled template equals the
            // source returns true.
            if (matchString.Contains("<game>"))
            {
                foreach (UserCoinManager.GameTypeForCoin gameType in Enum.GetValues(typeof(UserCoinManager.GameTypeForCoin)))
                {
                    string gameName = gameType.ToGameName();
                    string replacedString = matchString.Replace("<game>",gameName);
                    if (replacedString == pageFromString)
                    {
                        return true;
                    }
                }
            }

            // Plain tags, and templates that no game's name turned into a match, fall back to an
            // exact comparison; a template then only equals a source that itself contains
            // "<game>".
            return matchString == pageFromString;
        }
    }
}
