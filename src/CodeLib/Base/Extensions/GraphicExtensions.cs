// Own extension methods on UI graphics: opacity (the alpha of the color).
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Base.Extensions
{
    public static class GraphicExtensions
    {
        public static void SetOpacity(this Graphic graphic, float opacity)
        {
            Color color = graphic.color;
            color.a = opacity;
            graphic.color = color;
        }
    }
}
