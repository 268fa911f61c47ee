// Stand-in for the Unity engine's UI, not the real one: graphics and layout components, with the
// members that the project calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static readonly Material defaultGraphicMaterial = new Material("Default UI Material");

        [SerializeField] private Color m_Color = new Color(1, 1, 1, 1);
        [SerializeField] private Material m_Material;

        public Color color
        {
            get { return m_Color; }
            // Only stores the colour here; Unity also marks the graphic for redraw.
            set { m_Color = value; }
        }

        /// <summary>
        /// The shared "Default UI Material" until another is set.
        /// </summary>
        public Material material
        {
            get { return m_Material ?? defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            // Null is stored as given here; Unity's Text stores an empty string instead.
            set { m_Text = value; }
        }
    }

    public class Mask : UIBehaviour
    {
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
