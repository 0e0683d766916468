/*
 * Holds one log entry as plain stored fields and maps its type text to an image path for display.
 * Unlike the other models it raises no change notifications, so a bound view won't see later edits
 * to an entry.
 */
using System;

namespace Kompas
{
    public class Log_Class
    {
        private String _uzivatel;
        private String _typlogu;
        /// <summary>
        /// Stays at DateTime.MinValue until a time is assigned.
        /// </summary>
        private DateTime _caslogu = DateTime.MinValue;
        private String _textlogu;

        public String uzivatel
        {
            get { return _uzivatel; }
            set { _uzivatel = value; }
        }

        public String typlogu
        {
            get { return _typlogu; }
            set { _typlogu = value; }
        }

        public DateTime caslogu
        {
            get { return _caslogu; }
            set { _caslogu = value; }
        }

        public String textlogu
        {
            get { return _textlogu; }
            set { _textlogu = value; }
        }

        /// <summary>
        /// Matches the log type text exactly, case included. An unmatched or null type falls back
        /// to the enabled image, the same one "Enable Listing" gets. "Found it" uses the same file
        /// as a found cache in Keska_Class.typ_image.
        /// </summary>
        public String typlogu_image
        {
            get
            {
                switch (_typlogu)
                {
                    case "Found it":
                        return "/Images/logy/found_it.png";

                    case "Owner Maintenance":
                        return "/Images/logy/owner_maintenance.png";

                    case "Archived":
                        return "/Images/logy/archived.png";

                    case "Didn't find it":
                        return "/Images/logy/didnt_find_it.png";

                    case "Temporarily Disable Listing":
                        return "/Images/logy/disabled.png";

                    case "Enable Listing":
                        return "/Images/logy/enabled.png";

                    case "Needs Maintenance":
                        return "/Images/logy/needs_maintenance.png";

                    case "Publish Listing":
                        return "/Images/logy/published.png";

                    case "Updated Coordinates":
                        return "/Images/logy/updated_coordinates.png";

                    case "Write note":
                        return "/Images/logy/write_note.png";

                    case "Post Reviewer Note":
                        return "/Images/logy/reviewer.png";

                    default:
                        return "/Images/logy/enabled.png";
                }
            }
        }
        public Log_Class() { }
    }
}
