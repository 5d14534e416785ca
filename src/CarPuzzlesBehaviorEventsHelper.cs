/*
 * Builds one analytics record per user or ad action and hands it to XiEventTracker. Every public
 * static method creates a fresh XiBehaviorEventModel, sets event_name to a fixed string or to one
 * picked by a flag, copies any arguments into named fields, and calls TrackBehaviorEvent once. No
 * state is kept between calls except the counter stored by LogGetFreeTrailReward. Several methods
 * also read live values (free hint count, chest progress, coin balance) as they run, so the
 * recorded value depends on whether the caller logs before or after changing that state.
 */
using UnityEngine;
using XiEventSystem;

public class CarPuzzlesBehaviorEventsHelper
{
    /// <summary>
    /// Records the coin reward from the caller next to the free hint count read at call time, so
    /// hint_acount includes any hint change made before this call and none made after it.
    /// </summary>
    public static void LogOpenChest(string game, int rewardCoins, string type)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "open_chest";
        eventModel.game = game;
        eventModel.coins_reward = rewardCoins;
        // Read from HintDataManager when the method runs rather than passed in, so the caller has
        // no way to supply a different count.
        eventModel.hint_acount = HintDataManager.Instance.CurrentFreeHintCount();
        eventModel.type = type;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Shares the game, action and type fields with other click events; only event_name tells a
    /// chest-page click apart from, for example, a stage-page click in the sent record.
    /// </summary>
    public static void LogClickOpenChestPage(string game, string action, string type)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_chest_page";
        eventModel.game = game;
        eventModel.action = action;
        eventModel.type = type;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Uses the same "watch_tips" event name as LogWatchTips; these records carry watch_tips_count
    /// and type but no game or level, which is what separates them from that method's records.
    /// </summary>
    public static void LogWatchTipsCount(string type, int count)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "watch_tips";
        eventModel.watch_tips_count = count;
        eventModel.type = type;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// All four values are copied unchanged with no checks, so null strings reach the tracker as
    /// they are.
    /// </summary>
    public static void LogUnLockTips(string from, string type, string game, int level)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "unlock_tips";
        eventModel.from = from;
        eventModel.type = type;
        eventModel.game = game;
        eventModel.game_level = level;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Sends "watch_tips" with game and game_level set, leaving watch_tips_count at whatever
    /// default the model gives it.
    /// </summary>
    public static void LogWatchTips(string game, string type, int level)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "watch_tips";
        eventModel.type = type;
        eventModel.game = game;
        eventModel.game_level = level;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Records that the tips page appeared for a game and level; LogClickTips below sends the same
    /// two fields under its own event name.
    /// </summary>
    public static void LogShowTipsPage(string game, int level)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_tips_page";
        eventModel.game = game;
        eventModel.game_level = level;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same shape as LogShowTipsPage; only event_name differs.
    /// </summary>
    public static void LogClickTips(string game, int level)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_tips";
        eventModel.game = game;
        eventModel.game_level = level;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Combines caller-supplied values with two live ones: chest progress and the free hint count,
    /// both read when this runs. hintUsed goes to use_hint and globalGameIndex to game_level, while
    /// the coin balance comes from the caller here, unlike the unlock-by-coins methods that read it
    /// themselves.
    /// </summary>
    public static void LogDidFinishGame(string game, int globalGameIndex, int hintUsed, string type, int consume_coins, int coins_count)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "clear_level";
        eventModel.game = game;
        // Taken from OpenChestManager at call time, so logging after the clear has advanced the
        // chest records the advanced progress.
        eventModel.chest_process = OpenChestManager.Instance.CurrentOpenChestProgress;
        eventModel.use_hint = hintUsed;
        eventModel.hint_acount = HintDataManager.Instance.CurrentFreeHintCount();
        eventModel.game_level = globalGameIndex;
        eventModel.type = type;
        eventModel.consume_coins = consume_coins;
        eventModel.coins_count = coins_count;
        
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// from, game and type are copied as given; nothing here reads live game state.
    /// </summary>
    public static void LogBackToHome(string from, string game, string type)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "back_to_home_page";
        eventModel.game = game;
        eventModel.from = from;
        eventModel.type = type;
        
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Stage-page and level-page clicks (LogClickLevelPage) send identical fields, game and action,
    /// and differ only in event_name.
    /// </summary>
    public static void LogClickStagePage(string game, string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_stage_page";
        eventModel.game = game;
        eventModel.action = action;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Pairs with LogShowLevelPage, which sends the same from and game fields under a different
    /// event name.
    /// </summary>
    public static void LogShowStagePage(string from, string game)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_stage_page";
        eventModel.game = game;
        eventModel.from = from;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same shape as LogClickStagePage.
    /// </summary>
    public static void LogClickLevelPage(string game, string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_level_page";
        eventModel.game = game;
        eventModel.action = action;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same shape as LogShowStagePage.
    /// </summary>
    public static void LogShowLevelPage(string from, string game)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_level_page";
        eventModel.game = game;
        eventModel.from = from;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// The int stage goes to the stage field and the int chapter is written into difficulty, so
    /// readers of these records find the chapter value under difficulty, not under the string
    /// chapter field used by the unlock-page events.
    /// </summary>
    public static void LogShowStageUnlockVIP(string game, string from, int stage, int chapter)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_stage_unlock_vip";
        eventModel.game = game;
        eventModel.from = from;

        eventModel.stage = stage;
        eventModel.difficulty = chapter;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Redo, undo and reset events all carry just game and the global level index and differ only
    /// in event_name.
    /// </summary>
    public static void LogClickRedo(string game, int globalGameIndex)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_redo";
        eventModel.game = game;
        eventModel.game_level = globalGameIndex;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same fields as LogClickRedo.
    /// </summary>
    public static void LogClickUndo(string game, int globalGameIndex)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_undo";
        eventModel.game = game;
        eventModel.game_level = globalGameIndex;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same fields as LogClickRedo.
    /// </summary>
    public static void LogClickReset(string game, int globalGameIndex)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_reset";
        eventModel.game = game;
        eventModel.game_level = globalGameIndex;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// by and consume_coins are passed through unchanged; no level or coin balance is attached to
    /// this event.
    /// </summary>
    public static void LogDidUseHintSuccess(string game, string by, int consume_coins)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "use_hint_succeed";
        eventModel.game = game;
        eventModel.by = by;
        eventModel.consume_coins = consume_coins;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// globalGameIndex is stored in game_level, matching the other level-scoped events.
    /// </summary>
    public static void LogShowUseHintAlert(string game, int globalGameIndex, string from)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_use_hint";
        eventModel.game = game;
        eventModel.from = from;
        eventModel.game_level = globalGameIndex;
        
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Pairs with LogShowUseHintAlert; the click records the chosen action but no level.
    /// </summary>
    public static void LogClickUseHintAlert(string game, string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_use_hint";
        eventModel.action = action;
        eventModel.game = game;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Records only game and level when the no-ads prompt appears.
    /// </summary>
    public static void LogShowNoAdsAlert(string game, int globalGameIndex)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_no_ads";
        eventModel.game = game;
        eventModel.game_level = globalGameIndex;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Pairs with LogShowNoAdsAlert; records the chosen action.
    /// </summary>
    public static void LogClickNoAdsAlert(string game, string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_no_ads";
        eventModel.action = action;
        eventModel.game = game;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// With isFirstForceShow true the event is named "buy_subscription_from_force_show" and
    /// "force_show_buy_subscription" is given to the tracker as a second argument; otherwise the
    /// name is "buy_subscription" and the second argument is null. The false default keeps callers
    /// that omit the flag on the plain path.
    /// </summary>
    public static void LogBuySubscription(string result, string period, double price, string currencyCode, bool isFirstForceShow = false)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = isFirstForceShow ? "buy_subscription_from_force_show" : "buy_subscription";
        eventModel.result = result;
        eventModel.period = period;
        eventModel.price = price;
        eventModel.currency_code = currencyCode;

        // The second argument is chosen by the same flag as event_name, so the two always agree on
        // which path was taken.
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel, isFirstForceShow ? "force_show_buy_subscription" : null);
    }

    /// <summary>
    /// Same flag pattern as LogBuySubscription, except that in the forced case the event name and
    /// the second tracker argument are the same string.
    /// </summary>
    public static void LogClickSuscriptionPage(string action, bool isFirstForceShow = false)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = isFirstForceShow ? "click_force_show_subscription" : "click_subscription_page";
        eventModel.action = action;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel, isFirstForceShow ? "click_force_show_subscription" : null);
    }

    /// <summary>
    /// In the forced case from is left unset, so a value passed by the caller is discarded; type,
    /// period and price are recorded either way.
    /// </summary>
    public static void LogShowSubscription(string from, string type, string period, double price, bool isFirstForceShow = false)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = isFirstForceShow ? "subscription_force_show" : "show_subscription";
        // Only the ordinary show event records where the page was opened from.
        if (!isFirstForceShow)
        {
            eventModel.from = from;
        }
        eventModel.type = type;
        eventModel.price = price;
        eventModel.period = period;
        
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel, isFirstForceShow ? "show_force_show_subscription" : null);
    }

    /// <summary>
    /// Carries only the chosen action.
    /// </summary>
    public static void LogClickSettingPage(string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_setting_page";
        eventModel.action = action;
        
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Carries only the origin in from.
    /// </summary>
    public static void LogEnterSettingPage(string from)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "enter_setting_page";
        eventModel.from = from;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// coins_count is taken from the caller, not read from the coin manager, so it is whatever
    /// balance the caller chose to pass.
    /// </summary>
    public static void LogStartLevelGame(string game, string from, int gameGlobalIndex, string type, int coins_count)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "start_level";
        eventModel.game = game;
        eventModel.game_level = gameGlobalIndex;
        eventModel.from = from;
        eventModel.type = type;
        eventModel.coins_count = coins_count;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Unlike the subscription methods, the second tracker argument is always supplied here rather
    /// than chosen by a flag.
    /// </summary>
    public static void LogUserModeConfirmed(string userMode)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "usermode_confirmed";
        eventModel.user_mode = userMode;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel, "user_mode_confirmed");

    }

    /// <summary>
    /// The loaded flag becomes the strings "yes" or "no", so loaded true gives result "yes"; the ad
    /// methods below write booleans through ToString instead.
    /// </summary>
    public static void LogLoadSubscriptionInfo(bool loaded, string period, double price)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "load_subscription_information";
        eventModel.result = loaded ? "yes" : "no";
        eventModel.period = period;
        eventModel.price = price;

        // A second tracker argument is always given for this event.
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel, "load_subscruption");
    }

    /// <summary>
    /// Sends only the event name; no other field is set.
    /// </summary>
    public static void LogAppLaunch()
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "app_launch";
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Records the game and level at which the rate page appeared.
    /// </summary>
    public static void LogShowratepage(string game, int level)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_rate_page";
        eventModel.game = game;
        eventModel.game_level = level;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Pairs with LogShowratepage; records only the action.
    /// </summary>
    public static void LogClickRatepage(string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_rate_page";
        eventModel.action = action;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Carries only the origin in from.
    /// </summary>
    public static void LogEnterDailyPuzzlePage(string from)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "enter_daily_puzzle_page";
        eventModel.from = from;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Carries only the origin in from; the chosen game appears in the click event that follows.
    /// </summary>
    public static void LogShowUnlockGamePage(string from)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_unlock_game_page";
        eventModel.from = from;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Records the action together with the game it applies to.
    /// </summary>
    public static void LogClickUnlockGamePage(string action, string game)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_unlock_game_page";
        eventModel.action = action;
        eventModel.game = game;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// The balance is read from InstanceHolder.CoinManager.Coins at call time, so order matters:
    /// with 500 coins and a cost of 200, logging after the deduction records 300, before it records
    /// 500.
    /// </summary>
    public static void LogUnlockGamePageResultByCoins(string game, string result, int consume_coins)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "unlock_game_result_by_coins";
        eventModel.game = game;
        eventModel.result = result;
        eventModel.consume_coins = consume_coins;
        // Read live rather than passed in, unlike LogStartLevelGame and LogDidFinishGame.
        eventModel.coins_count = InstanceHolder.CoinManager.Coins;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Carries only the action.
    /// </summary>
    public static void LogClickHomePage(string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_home_page";
        eventModel.action = action;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }
    /// <summary>
    /// chapter is a string here and goes into the chapter field.
    /// </summary>
    public static void LogShowUnlockChapterPage(string game, string chapter)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_unlock_chapter_page";
        eventModel.game = game;
        eventModel.chapter = chapter;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Adds the chosen action to the fields of LogShowUnlockChapterPage.
    /// </summary>
    public static void LogClickUnlockChapterPage(string game, string chapter, string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_unlock_chapter_page";
        eventModel.game = game;
        eventModel.chapter = chapter;
        eventModel.action = action;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same live balance read as LogUnlockGamePageResultByCoins, with the chapter added.
    /// </summary>
    public static void LogUnlockChapterPageResultByCoins(string game, string chapter, string result, int consume_coins)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "unlock_chapter_result_by_coins";
        eventModel.game = game;
        eventModel.chapter = chapter;
        eventModel.result = result;
        eventModel.consume_coins = consume_coins;
        eventModel.coins_count = InstanceHolder.CoinManager.Coins;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Records where the page came from plus game, chapter and stage.
    /// </summary>
    public static void LogShowUnlockStagePage(string from, string game, string chapter, int stage)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_unlock_stage_page";
        eventModel.from = from;
        eventModel.game = game;
        eventModel.chapter = chapter;
        eventModel.stage = stage;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same location fields as LogShowUnlockStagePage, with action in place of from.
    /// </summary>
    public static void LogClickUnlockStagePage(string action, string game, string chapter, int stage)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_unlock_stage_page";
        eventModel.action = action;
        eventModel.game = game;
        eventModel.chapter = chapter;
        eventModel.stage = stage;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Same live balance read as the other unlock-by-coins results, with chapter and stage added.
    /// </summary>
    public static void LogUnlockStagePageResultByCoins(string game, string chapter, int stage, string result, int consume_coins)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "unlock_stage_result_by_coins";
        eventModel.game = game;
        eventModel.chapter = chapter;
        eventModel.stage = stage;
        eventModel.result = result;
        eventModel.consume_coins = consume_coins;
        eventModel.coins_count = InstanceHolder.CoinManager.Coins;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }
    

    /// <summary>
    /// Carries only the origin in from.
    /// </summary>
    public static void LogShowCoinShopPage(string from)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_coins_shop_page";
        eventModel.from = from;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Carries only the action.
    /// </summary>
    public static void LogClickCoinShop(string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_coins_shop";
        eventModel.action = action;
        
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Reward amounts, price and currency come from the caller, while the coin balance and free
    /// hint count are both read at call time.
    /// </summary>
    public static void LogBuyCoins(string result, int coins_reward, int hint_reward, double price, string currency_code)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "buy_coins";
        eventModel.result = result;
        eventModel.price = price;
        eventModel.currency_code = currency_code;
        eventModel.coins_reward = coins_reward;
        eventModel.coins_count = InstanceHolder.CoinManager.Coins;
        eventModel.hint_reward = hint_reward;
        // Read after any grant the caller has already applied, so it can already include
        // hint_reward.
        eventModel.hint_acount = HintDataManager.Instance.CurrentFreeHintCount();

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Sends only the event name.
    /// </summary>
    public static void LogForceShowGetFreeCoins()
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "force_show_get_free_coins";

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Carries only the action.
    /// </summary>
    public static void LogClickGetFreeCoinsAction(string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_get_free_coins_page";
        eventModel.action = action;
        
        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// The coin balance is read live, so logging after the reward is credited gives a coins_count
    /// that already includes coins_reward.
    /// </summary>
    public static void LogGetCoinsByVideo(string from, int coins_reward)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "get_coins_by_video";
        eventModel.coins_reward = coins_reward;
        eventModel.coins_count = InstanceHolder.CoinManager.Coins;
        eventModel.from = from;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// shouldShowAds is turned into text while hasAds stays a boolean in load_result.
    /// </summary>
    public static void LogShouldShowAds(bool shouldShowAds, string adType, bool hasAds)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "should_show_ads";
        eventModel.type = adType;
        // bool.ToString yields "True" or "False" with a capital letter, not the "yes"/"no" used by
        // LogLoadSubscriptionInfo.
        eventModel.result = shouldShowAds.ToString();
        eventModel.load_result = hasAds;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// showPlace is stored in the where field.
    /// </summary>
    public static void LogShowInterstitial(string showPlace, string platform, string placementId)
    {
		XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "interstitial_imp";
        eventModel.ad_platform = platform;
        eventModel.placement_id = placementId;
        eventModel.where = showPlace;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// duration is stored in use_time as given.
    /// </summary>
    public static void LogCompleteInterstitial(string placementId, string platform, int duration)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "complete_interstitial";
        eventModel.ad_platform = platform;
        eventModel.placement_id = placementId;
        eventModel.use_time = duration;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Like LogShowInterstitial, but with showSuccess also recorded.
    /// </summary>
    public static void LogShowVideo(string showPlace, string platform, string placementId, bool showSuccess)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "video_imp";
        eventModel.ad_platform = platform;
        eventModel.placement_id = placementId;
        eventModel.where = showPlace;
        // Written as "True" or "False" through bool.ToString.
        eventModel.result = showSuccess.ToString();

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// hasReward stays a boolean in get_reward.
    /// </summary>
    public static void LogCompleteVideo(string placementId, string platform, bool hasReward)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "complete_video";
        eventModel.ad_platform = platform;
        eventModel.placement_id = placementId;
        eventModel.get_reward = hasReward;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Sends only the event name.
    /// </summary>
    public static void LogClickTaskEntrance()
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_task";

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Sends only the event name.
    /// </summary>
    public static void LogShowTaskPage()
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_task_page";

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// The task id is stored in the type field.
    /// </summary>
    public static void LogCompleteTask(string taskId)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "complete_task";
        eventModel.type = taskId;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// The origin is built from the task id instead of being passed in.
    /// </summary>
    public static void LogShowDoubleRewardPage(string taskId)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "show_task_double_reward_page";
        // For a task id "daily" this gives from "click_daily".
        eventModel.from = "click_" + taskId;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Carries only the action.
    /// </summary>
    public static void LogClickDoubleRwardPage(string action)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_task_double_reward_page";
        eventModel.action = action;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Both coin values come from the caller; nothing is read from the coin manager here.
    /// </summary>
    public static void LogGetTaskReward(string taskId, int coinsReward, int coinsCount)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "get_task_reward";
        eventModel.type = taskId;
        eventModel.coins_reward = coinsReward;
        eventModel.coins_count = coinsCount;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Records game, chapter and stage of the stage that was clicked.
    /// </summary>
    public static void LogClickUnlockedStage(string game,string chapter, int stage)
    {
        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "click_unlocked_stage";
        eventModel.game = game;
        eventModel.chapter = chapter;
        eventModel.stage = stage;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }

    /// <summary>
    /// Keeps a running count of these rewards and sends it as times: with no stored value the first
    /// call sends times 1, the next sends 2, and so on.
    /// </summary>
    public static void LogGetFreeTrailReward(string game,string chapter, int stage)
    {
        string key = "Free_Trail_Reward_Count_Key";
        // A missing key reads as 0.
        int count = AdvancedPlayerPrefs.GetValue(key, 0);
        ++count;
        // Saved before the event is built, so the stored count already includes this reward even
        // though the event has not been sent yet.
        AdvancedPlayerPrefs.Save(key, count);

        XiBehaviorEventModel eventModel = new XiBehaviorEventModel();
        eventModel.event_name = "get_free_trail_reward";
        eventModel.game = game;
        eventModel.chapter = chapter;
        eventModel.stage = stage;
        eventModel.times = count;

        XiEventTracker.Instance.TrackBehaviorEvent(eventModel);
    }
}
