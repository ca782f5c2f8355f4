// Stand-in for Unity (uGUI UnityEngine.UI and TextMeshPro TMPro): UI components are plain holders of their values.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Slider : MonoBehaviour
    {
        public float minValue, maxValue = 1;
        [SerializeField] float m_Value;
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Dropdown : MonoBehaviour
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new();
        [SerializeField] int m_Value;
        public int value { get => m_Value; set => m_Value = options.Count == 0 ? 0 : Math.Clamp(value, 0, options.Count - 1); }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
        public void AddOptions(List<string> options)
        {
            foreach (var o in options) this.options.Add(new OptionData(o));
        }
        /// <summary>
        /// This body is empty, so nothing changes here; Unity's Dropdown updates its caption text
        /// and image to match the selected option.
        /// </summary>
        public void RefreshShownValue() { }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
