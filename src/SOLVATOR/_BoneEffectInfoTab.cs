/*
 * Holds one table row pairing an effect name with a bone name.
 */
using UnityEngine;

namespace SOLVATOR
{
    public class BoneEffectInfoTab
    {
        public int id;
        public string effectName;
        public string boneName;
    }
}
