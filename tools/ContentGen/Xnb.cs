using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ContentGen
{
    // Writes uncompressed XNB files ("XNBd", version 5) in the layouts of the notes' decisions.md.
    class Xnb
    {
        const string TextureReader = "Microsoft.Xna.Framework.Content.Texture2DReader";

        readonly string root;

        public Xnb(string root) { this.root = root; }

        public void Texture(string name, int w, int h)
        {
            Write(name, new[] { TextureReader }, b => TexturePayload(b, name, w, h));
        }

        public void SpriteSheet(string name, int w, int h, List<(string name, int w, int h)> regions)
        {
            // Reader 0 reads the sheet. The embedded texture uses reader 1, written as type id 2,
            // because ids count from 1 and 0 means null.
            Write(name, new[] { "SpriteSheetRuntime.SpriteSheetReader, XnaStubs", TextureReader }, b =>
            {
                b.Write7BitEncodedInt(2);
                TexturePayload(b, name, w, h);
                b.Write(regions.Count);
                foreach (var r in regions)
                {
                    b.Write(r.name);
                    // x and y are always 0; only the size differs between regions.
                    b.Write(0); b.Write(0); b.Write(r.w); b.Write(r.h);
                }
            });
        }

        public void Video(string name, int w, int h, int ms)
        {
            Write(name, new[] { "Microsoft.Xna.Framework.Media.VideoReader, XnaStubs" }, b =>
            {
                b.Write(w); b.Write(h); b.Write(ms);
            });
        }

        // 16-bit mono PCM silence at 22050 Hz.
        public void Sound(string name, int ms)
        {
            // For example, 250 ms gives 5512 samples (truncated from 5512.5), which is 11024
            // bytes. 22050 * ms overflows int beyond about 97 seconds.
            int samples = 22050 * ms / 1000;
            Write(name, new[] { "Microsoft.Xna.Framework.Content.SoundEffectReader" }, b =>
            {
                // This is an 18-byte WAVEFORMATEX: PCM tag, one channel, 22050 Hz, 44100 bytes a
                // second, 2-byte blocks, 16 bits, no extra bytes.
                b.Write(18);
                b.Write((short)1); b.Write((short)1); b.Write(22050); b.Write(44100);
                b.Write((short)2); b.Write((short)16); b.Write((short)0);
                b.Write(samples * 2);
                b.Write(new byte[samples * 2]);
                // These are loop start, loop length in samples, and duration in milliseconds.
                b.Write(0); b.Write(samples); b.Write(ms);
            });
        }

        public void Effect(string name, string techniques, string parameters)
        {
            byte[] mgfx = Mgfx.Build(techniques, parameters.Split(' '));
            Write(name, new[] { "Microsoft.Xna.Framework.Content.EffectReader" }, b =>
            {
                b.Write(mgfx.Length);
                b.Write(mgfx);
            });
        }

        // SurfaceFormat.Color, one mip level, every pixel the asset's own colour. The menu sheet's
        // pieces overlap the text drawn under them, and the offer screen's foreground the panels
        // drawn under it, so they are see-through.
        static void TexturePayload(BinaryWriter b, string name, int w, int h)
        {
            uint alpha = name == "gfx/menusheet" || name == "gfx/upsell/fore" ? 0xA0u : 0xFFu;
            b.Write(0); b.Write(w); b.Write(h); b.Write(1);
            var pixels = new byte[w * h * 4];
            uint hash = Mgfx.Hash(Encoding.UTF8.GetBytes(name));
            // Each channel falls in 80..239, so no asset is pure black or white. The colour
            // depends only on the name, so reruns write identical files.
            uint rgba = alpha << 24 | (uint)(80 + hash % 160) | (uint)(80 + (hash >> 8) % 160) << 8 | (uint)(80 + (hash >> 16) % 160) << 16;
            // Red is packed in the low byte, so on a little-endian host the bytes come out R, G,
            // B, A.
            MemoryMarshal.Cast<byte, uint>(pixels.AsSpan()).Fill(rgba);
            b.Write(pixels.Length);
            b.Write(pixels);
        }

        void Write(string name, string[] readers, Action<BinaryWriter> payload)
        {
            var body = new MemoryStream();
            // leaveOpen keeps body usable after the writer is disposed. Disposing flushes the
            // writer, which has to happen before body.Length is read.
            using (var b = new BinaryWriter(body, Encoding.UTF8, true))
            {
                // Header: reader count, each reader name with version 0, no shared resources, then
                // type id 1 (the first reader) for the root object.
                b.Write7BitEncodedInt(readers.Length);
                foreach (var r in readers) { b.Write(r); b.Write(0); }
                b.Write7BitEncodedInt(0);
                b.Write7BitEncodedInt(1);
                payload(b);
            }
            string path = Path.Combine(root, name + ".xnb");
            // Names contain folders, which may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var f = new BinaryWriter(File.Create(path));
            f.Write("XNBd".ToCharArray());
            f.Write((byte)5); f.Write((byte)0);
            // The size includes the 10-byte header: "XNBd", the version byte, the flags byte (0,
            // uncompressed) and this int.
            f.Write((int)body.Length + 10);
            body.WriteTo(f.BaseStream);
        }
    }
}
