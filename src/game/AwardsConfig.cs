/*
 * Asset holding the list of AwardInfo entries; it is created from the editor's Create menu under
 * Awards Config.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "AwardsConfig", menuName = "Awards Config", order = 53)]
    public class AwardsConfig: ScriptableObject
    {
        public List<AwardInfo> Awards;
    }
}
