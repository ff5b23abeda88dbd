/*
 * Serializes a Unity AudioClip as a field count followed by its name, sample count, channel count,
 * frequency and interleaved float samples. Write always stores a count of 5, and Read handles
 * fields by index up to the stored count.
 */
namespace ES2Types
{
    using System.ComponentModel;
    using UnityEngine;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ES2_AudioClip : ES2Type
    {
        public ES2_AudioClip() : base(typeof(AudioClip))
        {
            this.key = 0x19;
        }

        public override object Read(ES2Reader reader)
        {
            AudioClip clip = null;
            string name = string.Empty;
            int samples = 0;
            int chans = 0;
            int rate = 0;
            // If the stored count is below 5, the clip is never built and null is returned. If it
            // is above 5, the default case returns right after the sample data.
            int fieldCount = reader.Read_byte();
            for (int i = 0; i < fieldCount; i++)
            {
                switch (i)
                {
                    case 0:
                        name = reader.Read_string();
                        break;

                    case 1:
                        samples = reader.Read_int();
                        break;

                    case 2:
                        chans = reader.Read_int();
                        break;

                    case 3:
                        rate = reader.Read_int();
                        break;

                    case 4:
                        // The clip can only be built here because Create needs the four values
                        // read before it; false requests a non-streamed clip.
                        clip = AudioClip.Create(name, samples, chans, rate, false);
                        clip.SetData(reader.ReadArray<float>(new ES2_float()), 0);
                        break;

                    default:
                        return clip;
                }
            }
            return clip;
        }

        public override void Write(object data, ES2Writer writer)
        {
            AudioClip clip = (AudioClip) data;
            writer.Write((byte)5);
            // The buffer is sized samples times channels because GetData fills interleaved data
            // for every channel, so 1000 samples in stereo need 2000 floats.
            float[] dest = new float[clip.samples * clip.channels];
            clip.GetData(dest, 0);
            writer.Write(clip.name);
            writer.Write(clip.samples);
            writer.Write(clip.channels);
            writer.Write(clip.frequency);
            writer.Write(dest);
        }
    }
}
