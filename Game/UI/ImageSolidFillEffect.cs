/*
 * Gives an Image a copy of a solid-fill material set to the chosen percentage and colour. Awake
 * swaps the material only while the image still uses one of the two default UI materials;
 * SetEffect swaps it every time. Copies sit in a static pool shared by all instances, so images
 * with equal mode, percentage, colour and original material name share one material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class ImageSolidFillEffect : UIBehaviour
    {
        [SerializeField] public Material material;
        [SerializeField] public string mode;
        [SerializeField] public Color color;
        [SerializeField] public float percentage;

        // when execute callback in editing mode and using material which is shared. 
        // after unity undo. two or more graphics point to one material asset
        private static Dictionary<string, Material> _materialPool = new Dictionary<string, Material>();

        public string matName; // for debuging

        protected void Awake()
        {
            var image = this.GetComponent<Image>();
            matName = image.material.name;
            if (matName == "Default UI Material" || matName == "ETC1 Supported UI Material")
            {
                image.material = GetMaterial();
            }
        }

        public void SetEffect()
        {
            var image = this.GetComponent<Image>();
            image.material = GetMaterial();
        }

        private Material GetMaterial()
        {
            // The key uses the text forms of the float and colour, so values that print alike
            // share a material. Changing a setting later creates a new entry and leaves the old
            // one in the pool.
            string key = string.Format("{0}_{1}_{2}_{3}", mode, percentage.ToString(), color.ToString(), matName);
            if (!_materialPool.ContainsKey(key))
            {
                var mat = Instantiate(material);
                // The copy takes the image's earlier material name, not the source material's
                // name.
                mat.name = matName;
                mat.SetFloat("_percentage", percentage);
                mat.SetColor("_solidFillColor", color);
                _materialPool[key] = mat;
            }

            return _materialPool[key];
        }
    }
}
