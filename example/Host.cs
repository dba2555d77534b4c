using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Le rôle de l'hôte Unity : fait tourner les frames, envoie clavier et souris, décrit la scène
/// </summary>
public static class Host
{
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// Fait tourner les frames pendant ce temps de jeu (60 frames par seconde)
    /// </summary>
    public static void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>
    /// Déplace la souris (pixels écran, origine en bas à gauche)
    /// </summary>
    public static void Move(float x, float y)
    {
        Mouse.current.position.Set(new Vector2(x, y));
    }

    /// <summary>
    /// Clic gauche : bouton enfoncé pendant une frame puis relâché
    /// </summary>
    public static void Click(float x, float y)
    {
        Move(x, y);
        PressForOneFrame(Mouse.current.leftButton);
    }

    /// <summary>
    /// Appuie sur une touche pendant une frame
    /// </summary>
    public static void Key(string name)
    {
        Keyboard keyboard = Keyboard.current;
        ButtonControl key = name switch
        {
            "escape" => keyboard.escapeKey,
            "space" => keyboard.spaceKey,
            "d" => keyboard.dKey,
            "r" => keyboard.rKey,
            "1" => keyboard.digit1Key,
            "2" => keyboard.digit2Key,
            "3" => keyboard.digit3Key,
            "4" => keyboard.digit4Key,
            "5" => keyboard.digit5Key,
            "6" => keyboard.digit6Key,
            _ => throw new ArgumentException($"Touche inconnue : {name}")
        };
        PressForOneFrame(key);
    }

    /// <summary>
    /// Choisit une option d'un menu déroulant
    /// </summary>
    public static void Select(string objectName, int index)
    {
        Find<TMP_Dropdown>(objectName).value = index;
    }

    /// <summary>
    /// Inverse une case à cocher
    /// </summary>
    public static void Toggle(string objectName)
    {
        Toggle toggle = Find<Toggle>(objectName);
        toggle.isOn = !toggle.isOn;
    }

    /// <summary>
    /// Décrit la scène : objets actifs, ce que GUI a dessiné, PlayerPrefs
    /// </summary>
    public static string Dump()
    {
        StringBuilder output = new StringBuilder();
        output.AppendLine($"Scène active : {SceneManager.GetActiveScene().name}");
        foreach (GameObject root in Engine.GetRootObjects())
        {
            DumpObject(root.transform, 0, output);
        }
        foreach (GUI.Drawn drawn in GUI.LastFrame)
        {
            output.AppendLine($"GUI {drawn.kind} {drawn.rect} \"{drawn.text}\"");
        }
        foreach (var pref in PlayerPrefs.All)
        {
            output.AppendLine($"PlayerPrefs {pref.Key} = {pref.Value}");
        }
        return output.ToString();
    }

    private static void DumpObject(Transform transform, int depth, StringBuilder output)
    {
        GameObject obj = transform.gameObject;
        if (!obj.activeSelf)
        {
            return;
        }

        StringBuilder line = new StringBuilder(new string(' ', depth * 2) + obj.name);
        if (transform is RectTransform rect)
        {
            Rect screenRect = ScreenRect(rect);
            line.Append(Invariant($" [{screenRect.x:0.#},{screenRect.y:0.#} {screenRect.width:0.#}x{screenRect.height:0.#}]"));
        }
        TextMeshProUGUI text = obj.GetComponent<TextMeshProUGUI>();
        if (text != null)
        {
            line.Append($" texte=\"{text.text}\"");
        }
        Image image = obj.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            line.Append($" sprite={image.sprite.texture.width}x{image.sprite.texture.height}");
        }
        RawImage rawImage = obj.GetComponent<RawImage>();
        if (rawImage != null && rawImage.texture != null)
        {
            line.Append($" texture={rawImage.texture.width}x{rawImage.texture.height}");
        }
        Graphic graphic = obj.GetComponent<Graphic>();
        if (graphic != null)
        {
            line.Append(Invariant($" alpha={graphic.color.a:0.##}"));
        }
        CanvasGroup group = obj.GetComponent<CanvasGroup>();
        if (group != null)
        {
            line.Append(Invariant($" groupe={group.alpha:0.##}"));
        }
        output.AppendLine(line.ToString());

        for (int i = 0; i < transform.childCount; i++)
        {
            DumpObject(transform.GetChild(i), depth + 1, output);
        }
    }

    /// <summary>
    /// Rectangle occupé à l'écran (pixels, origine en bas à gauche)
    /// </summary>
    public static Rect ScreenRect(RectTransform rect)
    {
        Vector3[] corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
    }

    private static void PressForOneFrame(ButtonControl control)
    {
        control.Press();
        Engine.Frame(FrameTime);
        control.Release();
    }

    /// <summary>
    /// Composant d'un objet actif ; refusé si l'objet ou le composant manque
    /// </summary>
    private static T Find<T>(string objectName) where T : Component
    {
        GameObject obj = GameObject.Find(objectName) ?? throw new ArgumentException($"Objet introuvable : {objectName}");
        T component = obj.GetComponent<T>();
        if (component == null)
        {
            throw new ArgumentException($"{objectName} n'a pas de {typeof(T).Name}");
        }
        return component;
    }

    private static string Invariant(FormattableString text)
    {
        return text.ToString(CultureInfo.InvariantCulture);
    }
}
