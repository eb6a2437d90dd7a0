// Stands in for Unity's static services: Application, Time, Screen, Input, Debug (to stdout),
// PlayerPrefs (in memory), Handheld and AudioListener.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;

        public static bool isEditor
        {
            // This is always false in the stub, while Unity returns true when running in the
            // editor.
            get { return false; }
        }

        // Done at the end of the frame, as in Unity.
        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name);
        }

        public static void OpenURL(string url)
        {
            // This only logs the URL, while Unity opens it.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    // The host sets the size; Unity's own is read-only.
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static bool backDown;

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Escape && backDown;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        /// <summary>
        /// Values stay in memory, so this does nothing, while Unity writes the prefs to storage.
        /// </summary>
        public static void Save()
        {
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // This only logs, while Unity vibrates the device.
            Debug.Log("Handheld.Vibrate");
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
