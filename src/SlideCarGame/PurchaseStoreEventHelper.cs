/*
 * Names the screens a coin shop can be opened from and decides, from that source string, whether
 * closing the shop should offer a reward video. Some names hold a "<game>" placeholder, which
 * PageFromStringMatch fills with each game type's name before comparing.
 */
using UnityEngine;

namespace SlideCarGame
{
    public class PurchaseStoreEventHelper
    {
        public const string s_PageFrom_HomeCoin = "click_home_page_add_coins";
        public const string s_PageFrom_UnlockStageCoin = "click_unlock_<game>_stage_by_coins";
        public const string s_PageFrom_UnlockChapterCoin = "click_unlcok_<game>_chapter_by_coins";
        public const string s_PageFrom_UnlockGameCoin = "click_unlock_<game>_by_coins";
        public const string s_PageFrom_StageCoin = "click_<game>_stage_add_coins";
        public const string s_PageFrom_ChapterCoin = "click_<game>_chapter_add_coins";
        public const string s_PageFrom_LMOCoin = "click_lmo_add_coins";
        public const string s_PageFrom_FillCoin = "click_fill_add_coins";
        public const string s_PageFrom_PlumberCoin = "click_plumber_add_coins";
        public const string s_PageFrom_NumcargoCoin = "click_numcargo_add_coins";

        public static bool ForceShowVideoCoinView(string pageFrom)
        {
            // Only the game-unlock and stage-unlock sources force the video offer; null or empty
            // input gives false.
            return !string.IsNullOrEmpty(pageFrom) && (PageFromStringMatch(s_PageFrom_UnlockGameCoin, pageFrom) ||
                               PageFromStringMatch(s_PageFrom_UnlockStageCoin, pageFrom));
        }

        static bool PageFromStringMatch(string matchString, string pageFromString)
        {
            if (string.IsNullOrEmpty(matchString) || string.IsNullOrEmpty(pageFromString)) {
                return false;
            }
            // For a placeholder pattern each GameTypeForCoin value is tried in turn: if a game
            // type's ToGameName() returned "abc", "click_unlock_<game>_by_coins" would match
            // "click_unlock_abc_by_coins".
            if (matchString.Contains("<game>")) {
                UserCoinManager.GameTypeForCoin[] gameTypeArray = (UserCoinManager.GameTypeForCoin[])System.Enum.GetValues(typeof(UserCoinManager.GameTypeForCoin));
                foreach (UserCoinManager.GameTypeForCoin gameType in gameTypeArray) {
                    string gameTypeString = gameType.ToGameName();
                    string actualMatchString = matchString.Replace("<game>", gameTypeString);
                    if (actualMatchString == pageFromString) {
                        return true;
                    }
                }
            }
            // Reached when no filled-in pattern matched; the raw pattern is still compared
            // literally.
            return matchString == pageFromString;
        }
    }
}
