/*
 * Keeps a static list of bitmap decoders and exposes one composite decoder over them. Callers
 * register concrete decoders with Register and then use RootDecoder. It asks the registered
 * decoders in registration order and hands the stream to the first one that claims it. The list is
 * static, so every caller shares the same registrations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalmeRel;

namespace Priteza.WP.Drawing.Bitmaps
{
    public static class BitmapDecoders
    {
        private static readonly List<IBitmapDecoder> Decoders = new List<IBitmapDecoder>();
        private static readonly IBitmapDecoder RootDecoderField = new RootDecoderImpl();

        public static IBitmapDecoder RootDecoder
        {
            get
            {
                // Throws until at least one decoder is registered, so an empty registry is
                // reported before any decode is tried.
                if (Decoders.Count == 0)
                    throw new InvalidOperationException("No image decoders registered.");
                return RootDecoderField;
            }
        }

        public static void Register(IBitmapDecoder decoder)
        {
            Decoders.Add(decoder);
        }
        private class RootDecoderImpl : IBitmapDecoder
        {
            public bool CanDecode(Stream stream)
            {
                return Decoders.Any(t => t.CanDecode(stream));
            }

            public Float4[,] Decode(Stream stream)
            {
                // Registration order sets priority: the first decoder whose CanDecode returns true
                // does the work, even if a later one could also handle the stream.
                foreach (IBitmapDecoder decoder in Decoders)
                {
                    if (decoder.CanDecode(stream))
                        return decoder.Decode(stream);
                }
                throw new InvalidOperationException("Cannot decode.");
            }

            public bool TryGetImageSize(Stream stream, out Float2 size)
            {
                size = new Float2();

                foreach (IBitmapDecoder decoder in Decoders)
                {
                    // Each failing call overwrites size through out, so a false result leaves
                    // whatever the last decoder wrote.
                    if (decoder.TryGetImageSize(stream, out size))
                        return true;
                }
                return false;
            }
        }
    }
}
