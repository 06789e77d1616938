using System.Printing;

namespace Core
{
    internal sealed partial class PrintOptions
    {
        /// <summary>
        /// Takes the default queue and its ticket for whichever of the two is not set yet.
        /// </summary>
        private void EnsureQueueAndTicket()
        {
            if (queue == null)
            {
                queue = LocalPrintServer.GetDefaultPrintQueue();
            }
            if (ticket == null)
            {
                ticket = queue.UserPrintTicket ?? queue.DefaultPrintTicket;
            }
        }

        /// <summary>
        /// Sets the ticket's orientation from isHorizontal and stores the printable width and
        /// height of the page in that orientation.
        /// </summary>
        private void ApplyOrientation()
        {
            EnsureQueueAndTicket();
            ticket.PageOrientation = isHorizontal ? PageOrientation.Landscape : PageOrientation.Portrait;
            // The printer reports the imageable area of the upright page.
            PageImageableArea area = queue.GetPrintCapabilities(ticket).PageImageableArea;
            horizontalValue = isHorizontal ? area.ExtentHeight : area.ExtentWidth;
            verticalValue = isHorizontal ? area.ExtentWidth : area.ExtentHeight;
        }
    }
}
