/*
 * Caches fonts made by a caller-supplied factory, keyed by size and style, so repeated requests
 * return one shared Font instance; the cache owns these fonts and disposes them on Clear or
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FENLAVIK.UI
{
    internal sealed class FontCache : IDisposable
    {
        private readonly Func<float, FontStyle, Font> factory;
        private readonly Dictionary<int, Font> fonts = new Dictionary<int, Font>();

        public FontCache(Func<float, FontStyle, Font> factory)
        {
            this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public int Count => fonts.Count;

        public Font Get(float size, FontStyle style)
        {
            // Size is rounded to twentieths and shifted above the style bits; for example, 8.75
            // Regular gives 175 << 8 = 44800. Sizes rounding to the same twentieth share the font
            // made for whichever came first.
            int key = ((int)Math.Round(size * 20) << 8) | ((int)style & 0xff);
            if (!fonts.TryGetValue(key, out Font font))
            {
                font = factory(size, style);
                fonts.Add(key, font);
            }

            return font;
        }

        /// <summary>
        /// Fonts handed out earlier become unusable after this; the cache itself stays usable and
        /// rebuilds fonts on demand.
        /// </summary>
        public void Clear()
        {
            foreach (Font font in fonts.Values)
            {
                font.Dispose();
            }

            fonts.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
