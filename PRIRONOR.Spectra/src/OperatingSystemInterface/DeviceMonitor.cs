using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using PRIRONOR.Spectra.DdkWrapper;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Linq;
using System.Globalization;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
  /// <summary>
  /// Known device classes
  /// </summary>
  /// <remarks>
  /// This list can be extended. Only the device classes listed
  /// here are known at this time. Every device class has a specific
  /// identifier called a globally unique identifier (GUID).
  /// </remarks>
  public static class DeviceClass
  {
    #region Device Type GUIDS

    /// <summary>
    /// All device classes
    /// </summary>
    public static readonly Guid All = new Guid("{00000000-0000-0000-0000-000000000000}");

    /// <summary>
    /// Keyboard class device
    /// </summary>
    public static readonly Guid Keyboard = new Guid("{CBE6DDF2-F5D4-4e16-9F61-4CCC0B6695F3}");

    /// <summary>
    /// Serial class device
    /// </summary>
    public static readonly Guid SerialPort = new Guid("{CC5195AC-BA49-48a0-BE17-DF6D1B0173DD}");

    /// <summary>
    /// Generic USB device
    /// </summary>
    public static readonly Guid UsbPnpDevice = new Guid("{38000EB6-E490-4bc0-993B-3E1374A658F7}");

    /// <summary>
    /// Generic USB serial cable
    /// </summary>
    public static readonly Guid UsbFunctionSerialCable = new Guid("{9220D82D-482C-41d7-96BC-FD9154ABCFA6}");

    /// <summary>
    /// Future Technology Devices International device
    /// </summary>
    public static readonly Guid Ftdi = new Guid("{219d0508-57a8-4ff5-97a1-bd86587c6c7e}");

    #endregion Device Type GUIDS

  }

  /// <summary>
  /// Private helper class providing the device monitor functionality.
  /// </summary>
  class DeviceMonitorImplementation : IDisposable
  {
    #region Variables

    /// <summary>
    /// Keyed by device class. Each entry holds the native handle and a count of Start calls for
    /// that class. A non-empty map is what IsActive reports.
    /// </summary>
    private readonly Dictionary<Guid, NotificationHandle> _registeredNotifications = 
      new Dictionary<Guid, NotificationHandle>();
    /// <summary>
    /// One queue and one worker serve all registered device classes.
    /// </summary>
    private PointToPointMessageQueue _messageQueue;
    private Thread _monitorThread;

    #endregion Variables

    #region Constants

    private static readonly ILogTarget Logger = LogTargetManager.GetLogger(typeof(DeviceMonitorImplementation));

    #endregion Constants

    #region (De-) Construction

    /// <summary>
    /// Constructor
    /// </summary>
    public DeviceMonitorImplementation()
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
    ~DeviceMonitorImplementation()
    {
      Dispose(false);
    }

    #endregion

    #region Properties

    public bool IsActive
    {
      get { return _registeredNotifications.Count > 0; }
    }

    #endregion Properties

    #region Methods

    public void Start(Guid deviceClass, bool allDevices, int attachDebounceTime, int detachDebounceTime)
    {
      // A repeated Start for a class only adds to its count. The allDevices and debounce values of
      // the later call are ignored.
      if (_registeredNotifications.ContainsKey(deviceClass))
      {
        // The device notification for this device class has already been requested.
        // Only keep track of total requested instances
        _registeredNotifications[deviceClass].AddRegistration();
        return;
      }

      // The queue and worker are created with the first class and shut down when the last class is
      // stopped. The queue comes first because the worker copies _messageQueue once on entry.
      if (IsActive == false)
      {
        try
        {
          // allocate the message queue
          _messageQueue = new PointToPointMessageQueue(DEVDETAIL.MaxSize, true);

          // Allocate monitor object
          _monitorThread = new Thread(MonitorWorker);
          _monitorThread.Name = "Device Notification Worker";
          _monitorThread.Start();
        }
        catch (Exception)
        {
          // If anything goes wrong close device notifications to clean up.
          Shutdown();
          throw;
        }
      }

      IntPtr deviceNotificationHandle;

      bool isDebounced = false;

      // Either time above zero selects the debounced request. The Debounced flag stored with the
      // handle makes Stop use the matching stop call.
      if ((attachDebounceTime > 0) || (detachDebounceTime > 0))
      {
        deviceNotificationHandle = NativeMethods.OssDeviceNotificationsRequest(ref deviceClass, 
          _messageQueue.Handle, allDevices, attachDebounceTime, detachDebounceTime);
        isDebounced = true;
      }
      else
      {
        deviceNotificationHandle = NativeMethods.RequestDeviceNotifications(ref deviceClass,
          _messageQueue.Handle, allDevices);
      }

      // A failed request throws and the class is not recorded, so a later Stop for it throws
      // InvalidOperationException.
      if (deviceNotificationHandle == IntPtr.Zero)
      {
        int lastError = Marshal.GetLastWin32Error();
        // A failed first class leaves nothing registered, so the queue and worker created for it
        // are shut down again.
        if (IsActive == false)
        {
          Shutdown();
        }
        ExceptionTranslator.ThrowFrom(lastError);
      }
      _registeredNotifications.Add(deviceClass, new NotificationHandle(deviceNotificationHandle, isDebounced));
    }

    public void Stop(Guid deviceClass)
    {
      if (_registeredNotifications.ContainsKey(deviceClass) == false)
      {
        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture,
          "Device class '{0}' is not registered.", deviceClass));
      }

      NotificationHandle notificationHandle = _registeredNotifications[deviceClass];

      // last instance released? If not, we are done
      if (notificationHandle.RemoveRegistration())
      {
        return;
      }

      bool success;
      if (notificationHandle.Debounced)
      {
        success = NativeMethods.OssDeviceNotificationsStop(notificationHandle.Handle);
      }
      else
      {
        success = NativeMethods.StopDeviceNotifications(notificationHandle.Handle);
      }
      // A failed native stop is only logged. The class is still removed.
      if (!success)
      {
        int lastError = Marshal.GetLastWin32Error();
        Logger.Error(string.Format(CultureInfo.InvariantCulture,
          "NativeMethods.StopDeviceNotificationsn failed (Error={0})", lastError));
      }

      _registeredNotifications.Remove(deviceClass);

      // Removing the last class disposes the queue and joins the worker.
      if (_registeredNotifications.Count == 0)
      {
        Shutdown();
      }
    }

    public void StopAll()
    {
      // ToList copies the entries because Stop removes from the dictionary during the loop. Stop is
      // repeated until a class started more than once is removed, so its native stop is called too.
      _registeredNotifications.ToList().ForEach(pair =>
      {
        while (_registeredNotifications.ContainsKey(pair.Key))
        {
          Stop(pair.Key);
        }
      });
      _registeredNotifications.Clear();
    }

    #endregion Method

    #region Events

    /// <summary>
    /// Event fired when a device has been attached or detached
    /// </summary>
    public event EventHandler<DeviceChangedEventArgs> DeviceChanged;

    /// <summary>
    /// Raises the <see cref="DeviceChanged" /> event.
    /// </summary>
    /// <param name="args">Details about the device change.</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void RaiseDeviceChanged(DeviceChangedEventArgs args)
    {
      try
      {
        if (DeviceChanged != null)
        {
          // Runs on the monitor thread. Handler exceptions are logged so the worker survives.
          DeviceChanged(this, args);
        }
      }
      catch (Exception ex)
      {
        // Do not throw, otherwise the application gets in an undefined state and the monitor thread dies !
        Logger.Error("Unhandled exception while raising event", ex);
      }
    }

    #endregion Events

    #region Device Monitor
    
    /// <summary>
    /// Thread: Background thread for monitoring device notifications from the OS.
    /// </summary>
    /// <remarks>
    /// The background threads uses IPC to talk to the OS and inform the main program.
    /// </remarks>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    private void MonitorWorker()
    {
      Logger.Info("MonitorWorker: started.");

      Thread.CurrentThread.IsBackground = true;

      // Local copy. Shutdown nulls the field before disposing the queue, and the loop checks the
      // field to tell a close from a message.
      PointToPointMessageQueue queue = _messageQueue;
      if (queue != null) 
      {
        try
        {
          bool terminate;
          do
          {
            // Blocking. Only gets 'false' when closing the queue.
            terminate = queue.Wait();

            if (terminate)
            {
              if (_messageQueue != null)
              {
                // A fresh DEVDETAIL for each message, read with up to DEVDETAIL.MaxSize bytes, the
                // same size the queue was created with.
                var notification = new DEVDETAIL();
                int result = queue.Read(notification.GetBuffer(), DEVDETAIL.MaxSize);
                if (result > 0)
                {
                  // Read OK. Response is changed device descriptor - raise event.
                  var changedArgs = new DeviceChangedEventArgs(notification.Name, notification.DeviceClass,
                    notification.Attached);

                  RaiseDeviceChanged(changedArgs);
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
          Logger.Error("Unexpected exception. Exiting", exc);
        }
      }

      Logger.Info("MonitorWorker: terminated");
    }

    /// <summary>
    /// Deactivates any active device notifications.
    /// </summary>
    /// <remarks>
    /// This method is used to stop all active device notifications and
    /// should be used when calling <code>Dispose()</code>.
    /// </remarks>
    private void Shutdown()
    {
      // Close message queue handle in order to wake up monitor thread
      if (_messageQueue != null)
      {
        // The monitor thread expects the queue to be persistent.
        // Clear reference, then dispose
        PointToPointMessageQueue queue = _messageQueue;
        // Cleared before disposing, so the worker woken by the dispose sees null and exits instead
        // of reading.
        _messageQueue = null;
        queue.Dispose();
      }

      // Wait until monitor thread has exited
      if (_monitorThread != null)
      {
        // Join must follow the dispose, or it waits on a thread still blocked in Wait.
        _monitorThread.Join();
        _monitorThread = null;
      }
    }
    #endregion Device Monitor

    #region Dispose Pattern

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
    /// Implementation of Dispose pattern.
    /// </summary>
    /// <param name="disposing">True: Clean up managed resources</param>
    /// <remarks>
    /// Default implementation stops all registered device classes, then calls <code>Shutdown()</code>.
    /// </remarks>
    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        StopAll();
        Shutdown();
      }
    }

    #endregion Dispose Pattern
  }
}
