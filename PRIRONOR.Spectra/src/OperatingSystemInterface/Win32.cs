using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Globalization;
using PRIRONOR.Spectra.DdkWrapper;
using System.IO;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
  /// <summary>
  /// Used to monitor devices.
  /// </summary>
  /// <remarks>
  /// This class can be used to watch devices being plugged or unplugged from the host PC.
  /// 
  /// <p/>
  /// <p/>
  /// Device notifications are event notifications that include changes to the devices
  /// attached to the computer, such as when devices are inserted into or removed from
  /// the system. A user-level process can use these notifications to identify exactly
  /// which devices are inserted into or removed from the system.
  /// 
  /// Internally, the device notification system in Microsoft® Windows® Vista uses the
  /// Plug and Play device interface classes to identify the devices. An application
  /// can optionally query all devices that are already attached at the starte of the notification.
  /// For a device to trigger notifications:
  /// <list type="bullet">
  ///   <item> The device must support the Plug and Play interface, so that the device and its
  /// device interface classes can be registered with the system. Buses such as PCMCIA,
  /// PCI, USB, IEEE 1394, and SAS are all Plug and Play, so a Plug and Play device attached
  /// to one of these buses triggers notifications.
  ///   </item>
  /// </list>  
  /// 
  /// More theoretical information can be found:
  /// http://msdn.microsoft.com/en-us/library/aa363431(VS.85).aspx
  /// </remarks>
  public class DeviceMonitor : IDisposable
  {
    #region Constants

    /// <summary>
    /// One static lock for all instances, because every instance works on the same shared
    /// implementations, and those do no locking of their own.
    /// </summary>
    private static readonly object LockObject = new object();

    #endregion Constants

    #region Fields

    /// <summary>
    /// Counts live DeviceMonitor instances. The shared implementations are disposed only when this
    /// count returns to zero in Dispose.
    /// </summary>
    private static int _instanceCount;
    private static DeviceMonitorImplementation _deviceMonitorImplementation;
    private static AdapterStatusMonitorImplementation _adapterMonitorImplementation;
    private bool _disposed;

    #endregion Fields

    #region (De-)Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceMonitor"/> class.
    /// </summary>
    public DeviceMonitor()
    {
      // Each constructor call adds one to the count, so every instance must be disposed once
      // before the shared implementations are released. They are created only if missing, for
      // example after the last instance was disposed.
      lock (LockObject)
      {
        // Create Singletons, if not existing
        ++_instanceCount;
        if (_deviceMonitorImplementation == null)
        {
          _deviceMonitorImplementation = new DeviceMonitorImplementation();
        }
        if (_adapterMonitorImplementation == null)
        {
          _adapterMonitorImplementation = new AdapterStatusMonitorImplementation();
        }
      }
    }

    /// <summary>
    /// Destruction of device monitor
    /// </summary>
    /// <remarks>
    /// Dispose(false) is called to tell the instance to free unmanaged resources.
    /// Note: This method should not dispose managed resources, because they are
    /// disposed in the context of another thread.
    /// </remarks>
    ~DeviceMonitor()
    {
      // Dispose(false) does nothing in this class, so an instance that is only finalized never
      // lowers the instance count.
      Dispose(false);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value showing whether or not one or more device class notifications enabled.
    /// </summary>
    /// <value><c>true</c> if device notifications are enabled <c>false</c> otherwise</value>
    public bool IsActive
    {
      // Reflects only device class registrations. Network adapter status monitoring is not counted
      // here.
      get { return DeviceMonitorImplementation.IsActive; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Start device change notifications
    /// </summary>
    /// <param name="deviceClass">Device class to register</param>
    /// <param name="allDevices">Specify true to receive notifications for available devices, false to receive notifications for newly attached devices only.</param>
    /// <exception cref="Win32Exception">Thrown on Win32 API errors.</exception>
    public void Start(Guid deviceClass, bool allDevices)
    {
      lock (LockObject)
      {
        // Zero debounce times select the plain notification request rather than the debounced one.
        DeviceMonitorImplementation.Start(deviceClass, allDevices, 0, 0);
      }
    }

    /// <summary>
    /// Start notifications with debounce settings.
    /// </summary>
    /// <param name="deviceClass">Device class to register.</param>
    /// <param name="allDevices">Specify true to receive notifications for available devices, false to
    /// receive notifications for newly attached devices only.</param>
    /// <param name="attachDebounceTime">Debounce time in milliseconds for new attachments.</param>
    /// <param name="detachDebounceTime">Debounce time in millieseconds for new detachments.</param>
    /// <exception cref="Win32Exception">Thrown on Win32 API errors.</exception>
    public void Start(Guid deviceClass, bool allDevices, int attachDebounceTime, int detachDebounceTime)
    {
      lock (LockObject)
      {
        DeviceMonitorImplementation.Start(deviceClass, allDevices,
          attachDebounceTime, detachDebounceTime);
      }
    }

    /// <summary>
    /// Start network adapter notifications
    /// </summary>
    /// <param name="allDevices">Specify true to receive notifications for available network
    /// devices, false to receive notifications for network devices which are already attached.</param>
    /// <exception cref="Win32Exception">Thrown on Win32 API errors.</exception>
    public void StartNetworkStatus(bool allDevices)
    {
      lock (LockObject)
      {
        // Network status has no per-caller count. A single StopNetworkStatus from any instance
        // ends it for all instances.
        AdapterStatusMonitorImplementation.Start(allDevices);
      }
    }

    /// <summary>
    /// Stop device change notification
    /// </summary>
    /// <param name="deviceClass">Device class to unregister</param>
    public void Stop(Guid deviceClass)
    {
      lock (LockObject)
      {
        DeviceMonitorImplementation.Stop(deviceClass);
      }
    }

    /// <summary>
    /// Stop network adapter notifications
    /// </summary>
    public void StopNetworkStatus()
    {
      lock (LockObject)
      {
        AdapterStatusMonitorImplementation.Stop();
      }
    }

    /// <summary>
    /// Stop all notifications
    /// </summary>
    public void StopAll()
    {
      lock (LockObject)
      {
        DeviceMonitorImplementation.StopAll();
        AdapterStatusMonitorImplementation.Stop();
      }
    }

    #endregion Method

    #region Events

    /// <summary>
    /// Event fired when a device has been added or removed
    /// </summary>
    public event EventHandler<DeviceChangedEventArgs> DeviceChanged
    {
      // Handlers attach to the shared implementation, so they receive changes from registrations
      // made through any DeviceMonitor instance. They are raised on the monitor thread, not on the
      // caller's thread.
      add { DeviceMonitorImplementation.DeviceChanged += value; }
      remove { DeviceMonitorImplementation.DeviceChanged -= value; }
    }

    /// <summary>
    /// Event fired when a network adapter has been enabled/disabled/connected/disconnected
    /// </summary>
    public event EventHandler<NetworkAdapterChangedEventArgs> NetworkAdapterChanged
    {
      add { AdapterStatusMonitorImplementation.AdapterChanged += value; }
      remove { AdapterStatusMonitorImplementation.AdapterChanged -= value; }
    }

    #endregion Events

       #region private properties

    /// <summary>
    /// Instance property over a static field, so every instance sees the same implementation.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "By Design, Monostate pattern")]
    private DeviceMonitorImplementation DeviceMonitorImplementation
    {
      get { return _deviceMonitorImplementation; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "By Design, Monostate pattern")]
    private AdapterStatusMonitorImplementation AdapterStatusMonitorImplementation
    {
      get { return _adapterMonitorImplementation; }
    }

    #endregion Properties

    #region IDisposable Implementation

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <remarks>
    /// Dispose(true) is called in the context of the main thread.
    /// Note: This method can safely dispose managed and unmanaged resources.
    /// </remarks>
    public void Dispose()
    {
      Dispose(true);

      // Dispose() calls Dispose(true).
      // Tell the GC that the Finalize process no longer needs to be run for this object.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Implementation of Dispose pattern
    /// </summary>
    /// <param name="disposing"><c>true</c> Cleanup managed resources</param>
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "By design")]
    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        lock (LockObject)
        {
          // A second Dispose of the same instance must not lower the count again.
          if (_disposed)
          {
            return;
          }
          _disposed = true;
          --_instanceCount;

          // The implementations are released only when the last instance is disposed. A later
          // constructor creates fresh ones.
          if (_instanceCount == 0)
          {
            // Release Singletons on request
            if (_deviceMonitorImplementation != null)
            {
              _deviceMonitorImplementation.Dispose();
              _deviceMonitorImplementation = null;
            }
            if (_adapterMonitorImplementation != null)
            {
              _adapterMonitorImplementation.Dispose();
              _adapterMonitorImplementation = null;
            }
          }
        }
      }
    }

	#endregion IDisposable Implementation
  }

  /// <summary>
  /// Watches NDISUIO for adapter bind, unbind, arrival, removal and media changes on one background
  /// thread. One instance is shared by all DeviceMonitor objects, and DeviceMonitor calls Start and
  /// Stop only under its lock.
  /// </summary>
  class AdapterStatusMonitorImplementation : IDisposable
  {
    #region Variables

    private PointToPointMessageQueue _messageQueue;
    private Thread _monitorThread;
    private bool _handleExisting;

    #endregion Variables

    #region Constants

    private static readonly ILogTarget Logger = LogTargetManager.GetLogger(typeof(AdapterStatusMonitorImplementation));

    #endregion Constants

    #region (De-) Construction

    /// <summary>
    /// Constructor
    /// </summary>
    public AdapterStatusMonitorImplementation()
    {
    }

    /// <summary>
    /// Destruction of device monitor
    /// </summary>
    /// <remarks>
    /// Dispose(false) is called to tell the instance to free unmanaged resources.
    /// Note: This method should not dispose managed resources, because they are
    /// disposed in the context of another thread.
    /// </remarks>
    ~AdapterStatusMonitorImplementation()
    {
      Dispose(false);
    }

    #endregion

    #region Properties

    public bool IsActive
    {
      // Active from Start until Shutdown, even if the worker could not register and has already
      // ended.
      get { return (_messageQueue != null); }
    }
    #endregion Properties

    #region Methods

    public void Start(bool allDevices)
    {
      // A call while active is ignored, so the allDevices value from the first Start stays in
      // effect.
      if (IsActive == false)
      {
        // The queue is created before the thread because the worker copies _messageQueue once on
        // entry and does nothing if it is null.
        try
        {
          _handleExisting = allDevices;

          // allocate the message queue
          _messageQueue = new PointToPointMessageQueue(64, 532, true, PointToPointMessageQueue.Options.None);

          // Allocate monitor object
          _monitorThread = new Thread(MonitorWorker);
          _monitorThread.Name = "NDIS Notification Worker";
          _monitorThread.Start();
        }
        catch (Exception)
        {
          // If anything goes wrong close device notifications to clean up.
          Shutdown();
          // Shutdown has released whatever was created, so IsActive reads false before the
          // exception propagates.
          throw;
        }
      }
    }

    public void Stop()
    {
      if (IsActive)
      {
        Shutdown();
      }
    }

    #endregion Method

    #region Events

    /// <summary>
    /// Event fired when the status of a network adapter has changed
    /// </summary>
    public event EventHandler<NetworkAdapterChangedEventArgs> AdapterChanged;

    /// <summary>
    /// Raises the <see cref="AdapterChanged" /> event.
    /// </summary>
    /// <param name="args">Details about the adapter change.</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void RaiseAdapterChanged(NetworkAdapterChangedEventArgs args)
    {
      try
      {
        // Handlers run on the monitor thread. Any exception they throw is logged here and
        // swallowed, so notification processing continues.
        if (AdapterChanged != null)
        {
          AdapterChanged(this, args);
        }
      }
      catch (Exception ex)
      {
        // Do not throw, otherwise the application gets in an undefined state and the monitor thread dies !
        Logger.Error("Unhandled exception while raising event", ex);
      }
    }

    #endregion Events

    #region IDisposable Implementation

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <remarks>
    /// Dispose(true) is called in the context of the main thread.
    /// Note: This method can safely dispose managed and unmanaged resources.
    /// </remarks>
    public void Dispose()
    {
      Dispose(true);

      // Dispose() calls Dispose(true).
      // Tell the GC that the Finalize process no longer needs to be run for this object.
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        Shutdown();
      }
    }

    #endregion

    #region	NDISUIO device monitoring

    private void MonitorWorker()
    {
      Logger.Info("MonitorWorker: started.");

      // Background, so the process can exit while this thread is still blocked in Wait.
      Thread.CurrentThread.IsBackground = true;

      // Existing adapters are reported on this thread before live registration, so their events
      // come before any queued notification.
      if (_handleExisting)
      {
        HandleExistingDevices();
      }

      const NetworkNotificationTypes notificationsToRegister =
          NetworkNotificationTypes.MediaConnect |
          NetworkNotificationTypes.MediaDisconnect |
          NetworkNotificationTypes.Bind |
          NetworkNotificationTypes.Unbind |
          NetworkNotificationTypes.AdapterArrival |
          NetworkNotificationTypes.AdapterRemoval;

      // Local copy. Shutdown nulls the field before disposing the queue, and the read loop checks
      // the field to tell a close from a message.
      PointToPointMessageQueue queue = _messageQueue;
      if (queue != null)
      {
        IntPtr ndisHandle = RequestAdapterNotifications(queue, notificationsToRegister);

        // On registration failure the handle is already closed and the error logged. The worker
        // then ends without reading the queue.
        if (ndisHandle != NativeConstants.INVALID_HANDLE_VALUE)
        {
          try
          {
            ProcessAdapterNotifications(queue);
          }
          finally
          {
            // Cancel must come before CloseHandle because it needs the open handle.
            CancelAdapterNotifications(ndisHandle);
            NativeMethods.CloseHandle(ndisHandle);
          }
        }
      }

      Logger.Info("MonitorWorker: terminated.");
    }

    private static IntPtr OpenDriverHandle()
    {
      IntPtr result = NativeMethods.CreateFile(NativeConstants.NDISUIO_DEVICE_NAME,
        NativeEnums.FileAccess.All,
        NativeEnums.ShareMode.None,
        IntPtr.Zero,
        NativeEnums.CreateDisposition.OpenExisting,
        NativeEnums.FlagsAndAttribute.AttributeNormal | NativeEnums.FlagsAndAttribute.FlagOverlapped,
        IntPtr.Zero);

      // Failure is returned as INVALID_HANDLE_VALUE, not IntPtr.Zero, and every caller compares
      // against that value.
      if (result == NativeConstants.INVALID_HANDLE_VALUE)
      {
        int lastWin32Error = Marshal.GetLastWin32Error();
        Logger.Error(string.Format(CultureInfo.InvariantCulture,
          "Failed to open NDISUIO driver (Error={0})", lastWin32Error));
      }

      return result;
    }

    /// <summary>
    /// Adapters that are already connected are considered to have already sent
    /// the notification (if any). Therefore notifications are searched in the
    /// current NDIS bindings information.
    /// </summary>
    private void HandleExistingDevices()
    {
      // Opens its own driver handle, separate from the one used for notifications, and closes it
      // at the end.
      IntPtr ndisHandle = OpenDriverHandle();
      if (ndisHandle != NativeConstants.INVALID_HANDLE_VALUE)
      {
        var queryBindingStruct = new NDISUIO_QUERY_BINDING();

        bool result;
        // Binding indexes are queried from 0 upward, and the loop ends at the first
        // DeviceIoControl that fails. NoMoreItems is the normal end of the list and is not
        // logged.
        int index = 0;
        do
        {
          queryBindingStruct.BindingIndex = index++;

          int returned;
          result = NativeMethods.DeviceIoControl(ndisHandle,
            NativeConstants.IOCTL_NDISUIO_QUERY_BINDING,
            queryBindingStruct.GetBuffer(), // in
            20, // nInBufferSize
            queryBindingStruct.GetBuffer(), // out
            1024, // outBufferSize
            out returned,
            IntPtr.Zero);

          // Read right after the call, before logging or event handlers can overwrite the last
          // error.
          int lastWin32Error = Marshal.GetLastWin32Error();

          if (result)
          {
            // A new binding
            // Signal the new Bind and check whether the device is media connected
            string deviceName = queryBindingStruct.DeviceName;

            // Bind is raised for every existing binding. MediaConnect follows only if the media
            // query succeeds with a zero status; any other value raises nothing more for this
            // adapter.
            RaiseAdapterChanged(new NetworkAdapterChangedEventArgs(deviceName, NetworkNotificationTypes.Bind));

            var queryOid = new NDISUIO_QUERY_OID(NativeConstants.OID_GEN_MEDIA_CONNECT_STATUS, deviceName);
            int bufferSize = Marshal.SizeOf(queryOid);

            bool mediaResult = NativeMethods.DeviceIoControl(ndisHandle,
                NativeConstants.IOCTL_NDISUIO_QUERY_OID_VALUE,
                queryOid, // in
                bufferSize, // nInBufferSize
                IntPtr.Zero, // out
                bufferSize, // outBufferSize
                out returned,
                IntPtr.Zero);

            lastWin32Error = Marshal.GetLastWin32Error();

            if (mediaResult)
            {
              if (queryOid.Data == 0)
              {
                RaiseAdapterChanged(new NetworkAdapterChangedEventArgs(deviceName,
                  NetworkNotificationTypes.MediaConnect));
              }
            }
            else
            {
              Logger.Error(string.Format(CultureInfo.InvariantCulture,
                "Query NDIS Media Status failed (Error={0})", lastWin32Error));
            }
          }
          else if (lastWin32Error != NativeErrorCode.NoMoreItems)
          {
            Logger.Error(string.Format(CultureInfo.InvariantCulture,
              "Query NDIS Binding Information failed (Error={0})", lastWin32Error));
          }
        } while (result);

        NativeMethods.CloseHandle(ndisHandle);
      }
    }

    /// <summary>
    /// Returns an open handle only when registration succeeded; the caller then owns it and must
    /// cancel and close it. On failure the handle is closed here and INVALID_HANDLE_VALUE is
    /// returned.
    /// </summary>
    private static IntPtr RequestAdapterNotifications(PointToPointMessageQueue msgQueue,
      NetworkNotificationTypes notificationsToRegister)
    {
      IntPtr ndisHandle = OpenDriverHandle();
      if (ndisHandle != NativeConstants.INVALID_HANDLE_VALUE)
      {
        int cbreturned;
        var notificationStruct = new NDISUIO_REQUEST_NOTIFICATION(msgQueue.Handle, (uint)notificationsToRegister);

        bool result = NativeMethods.DeviceIoControl(ndisHandle,
          NativeConstants.IOCTL_NDISUIO_REQUEST_NOTIFICATION,
          notificationStruct,
          8,
          IntPtr.Zero,
          0,
          out cbreturned,
          IntPtr.Zero);

        if (!result)
        {
          int lastWin32Error = Marshal.GetLastWin32Error();
          Logger.Error(string.Format(CultureInfo.CurrentCulture,
            "Failed to register notifications (Win32 Error={0})", lastWin32Error));

          NativeMethods.CloseHandle(ndisHandle);
          ndisHandle = NativeConstants.INVALID_HANDLE_VALUE;
        }
      }

      return ndisHandle;
    }

    /// <summary>
    /// Get the notifications from the message queue.
    /// </summary>
    /// <param name="queue">The queue. Must be valid.</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void ProcessAdapterNotifications(PointToPointMessageQueue queue)
    {
      try
      {
        // One buffer serves every read and each message overwrites it, so event data must be taken
        // from it before the next Read.
        var notification = new NDISUIO_DEVICE_NOTIFICATION();
        bool terminate;
        do
        {
          // Blocking. Only gets 'false' when closing the queue.
          terminate = queue.Wait();

          // The loop runs while terminate is true. If Wait returns false, an error is logged and
          // the loop ends.
          if (terminate)
          {
            // Wait also returns when Shutdown disposes the queue. A null field marks that case, so
            // no Read is attempted on a closed queue.
            if (_messageQueue != null)
            {
              // The read length 532 equals the message size the queue is created with in Start.
              // Change both together.
              int result = queue.Read(notification.GetBuffer(), 532);
              // A failed read is logged and skipped, and the loop keeps waiting.
              if (result > 0)
              {
                // Read OK. Response is changed network adapter descriptor - raise event
                var changedArgs = new NetworkAdapterChangedEventArgs(notification.DeviceName,
                  (NetworkNotificationTypes) notification.NotificationType);

                RaiseAdapterChanged(changedArgs);
              }
              else
              {
                Logger.Error("MonitorWorker: Queue read failed.");
              }
            }
            else
            {
              // Queue was closed, exit thread.
              Logger.Info("MonitorWorker: MessageQueue closed. Exiting...");
              terminate = false;
            }
          }
          else
          {
            Logger.Error("MonitorWorker: Wait failed. Exiting...");
          }
        } while (terminate);

      }
      catch (Exception exc)
      {
        // Any exception ends the thread after logging. The finally block in MonitorWorker still
        // cancels and closes the driver handle.
        Logger.Error("Unexpected exception. Exiting", exc);
      }

      Logger.Info("MonitorWorker: terminated");
    }

    private static void CancelAdapterNotifications(IntPtr ndisHandle)
    {
      int cbreturned;
      bool result = NativeMethods.DeviceIoControl(ndisHandle,
        NativeConstants.IOCTL_NDISUIO_CANCEL_NOTIFICATION,
        IntPtr.Zero,
        0,
        IntPtr.Zero,
        0,
        out cbreturned,
        IntPtr.Zero);

      if (!result)
      {
        int lastWin32Error = Marshal.GetLastWin32Error();
        Logger.Error(string.Format(CultureInfo.CurrentCulture,
          "Failed to register notifications (Win32 Error={0})", lastWin32Error));
      }
    }

    /// <summary>
    /// Order matters. Clearing the field first tells the worker the wake-up is a close, and
    /// disposing the queue releases its Wait; only then can Join return. Must not run on the
    /// monitor thread, since it joins that thread.
    /// </summary>
    private void Shutdown()
    {
      if (_messageQueue != null)
      {
        // The monitor thread expects the queue to be persistent.
        // Clear reference, then dispose
        PointToPointMessageQueue queue = _messageQueue;
        _messageQueue = null;
        queue.Dispose();
      }

      if (_monitorThread != null)
      {
        _monitorThread.Join();
        _monitorThread = null;
      }
    }

    #endregion
  }
}
