// Stand-in for XNA's effect compiler and the XACT tool, which don't exist here (and MonoGame's
// effect compiler needs Wine and Windows' compiler). The game's build runs this program with the
// output's Content folder; it writes what Game1.LoadContent and SoundManager.Init open:
//  - LineRendering, postProcess_Ripple, BloomExtract, GaussianBlur and BloomCombine as XNB files
//    holding MonoGame effects (MGFX, OpenGL) with the parameters the game sets. Each has one
//    technique with one pass whose pixel shader draws its texture unchanged: no ripple, bloom or
//    blur is drawn, the frame the game draws reaches the screen as it is.
//  - sound.xgs (category "Default"), Wave Bank.xwb and Sound Bank.xsb with one cue for each sound
//    the game plays, each a short silent wave.
using System;
using System.IO;
using System.Text;

namespace ContentStub
{
    static class Program
    {
        static readonly string[] CueNames = { "Click", "Hit01", "Hit02", "Fall", "porpBallS1", "porpBallS2" };
        const string WaveBankName = "Wave Bank";

        const string PixelShader =
            "#ifdef GL_ES\nprecision mediump float;\n#endif\n" +
            "uniform sampler2D ps_s0;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy);\n}\n";

        static void Main(string[] args)
        {
            string dir = args[0];
            Directory.CreateDirectory(dir);

            WriteEffect(dir, "LineRendering", 1);
            WriteEffect(dir, "postProcess_Ripple", 2, w => Scalar(w, "fTimer"));
            WriteEffect(dir, "BloomExtract", 3, w => Scalar(w, "BloomThreshold"));
            WriteEffect(dir, "GaussianBlur", 4, w => Array(w, "SampleWeights", 1, 15), w => Array(w, "SampleOffsets", 2, 15));
            WriteEffect(dir, "BloomCombine", 5, w => Scalar(w, "BloomIntensity"), w => Scalar(w, "BaseIntensity"),
                w => Scalar(w, "BloomSaturation"), w => Scalar(w, "BaseSaturation"));

            File.WriteAllBytes(Path.Combine(dir, "sound.xgs"), Settings());
            File.WriteAllBytes(Path.Combine(dir, "Wave Bank.xwb"), WaveBank());
            File.WriteAllBytes(Path.Combine(dir, "Sound Bank.xsb"), SoundBank());
        }

        static byte[] Build(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
                write(writer);
            return stream.ToArray();
        }

        // ---------------------------------------------------------------- effects

        static void WriteEffect(string dir, string name, int key, params Action<BinaryWriter>[] parameters)
        {
            byte[] mgfx = Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("MGFX"));
                w.Write((byte)10);          // version
                w.Write((byte)0);           // profile: OpenGL
                w.Write(key);               // effect key: one per effect
                w.Write(0);                 // constant buffers
                w.Write(1);                 // shaders
                w.Write(false);             // pixel shader
                byte[] glsl = Encoding.ASCII.GetBytes(PixelShader);
                w.Write(glsl.Length);
                w.Write(glsl);
                w.Write((byte)0);           // samplers: the pass reads the texture SpriteBatch binds
                w.Write((byte)0);           // constant buffer indices
                w.Write((byte)0);           // attributes
                w.Write(parameters.Length);
                foreach (var parameter in parameters)
                    parameter(w);
                w.Write(1);                 // techniques
                w.Write("Technique1");
                w.Write(0);                 // annotations
                w.Write(1);                 // passes
                w.Write("Pass1");
                w.Write(0);                 // annotations
                w.Write(-1);                // vertex shader: SpriteBatch's own
                w.Write(0);                 // pixel shader
                w.Write(false);             // blend state
                w.Write(false);             // depth-stencil state
                w.Write(false);             // rasterizer state
                w.Write(Encoding.ASCII.GetBytes("MGFX"));
            });

            byte[] asset = Build(w =>
            {
                w.Write((byte)1);           // type readers
                w.Write("Microsoft.Xna.Framework.Content.EffectReader");
                w.Write(0);
                w.Write((byte)0);           // shared resources
                w.Write((byte)1);           // the asset: reader 0
                w.Write(mgfx.Length);
                w.Write(mgfx);
            });

            byte[] xnb = Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("XNBd"));
                w.Write((byte)5);
                w.Write((byte)0);
                w.Write(10 + asset.Length);
                w.Write(asset);
            });
            File.WriteAllBytes(Path.Combine(dir, name + ".xnb"), xnb);
        }

        // A float parameter of 1 x columns: its class, type, name, semantic, annotations and size.
        static void Header(BinaryWriter w, string name, int columns)
        {
            w.Write((byte)(columns == 1 ? 0 : 1));  // class: scalar or vector
            w.Write((byte)3);                       // type: single
            w.Write(name);
            w.Write("");                            // semantic
            w.Write(0);                             // annotations
            w.Write((byte)1);
            w.Write((byte)columns);
        }

        static void Scalar(BinaryWriter w, string name)
        {
            Header(w, name, 1);
            w.Write(0);                             // elements
            w.Write(0);                             // struct members
            w.Write(0f);
        }

        static void Array(BinaryWriter w, string name, int columns, int count)
        {
            Header(w, name, columns);
            w.Write(count);                         // elements, each with its value
            for (int i = 0; i < count; i++)
            {
                Header(w, "", columns);
                w.Write(0);
                w.Write(0);
                for (int j = 0; j < columns; j++)
                    w.Write(0f);
            }
            w.Write(0);                             // struct members
        }

        // ---------------------------------------------------------------- XACT

        static byte[] Settings()
        {
            const int categories = 77, names = categories + 10, end = names + 8;
            return Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("XGSF"));
                w.Write((ushort)0);             // tool version
                w.Write((ushort)42);            // format version
                w.Write((ushort)0);             // crc
                w.Write(0L);                    // last modified
                w.Write((byte)1);               // platform
                w.Write((ushort)1);             // categories
                w.Write((ushort)0);             // variables
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)0);             // RPC curves
                w.Write((ushort)0);             // DSP presets
                w.Write((ushort)0);             // DSP parameters
                w.Write(categories);
                w.Write(end);                   // variables
                w.Write(0);
                w.Write(0);                     // category name index
                w.Write(0);
                w.Write(0);                     // variable name index
                w.Write(names);
                w.Write(end);                   // variable names
                w.Write(0);                     // RPC curves
                w.Write(0);                     // DSP presets
                w.Write(0);                     // DSP parameters
                w.Write((byte)0xff);            // max instances: no limit
                w.Write((ushort)0);             // fade in
                w.Write((ushort)0);             // fade out
                w.Write((byte)0);               // instance flags
                w.Write((ushort)0);
                w.Write((byte)0xb4);            // volume: 0 dB
                w.Write((byte)2);               // public
                w.Write(Encoding.ASCII.GetBytes("Default\0"));
            });
        }

        static byte[] Name64(string name)
        {
            byte[] bytes = new byte[64];
            Encoding.ASCII.GetBytes(name).CopyTo(bytes, 0);
            return bytes;
        }

        static byte[] WaveBank()
        {
            const int rate = 22050, waveLength = 2 * (rate / 20);  // 50 ms, 16-bit mono
            const int bankData = 52, metaData = bankData + 84, waveData = metaData + 24 * 6;
            int format = 0 | (1 << 2) | (rate << 5) | (2 << 23) | (1 << 31);
            return Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("WBND"));
                w.Write(46);                    // version
                w.Write(44);                    // header version
                w.Write(bankData); w.Write(84);
                w.Write(metaData); w.Write(24 * CueNames.Length);
                w.Write(0); w.Write(0);         // seek tables
                w.Write(0); w.Write(0);         // entry names
                w.Write(waveData); w.Write(waveLength * CueNames.Length);
                w.Write(0);                     // flags
                w.Write(CueNames.Length);
                w.Write(Name64(WaveBankName));
                w.Write(24);                    // metadata entry size
                w.Write(64);                    // name entry size
                w.Write(4);                     // alignment
                for (int i = 0; i < CueNames.Length; i++)
                {
                    w.Write((waveLength / 2) << 4); // flags and duration
                    w.Write(format);
                    w.Write(i * waveLength);
                    w.Write(waveLength);
                    w.Write(0);                 // loop start
                    w.Write(0);                 // loop length
                }
                w.Write(new byte[waveLength * CueNames.Length]);
            });
        }

        static byte[] SoundBank()
        {
            byte[] cueNames = Encoding.ASCII.GetBytes(string.Join("\0", CueNames) + "\0");
            int waveBankNames = 74, cueNameTable = waveBankNames + 64;
            int simpleCues = cueNameTable + cueNames.Length, sounds = simpleCues + 5 * CueNames.Length;
            return Build(w =>
            {
                w.Write(Encoding.ASCII.GetBytes("SDBK"));
                w.Write((ushort)0);             // tool version
                w.Write((ushort)43);            // format version
                w.Write((ushort)0);             // crc
                w.Write(0L);                    // last modified
                w.Write((byte)1);               // platform
                w.Write((ushort)CueNames.Length);   // simple cues
                w.Write((ushort)0);             // complex cues
                w.Write((ushort)0);
                w.Write((ushort)CueNames.Length);   // all cues
                w.Write((byte)1);               // wave banks
                w.Write((ushort)CueNames.Length);   // sounds
                w.Write((ushort)cueNames.Length);
                w.Write((ushort)0);
                w.Write(simpleCues);
                w.Write(0);                     // complex cues
                w.Write(cueNameTable);
                w.Write(0);
                w.Write(0);                     // variation tables
                w.Write(0);
                w.Write(waveBankNames);
                w.Write(0);                     // cue name hash table
                w.Write(0);                     // cue name hash values
                w.Write(sounds);
                w.Write(Name64(WaveBankName));
                w.Write(cueNames);
                for (int i = 0; i < CueNames.Length; i++)
                {
                    w.Write((byte)0);           // flags
                    w.Write(sounds + 12 * i);
                }
                for (int i = 0; i < CueNames.Length; i++)
                {
                    w.Write((byte)0);           // flags: simple sound
                    w.Write((ushort)0);         // category
                    w.Write((byte)0xb4);        // volume: 0 dB
                    w.Write((short)0);          // pitch
                    w.Write((byte)0);           // priority
                    w.Write((ushort)0);         // filter
                    w.Write((ushort)i);         // track
                    w.Write((byte)0);           // wave bank
                }
            });
        }
    }
}
