/*
 * Drives one to four adjacent CBUS lines of an FTDI device, chosen by serial number, through the
 * FTD2XX driver. All instances on the same serial share one cached byte in _cbus. ModifyBits edits
 * this instance's bits in that byte and writes the whole byte in CBUS bit-bang mode, so each write
 * also restates the other instances' lines. Native calls run under a named system mutex, and the
 * driver handle is reference-counted: each operation pairs Open with Close, so nested calls such
 * as the Value reads inside WaitInputEvent reuse one handle. WaitInputEvent sleeps on driver
 * notifications and compares Value readings to detect edges; setting InputMask from another thread
 * wakes it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    public class FtdiGpioControl: IDynamicGpioControl, IGpioControl, IDisposable
    {              
        /// <summary>
        /// Cached byte per serial number, shared by every instance on that device: bits 0–3 hold
        /// the line values written by Value, bits 4–7 the bits ToOutput sets and ToInput clears.
        /// The constructor adds entries and nothing removes them.
        /// </summary>
        private static Dictionary<string, byte> _cbus = new Dictionary<string, byte>(); 
        /// <summary>
        /// Because the mutex is named, it also serializes with other processes that open the same
        /// name, and one thread may acquire it again while holding it.
        /// </summary>
        static IntPtr mutexFtdi = DdkWrapper.NativeMethods.CreateMutex(IntPtr.Zero, false, "FtdiMutexObject"); // always open

        readonly int _pinId;
        readonly int _size;
        readonly string _serialNumber;
        /// <summary>
        /// Edge kind WaitInputEvent looks for; None makes it stop and return None.
        /// </summary>
        InputEvent _mask;
        /// <summary>
        /// Exists only while WaitInputEvent runs; InputMask signals it and Dispose closes it.
        /// </summary>
        IntPtr _hWait;
        /// <summary>
        /// _hFtdi is the driver handle and _ftdiCounter the number of Open calls not yet matched by
        /// Close; the handle is closed when the count reaches zero.
        /// </summary>
        IntPtr _hFtdi;
        int _ftdiCounter;
        bool _disposed;
        /// <summary>
        /// Number of retries after the first attempt, so Open calls FT_OpenEx up to 11 times,
        /// sleeping 1 ms after each failure.
        /// </summary>
        int maxConnectTrials = 10; 

        protected FtdiGpioControl( string serialNumber, int pinId, int size)
        {
            _pinId = pinId;
            _serialNumber = serialNumber;
            _size = size;
            _hWait = IntPtr.Zero;
            _hFtdi = IntPtr.Zero;

            if (_pinId < 1 || _pinId > 4)
            {
                throw new FtdiException("Failed to open device for pin " + _pinId + ". Pin Id must be between 1 and 4.");
            }
            if (_size < 1)
            {
                throw new FtdiException("Failed to open device for pin " + _pinId + " (" + _size + " GPIOs). Size must be >= 1.");
            }
            if ((_pinId + _size - 1) > 4)
            {
                throw new FtdiException("Failed to open device for pin " + _pinId + " (" + _size + " GPIOs). Pin Id + size must be between 1 and 4.");
            }
            
            // The first instance for a serial starts its cached byte at 0; later instances keep
            // the existing byte, so the lines already set stay set.
            if (!_cbus.ContainsKey(_serialNumber))
            {
                _cbus.Add(_serialNumber, 0x00);
            }
        }

        ~FtdiGpioControl()
        {
            Dispose(false);
        }       

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted, so the finalizer path also makes the native close
        /// calls; _disposed turns repeated calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (_hWait != IntPtr.Zero)
                {
                    DdkWrapper.NativeMethods.CloseHandle(_hWait);
                    _hWait = IntPtr.Zero;
                }

                if (_hFtdi != IntPtr.Zero)
                {
                    // Forcing the count to 1 makes the following Close drop it to zero and close
                    // the driver handle even if Open calls are still unmatched.
                    _ftdiCounter = 1;

                    Close();
                }

                _disposed = true;
            }
        }

        static bool LockFtdi()
        {
            // Waits forever. Only WAIT_OBJECT_0 (the mutex was acquired) counts as locked; any other
            // result makes the caller skip the native call.
            int result = DdkWrapper.NativeMethods.WaitForSingleObject(mutexFtdi, System.Threading.Timeout.Infinite);
            return result == DdkWrapper.NativeConstants.WAIT_OBJECT_0;
        }

        static void ReleaseFtdi()
        {
            DdkWrapper.NativeMethods.ReleaseMutex(mutexFtdi);
        }
        
        /// <summary>
        /// Takes one reference on the driver handle: the first call opens the device by serial
        /// number with retries, and later calls only increment _ftdiCounter. Returns false if the
        /// mutex was not acquired or every attempt failed; each true result must be paired with one
        /// Close.
        /// </summary>
        bool Open()
        {                        
            NativeMethods.FT_STATUS status = NativeMethods.FT_STATUS.FT_DEVICE_NOT_FOUND; // always error first           
            // The check, the open and the count are held under the (recursive) mutex, like Close,
            // so two threads neither open the device twice nor lose a count.
            if (!LockFtdi())
            {
                return false;
            }
            if (_hFtdi == IntPtr.Zero)
            {                              
                // native function sometimes return 4 or 17, e.g. after leaving power supply
                int connectTrial = maxConnectTrials;
                // connectTrial is tested with post-decrement after each failed pass, so starting
                // at 10 gives 11 attempts.
                do
                {                    
                    if (LockFtdi())
                    {
                        // The serial number is passed as NUL-terminated ASCII bytes.
                        status = NativeMethods.FT_OpenEx(System.Text.Encoding.ASCII.GetBytes(_serialNumber + "\0"), (uint)NativeMethods.FT_OPEN_BY.SERIAL_NUMBER, out _hFtdi);
                        ReleaseFtdi();
                    }
                    if (status == NativeMethods.FT_STATUS.FT_OK)
                    {
                        _ftdiCounter = 1;
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1); // try again
                    }
                }
                while (connectTrial-- > 0);

                if (status != NativeMethods.FT_STATUS.FT_OK)
                {
                    // Cleared so that whatever the failed calls wrote to _hFtdi is not taken as an
                    // open handle.
                    _hFtdi = IntPtr.Zero;
                }
            }
            else
            {
                ++_ftdiCounter;
            }
            // Read before the mutex is released, so the result reflects the state this call left.
            bool opened = _hFtdi != IntPtr.Zero;
            ReleaseFtdi();
            return opened;
        }

        /// <summary>
        /// Drops one reference and closes the native handle only when the count reaches zero; if
        /// the mutex cannot be acquired, the count is left unchanged.
        /// </summary>
        void Close()
        {
            if (LockFtdi())
            {
                if (_hFtdi != IntPtr.Zero)
                {
                    --_ftdiCounter;
                    if (_ftdiCounter <= 0)
                    {
                        NativeMethods.FT_Close(_hFtdi);
                        _hFtdi = IntPtr.Zero;
                    }
                }
                ReleaseFtdi();
            }
        }

        #region IGpioControl Members

        public GpioType Type
        {
            get
            {
                // Reads the cache, not the device: the result is OutIn if any of this instance's
                // upper-nibble bits is set. With pinId 2, size 2 and byte 0x40, (0x40 >> 5) & 3 =
                // 2, so OutIn.
                if ((_cbus[_serialNumber]>>(4+_pinId-1) & Max) > 0)
                    return GpioType.OutIn;
                else
                    return GpioType.InOut;
            }            
        }

        public int Value
        {
            get
            {
                byte value = 0;

                // The reference held here lets the nested Open and Close in ModifyBits reuse the
                // handle. ModifyBits(0, 0) rewrites the unchanged cached byte in bit-bang mode
                // before FT_GetBitMode fills value; any failure, including a failed Open, yields
                // 0.
                if (Open())
                {
                    NativeMethods.FT_STATUS status = ModifyBits(0, 0);
                    if (status == NativeMethods.FT_STATUS.FT_OK)
                    {
                        status = NativeMethods.FT_GetBitMode(_hFtdi, ref value);

                    }
                    if (status != NativeMethods.FT_STATUS.FT_OK)
                    {
                        value = 0;
                    }
                    Close();
                }

                // With pinId 2, size 2 and a read byte of 0b0110, (6 >> 1) & 3 = 3.
                return ((value >> (_pinId - 1)) & Max);
            }
            set
            {
                // Bits of value above Max are dropped, and clrMask first clears all of this
                // instance's bits. With pinId 2, size 2 and value 5: setMask = (5 & 3) << 1 =
                // 0b010 and clrMask = 3 << 1 = 0b110. The status returned by ModifyBits is
                // discarded.
                int setMask = ((value & Max) << (_pinId - 1));
                int clrMask = (Max << (_pinId - 1));

                ModifyBits(setMask, clrMask);
            }
        }

        /// <summary>
        /// Target, Speed, Resolution, ResetTime and Min carry nothing here: they read 0 and their
        /// setters do nothing.
        /// </summary>
        public int Target
        {
            get
            {
                return 0;
            }
        }

        public int Speed
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int Resolution
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int Min
        {
            get
            {
                return 0;
            }
        }

        public int Max
        {
            get
            {
                // size ones: size 1 gives 1, size 4 gives 15. This is also the largest value Value
                // can return.
                return (1 << _size) - 1;
            }
        }

        public int ResetTime
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public InputEvent InputMask
        {
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;

                // Signalling wakes a WaitInputEvent in progress so that it re-reads _mask; setting
                // None makes it return None.
                if (_hWait != IntPtr.Zero)
                {
                    DdkWrapper.NativeMethods.SetEvent(_hWait);
                }
            }
        }

        public void Reset()
        {
            throw new FtdiException("Methode Reset() is not supported");
        }

        public void ToOutput()
        {
            // Only the upper-nibble bits are touched; with pinId 2 and size 2 the mask is 3 << 5 =
            // 0x60.
            int setMask = (Max << (_pinId - 1 + 4));
            int clrMask = 0;            
            ModifyBits(setMask, clrMask);
        }

        public void ToInput()
        {
            int setMask = 0;
            // Clears the same bits ToOutput sets and leaves the line values alone.
            int clrMask = (Max << (_pinId - 1 + 4));
            ModifyBits(setMask, clrMask);
        }

        /// <summary>
        /// Blocks until a change in this instance's bits matches _mask, then returns that edge.
        /// Returns None if the device cannot be opened, if arming or waiting fails, or if _mask is
        /// or becomes None. The reference taken here keeps the handle open across the Value reads
        /// in the loop.
        /// </summary>
        public InputEvent WaitInputEvent()
        {
            InputEvent result = InputEvent.None;

            if (Open())
            {
                int oldValue = Value;

                bool finished = false;

                const uint eventmask = (uint)(NativeMethods.FT_EVENTS.MODEM_STATUS | NativeMethods.FT_EVENTS.DEVICE_REMOVED);

                // Auto-reset and initially unsignalled; it is kept in _hWait so that InputMask can
                // signal it from another thread.
                _hWait = DdkWrapper.NativeMethods.CreateEvent(IntPtr.Zero, false, false, String.Empty);

                while (!finished)
                {
                    // Notification is armed again on every pass before waiting.
                    NativeMethods.FT_STATUS status = NativeMethods.FT_SetEventNotification(_hFtdi, eventmask, _hWait);
                    if (status == NativeMethods.FT_STATUS.FT_OK)
                    {
                        // Any result other than a signal, such as a failed wait, ends the loop
                        // with None.
                        if (DdkWrapper.NativeMethods.WaitForSingleObject(_hWait, int.MaxValue) == DdkWrapper.NativeConstants.WAIT_OBJECT_0)
                        {
                            DdkWrapper.NativeMethods.ResetEvent(_hWait);

                            // occur when the InputMask changes
                        }
                        else
                        {
                            finished = true;
                        }
                    }
                    else
                    {
                        finished = true;
                    }

                    if (_mask == InputEvent.None)
                    {
                        finished = true;
                    }

                    if (!finished)
                    {
                        int newValue = Value;

                        if (oldValue != newValue)
                        {
                            // rising means some bit went from 0 to 1, and falling means some bit
                            // went from 1 to 0. Old 0b01 and new 0b10 give XOR 0b11, so both are
                            // true.
                            bool rising = (((oldValue ^ newValue) & newValue) > 0);
                            bool falling = (((oldValue ^ newValue) & ~newValue) > 0);

                            // The baseline moves on even when the change does not match _mask.
                            // Under RisingEdge, for example, a fall is absorbed and the next rise
                            // is measured from the lower value.
                            oldValue = newValue;

                            switch (_mask)
                            {
                                case InputEvent.RisingEdge:
                                    if (rising)
                                    {
                                        result = InputEvent.RisingEdge;
                                        finished = true;
                                    }
                                    break;

                                case InputEvent.FallingEdge:
                                    if (falling)
                                    {
                                        result = InputEvent.FallingEdge;
                                        finished = true;
                                    }
                                    break;

                                case InputEvent.BothEdges:
                                    // A change with bits moving both ways reports BothEdges; a
                                    // one-way change reports its own edge.
                                    if (rising && falling)
                                    {
                                        result = InputEvent.BothEdges;
                                        finished = true;
                                    }
                                    else if (rising)
                                    {
                                        result = InputEvent.RisingEdge;
                                        finished = true;
                                    }
                                    else if (falling)
                                    {
                                        result = InputEvent.FallingEdge;
                                        finished = true;
                                    }
                                    break;

                                case InputEvent.None:
                                    finished = true;
                                    break;
                            }
                        }
                    }
                }

                // The handle is cleared before Close, so a later InputMask set finds no event to
                // signal.
                DdkWrapper.NativeMethods.CloseHandle(_hWait);
                _hWait = IntPtr.Zero;

                Close();
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Clears clrMask and then sets setMask, so a bit present in both ends up set: byte 0x13
        /// with clr 0x06 and set 0x04 gives 0x15. Returns FT_DEVICE_NOT_OPENED if Open fails,
        /// otherwise the FT_SetBitMode status.
        /// </summary>
        private NativeMethods.FT_STATUS ModifyBits(int setMask, int clrMask)
        {
            // The cached byte is read, changed, stored and written under one lock, so a change made
            // by another instance of the same device in between is not lost.
            lock (_cbus)
            {
                byte value = _cbus[_serialNumber];
                NativeMethods.FT_STATUS status = NativeMethods.FT_STATUS.FT_DEVICE_NOT_OPENED;
                bool success = Open();

                value = (byte)(value & ~clrMask);
                value = (byte)(value | setMask);

                // The cache is updated before the write, so a control that the write wakes reads the
                // new byte, and even when the device could not be opened, so the next successful
                // write carries this change.
                _cbus[_serialNumber] = value;

                if (success)
                {
                    status = NativeMethods.FT_SetBitMode(_hFtdi, value, /* FT_BITMODE_CBUS_BITBANG */ 0x20);
                    Close();
                }

                return status;
            }
        }        

        /// <summary>
        /// Probes by opening and closing. If this instance already holds the handle, Open only
        /// counts up, so true is returned without contacting the device.
        /// </summary>
        public bool Connected
        {
            get
            {
                bool result = false;

                if (Open())
                {
                    result = true;
                    Close();
                }
                return result;
            }
        }  

        #region internal Members

        internal static FtdiGpioControl Get(string serialNumber, int pinId, int size)
        {
            return new FtdiGpioControl(serialNumber, pinId, size);
        }

        #endregion        

        /// <summary>
        /// P/Invoke declarations for the FTD2XX driver. Each status comes back as a 32-bit unsigned
        /// value mapped onto FT_STATUS, whose members count up from FT_OK = 0.
        /// </summary>
        internal static class NativeMethods
        {
            // FTDI function declarations

            [Flags]
            public enum FT_EVENTS
            {
                RXCHAR = 0x00000001,
                MODEM_STATUS = 0x00000002,
                LINE_STATUS = 0x00000004,
                DEVICE_REMOVED = 0x00000080,
            };

            public enum FT_STATUS
            {
                FT_OK = 0,
                FT_INVALID_HANDLE,
                FT_DEVICE_NOT_FOUND,
                FT_DEVICE_NOT_OPENED,
                FT_IO_ERROR,
                FT_INSUFFICIENT_RESOURCES,
                FT_INVALID_PARAMETER,
                FT_INVALID_BAUD_RATE,
                FT_DEVICE_NOT_OPENED_FOR_ERASE,
                FT_DEVICE_NOT_OPENED_FOR_WRITE,
                FT_FAILED_TO_WRITE_DEVICE,
                FT_EEPROM_READ_FAILED,
                FT_EEPROM_WRITE_FAILED,
                FT_EEPROM_ERASE_FAILED,
                FT_EEPROM_NOT_PRESENT,
                FT_EEPROM_NOT_PROGRAMMED,
                FT_INVALID_ARGS,
                FT_OTHER_ERROR
            };

            public enum FT_OPEN_BY
            {
                SERIAL_NUMBER = 1,
                DESCRIPTION = 2,
                LOCATION = 4,
            };

            [DllImport("FTD2XX.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern FT_STATUS FT_OpenEx(byte[] devstring, uint ftFlags, out IntPtr ftHandle);

            [DllImport("FTD2XX.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern FT_STATUS FT_Close(IntPtr ftHandle);

            [DllImport("FTD2XX.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern FT_STATUS FT_SetBitMode(IntPtr ftHandle, Byte ucMask, Byte ucMode);

            /// <summary>
            /// Value takes the byte this fills as the line readings.
            /// </summary>
            [DllImport("FTD2XX.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern FT_STATUS FT_GetBitMode(IntPtr ftHandle, ref Byte ucMode);

            /// <summary>
            /// WaitInputEvent passes its event here, together with the modem-status and
            /// device-removed flags.
            /// </summary>
            [DllImport("FTD2XX.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern FT_STATUS FT_SetEventNotification(IntPtr ftHandle, UInt32 mask, IntPtr waitHandle);
        }
    }
}
