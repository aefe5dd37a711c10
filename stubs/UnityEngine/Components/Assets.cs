// Part of this project's stand-in for Unity, written from the scripts' calls: art assets (Texture, Texture2D, Sprite,
// Material, Font). Nothing is drawn: a loaded one is a blank placeholder (Resources names it after its path).
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Texture : Object
    {
        public int width = 64, height = 64;

        protected Texture() { }
    }

    public class Texture2D : Texture
    {
        Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        Texture2D mTexture;

        Sprite() { }

        public Texture2D texture { get { return mTexture ?? (mTexture = new Texture2D(64, 64) { name = name }); } }

        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    // Text is never laid out: a character is half the font size wide, a CJK one the full size.
    public class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            if (size <= 0)
                size = 14;
            info = new CharacterInfo { advance = ch >= 0x2E80 ? size : (size + 1) / 2 };
            return true;
        }
    }
}
