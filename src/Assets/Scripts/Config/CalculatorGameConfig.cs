/*
 * Plain serializable data holders for a calculator quiz game. They hold a question list with a
 * shared game config, the calculator and display layout, each button's type and layout, and
 * dialogue entries grouped as intro, success and fail. Every class has only public fields and no
 * logic. Each is marked [Serializable] so that Unity's serializer can read and write its fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CalculatorGameData
{
    public GameConfig gameConfig;
    public List<CalculatorQuestion> questions;
}

[Serializable]
public class CalculatorQuestion
{
    public int id;
    public string question;
    public float correctAnswerMin;
    public float correctAnswerMax;
    public string explanation;
    public int points;
}

[Serializable]
public class CalculatorConfig
{
    public Vector2 position;
    public Vector2 size;
    public Vector2 displayPosition;
    public Vector2 displaySize;
    public string displayBackgroundColor;
    public string displayTextColor;
    public int displayTextSize;
}

[Serializable]
public class CalculatorButton
{
    public string buttonId;
    public string buttonType; // "number", "operator", "decimal", "clear", "validate"
    public string value; // Valeur à afficher/ajouter
    public Vector2 position;
    public Vector2 size;
}

[Serializable]
public class DialoguesData
{
    public DialoguesCollection dialogues;
}

[Serializable]
public class DialoguesCollection
{
    public DialogueContent intro;
    public DialogueContent success;
    public DialogueContent fail;
}

[Serializable]
public class DialogueContent
{
}
