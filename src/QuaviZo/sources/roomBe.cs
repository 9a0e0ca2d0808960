using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// Bit numbers of TVTBookingElt.Flags1, read with getBitFromValue.
    /// </summary>
    public static class roomBe
    {
        public enum Flags1
        {
            doListExchange = 27,   // Exchange bodies are read as HTML (bookingSystem.creeEventE reads bit 27 the same way)
        }
    }
}
