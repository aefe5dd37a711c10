// Stand-in for Unity (UnityEngine.UI graphics: Graphic, Text, Image, RawImage), written for this project from the scripts' calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Holds what a graphic shows; nothing is drawn.
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        // UI objects have a RectTransform (Unity requires it); a plain Transform is replaced on first use.
        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        // Prefab texts carry a font (art, which prefabs here do not name): all share one placeholder.
        static readonly Font sDefaultFont = new Font("Arial");

        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font = sDefaultFont;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public Font font { get { return m_Font; } set { m_Font = value; } }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }

        // No layout is done: one line of fontSize per line of text.
        public float preferredHeight { get { return m_Text.Length == 0 ? 0 : m_Text.Split('\n').Length * m_FontSize; } }

        internal override string ConsoleState() { return "Text \"" + m_Text.Replace("\n", "\\n") + "\""; }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        public Texture mainTexture
        {
            get
            {
                Sprite s = overrideSprite;
                return s == null ? null : s.texture;
            }
        }

        // Marks and icons are seen by `show`: an Image, and the name of the sprite it shows.
        // A partly filled image (a bar) shows its fill.
        internal override string ConsoleState()
        {
            string state = overrideSprite == null ? "Image" : "Image \"" + overrideSprite.name + "\"";
            return m_FillAmount < 1f ? state + " fill " + m_FillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : state;
        }
    }

    public class RawImage : MaskableGraphic { }
}
