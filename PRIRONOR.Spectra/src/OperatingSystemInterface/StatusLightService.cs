/*
 * Reads and sets the status light's brightness, colour, speed and resolution, and reports what the
 * light supports. Each access makes a native call, with no caching. None of the native results are
 * checked, so values come back as whatever the out parameters hold. Speed and Resolution are
 * stored natively as one pair, so each setter reads the current pair and writes it back with one
 * part replaced.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System.Drawing;

#pragma warning disable 1591
    internal class StatusLightService : IStatusLightService
    {
        public bool BrightnessSupported
        {
            get
            {
                bool colors;
                bool brightness;
                int min, max;

                // One info query returns four values. BrightnessSupported, ColorsSupported, Min
                // and Max each make that query and keep one of them.
                DdkWrapper.NativeMethods.OssStatusLightInfo(out brightness, out colors, out min, out max);

                return brightness;
            }
        }

        public bool ColorsSupported
        {
            get
            {
                bool colors;
                bool brightness;
                int min, max;

                DdkWrapper.NativeMethods.OssStatusLightInfo(out brightness, out colors, out min, out max);

                return colors;
            }
        }

        public int Brightness
        {
            get
            {
                int current;

                DdkWrapper.NativeMethods.OssStatusLightBrightnessGet(out current);

                return current;
            }

            set
            {
                DdkWrapper.NativeMethods.OssStatusLightBrightnessSet(value);
            }
        }

        public Color Color
        {
            get
            {
                int red, green, blue;

                DdkWrapper.NativeMethods.OssStatusLightColorGet(out red, out green, out blue);

                // Color.FromArgb throws ArgumentException if a channel is outside 0 to 255. The
                // colour it builds is fully opaque.
                return Color.FromArgb(red, green, blue);
            }

            set
            {
                // Only the red, green and blue bytes are sent and alpha is dropped, so a
                // half-transparent colour sets the light the same as its opaque form.
                DdkWrapper.NativeMethods.OssStatusLightColorSet(value.R, value.G, value.B);
            }
        }

        public int Speed
        {
            get
            {
                int speed, resolution;

                DdkWrapper.NativeMethods.OssStatusLightConfigGet(out speed, out resolution);

                return speed;
            }

            set
            {
                int speed, resolution;

                // Reading first keeps the current resolution. For example, with a stored pair of
                // (10, 4), setting Speed to 20 writes (20, 4).
                DdkWrapper.NativeMethods.OssStatusLightConfigGet(out speed, out resolution);

                speed = value;

                DdkWrapper.NativeMethods.OssStatusLightConfigSet(speed, resolution);
            }
        }

        public int Resolution
        {
            get
            {
                int speed, resolution;

                DdkWrapper.NativeMethods.OssStatusLightConfigGet(out speed, out resolution);

                return resolution;
            }

            set
            {
                int speed, resolution;

                DdkWrapper.NativeMethods.OssStatusLightConfigGet(out speed, out resolution);

                resolution = value;

                DdkWrapper.NativeMethods.OssStatusLightConfigSet(speed, resolution);
            }
        }

        public int Min
        {
            get
            {
                bool colors, brightness;
                int min, max;

                DdkWrapper.NativeMethods.OssStatusLightInfo(out brightness, out colors, out min, out max);

                return min;
            }
        }

        public int Max
        {
            get
            {
                bool colors, brightness;
                int min, max;

                DdkWrapper.NativeMethods.OssStatusLightInfo(out brightness, out colors, out min, out max);

                return max;
            }
        }
    }
}
