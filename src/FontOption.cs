/*
 * An asset that returns a new "Font" option wrapping its configured font on each request.
 */
using TMPro;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class FontOption : OptionWrapper
    {
        [SerializeField] private TMP_FontAsset fontAsset;
        
        public override Option GetOption()
        {
            return new Option<TMP_FontAsset>("Font", fontAsset);
        }
    }
}
