/*
 * Plain serializable data holders for a quiz game's configuration and its questions, with
 * SimpleJSONData as the root that nests the game config and the question list. Each type holds
 * only public fields, which a serializer fills by field name, and the only behavior is turning a
 * SimpleColor into a Unity Color.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SimpleJSONData
{
    public SimpleGameConfig gameConfig;
    public List<QuestionData> questions;
}

[Serializable]
public class SimpleGameConfig
{
    public string questionsUrl;
    public SimpleResolution resolution;
    public SimpleBackground background;
    public SimpleAssets assets;
    public SimpleUIConfig uiConfig;
    public SimpleSounds sounds;
    public CalculatorConfig calculatorConfig;
    public List<SimpleCalculatorButton> calculatorButtons;
}

[Serializable]
public class SimpleBackground
{
    public string videoUrl;
}

[Serializable]
public class SimpleAssets
{
    public string calculatorImage;
    public string ledOff;
    public string ledGreen;
    public string ledRed;
}

[Serializable]
public class SimpleSounds
{
    public string buttonClick;
    public string success;
    public string fail;
}

[Serializable]
public class SimpleUIConfig
{
    public SimpleUIBands bands;
    public LEDConfig ledConfig;
    public QuestionDisplayConfig questionDisplay;
    public FeedbackMessagesConfig feedbackMessages;
}

[Serializable]
public class SimpleUIBands
{
    public bool showBands;
    public int bandHeight;
    public string bandColor;
    public float bandAlpha;
    public int sortingOrder;
}

[Serializable]
public class SimpleColor
{
    public float r;
    public float g;
    public float b;
    public float a;
    
    /// <summary>
    /// Copies the four fields straight into a Color without scaling or clamping. Components written
    /// on a 0–255 scale therefore stay as written, and an a left at 0 gives a fully transparent
    /// color.
    /// </summary>
    public Color ToUnityColor()
    {
        return new Color(r, g, b, a);
    }
}

[Serializable]
public class SimpleCalculatorButton
{
    public string buttonId;
    public string buttonType;
    public string value;
    public SimplePosition position;
    public SimpleSize size;
}

[Serializable]
public class SimplePosition
{
    public float x;
    public float y;
}

[Serializable]
public class SimpleSize
{
    public float x;
    public float y;
}

[Serializable]
public class SimpleResolution
{
    public int width;
    public int height;
}

[Serializable]
public class QuestionData
{
    public string question;
    /// <summary>
    /// These two floats store the lower and upper bounds of a range of answers.
    /// </summary>
    public float correctAnswerMin;
    public float correctAnswerMax;
    public string explanation;
}

/// <summary>
/// This class has the same x/y shape as SimpleSize and SimplePosition but is a separate type, so a
/// value of one cannot be passed where another is expected.
/// </summary>
[Serializable]
public class SimplePanelSize
{
    public float x;
    public float y;
}
