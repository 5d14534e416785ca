/*
 * Event logging contract covering plain events, counted events, user level, level
 * start/finish/fail, and in-game buy, use, pay and bonus records. Both LogEvent and calEvent take
 * either one key-value pair or a whole dictionary, so callers can choose whichever form suits
 * them.
 */
using System.Collections.Generic;

public interface IEventLogger
{
	void LogEvent(string eventName, string key, string value);

	void LogEvent(string eventName, Dictionary<string, string> dict);

	void calEvent(string eventName, string key, string value, int number);

	void calEvent(string eventName, Dictionary<string, string> dict, int number);

	void SetUserLevel(int level);

	void OnStartGameLevel(string level);

	void OnFinishGameLevel(string level);

	void OnFailGameLevel(string level);

	void OnGameBuy(string item, int number, double price);

	void OnGameUse(string item, int number, double price);

	void OnGamePay(double money, double coin, int source);

	/// <summary>
	/// num defaults to 0 and item to null, so callers may pass only price and trigger.
	/// </summary>
	void OnGameBonus(double price, int trigger, int num = 0, string item = null);
}
