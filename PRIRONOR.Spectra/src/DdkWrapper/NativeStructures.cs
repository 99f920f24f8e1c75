using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PRIRONOR.Spectra.DdkWrapper
{
#pragma warning disable 1591
    /// <summary>
    /// Options of CreateMsgQueue; a class, so it is passed by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class MSGQUEUEOPTIONS
    {
        public int dwSize = Marshal.SizeOf(typeof(MSGQUEUEOPTIONS));
        public int dwFlags;
        public int dwMaxMessages;
        public int cbMaxMessage;
        public int bReadAccess;
    }

    /// <summary>
    /// A device notification as the OS writes it into the message queue: the device class GUID,
    /// a reserved DWORD, the attached flag, the name's size in bytes, then the Unicode name.
    /// </summary>
    internal class DEVDETAIL
    {
        private const int NameOffset = 28;

        /// <summary>
        /// The largest notification: the header and up to DEVDETAIL_EXTRA_BYTES of name.
        /// </summary>
        public const int MaxSize = NameOffset + NativeConstants.DEVDETAIL_EXTRA_BYTES;

        private readonly byte[] _buffer = new byte[MaxSize];

        public byte[] GetBuffer()
        {
            return _buffer;
        }

        public Guid DeviceClass
        {
            get
            {
                byte[] guid = new byte[16];
                Array.Copy(_buffer, guid, guid.Length);
                return new Guid(guid);
            }
        }

        public bool Attached
        {
            get { return BitConverter.ToInt32(_buffer, 20) != 0; }
        }

        public string Name
        {
            get
            {
                int size = Math.Min(BitConverter.ToInt32(_buffer, 24), MaxSize - NameOffset);
                return Encoding.Unicode.GetString(_buffer, NameOffset, size).TrimEnd('\0');
            }
        }
    }

    /// <summary>
    /// In- and output of IOCTL_NDISUIO_QUERY_BINDING: five ULONGs (binding index, name offset and
    /// length, description offset and length) followed by the Unicode strings they point into.
    /// </summary>
    internal class NDISUIO_QUERY_BINDING
    {
        private readonly byte[] _buffer = new byte[1024];

        public byte[] GetBuffer()
        {
            return _buffer;
        }

        public int BindingIndex
        {
            get { return BitConverter.ToInt32(_buffer, 0); }
            set { BitConverter.GetBytes(value).CopyTo(_buffer, 0); }
        }

        public string DeviceName
        {
            get
            {
                int offset = BitConverter.ToInt32(_buffer, 4);
                int length = BitConverter.ToInt32(_buffer, 8);
                return Encoding.Unicode.GetString(_buffer, offset, length).TrimEnd('\0');
            }
        }
    }

    /// <summary>
    /// In- and output of IOCTL_NDISUIO_QUERY_OID_VALUE; the driver writes the value into Data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class NDISUIO_QUERY_OID
    {
        public uint Oid;
        public string DeviceName;
        public int Data;

        public NDISUIO_QUERY_OID(uint oid, string deviceName)
        {
            Oid = oid;
            DeviceName = deviceName;
        }
    }

    /// <summary>
    /// Input of IOCTL_NDISUIO_REQUEST_NOTIFICATION: the queue that receives
    /// NDISUIO_DEVICE_NOTIFICATION messages and the notification types wanted.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class NDISUIO_REQUEST_NOTIFICATION
    {
        public IntPtr hMsgQueue;
        public uint dwNotificationTypes;

        public NDISUIO_REQUEST_NOTIFICATION(IntPtr msgQueue, uint notificationTypes)
        {
            hMsgQueue = msgQueue;
            dwNotificationTypes = notificationTypes;
        }
    }

    /// <summary>
    /// A network notification as NDISUIO writes it into the message queue: the notification type
    /// followed by the adapter's Unicode name.
    /// </summary>
    internal class NDISUIO_DEVICE_NOTIFICATION
    {
        private readonly byte[] _buffer = new byte[532];

        public byte[] GetBuffer()
        {
            return _buffer;
        }

        public int NotificationType
        {
            get { return BitConverter.ToInt32(_buffer, 0); }
        }

        public string DeviceName
        {
            get
            {
                string name = Encoding.Unicode.GetString(_buffer, 4, _buffer.Length - 4);
                int end = name.IndexOf('\0');
                return end < 0 ? name : name.Substring(0, end);
            }
        }
    }
}
