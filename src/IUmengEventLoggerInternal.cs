/*
 * Internal logging contract that must be configured with an app key, channel and log switch.
 * Unlike IEventLogger, it takes event parameters only as dictionaries, and it spells its
 * counted-event method CalEvent.
 */
using System.Collections.Generic;

public interface IUmengEventLoggerInternal
{
	void ConfigUmeng(string appKey, string channelId, bool logEnabled);

	void LogEvent(string eventName, Dictionary<string, string> dict);

	void CalEvent(string eventName, Dictionary<string, string> dict, int number);

	void SetUserLevel(int level);

	void OnStartGameLevel(string level);

	void OnFinishGameLevel(string level);

	void OnFailGameLevel(string level);

	void OnGameBuy(string item, int number, double price);

	void OnGameUse(string item, int number, double price);

	void OnGamePay(double money, double coin, int source);

	/// <summary>
	/// num defaults to 0 and item to null when omitted.
	/// </summary>
	void OnGameBonus(double price, int trigger, int num = 0, string item = null);
}
