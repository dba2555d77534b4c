/*
 * Base for the game tests: every test starts and ends with Engine.Reset, so the engine's static
 * state does not carry over between tests. The constructor also registers the sample scenes and
 * records every log message, keeping errors separately. Helpers load scenes and advance simulated
 * time through Host.Wait, find objects by name and read screen rectangles. CopyAssets lets a test
 * edit a private copy of the shipped StreamingAssets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base des tests : moteur remis à zéro, scènes de l'exemple enregistrées, messages d'erreur relevés
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string ShootingLevel = "quete01_shooting_smouth";
    protected const string CalculatorLevel = "quete02_calculator_budget";
    protected const string LockedLevel = "quete02_shooting_conjugaison";

    protected readonly List<string> Logs = new List<string>();
    protected readonly List<string> Errors = new List<string>();
    private string tempFolder;

    protected GameTest()
    {
        Engine.Reset();
        Scenes.Register();
        Application.logMessageReceived += (message, stackTrace, type) =>
        {
            Logs.Add(message);
            // Errors holds only LogType.Error messages, while Logs holds every message, errors
            // included.
            if (type == LogType.Error)
            {
                Errors.Add(message);
            }
        };
    }

    public void Dispose()
    {
        Engine.Reset();
        // tempFolder is set only by CopyAssets, so tests that never copied assets have nothing to
        // delete.
        if (tempFolder != null)
        {
            Directory.Delete(tempFolder, true);
        }
    }

    protected static string ActiveScene => SceneManager.GetActiveScene().name;

    protected static void Load(string scene, float seconds)
    {
        // LoadScene only queues the load for the next engine frame, so nothing changes until
        // Host.Wait advances time.
        SceneManager.LoadScene(scene);
        Host.Wait(seconds);
    }

    /// <summary>Menu chargé, puis le niveau de tir lancé comme le fait une carte</summary>
    protected static void StartShootingLevel()
    {
        Load("menu", 1.5f);
        // LoadLevel is called only after 1.5 s on the menu, which gives LevelManager time to load
        // its level configuration first.
        LevelManager.Instance.LoadLevel(ShootingLevel);
        Host.Wait(1f);
    }

    protected static T Get<T>(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<T>();
    }

    protected static string Text(string objectName)
    {
        return Get<TextMeshProUGUI>(objectName).text;
    }

    protected static Rect ScreenRect(string objectName)
    {
        return ScreenRect(Get<RectTransform>(objectName));
    }

    protected static Rect ScreenRect(Component component)
    {
        return Host.ScreenRect((RectTransform)component.transform);
    }

    protected static T[] All<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);
    }

    protected bool Logged(string part)
    {
        return Logs.Any(message => message.Contains(part));
    }

    /// <summary>
    /// Copie les StreamingAssets livrés dans un dossier temporaire, que les tests peuvent modifier
    /// </summary>
    protected string CopyAssets()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        // A new Guid per call gives each test its own folder, so copies never collide or reuse
        // files edited by another test.
        tempFolder = Path.Combine(Path.GetTempPath(), "jeux-tests-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(tempFolder, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        // Pointing streamingAssetsPath at the copy makes the game read the edited files; Dispose
        // then removes the whole tree.
        Application.streamingAssetsPath = tempFolder;
        return tempFolder;
    }

    protected static string FileUrl(string path)
    {
        return "file:///" + path.Replace("\\", "/");
    }
}
