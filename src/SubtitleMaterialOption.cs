/*
 * Builds a SubtitleMaterial font material option from the font assets and materials set in the
 * inspector, for the option system to apply.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SubtitleMaterialOption : OptionWrapper
    {
        [SerializeField] private List<Material> fontMaterials;
        [SerializeField] private List<TMPro.TMP_FontAsset> referencedFontAssets;

        public override Option GetOption()
        {
            return new FontMaterialOption("SubtitleMaterial", referencedFontAssets, fontMaterials);
        }
    }
}
