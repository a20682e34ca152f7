/*
 * Fetches a JSON list of other games from a server URL kept in preferences. When the response text
 * differs from the copy cached in PlayerPrefs, it parses the list and downloads each game's icon
 * in turn. Each icon is written as a PNG under the persistent data folder, and its width and
 * height are stored in PlayerPrefs. GetImage returns its result through the shared currentIcon
 * field, so GetGames waits on each GetImage run before reading that field, and destroys its own
 * game object when done or on error.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

using UnityEngine;
using UnityEngine.SocialPlatforms;

public class DownloadMoreGames: MonoBehaviour {

    MoreGames reader;
    /// <summary>
    /// Set by GetImage and read by GetGames right after each download; null means that icon was not
    /// obtained.
    /// </summary>
    Texture2D currentIcon = null;

    void Start () {

        DownloadMoreGames[] cloned = FindObjectsOfType(typeof(DownloadMoreGames)) as DownloadMoreGames[];
        // Any instance that finds more than one DownloadMoreGames returns here without
        // downloading.
        if (cloned != null && cloned.Length > 1) {
            return;
        }

        // Lets the download coroutines keep running while the app is unfocused.
        UnityEngine.Application.runInBackground = true;
        StartCoroutine(GetGames());
        // Keeps the object alive across scene loads so the coroutine is not cut off.
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

    }

    public IEnumerator GetGames() {

        string ServerUrl = PlayerPrefsWrapper.GetString("MoreGamesUrl");
        WWW www = new WWW(ServerUrl+ "/more_games/getmoregames");

        if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log("URL : " + www.url); }
        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            Debug.LogError("error in get games \n" + www.error);
            Destroy(this.gameObject);
            yield break;
        }
        // When the raw response matches the cached text, parsing and every icon download are
        // skipped.
        if (UnityEngine.PlayerPrefs.GetString("more_games_data", string.Empty) != www.text) {
            if (string.IsNullOrEmpty(www.error)) {

                if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log(www.text); }
                reader = JsonMapper.ToObject < MoreGames>(www.text);

                UnityEngine.PlayerPrefs.SetString("more_games_data", www.text);

                string currentGameKey = PlayerPrefsWrapper.GetString("ApplicationKey");
                for (int count = 0; count < reader.data.Count; count++) {
                    // Waiting on the nested coroutine makes icons download one after another, so
                    // currentIcon belongs to this game.
                    yield return StartCoroutine (GetImage(reader.data [count].id.ToString ()));
                    Texture2D icon = currentIcon;
                    reader.data [count].icon = icon;
                    if (icon != null) {
                        byte[] byteArray = icon.EncodeToPNG();

                        // The file name comes from server data, so the path is checked to stay
                        // inside the persistent folder.
                        string pathToImage = Application.persistentDataPath + "/" + reader.data[count].eng_title + ".png";

                        if (IsInsideFolder(Application.persistentDataPath, pathToImage)) {

                            if (System.IO.File.Exists(pathToImage)) {
                                System.IO.File.Delete(pathToImage);
                            }

                            System.IO.File.WriteAllBytes(pathToImage, byteArray);

                            // Keys are the title plus "_w" or "_h", e.g. "Chess_w".
                            PlayerPrefs.SetInt(reader.data[count].eng_title + "_w", icon.width);
                            PlayerPrefs.SetInt(reader.data[count].eng_title + "_h", icon.height);

                        }
                        else if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log("Skipped icon path: " + pathToImage); }

                    }
                    PlayerPrefs.Save();

                }
            }
            else {

                if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log("Error: " + www.error); }

            }
        }

        Destroy(this.gameObject);

    }

    /// <summary>
    /// Example: folder "/data/app" gives root "/data/app/"; a title of "../x" resolves to
    /// "/data/x.png", which fails the prefix test. The added separator stops "/data/app2/..." from
    /// matching. An empty folder means the current directory; comparison is case-sensitive.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path) {

        string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
            .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
            + System.IO.Path.DirectorySeparatorChar;
        string full = System.IO.Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.Ordinal);

    }

    public IEnumerator GetImage(string game_id) {

        // Cleared first so a failed request leaves null rather than the previous game's icon.
        currentIcon = null;
        WWWForm form = new WWWForm();
        form.AddField("game_id", game_id);
        string ServerUrl = PlayerPrefsWrapper.GetString("MoreGamesUrl");
        // Sent as a POST carrying the game_id form field.
        WWW www = new WWW(ServerUrl+ "/more_games/getimage", form);

        if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log("URL : " + www.url); }
        yield return www;

        // Any exception while reading the texture is only logged, and only outside release builds.
        try {

            if (string.IsNullOrEmpty(www.error)) {

                if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log(www.text); }
                currentIcon = www.texture;

            }
            else {

                if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log("Error: " + www.error); }

            }
        }
        catch (Exception e) {

            if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log(e.Message); }
            if (Manager.Instance != null && !Manager.Instance.Release) { Debug.Log(e.StackTrace); }

        }

    }

    // Classes for deserializing the JSON:
    public class MoreGames {

        public List<Game> data = new List<Game>();

        public class Game {

            public int id;
            public string eng_title;
            public string eng_description;
            public string ar_title;
            public string ar_description;
            public string link;
            public string is_released;
            /// <summary>
            /// Not read from the JSON; filled after the icon download.
            /// </summary>
            public Texture2D icon;

        }
    }

}
