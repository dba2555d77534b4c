// Stand-in for the Unity engine (TMPro: TextMeshProUGUI, TMP_Dropdown, TextAlignmentOptions): headless, no renderer. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    // Values combine a horizontal part (1, 2, 4) and a vertical part (256, 512, 1024).
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
    }

    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get; set; } = true;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int selected;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => selected;
            set
            {
                // With no options the value is stored unclamped, whereas TextMeshPro's dropdown
                // ignores the assignment at runtime.
                int v = options.Count > 0 ? Math.Clamp(value, 0, options.Count - 1) : value;
                if (v != selected)
                {
                    selected = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }
}
