/*
 * Declares two user32 functions and the POINT layout they share, so a WPF window can be placed on
 * the screen in device pixels.
 */
using System;
using System.Runtime.InteropServices;

namespace TorroNor
{
    /// <summary>
    /// The user32 window functions BrowserWindow places its window with; they take pixels.
    /// </summary>
    internal static class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;

            /// <summary>
            /// The int casts truncate toward zero, so a WPF point of (10.7, -3.2) becomes (10, -3);
            /// nothing here scales device-independent units.
            /// </summary>
            public POINT(System.Windows.Point point)
            {
                x = (int)point.X;
                y = (int)point.Y;
            }
        }

        [DllImport("user32.dll")]
        public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
