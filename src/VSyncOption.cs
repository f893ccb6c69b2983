/*
 * Holds a vSync count and writes it to QualitySettings.vSyncCount when applied; 0 turns vertical
 * sync off.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class VSyncOption : Option
    {
        private int vSyncCount;
        
        public VSyncOption(string optionID, int vSyncCount) : base(optionID)
        {
            this.vSyncCount = vSyncCount;
        }

        public override void Apply()
        {
            QualitySettings.vSyncCount = vSyncCount;
        }
    }
}
