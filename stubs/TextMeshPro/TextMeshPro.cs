// Stand-in for TextMeshPro (TMPro): text components keep their text, font, size, material and colour as records
// so the game's UI code can run without the engine. Nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        /// <summary>The font's default material.</summary>
        public Material material;
    }

    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public void SetText(string sourceText) => text = sourceText;

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set
            {
                m_fontAsset = value;
                m_sharedMaterial = value != null ? value.material : null;
            }
        }

        /// <summary>The material shared with other texts; by default the font's.</summary>
        public Material fontSharedMaterial
        {
            get => m_sharedMaterial != null ? m_sharedMaterial : m_fontAsset != null ? m_fontAsset.material : null;
            set
            {
                m_sharedMaterial = value;
            }
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
