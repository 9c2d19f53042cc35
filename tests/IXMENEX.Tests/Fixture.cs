/*
 * Rebuilds the program's global state for a test. It sets the unit-count environment variables,
 * stops any running engines, replaces each settings and engine global with a new instance, and
 * calls the private InitLookups method by reflection. WaitFor polls a condition while pumping
 * Windows Forms messages, so handlers queued on the UI thread still run during the wait.
 */
using System;
using System.Reflection;

namespace IXMENEX.Tests
{
    /// <summary>
    /// The globals that Program's start sets up, without the main window.
    /// </summary>
    static class Fixture
    {
        public static void Init(int CygnalUnits = 1, int USBxpressUnits = 0)
        {
            Environment.SetEnvironmentVariable("CBA_CYGNAL_UNITS", CygnalUnits.ToString());
            Environment.SetEnvironmentVariable("CBA_USBXPRESS_UNITS", USBxpressUnits.ToString());
            // Engines of the old collection are stopped before g_Engines is replaced, so none
            // keeps running unreachable.
            Program.StopAllEngines();
            Program.g_AppSettings = new AppSettings();
            Program.g_UserSettings = new UserSettings();
            Program.g_RegisteredKeys = new RegisteredKeys();
            Program.g_CBANames = new CBANames();
            Program.g_Engines = new CBAEngineCollection();
            typeof(Program).GetMethod("InitLookups", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        public static void WaitFor(Func<bool> Condition, int Seconds)
        {
            DateTime End = DateTime.Now.AddSeconds(Seconds);
            // Returns silently on timeout, so callers assert the condition afterwards.
            while (!Condition() && DateTime.Now < End)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
