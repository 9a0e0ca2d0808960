using System;
using System.IO;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    public class BookingTests
    {
        /// <summary>
        /// A room's booking file is rewritten, and the room told, only when the booking read back
        /// from the saved file differs from the new one (bookingSystem.gereSaveEvents): the saved
        /// file must compare equal to what was written, and an event whose end moved must not.
        /// </summary>
        [Fact]
        public void ASavedBookingFileEqualsItsBookingAndAMovedEndDiffers()
        {
            Room r = new Room { id = 7, name = "Salle A", calendarName = "mail:salle.a@example.org", Flags1 = 5 };
            TVTRoomEvent e = new TVTRoomEvent { id = 7, idEvent = "12", name = "Réunion", room_name = r.name, status = 1 };
            e.startTime = new DateTime(2026, 3, 2, 10, 0, 0);
            e.endTime = new DateTime(2026, 3, 2, 11, 0, 0);
            e.start_time = "2026-03-02 10:00:00";
            e.end_time = "2026-03-02 11:00:00";
            TVTBooking b = new TVTBooking();
            b.TVTRoomInfos.Add(r.copieRI(0));
            b.TVTRoomEvents.Add(e);
            string file = Path.Combine(Path.GetTempPath(), "booking_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                b.write(file);
                TVTBooking saved = new TVTBooking().load(file);
                string cause = "";
                Assert.True(saved.compare(b, ref cause), cause);

                TVTRoomEvent moved = e.copie();
                moved.endTime = e.endTime.AddMinutes(30);
                b.TVTRoomEvents[0] = moved;
                Assert.False(saved.compare(b, ref cause));
                Assert.Contains("endTime", cause);
                Assert.Equal(new DateTime(2026, 3, 2, 11, 0, 0), e.endTime);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
