/*
 * Holds the choices made for a print job (target queue, print ticket, copy count, page limit,
 * collation, page range and how that range was selected) in plain fields behind internal
 * properties that neither check nor convert values. The nested NativeHandle binds a window handle
 * and this settings object to a native handle that it allocates when constructed. It releases that
 * handle through the standard dispose pattern, either from an explicit Dispose call or from its
 * finalizer.
 */
namespace Core
{
    internal sealed partial class PrintSettings
    {
        private System.Printing.PrintQueue queue;
        private System.Printing.PrintTicket ticket;
        private System.Windows.Controls.PageRange pageRange;
        private bool collateEnabled;
        private System.Windows.Controls.PageRangeSelection rangeSelection;
        /// <summary>
        /// Upper bound for page numbers. It starts at 9999 and keeps that value until a caller
        /// assigns another one.
        /// </summary>
        private uint pageLimit = 9999u;
        /// <summary>
        /// Copy count starts at one. The setter accepts any uint, including zero, so callers own
        /// any range check.
        /// </summary>
        private uint copies = 1u;
        public PrintSettings()
        {
        }
        internal System.Printing.PrintQueue Queue
        {
            get
            {
                return this.queue;
            }
            set
            {
                this.queue = value;
            }
        }
        internal System.Printing.PrintTicket Ticket
        {
            get
            {
                return this.ticket;
            }
            set
            {
                this.ticket = value;
            }
        }
        internal uint Copies
        {
            get
            {
                return this.copies;
            }
            set
            {
                this.copies = value;
            }
        }
        internal uint PageLimit
        {
            get
            {
                return this.pageLimit;
            }
            set
            {
                this.pageLimit = value;
            }
        }
        internal bool CollateEnabled
        {
            get
            {
                return this.collateEnabled;
            }
            set
            {
                this.collateEnabled = value;
            }
        }
        internal System.Windows.Controls.PageRange PageRange
        {
            get
            {
                return this.pageRange;
            }
            set
            {
                this.pageRange = value;
            }
        }
        internal System.Windows.Controls.PageRangeSelection RangeSelection
        {
            get
            {
                return this.rangeSelection;
            }
            set
            {
                this.rangeSelection = value;
            }
        }
        private sealed partial class NativeHandle : System.IDisposable
        {
            /// <summary>
            /// Handle returned by AllocateDevMode in the constructor. This instance owns it from
            /// construction until disposal.
            /// </summary>
            private System.IntPtr handle;
            private PrintSettings owner;
            private System.IntPtr windowHandle;
            /// <summary>
            /// The window handle and owner are stored before AllocateDevMode runs, so both fields
            /// are already set when the allocation executes.
            /// </summary>
            internal NativeHandle(System.IntPtr windowHandle, PrintSettings owner)
            {
                this.windowHandle = windowHandle;
                this.owner = owner;
                this.handle = this.AllocateDevMode();
            }
            /// <summary>
            /// The finalizer runs only when Dispose() has not already suppressed finalization. It
            /// routes into the same Dispose(bool) overload as the explicit path.
            /// </summary>
            ~NativeHandle()
            {
                this.Dispose(true);
            }
            /// <summary>
            /// Explicit release path. It disposes through Dispose(bool), then removes the object
            /// from the finalization queue so the finalizer does not run the release a second time.
            /// </summary>
            public void Dispose()
            {
                this.Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }
    }
}
