/*
 * Converts the owner's print ticket into a DEVMODE byte array and copies it into unmanaged global
 * memory, so native printing calls can read it. Dispose releases whatever block the handle field
 * holds.
 */
using System;
using System.Printing.Interop;
using System.Runtime.InteropServices;

namespace Core
{
    internal sealed partial class PrintSettings
    {
        private sealed partial class NativeHandle
        {
            /// <summary>
            /// The DEVMODE of the owner's ticket for its queue, copied to global memory; zero while
            /// the owner has no queue or no ticket.
            /// </summary>
            private IntPtr AllocateDevMode()
            {
                if (this.owner.Queue == null || this.owner.Ticket == null)
                {
                    return IntPtr.Zero;
                }
                byte[] devMode;
                // The converter is disposed right after the conversion; only the byte array
                // outlives it.
                using (PrintTicketConverter converter = new PrintTicketConverter(this.owner.Queue.FullName, this.owner.Queue.ClientPrintSchemaVersion))
                {
                    devMode = converter.ConvertPrintTicketToDevMode(this.owner.Ticket, BaseDevModeType.UserDefault);
                }
                // The caller owns this block and must release it with Marshal.FreeHGlobal.
                IntPtr memory = Marshal.AllocHGlobal(devMode.Length);
                Marshal.Copy(devMode, 0, memory, devMode.Length);
                return memory;
            }

            private void Dispose(bool disposing)
            {
                if (this.handle != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.handle);
                    // Zeroing the field turns a repeated Dispose into a no-op rather than a second
                    // free.
                    this.handle = IntPtr.Zero;
                }
            }
        }
    }
}
