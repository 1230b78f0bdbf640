using System;
using System.IO;
using System.Text;

namespace ContentGen
{
    // MGFX version 10, OpenGL profile (MonoGame 3.8.1's Effect reader), with GLSL in MojoShader's
    // naming: vs_uniforms_vec4 holds the vertex constants, attributes vs_vN, sampler ps_s0.
    // An effect with a Projection draws its vertices moved by that matrix in one flat colour
    // (heathaze shows its Background instead); one without is a pixel shader for SpriteBatch.
    static class Mgfx
    {
        const string Fixup =
            "\tgl_Position.y = gl_Position.y * posFixup.y;\n" +
            "\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
            "\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n";

        static string Vs(bool uv) =>
            "uniform vec4 vs_uniforms_vec4[4];\nuniform vec4 posFixup;\nattribute vec4 vs_v0;\n" +
            (uv ? "attribute vec4 vs_v1;\nvarying vec4 vTexCoord0;\n" : "") +
            "void main()\n{\n" +
            "\tgl_Position = vec4(dot(vs_v0, vs_uniforms_vec4[0]), dot(vs_v0, vs_uniforms_vec4[1]), " +
            "dot(vs_v0, vs_uniforms_vec4[2]), dot(vs_v0, vs_uniforms_vec4[3]));\n" +
            (uv ? "\tvTexCoord0 = vs_v1;\n" : "") + Fixup + "}\n";

        const string PsFlat = "void main()\n{\n\tgl_FragColor = vec4(1.0, 1.0, 1.0, 0.5);\n}\n";

        const string PsTexture =
            "uniform sampler2D ps_s0;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy);\n}\n";

        // Varyings as written by SpriteBatch's own vertex shader (SpriteEffect).
        const string PsSprite =
            "uniform sampler2D ps_s0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n";

        public static byte[] Build(string techniques, string[] pars)
        {
            int proj = Array.IndexOf(pars, "Projection:m");
            int background = Array.IndexOf(pars, "Background:t");
            bool sprite = proj < 0;

            var body = new MemoryStream();
            var w = new BinaryWriter(body);

            // Constant buffers: the vertex shader's, holding Projection at offset 0.
            if (sprite)
                w.Write(0);
            else
            {
                w.Write(1);
                w.Write("vs_uniforms_vec4"); w.Write((short)64);
                w.Write(1); w.Write(proj); w.Write((ushort)0);
            }

            // Shaders: 0 pixel, 1 vertex.
            w.Write(sprite ? 1 : 2);
            if (sprite)
                Shader(w, false, PsSprite, Array.IndexOf(pars, "Texture:t"), 0);
            else if (background >= 0)
                Shader(w, false, PsTexture, background, 0);
            else
                Shader(w, false, PsFlat, -1, 0);
            if (!sprite)
                Shader(w, true, Vs(background >= 0), -1, background >= 0 ? 2 : 1);

            w.Write(pars.Length);
            foreach (var p in pars)
            {
                string[] nt = p.Split(':');
                string t = nt.Length > 1 ? nt[1] : "";
                // EffectParameterClass, EffectParameterType (3 Single, 7 Texture2D), rows, columns.
                var (cls, type, rows, cols) = t switch
                {
                    "m" => (2, 3, 4, 4),
                    "t" => (3, 7, 0, 0),
                    "v2" => (1, 3, 1, 2),
                    "v4" => (1, 3, 1, 4),
                    _ => (0, 3, 1, 1),
                };
                w.Write((byte)cls); w.Write((byte)type);
                w.Write(nt[0]); w.Write("");
                w.Write(0);
                w.Write((byte)rows); w.Write((byte)cols);
                w.Write(0); w.Write(0);
                if (type == 3)
                    for (int i = 0; i < rows * cols; i++)
                        w.Write(t == "m" && i % 5 == 0 ? 1f : 0f);
            }

            string[] techs = techniques.Split(' ');
            w.Write(techs.Length);
            foreach (var tech in techs)
            {
                w.Write(tech); w.Write(0);
                w.Write(1);
                w.Write("P0"); w.Write(0);
                w.Write(sprite ? -1 : 1); w.Write(0);
                w.Write(false); w.Write(false); w.Write(false);
            }
            w.Flush();

            var mgfx = new MemoryStream();
            var m = new BinaryWriter(mgfx);
            m.Write("MGFX".ToCharArray());
            m.Write((byte)10); m.Write((byte)0);
            // The effect key caches effects by content, so it must differ between effects.
            m.Write(Hash(body.ToArray()));
            body.WriteTo(mgfx);
            m.Write("MGFX".ToCharArray());
            return mgfx.ToArray();
        }

        static void Shader(BinaryWriter w, bool vertex, string glsl, int texParam, int attributes)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            w.Write(vertex);
            w.Write(code.Length); w.Write(code);
            if (texParam < 0)
                w.Write((byte)0);
            else
            {
                // One 2D sampler in texture slot 0 and sampler slot 0, no state of its own.
                w.Write((byte)1);
                w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write(false);
                w.Write("ps_s0"); w.Write((byte)texParam);
            }
            // Constant buffer 0 for the vertex shader, none for the pixel shader.
            if (vertex) { w.Write((byte)1); w.Write((byte)0); } else w.Write((byte)0);
            // Attributes: name, VertexElementUsage (0 Position, 2 TextureCoordinate), usage index, location.
            w.Write((byte)attributes);
            for (int a = 0; a < attributes; a++)
            {
                w.Write("vs_v" + a); w.Write((byte)(a == 0 ? 0 : 2)); w.Write((byte)0); w.Write((short)0);
            }
        }

        // FNV-1a
        public static uint Hash(byte[] data)
        {
            uint h = 2166136261;
            foreach (byte b in data) h = (h ^ b) * 16777619;
            return h;
        }
    }
}
