/*
 * Serializable data classes describe the main scene: a background and a list of map entries, each
 * with a sprite, position, size, tooltip and sorting order, nested under the wrapper's single
 * mainSceneConfig field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MainSceneConfigWrapper {
    public MainSceneConfig mainSceneConfig;
}

[Serializable]
public class MainSceneConfig {
    public MainSceneBackgroundConfig background;
    public List<MainSceneMapEntry> mapEntries;
}

[Serializable]
public class MainSceneBackgroundConfig {
    public string type;
    public string url;
}

[Serializable]
public class MainSceneMapEntry {
    public string id;
    public string mapId;
    public string spriteUrl;
    public Vector2Data position;
    public Vector2Data size;
    public string tooltipText;
    public int sortingOrder;
}

[Serializable]
public class Vector2Data {
    public float x;
    public float y;
}
