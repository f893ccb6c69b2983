/*
 * Holds parallel font and material lists so the material that matches the current font can be
 * looked up.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class FontMaterialOption : Option
    {
        private readonly List<TMP_FontAsset> fonts;
        private readonly List<Material> materials;
        
        public FontMaterialOption(string optionID, List<TMP_FontAsset> fonts
            , List<Material> materials) : base(optionID)
        {
            this.fonts = fonts;
            this.materials = materials;
        }

        public Material GetMaterial(TMP_FontAsset currentFont)
        {
            // Uses the font's position in the fonts list to index materials; an unknown font gives
            // -1, and the indexer then throws.
            int index = fonts.IndexOf(currentFont);
            return materials[index];
        }
    }
}
