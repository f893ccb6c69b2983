/*
 * Drives the subtitle display: text inside a layout canvas group, a letterbox image, and a second
 * canvas group that fades out for the credits. Six runtime options are applied once in Start and
 * again on each change through listeners that OnDestroy removes. When an option is missing, its
 * handler leaves the current value unchanged. SubtitlePlayer calls SetText, ClearText and
 * ClearAll. ClearText only makes the text transparent, while ClearAll hides the whole layout group
 * until the next SetText.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class SubtitleVisual : MonoBehaviour
    {
        /// <summary>
        /// Its alpha shows or hides single lines. Its GameObject's active state follows the
        /// subtitle-enabled option separately.
        /// </summary>
        [SerializeField] CanvasGroup layoutCanvasGroup;
        /// <summary>
        /// Faded only by the credits events, kept apart from the per-line alpha so the two do not
        /// overwrite each other.
        /// </summary>
        [SerializeField] CanvasGroup HideCanvasGroup;
        [SerializeField] TextMeshProUGUI text;
        [SerializeField] Image letterbox;

        private const string subtitleEnabledOptionID = "SubtitleEnabled";
        private const string subtitleFontOptionID = "Font";
        private const string subtitleSizeOptionID = "SubtitleSize";
        private const string subtitleMaterialOptionID = "SubtitleMaterial";
        private const string letterBoxOptionID = "LetterBoxEnabled";
        private const string letterBoxOpacityOptionID = "LetterBoxOpacity";
        /// <summary>
        /// Holds the latest credits fade so the next fade can stop it before starting.
        /// </summary>
        private Tween tween;
        private const float fadeHideDuration = 4.0f;
        private const float fadeShowDuration = 1.0f;


        /// <summary>
        /// Editor Reset fills in the text reference from the children when it is empty.
        /// </summary>
        void Reset()
        {
            if (text == null)
            {
                text = GetComponentInChildren<TextMeshProUGUI>();
            }
        }

        void Start()
        {
            // Current option values are applied before the listeners are added, so the display is
            // already correct before any change event.
            OnSubtitleEnabledChanged();
            OnSubtitleFontChanged();
            OnSubtitleSizeChanged();
            OnSubtitleMaterialChanged();
            OnLetterBoxEnabledChanged();
            OnLetterBoxOpacityChanged();

            RuntimeOptions.AddOptionChangedListener(subtitleEnabledOptionID, OnSubtitleEnabledChanged);
            RuntimeOptions.AddOptionChangedListener(subtitleFontOptionID, OnSubtitleFontChanged);
            RuntimeOptions.AddOptionChangedListener(subtitleSizeOptionID, OnSubtitleSizeChanged);
            RuntimeOptions.AddOptionChangedListener(subtitleMaterialOptionID, OnSubtitleMaterialChanged);
            RuntimeOptions.AddOptionChangedListener(letterBoxOptionID, OnLetterBoxEnabledChanged);
            RuntimeOptions.AddOptionChangedListener(letterBoxOpacityOptionID, OnLetterBoxOpacityChanged);

            CreditsController.CreditsStarted += HideSubtitles;
            CreditsController.CreditsEnded += ShowSubtitles;
        }

        void OnDestroy()
        {
            RuntimeOptions.RemoveOptionChangedListener(subtitleEnabledOptionID, OnSubtitleEnabledChanged);
            RuntimeOptions.RemoveOptionChangedListener(subtitleFontOptionID, OnSubtitleFontChanged);
            RuntimeOptions.RemoveOptionChangedListener(subtitleSizeOptionID, OnSubtitleSizeChanged);
            RuntimeOptions.RemoveOptionChangedListener(subtitleMaterialOptionID, OnSubtitleMaterialChanged);
            RuntimeOptions.RemoveOptionChangedListener(letterBoxOptionID, OnLetterBoxEnabledChanged);
            RuntimeOptions.RemoveOptionChangedListener(letterBoxOpacityOptionID, OnLetterBoxOpacityChanged);

            CreditsController.CreditsStarted -= HideSubtitles;
            CreditsController.CreditsEnded -= ShowSubtitles;
        }

        public void SetText(string newText)
        {
            text.SetText(newText);
            // Undoes ClearText, which only zeroed the text alpha.
            text.color = text.color.SetAlpha(1);
            layoutCanvasGroup.alpha = 1;
        }

        public void ClearAll()
        {
            // Text and its alpha stay as they are; the next SetText restores both alphas.
            layoutCanvasGroup.alpha = 0;
        }

        public void ClearText()
        {
            text.color = text.color.SetAlpha(0);
        }

        void OnSubtitleEnabledChanged()
        {
            if (RuntimeOptions.TryGetOption<Option<bool>>(subtitleEnabledOptionID, out Option<bool> option))
            {
                // With the option off, the layout object is inactive, so SetText still runs but
                // nothing shows.
                layoutCanvasGroup.gameObject.SetActive(option.Value);
            }
        }

        void OnSubtitleFontChanged()
        {
            if (RuntimeOptions.TryGetOption<Option<TMP_FontAsset>>(subtitleFontOptionID, out Option<TMP_FontAsset> option))
            {
                text.font = option.Value;
            }

            // The material depends on the font, so a font change reapplies the material option for
            // the new font.
            OnSubtitleMaterialChanged();
        }

        void OnSubtitleSizeChanged()
        {
            if (RuntimeOptions.TryGetOption<Option<int>>(subtitleSizeOptionID, out Option<int> option))
            {
                text.fontSize = option.Value;
            }
        }

        void OnLetterBoxEnabledChanged()
        {
            if (RuntimeOptions.TryGetOption<Option<bool>>(letterBoxOptionID, out Option<bool> option))
            {
                letterbox.enabled = option.Value;
            }
        }

        void OnLetterBoxOpacityChanged()
        {
            if (RuntimeOptions.TryGetOption<Option<int>>(letterBoxOpacityOptionID, out Option<int> option))
            {
                // The option is a percentage: 60 gives an alpha of 0.6.
                float alpha = option.Value / 100.0f;
                letterbox.color = letterbox.color.SetAlpha(alpha);
            }
        }

        void OnSubtitleMaterialChanged()
        {
            if (RuntimeOptions.TryGetOption<FontMaterialOption>(subtitleMaterialOptionID, out FontMaterialOption option))
            {
                // The option supplies a material that matches the font now assigned.
                text.fontSharedMaterial = option.GetMaterial(text.font);
            }
        }

        void HideSubtitles()
        {
            // Stopping first keeps a show and a hide from running against each other when the
            // credits start and end in quick succession.
            tween.Stop();

            tween = HideCanvasGroup.DOFade(0, fadeHideDuration);
        }

        void ShowSubtitles()
        {
            tween.Stop();

            tween = HideCanvasGroup.DOFade(1, fadeShowDuration);
        }
    }
}
