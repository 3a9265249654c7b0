using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Collects bug reports during a frame and writes them to the error log at the frame's end
    /// (GameDriver.LateUpdate calls FlushReports).
    /// </summary>
    public class BugReporter
    {
        private static BugReporter instance;
        public static BugReporter Instance => instance ??= new BugReporter();

        private readonly List<string> reports = new List<string>();

        public void FrameEndToReport(string msg, string stackTrace = null, byte[] data = null)
        {
            var report = "[BugReport] " + msg;
            if (!string.IsNullOrEmpty(stackTrace))
            {
                report += "\n" + stackTrace;
            }
            if (data != null)
            {
                report += $"\ndata ({data.Length} bytes): " + Convert.ToBase64String(data);
            }
            reports.Add(report);
        }

        public void FlushReports()
        {
            if (reports.Count == 0)
            {
                return;
            }
            // Copied first: a report may be queued while logging.
            var list = reports.ToArray();
            reports.Clear();
            foreach (var r in list)
            {
                Debug.LogError(r);
            }
        }
    }
}
