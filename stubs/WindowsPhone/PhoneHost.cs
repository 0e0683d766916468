// Stand-in for the phone platform: its host side, which the phone program (stubs/Phone) drives: the
// UI thread's run, the clock of its timers, the location and compass feeds, message boxes and the
// app's end.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    internal static class PhoneHost
    {
        static int busy;
        internal static PhoneApplicationFrame Frame;
        internal static ListPicker Picker;
        internal static readonly List<string> Notices = new List<string>();
        internal static readonly List<GeoCoordinateWatcher> Watchers = new List<GeoCoordinateWatcher>();
        internal static readonly List<Motion> Motions = new List<Motion>();
        internal static bool LocationOn = true;
        // Milliseconds of the timers' clock, which only `wait` moves.
        internal static long Clock;
        internal static bool Closed;
        internal static Exception Crash;
        // An OK/Cancel message box: caption and text in, true for OK.
        internal static Func<string, string, bool> Ask;

        // Power on: nothing of an earlier run is left.
        internal static void Reset()
        {
            Deployment.Current.Dispatcher.Clear();
            BackgroundTransferService.Clear();
            IsolatedStorageSettings.End(false);
            Watchers.Clear();
            Motions.Clear();
            Notices.Clear();
            Frame = null;
            Picker = null;
            Crash = null;
            Closed = false;
            LocationOn = true;
            Clock = 0;
        }

        internal static bool MessageBox(string caption, string text, bool okCancel)
        {
            if (okCancel && Ask != null) return Ask(caption, text);
            Notices.Add("message: " + (caption.Length > 0 ? caption + " " : "") + text);
            return true;
        }

        // An exception that the app leaves unhandled ends it, as on the phone.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                if (Application.Current?.Handles() != true)
                {
                    Crash = e;
                    Closed = true;
                }
            }
        }

        // Sensors and location report off the UI thread, as on the phone.
        static void OffUiThread(Action action)
        {
            Interlocked.Increment(ref busy);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Guard(action);
                Interlocked.Decrement(ref busy);
            });
        }

        internal static void Locate(GeoCoordinate fix)
        {
            LocationOn = fix != null;
            foreach (GeoCoordinateWatcher watcher in Watchers.ToArray()) OffUiThread(() => watcher.Locate(fix));
        }

        internal static void Compass(float yaw)
        {
            foreach (Motion motion in Motions.ToArray()) OffUiThread(() => motion.Read(yaw));
        }

        // Runs the UI thread until it is idle and no sensor is still reporting.
        internal static void Settle()
        {
            for (int idle = 0; idle < 3 && !Closed;)
            {
                if (Deployment.Current.Dispatcher.RunQueued() || Volatile.Read(ref busy) > 0)
                {
                    idle = 0;
                    Thread.Sleep(1);
                }
                else
                {
                    idle++;
                    Thread.Sleep(10);
                }
            }
        }

        // Runs the UI thread, its timers and the downloads for that long.
        internal static void Wait(double seconds)
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            for (long end = Clock + (long)(seconds * 1000); Clock < end && !Closed;)
            {
                Thread.Sleep(50);
                Clock = Math.Min(Clock + 50, end);
                dispatcher.RunQueued();
                dispatcher.RunTimers();
            }
            Settle();
        }

        internal static void Close()
        {
            PhoneApplicationService.Current?.RaiseClosing();
            IsolatedStorageSettings.End(true);
            Closed = true;
        }
    }
}
