/// <summary>
/// Generic key-value store contract with cache writes, typed reads with defaults, and an explicit
/// flush to disk.
/// </summary>
public interface IDataSaver
{
	void Save<T>(string key, T value, bool isCommonData = true);

	void SaveToCache<T>(string key, T value, bool isCommonData = true);

	T GetValue<T>(string key, T defaultValue, bool isCommonData = true);

	void SaveAllToDisk();
}
