// Stand-in for TextMesh Pro: the texts, input fields and dropdowns that src/ and example/ use.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        string content = "";
        public TMP_Text textComponent;
        public string text
        {
            get { return content; }
            // No onValueChanged event fires here, unlike TextMesh Pro's input field.
            set { content = value ?? ""; if (textComponent) textComponent.text = content; }
        }
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int current;
        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        // A change of value shows the option in the caption and calls the listeners.
        public int value
        {
            get { return current; }
            set
            {
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (value == current) return;
                current = value;
                refresh();
                onValueChanged.Invoke(current);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
            refresh();
        }

        void refresh() { captionText.text = current >= 0 && current < options.Count ? options[current].text : ""; }
    }
}
