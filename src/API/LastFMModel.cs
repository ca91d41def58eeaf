/*
 * Holds one event and derives read-only display strings from its stored data. These are joined
 * artist and tag names, the weekday, date and time in the current culture, and image URLs chosen
 * by size label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLin.Common.API;
using System.Globalization;

namespace BelviLin.Common.API
{
    public class LastFMModel
    {
        public string RowNumber { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public List<string> Artists { get; set; }
        /// <summary>
        /// Artists must be non-null; ["A", "B"] gives "A, B".
        /// </summary>
        public string ArtistsName
        {
            get
            {
                return string.Join(", ", Artists.ToArray());
            }
        }
        public Venue EventVenue { get; set; }
        public DateTime StartDate { get; set; }
        public string Day
        {
            get
            {
                // Uses the current culture's day names, so the same date reads differently under
                // different phone languages.
                return DateTimeFormatInfo.CurrentInfo.GetDayName(this.StartDate.DayOfWeek);
            }
        }
        public string ShortDate
        {
            get
            {
                // Day number then month name in the current culture, for example "7 March" under
                // English.
                return StartDate.Day.ToString() + " " + DateTimeFormatInfo.CurrentInfo.GetMonthName(this.StartDate.Month);
            }
        }
        public string Time
        {
            get
            {
                return this.StartDate.ToShortTimeString();
            }
        }
        
        public string Url { get; set; }
        public List<EventImage> Images { get; set; }
        public List<String> Tags { get; set; }
        public String TagList
        {
            get
            {
                // Returns an empty string when Tags is null, which is the case for events parsed
                // without a tags element.
                if (Tags != null)
                    return String.Join(", ", Tags.ToArray());
                else
                    return "";
            }
        }
        public string SmallImage
        {
            
            get
            {
                // First URL labelled small, or null if there is none. Images must be non-null.
                return Images.Where(e => e.Size == "small").Select(e => e.Url).FirstOrDefault();
            }
        
        }

        public string ListImage
        {
            get
            {
                // Tries large, then medium, then a bundled placeholder path, treating null and
                // empty URLs alike.
                var _image = Images.Where(e => e.Size == "large").Select(e => e.Url).FirstOrDefault();
                if (_image == null || _image == String.Empty)
                {
                    _image = Images.Where(e => e.Size == "medium").Select(e => e.Url).FirstOrDefault();
                }

                if (_image == null || _image == String.Empty)
                {
                    _image = "/images/Music.png";
                }

                return _image;
            }
        }

    }


}
