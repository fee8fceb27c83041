using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// Keeps the player's data and the level lists. The save lives in persistentDataPath; a first run
/// starts from the shipped Data/defaults.json. storageLoaded is raised in Start, so the services
/// that subscribe in Awake (PlayFabController) hear it.
/// </summary>
public class Storage : MonoBehaviour
{
    public static Storage st;

    public delegate void StorageAction();
    public static event StorageAction storageLoaded;

    public PlayerData pd;

    public List<Level> ClassicLevels = new List<Level>();
    public List<Level> ArcadeLevels = new List<Level>();
    public List<Level> EndlessLevels = new List<Level>();
    public List<Level> ChallengeLevels = new List<Level>();

    /// <summary>
    /// What goes to disk: the player data and every level's progress.
    /// </summary>
    [Serializable]
    private class SaveFile
    {
        public PlayerData pd;
        public List<Level> levels;
    }

    private static readonly JsonSerializerOptions json_options = new JsonSerializerOptions
    {
        IncludeFields = true,
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private void Awake()
    {
        if (st == null)
        {
            DontDestroyOnLoad(gameObject);
            st = this;
        }
        else if (st != this)
        {
            Destroy(gameObject);
            return;
        }
        Load();
    }

    private void Start()
    {
        if (st != this)
        {
            return;
        }
        if (storageLoaded != null)
        {
            storageLoaded();
        }
    }

    /// <summary>
    /// The app may be closed while paused, so the save is written then and when it quits.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Save();
        }
    }

    private void OnApplicationQuit()
    {
        Save();
    }

    private static string SavePath()
    {
        return Path.Combine(Application.persistentDataPath, "save.json");
    }

    private static string DataPath(string file)
    {
        return Path.Combine(AppContext.BaseDirectory, "Data", file);
    }

    /// <summary>
    /// Reads the level table, then the save (or the defaults), and puts the saved progress onto
    /// the levels.
    /// </summary>
    private void Load()
    {
        LoadLevels();
        SaveFile save = null;
        if (File.Exists(SavePath()))
        {
            try
            {
                save = JsonSerializer.Deserialize<SaveFile>(File.ReadAllText(SavePath()), json_options);
            }
            catch (Exception e)
            {
                Debug.Log("Save file unreadable, starting from the defaults: " + e.Message);
            }
        }
        if (save != null && save.pd != null)
        {
            pd = save.pd;
            if (save.levels != null)
            {
                foreach (Level saved in save.levels)
                {
                    Level level = FindLevel(saved.scene_name);
                    if (level != null)
                    {
                        level.best_time = saved.best_time;
                        level.attempts = saved.attempts;
                    }
                }
            }
            print("Loaded save data");
        }
        else
        {
            pd = JsonSerializer.Deserialize<PlayerData>(File.ReadAllText(DataPath("defaults.json")), json_options);
            print("No save data, loaded the defaults");
        }
        pd.LinkEquipped();
    }

    public void Save()
    {
        List<Level> levels = new List<Level>();
        levels.AddRange(ClassicLevels);
        levels.AddRange(ArcadeLevels);
        levels.AddRange(EndlessLevels);
        levels.AddRange(ChallengeLevels);
        SaveFile save = new SaveFile { pd = pd, levels = levels };
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath(), JsonSerializer.Serialize(save, json_options));
    }

    /// <summary>
    /// The level whose scene is sceneName, from any list; null for a menu scene.
    /// </summary>
    public Level FindLevel(string sceneName)
    {
        foreach (List<Level> list in new List<Level>[] { ClassicLevels, ArcadeLevels, EndlessLevels, ChallengeLevels })
        {
            Level level = list.Find(l => l.scene_name == sceneName);
            if (level != null)
            {
                return level;
            }
        }
        return null;
    }

    /// <summary>
    /// Data/levels.txt: one level a line, "list | scene | display name | number | difficulty |
    /// star | good | perfect"; list is classic, arcade, endless or challenge; # starts a comment.
    /// </summary>
    private void LoadLevels()
    {
        ClassicLevels = new List<Level>();
        ArcadeLevels = new List<Level>();
        EndlessLevels = new List<Level>();
        ChallengeLevels = new List<Level>();
        foreach (string raw in File.ReadAllLines(DataPath("levels.txt")))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] cols = line.Split('|');
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i] = cols[i].Trim();
            }
            Level level = new Level
            {
                scene_name = cols[1],
                display_name = cols[2],
                number = cols[3],
                difficulty = (Difficulty)Enum.Parse(typeof(Difficulty), cols[4]),
                star_time = float.Parse(cols[5], CultureInfo.InvariantCulture),
                good_time = float.Parse(cols[6], CultureInfo.InvariantCulture),
                perfect_time = float.Parse(cols[7], CultureInfo.InvariantCulture)
            };
            switch (cols[0])
            {
                case "classic":
                    ClassicLevels.Add(level);
                    break;
                case "arcade":
                    ArcadeLevels.Add(level);
                    break;
                case "endless":
                    EndlessLevels.Add(level);
                    break;
                case "challenge":
                    ChallengeLevels.Add(level);
                    break;
                default:
                    Debug.Log("levels.txt: unknown list " + cols[0]);
                    break;
            }
        }
    }
}
