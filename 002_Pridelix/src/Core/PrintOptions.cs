/*
 * Holds print settings: a page range, a page-range selection mode, a print queue and ticket, and
 * an orientation kept as two flags. The Range setter rejects non-positive page numbers and puts
 * the ends in ascending order before storing them. The Horizontal and Vertical getters also choose
 * the orientation. A read sets the flags in a pair and calls ApplyOrientation before returning the
 * stored value. The flags are only ever set with one true and one false, so whichever getter is
 * read first fixes the orientation for later reads. Queue and Ticket call EnsureQueueAndTicket
 * before each read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Printing;

namespace Core
{
    internal sealed partial class PrintOptions
    {
        /// <summary>
        /// Both orientation flags start false, meaning no orientation has been chosen yet.
        /// </summary>
        bool isVertical;

        bool isHorizontal;

        double horizontalValue;

        double verticalValue;

        PrintQueue queue;

        PrintTicket ticket;

        PageRangeSelection selection;

        PageRange range;
        public PrintOptions()
        {
        }
        public PageRange Range
        {
            get { return range; }
            set
            {
                // A zero or negative value at either end throws, and the stored range stays as it
                // was.
                if (value.PageFrom <= 0 || value.PageTo <= 0)
                {
                    throw new ArgumentException(StringResources.fc(124204),StringResources.fc(124223));
                }
                range = value;
                // Reversed ends are swapped, so a range of 5 to 2 is stored as 2 to 5. PageRange
                // is a struct, so the caller's value is not changed.
                if (range.PageFrom > range.PageTo)
                {
                    int iSwap = range.PageFrom;
                    range.PageFrom = range.PageTo;
                    range.PageTo = iSwap;
                }
            }
        }

        public PageRangeSelection Selection
        {
            get { return selection; }
            set { selection = value; }
        }

        public double Horizontal
        {
            get
            {
                // The test reduces to !isVertical. Once Vertical has been read, this returns
                // horizontalValue without switching orientation or calling ApplyOrientation().
                if (isVertical == false && isHorizontal == false ||isVertical == false && isHorizontal == true)
                {
                    isVertical = false;
                    isHorizontal = true;
                    ApplyOrientation();
                }
                return horizontalValue;
            }
        }

        public double Vertical
        {
            get
            {
                // This test mirrors the one in Horizontal and reduces to !isHorizontal, so after
                // Horizontal has been read this getter returns verticalValue without switching.
                if (isVertical == false && isHorizontal == false || isVertical == true && isHorizontal == false)
                {
                    isVertical = true;
                    isHorizontal = false;
                    ApplyOrientation();
                }
                return verticalValue;
            }
        }

        public PrintQueue Queue
        {
            // EnsureQueueAndTicket() runs before every read of the queue and, below, of the ticket.
            get { EnsureQueueAndTicket(); return queue; }
            set { queue = value; }
        }

        public PrintTicket Ticket
        {
            get { EnsureQueueAndTicket(); return ticket; }
            set { ticket = value; }
        }

        private sealed class PrintTicketHolder
        {
            private PrintTicket heldTicket;

            public PrintTicketHolder(PrintTicket printTicket)
            {
                heldTicket = printTicket;
            }
        }
    }
}
