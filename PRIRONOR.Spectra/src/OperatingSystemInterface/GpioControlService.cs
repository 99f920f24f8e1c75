/*
 * Hands out GPIO pin wrappers and exposes each pin's type, value, PWM setup, reset time and input
 * events through native calls. InternalGpioControl keeps only the pin id. Each of its members goes
 * straight to a native function with no cached state and hands a false result to
 * ExceptionTranslator from the last Win32 error. The PWM setters first read the current speed and
 * resolution pair, then write it back with one part replaced, so each setter needs a working read.
 * The string-based RequestGpioControl overload returns a wrapper from FtdiGpioControl instead.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System;
    using System.Text;

#pragma warning disable 1591
    internal class GpioControlService : IGpioControlService
    {
        /// <summary>
        /// The constructor only stores the id. No native call is made until a member is used.
        /// </summary>
        internal class InternalGpioControl : IGpioControl
        {
            /// <summary>
            /// This id is the wrapper's only state. It is not checked here, so a bad id shows up
            /// only as a native failure on first use.
            /// </summary>
            private readonly int _gpioId;

            public InternalGpioControl(int id)
            {
                this._gpioId = id;
            }

            public GpioType Type
            {
                get
                {
                    // Both name buffers get 256 characters of capacity and pass that capacity by
                    // ref as their length. The names the call writes are discarded, and only the
                    // type is returned.
                    StringBuilder deviceName = new StringBuilder();
                    deviceName.EnsureCapacity(256);
                    int deviceNameLength = deviceName.Capacity;

                    StringBuilder gpioName = new StringBuilder();
                    gpioName.EnsureCapacity(256);
                    int gpioNameLength = gpioName.Capacity;

                    int gpioType;

                    bool success = DdkWrapper.NativeMethods.OssGpioInfo(this._gpioId, out gpioType, deviceName, ref deviceNameLength, gpioName, ref gpioNameLength);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    // The native integer is cast without a range check, so a value outside
                    // GpioType passes through as an unnamed enum value.
                    return (GpioType)gpioType;
                }
            }

            public int Value
            {
                get
                {
                    int value = 0;

                    bool success = DdkWrapper.NativeMethods.OssGpioGet(this._gpioId, out value);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return value;
                }
                set
                {
                    bool success = DdkWrapper.NativeMethods.OssGpioSet(this._gpioId, value);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }
                }
            }

            /// <summary>
            /// Target is read-only here, and its value comes from a native query separate from the
            /// one behind Value.
            /// </summary>
            public int Target
            {
                get
                {
                    int target = 0;

                    bool success = DdkWrapper.NativeMethods.OssGpioGetTarget(this._gpioId, out target);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return target;
                }
            }

            public int Speed
            {
                get
                {
                    int speed;
                    int resolution;

                    bool success = DdkWrapper.NativeMethods.OssGpioPwmConfigGet(this._gpioId, out speed, out resolution);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return speed;
                }

                // Speed and resolution are set together natively, so the current resolution is
                // read first and sent back unchanged. If that read fails, nothing is written.
                set
                {
                    int speed;
                    int resolution;

                    bool success = DdkWrapper.NativeMethods.OssGpioPwmConfigGet(this._gpioId, out speed, out resolution);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    speed = value;

                    success = DdkWrapper.NativeMethods.OssGpioPwmConfigSet(this._gpioId, speed, resolution);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }
                }
            }

            public int Resolution
            {
                get
                {
                    int speed;
                    int resolution;

                    bool success = DdkWrapper.NativeMethods.OssGpioPwmConfigGet(this._gpioId, out speed, out resolution);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return resolution;
                }

                // Mirrors the Speed setter: the current speed is read and sent back with the new
                // resolution.
                set
                {
                    int speed;
                    int resolution;

                    bool success = DdkWrapper.NativeMethods.OssGpioPwmConfigGet(this._gpioId, out speed, out resolution);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    resolution = value;

                    success = DdkWrapper.NativeMethods.OssGpioPwmConfigSet(this._gpioId, speed, resolution);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }
                }
            }

            /// <summary>
            /// Min and Max come from one native query. Each getter makes its own call and returns
            /// one half of the pair.
            /// </summary>
            public int Min
            {
                get
                {
                    int min;
                    int max;

                    bool success = DdkWrapper.NativeMethods.OssGpioPwmInfo(this._gpioId, out min, out max);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return min;
                }
            }

            public int Max
            {
                get
                {
                    int min;
                    int max;

                    bool success = DdkWrapper.NativeMethods.OssGpioPwmInfo(this._gpioId, out min, out max);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return max;
                }
            }

            /// <summary>
            /// The reset time is passed to and from the native call as given, with no range check
            /// here.
            /// </summary>
            public int ResetTime
            {
                get
                {
                    int time;

                    bool success = DdkWrapper.NativeMethods.OssGpioResetConfigGet(this._gpioId, out time);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return time;
                }

                set
                {
                    bool success = DdkWrapper.NativeMethods.OssGpioResetConfigSet(this._gpioId, value);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }
                }
            }

            /// <summary>
            /// The mask travels as a plain int in both directions and is cast to and from
            /// InputEvent without checks.
            /// </summary>
            public InputEvent InputMask
            {
                get
                {
                    int mask;

                    bool success = DdkWrapper.NativeMethods.OssGpioGetInputMask(this._gpioId, out mask);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }

                    return (InputEvent)mask;
                }
                set
                {
                    bool success = DdkWrapper.NativeMethods.OssGpioSetInputMask(this._gpioId, (int)value);
                    if (!success)
                    {
                        ExceptionTranslator.ThrowFromLastWin32Error();
                    }
                }
            }

            /// <summary>
            /// Reset, ToOutput and ToInput each make one native call for this pin and only report
            /// failure; they return nothing.
            /// </summary>
            public void Reset()
            {
                bool success = DdkWrapper.NativeMethods.OssGpioReset(this._gpioId);
                if (!success)
                {
                    ExceptionTranslator.ThrowFromLastWin32Error();
                }
            }

            public void ToOutput()
            {
                bool success = DdkWrapper.NativeMethods.OssGpioToOutput(this._gpioId);
                if (!success)
                {
                    ExceptionTranslator.ThrowFromLastWin32Error();
                }
            }

            public void ToInput()
            {
                bool success = DdkWrapper.NativeMethods.OssGpioToInput(this._gpioId);
                if (!success)
                {
                    ExceptionTranslator.ThrowFromLastWin32Error();
                }
            }

            /// <summary>
            /// Returns the event value that the native call reports for this pin, cast to
            /// InputEvent.
            /// </summary>
            public InputEvent WaitInputEvent()
            {
                int @event;

                bool success = DdkWrapper.NativeMethods.OssGpioWaitInputEvent(this._gpioId, out @event);
                if (!success)
                {
                    ExceptionTranslator.ThrowFromLastWin32Error();
                }

                return (InputEvent)@event;
            }
        }

        /// <summary>
        /// Gives the same result as RequestGpioControl(id): a fresh wrapper on each call. Two
        /// wrappers for one id pass the same id to the native functions.
        /// </summary>
        public IGpioControl GpioControl(int id)
        {
            return this.RequestGpioControl(id);
        }

        public IGpioControl RequestGpioControl(int id)
        {
            return new GpioControlService.InternalGpioControl(id);
        }

        /// <summary>
        /// Looks up the pin through FtdiGpioControl.Get by serial number, pin id and size.
        /// </summary>
        public IDynamicGpioControl RequestGpioControl(string deviceName, int vendorId, int productId, string serialNumber, int pinId, int size)
        {
            return FtdiGpioControl.Get(serialNumber, pinId, size);
        }

        public void ReleaseGpioControl(IDynamicGpioControl gpioControl)
        {
        }
    }
}
