/*
 * Declares the native entry points that managed code calls on the device: coredll.dll routines for
 * message queues, waits, events, mutexes, files, device I/O and device notifications, and
 * board-driver routines for USB, backlight, status light, power, GPIO, device info, image updates,
 * splash screen, touch and cryptography. Every declaration sets SetLastError, so after a false or
 * zero result a caller can read the OS error with Marshal.GetLastWin32Error, but only if no other
 * call runs first. Most driver routines return a bool for success and pass any data back through
 * out or ref parameters. Handles from CreateMsgQueue, CreateEvent, CreateMutex, CreateFile and
 * RequestDeviceNotifications belong to the caller. They must go back to CloseMsgQueue, CloseHandle
 * or StopDeviceNotifications.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PRIRONOR.Spectra.DdkWrapper
{
#pragma warning disable 1591
    /// <summary>
    /// P/Invoke declarations of the OS (coredll.dll) and of the board driver
    /// (<see cref="NativeConstants.DriverDllName"/>). Strings are Unicode, as on the device.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// DllImport accepts only compile-time constants, so the OS library name is a const; the
        /// driver's name comes from NativeConstants.DriverDllName for the same reason.
        /// </summary>
        private const string CoreDll = "coredll.dll";

        #region OS: message queues, waits, events, mutexes, handles

        /// <summary>
        /// The name is marshaled as UTF-16. The result is IntPtr.Zero on failure, and a valid queue
        /// handle must later be released with CloseMsgQueue, not CloseHandle.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateMsgQueue(string name, MSGQUEUEOPTIONS options);

        /// <summary>
        /// The buffer is marked [Out], so received bytes are copied back into the managed array.
        /// bufferSize must not exceed buffer.Length, and only the first bytesRead bytes hold the
        /// message. For example, a 6-byte message in a 64-byte buffer leaves the other 58 bytes
        /// untouched.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool ReadMsgQueue(IntPtr queue, [Out] byte[] buffer, int bufferSize, out int bytesRead, int timeout, out int flags);

        /// <summary>
        /// dataSize is the number of leading bytes to send, not necessarily the array length: a
        /// 12-byte array with dataSize 8 sends only its first 8 bytes.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool WriteMsgQueue(IntPtr queue, byte[] buffer, int dataSize, int timeout, int flags);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool CloseMsgQueue(IntPtr queue);

        /// <summary>
        /// Returns 0 (WAIT_OBJECT_0) when the handle is signalled and 0x102 (WAIT_TIMEOUT) when the
        /// time runs out. The Win32 INFINITE value 0xFFFFFFFF is passed as -1 because milliseconds
        /// is declared as int.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern int WaitForSingleObject(IntPtr handle, int milliseconds);

        /// <summary>
        /// With waitAll false, subtracting WAIT_OBJECT_0 from the result gives the index of the
        /// signalled handle. For example, with three handles and only handles[1] signalled, the
        /// result is 1. count must not exceed handles.Length.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern int WaitForMultipleObjects(int count, IntPtr[] handles, bool waitAll, int milliseconds);

        /// <summary>
        /// A null name creates an unnamed event. With manualReset true the event stays signalled
        /// until ResetEvent is called; with false, releasing one waiting thread clears it again.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool SetEvent(IntPtr handle);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool ResetEvent(IntPtr handle);

        /// <summary>
        /// With initialOwner true the calling thread owns the mutex at once. ReleaseMutex must be
        /// called from the owning thread, once for each time ownership was taken.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateMutex(IntPtr mutexAttributes, bool initialOwner, string name);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool ReleaseMutex(IntPtr handle);

        /// <summary>
        /// Releases handles from CreateEvent, CreateMutex and CreateFile; message queues and
        /// notification handles have their own release routines declared here.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        #endregion

        #region OS: files, device I/O, device notifications

        /// <summary>
        /// On failure this returns INVALID_HANDLE_VALUE, which is IntPtr -1, not zero. Callers must
        /// therefore compare the result with new IntPtr(-1) rather than with IntPtr.Zero.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(string fileName, NativeEnums.FileAccess desiredAccess, NativeEnums.ShareMode shareMode,
            IntPtr securityAttributes, NativeEnums.CreateDisposition creationDisposition, NativeEnums.FlagsAndAttribute flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// The input array is copied to native memory and the output array is copied back because
        /// it is marked [Out]. Both sizes are passed separately and must not exceed their arrays,
        /// and only the first bytesReturned bytes of outBuffer are filled.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, [In] byte[] inBuffer, int inBufferSize,
            [Out] byte[] outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        /// <summary>
        /// The query structure is the input buffer and is marked [In, Out]; for a reference type
        /// this makes the marshaler copy the driver's changes back into it. inBufferSize should be
        /// its marshaled size, for example Marshal.SizeOf of the type.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, [In, Out] NDISUIO_QUERY_OID inBuffer, int inBufferSize,
            IntPtr outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        /// <summary>
        /// The notification request is only marked [In], so nothing the driver writes into it
        /// reaches the managed object.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, [In] NDISUIO_REQUEST_NOTIFICATION inBuffer, int inBufferSize,
            IntPtr outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        /// <summary>
        /// This raw-pointer overload leaves memory to the caller, who allocates and frees both
        /// buffers, for example with Marshal.AllocHGlobal and FreeHGlobal. Both sizes are in bytes.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, IntPtr inBuffer, int inBufferSize,
            IntPtr outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        /// <summary>
        /// The GUID is passed by ref because the native routine takes a pointer to it.
        /// Notifications arrive as messages in messageQueue, so that queue must be open for
        /// reading. The returned handle goes to StopDeviceNotifications.
        /// </summary>
        [DllImport(CoreDll, SetLastError = true)]
        public static extern IntPtr RequestDeviceNotifications(ref Guid deviceClass, IntPtr messageQueue, bool allDevices);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool StopDeviceNotifications(IntPtr notification);

        #endregion

        #region Driver: device notifications, USB

        /// <summary>
        /// Has the shape of RequestDeviceNotifications plus two int debounce times. The IntPtr it
        /// returns is what OssDeviceNotificationsStop takes.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern IntPtr OssDeviceNotificationsRequest(ref Guid deviceClass, IntPtr messageQueue, bool allDevices, int attachDebounceTime, int detachDebounceTime);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssDeviceNotificationsStop(IntPtr notification);

        /// <summary>
        /// The native side writes into a buffer sized by the StringBuilder's capacity, so that
        /// capacity must be at least the value passed in serialNumberLength.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssUsbGetDeviceInfo(string deviceName, out int vendorId, out int productId, StringBuilder serialNumber, ref int serialNumberLength);

        /// <summary>
        /// The ref bool is marshaled as a pointer to a 4-byte Win32 BOOL, so the caller's value is
        /// sent and can be overwritten by the driver.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssUsbFnKeyboardIsConnected(ref bool isConnected);

        /// <summary>
        /// An int array is blittable, so it is pinned and the driver writes into it directly. The
        /// count passed in must not exceed locales.Length.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssUsbFnGetAvailableInputLocales([In, Out] int[] locales, ref int count);

        /// <summary>
        /// The bytes are pinned and length says how many of them are sent, so length must not
        /// exceed value.Length. The numeric variant below has the same shape.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssUsbFnSendAlphanumericString(byte[] value, int length, int localeId);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssUsbFnSendNumericString(byte[] value, int length, int localeId);

        #endregion

        #region Driver: backlight, status light, power, control

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightEnabled(out bool enabled);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightEnable();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightDisable();

        /// <summary>
        /// Returns four values at once: whether the backlight is on, whether brightness can be set,
        /// and a min and a max.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightInfo(out bool enabled, out bool brightnessSupported, out int min, out int max);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightBrightnessGet(out int brightness);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightBrightnessSet(int brightness);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightBrightnessTarget(out int target);

        /// <summary>
        /// The backlight, status-light and GPIO PWM configuration routines share one pair of ints,
        /// speed and resolution; each Get reads the pair that its Set writes.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightConfigGet(out int speed, out int resolution);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssBacklightConfigSet(int speed, int resolution);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssStatusLightInfo(out bool brightnessSupported, out bool colorsSupported, out int min, out int max);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssStatusLightBrightnessGet(out int brightness);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssStatusLightBrightnessSet(int brightness);

        /// <summary>
        /// Colour is exchanged as three separate ints, one per channel, rather than as a packed
        /// value.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssStatusLightColorGet(out int red, out int green, out int blue);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssStatusLightColorSet(int red, int green, int blue);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssStatusLightConfigGet(out int speed, out int resolution);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssStatusLightConfigSet(int speed, int resolution);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssPowerAudioEnabled(out bool enabled);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssPowerAudioEnable();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssPowerAudioDisable();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssControlReboot(int rebootDelay);

        /// <summary>
        /// Takes a reset type and a reboot delay as plain ints; the meaning of type is defined by
        /// the driver.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssControlFactoryReset(int type, int rebootDelay);

        #endregion

        #region Driver: GPIO

        /// <summary>
        /// Both StringBuilders follow the capacity rule: each one's capacity must be at least the
        /// length passed with it.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssGpioInfo(int id, out int type, StringBuilder deviceName, ref int deviceNameLength, StringBuilder gpioName, ref int gpioNameLength);

        /// <summary>
        /// Every GPIO routine takes the pin's int id first, as reported by OssGpioInfo.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioGet(int id, out int value);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioSet(int id, int value);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioGetTarget(int id, out int target);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioPwmConfigGet(int id, out int speed, out int resolution);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioPwmConfigSet(int id, int speed, int resolution);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioPwmInfo(int id, out int min, out int max);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioResetConfigGet(int id, out int time);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioResetConfigSet(int id, int time);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioGetInputMask(int id, out int mask);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioSetInputMask(int id, int mask);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioReset(int id);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioToOutput(int id);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioToInput(int id);

        /// <summary>
        /// The event comes back as an int in inputEvent, while the bool return reports whether the
        /// call succeeded.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssGpioWaitInputEvent(int id, out int inputEvent);

        #endregion

        #region Driver: device info

        /// <summary>
        /// The version getters return four ints each (major, minor, revision, build);
        /// OssInfoGetOSVersion below returns only three.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssInfoGetRomVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssInfoGetOSImageVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssInfoGetXldrVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssInfoGetEBootVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssInfoGetBspVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssInfoGetOSVersion(out int major, out int minor, out int revision);

        /// <summary>
        /// The name is written into the StringBuilder, whose capacity must be at least the length
        /// passed.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssInfoGetPlatformName(StringBuilder name, ref int length);

        #endregion

        #region Driver: OS image installer

        /// <summary>
        /// These image and configuration routines take a single path, marshaled as UTF-16, and
        /// report success through their bool return.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssUpdateOperatingSystem(string imagePath);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssUpdateBootLoader(string imagePath);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssUpdateBootSplashScreen(string imagePath);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssReadBootLoaderConfig(string configFilePath);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssWriteBootLoaderConfig(string configFilePath);

        #endregion

        #region Driver: splash screen (shell)

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool ShellIsSplashScreenVisible();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool ShellShowSplashScreen();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool ShellHideSplashScreen();

        /// <summary>
        /// text is marshaled as UTF-16 and bold as a 4-byte BOOL; locationId selects where on the
        /// splash screen the text goes.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ShellWriteSplashScreenText(int locationId, string text, bool bold);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool ShellClearSplashScreen();

        #endregion

        #region Driver: touch

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchDriverVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchConfigurationVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchFirmwareVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchBootloaderVersion(out int major, out int minor, out int revision, out int build);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchHardwareVersion(out int major, out int minor, out int revision, out int build);

        /// <summary>
        /// Combines the StringBuilder capacity rule for deviceName with two plain int outputs.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssTouchFirmwareInfo(StringBuilder deviceName, ref int deviceNameLength, out int deviceId, out int configurationId);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchEnable();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchDisable();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchCalibrate();

        /// <summary>
        /// The firmware file is passed by path as UTF-16.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssTouchFirmwareUpdate(string filePath);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchHardkeyEnableAll();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchHardkeyEnable(int id);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchHardkeyDisableAll();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssTouchHardkeyDisable(int id);

        #endregion

        #region Driver: cryptography

        /// <summary>
        /// The returned session handle is the first argument of every other crypt routine here
        /// except OssCryptAnalyzeSecurityStatus and OssCryptVerifyKeyContainer, and it is released
        /// with OssCryptCloseSession.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern IntPtr OssCryptOpenSession();

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssCryptCloseSession(IntPtr session);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssCryptAnalyzeSecurityStatus(out int status);

        /// <summary>
        /// Needs no session. Besides the bool return, it reports a separate formatStatus int for
        /// the key file.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssCryptVerifyKeyContainer(string keyFilePath, int keyType, out int formatStatus);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssCryptAssignDefaultPublicKey(IntPtr session);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssCryptAssignPublicKey(IntPtr session, IntPtr key);

        /// <summary>
        /// The two key handles it returns, like the handle from OssCryptImportKey, are what
        /// OssCryptAssignPublicKey, OssCryptExportKey and OssCryptWriteSignature take as key.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true)]
        public static extern bool OssCryptCreateKeyPair(IntPtr session, out IntPtr publicKey, out IntPtr privateKey);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OssCryptImportKey(IntPtr session, string path);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssCryptExportKey(IntPtr session, IntPtr key, string path);

        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssCryptWriteSignature(IntPtr session, IntPtr key, string dataFilePath, string signatureFilePath);

        /// <summary>
        /// Yields two values: the bool return of the call and an int result for the verification of
        /// filePath.
        /// </summary>
        [DllImport(NativeConstants.DriverDllName, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool OssCryptVerifySignature(IntPtr session, string filePath, out int result);

        #endregion
    }
}
