/*
 * Holds named material presets set in the inspector, with separate arrays for default, mobile and
 * WebGL use. Lookups by name search only the mobile array.
 */
using System.Linq;
using UnityEngine;

namespace FrontEnd.UnityGL
{
    public class MaterialManager : MonoBehaviour
    {
        [System.Serializable]
        public class MaterialPreset
        {
            public Material Material;
            
            public string Name;
        }

        public MaterialPreset[] Materials;
        public MaterialPreset[] MaterialsMobile;
        public MaterialPreset[] MaterialsWebGL; 

        /// <summary>
        /// Names are compared exactly, so case matters.
        /// </summary>
        public bool HasMaterial(string presetName)
        {
            return MaterialsMobile.Any(materialPreset => materialPreset.Name == presetName);
        }
        /// <summary>
        /// First throws InvalidOperationException when no preset has the name, so callers should
        /// check HasMaterial first.
        /// </summary>
        public Material GetMaterial(string presetName)
        {
            return MaterialsMobile.First(t => t.Name == presetName).Material;
        }
    }
}
