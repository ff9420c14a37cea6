// Stand-in for Unity's art assets (Sprite, Texture, Texture2D): blank placeholders.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture?.name, texture = texture };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    // Image downloads never leave this machine: the answer is a blank placeholder texture on the next frame.
    public class WWW : CustomYieldInstruction
    {
        readonly int frame = PlayerLoop.frame;
        public WWW(string url) { this.url = url; }
        public string url { get; }
        public string error => null;
        public bool isDone => PlayerLoop.frame > frame;
        public Texture2D texture => new Texture2D(2, 2) { name = url };
        public override bool keepWaiting => !isDone;
    }
}
