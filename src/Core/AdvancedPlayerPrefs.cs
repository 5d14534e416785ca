using System;
using UnityEngine;

/// <summary>
/// Typed PlayerPrefs for the int, bool and string values the game stores; a bool is kept as the
/// int 0 or 1.
/// </summary>
public static class AdvancedPlayerPrefs
{
    public static T GetValue<T>(string key, T defaultValue)
    {
        // Boxing first lets the generic value be cast to the type tested below, since a T cannot
        // be cast straight to int, bool or string.
        object boxed = defaultValue;
        object value;
        if (typeof(T) == typeof(int))
        {
            value = PlayerPrefs.GetInt(key, (int)boxed);
        }
        else if (typeof(T) == typeof(bool))
        {
            // Any nonzero stored int reads as true, not only 1.
            value = PlayerPrefs.GetInt(key, (bool)boxed ? 1 : 0) != 0;
        }
        else if (typeof(T) == typeof(string))
        {
            value = PlayerPrefs.GetString(key, (string)boxed);
        }
        else
        {
            throw new NotSupportedException("AdvancedPlayerPrefs cannot read " + typeof(T).Name);
        }
        return (T)value;
    }

    public static void Save<T>(string key, T value)
    {
        object boxed = value;
        if (typeof(T) == typeof(int))
        {
            PlayerPrefs.SetInt(key, (int)boxed);
        }
        else if (typeof(T) == typeof(bool))
        {
            PlayerPrefs.SetInt(key, (bool)boxed ? 1 : 0);
        }
        else if (typeof(T) == typeof(string))
        {
            PlayerPrefs.SetString(key, (string)boxed);
        }
        else
        {
            throw new NotSupportedException("AdvancedPlayerPrefs cannot store " + typeof(T).Name);
        }
        // Every call writes all PlayerPrefs to disk at once.
        PlayerPrefs.Save();
    }
}
