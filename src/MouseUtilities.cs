/*
 * Reads the cursor position from the Win32 API in screen pixels and converts it into coordinates
 * relative to a given WPF visual.
 */
using System;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Point = System.Windows.Point;

namespace SellaVia.Data.WPF
{
    public class MouseUtilities
    {
        /// <summary>
        /// Sequential layout with two 32-bit integers matches the native POINT that the import
        /// fills by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);

            // PointFromScreen needs the visual to be connected to a presentation source, otherwise
            // it throws.
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }
    }
}
